/*
 * Shows one clickable event item that floats on the main screen and opens the matching event form
 * when tapped. Init must run first: it stores the owning MainUIEvents, the model and the slot
 * index, picks the sprite, starts an endless bob and wires the click. A click stops the motion,
 * opens the event form, frees the slot on the main UI, destroys the item and lowers the shared
 * count of events still on screen.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UIGF;
using UnityEngine;
using UnityEngine.UI;

public class MainUIEventItems : MonoBehaviour
{
    private MainUIEvents ui;
    private EventItemModel _model;
    [SerializeField]
    private List<Sprite> _lstEventsSpr;
    [SerializeField]
    private Image _imgEvent;
    [SerializeField]
    private GameObject _ef1;
    [SerializeField]
    private GameObject _ef2;

    public void Init(MainUIEvents ui, EventItemModel model, Vector3 position, int fishPosIndex)
    {
        this.ui = ui;
        _model = model;
        // Ids are 1-based, so Id 1 uses sprite index 0; the list needs at least Id entries or this
        // throws.
        _imgEvent.sprite = _lstEventsSpr[model.Id - 1];
        transform.position = position;
        StartCoroutine(Anima());
        _fishPosIndex = fishPosIndex;
        // The int overload of Range excludes its max, so this returns 0 or 1, giving each effect
        // an even chance.
        if (UnityEngine.Random.Range(0, 2) == 0)
        {
            _ef1.SetActive(true);
            _ef2.SetActive(false);
        }
        else
        {
            _ef2.SetActive(true);
            _ef1.SetActive(false);
        }
        UGUIEventListener.Get(gameObject).onClick = EventClick;
    }

    /// <summary>
    /// Stays -1 until Init supplies the slot that is released on click.
    /// </summary>
    private int _fishPosIndex = -1;

    private void EventClick(GameObject go)
    {
        // Kills the bob tweens without completing them, and stopping coroutines also covers a
        // click in the frame before the loop is built.
        transform.DOKill(false);
        StopAllCoroutines();
        OpenEventCallback();
        ui._mainUI.ReleaseEventPos(_fishPosIndex);
        Destroy(go);
        // Balances the increment made in MainUIEvents.GenerateEvent.
        PlayDataManager.UnClearEventCount--;
    }

    public void OpenEventCallback()
    {
        UserInfoModel model = UserInfoModel.Instance;
        // Restarts the spawn timer in MainUIEvents while the user still has events left.
        if (model.GetRestEventCount() > 0)
        {
            ui._eventTimeRuning = true;
        }
        ThirdPartySdkManager.Instance.UmengCollect(Anlytics.Click_Drift_bottle);
        UIManager.Instance.OpenUiForm<EventUIs>().SetProperties(_model, _imgEvent.sprite);
        TaskUIs.CheckTaskStatus();
    }

    IEnumerator Anima()
    {
        // Waits a frame before reading the position. For example, y 100 rises to 120 over 1s and
        // falls back to 100 over 1s, forever.
        yield return WaitforUtils.WaitFrame;
        float y1 = transform.localPosition.y + 20;
        float y2 = transform.localPosition.y;
        Sequence seqLoop = DOTween.Sequence();
        seqLoop.Append(transform.DOLocalMoveY(y1, 1));
        seqLoop.Append(transform.DOLocalMoveY(y2, 1));
        seqLoop.SetLoops(-1);
    }
}

public class EventItemModel
{
    public int Id;
    public int Diamond;
    public int Duration;
    public string Title;
    public string Desc;
    public string BtnText;
}
