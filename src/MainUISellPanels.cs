/*
 * Shows a pop-in panel that asks whether to sell a fish of a given level and reports the player's
 * answer through a callback. Awake builds one reusable scale tween and hides the panel at zero
 * scale. OpenSellPanel stores the callback, fills in the sprite, price and name, and plays the
 * tween forward. The close and confirm handlers invoke the callback with false or true and then
 * play the tween backwards.
 */
using DG.Tweening;
using Utils;
using UIGF;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class MainUISellPanels : MonoBehaviour
{
    [SerializeField] private Image _imgFish;
    [SerializeField] private Image _imgConfirmBtn;
    [SerializeField] private RawImage _imgCloseNormal;
    [SerializeField] private RawImage _imgClosePress;
    [SerializeField] private Text _txtSellPricce;
    [SerializeField] private Text _txtSellFishInfo;
    private Sequence _openAnim;
    private System.Action<bool> _sellCallback;

    private void Awake()
    {
        InitAnimation();
        BindListener();
        transform.localScale = Vector3.zero;
    }

    private void InitAnimation()
    {
        _openAnim = DOTween.Sequence();
        // Auto-kill is off so the same sequence can be replayed forward and backward on every open
        // and close.
        _openAnim.SetAutoKill(false);
        _openAnim.Pause();
        _openAnim.Append(transform.DOScale(1.2f, 0.3f))
            .Append(transform.DOScale(1, 0.1f));
    }

    private void BindListener()
    {

        // Pressing only shows the pressed close image; the release handler answers false and
        // closes.
        UGUIEventListener.Get(_imgCloseNormal.gameObject).onPointerDown = (a) =>
       {
           ClosePointer(true);
       };
        UGUIEventListener.Get(_imgCloseNormal.gameObject).onPointerUp = (a) =>
       {
           ClosePointer(false);
       };
        UGUIEventListener.Get(_imgConfirmBtn.gameObject, true).onClick = ConfirmClick;
    }

    private void ClosePointer(bool isDown)
    {
        _imgClosePress.gameObject.SetActive(isDown);
        if (!isDown)
        {
            _sellCallback?.Invoke(false);
            Close();
        }
    }

    private void ConfirmClick(GameObject go)
    {
        _sellCallback?.Invoke(true);
        Close();
    }

    public void Close()
    {
        _openAnim.PlayBackwards();
    }

    public void OpenSellPanel(int level, System.Action<bool> callback)
    {
        // Replaces any earlier callback, so only the latest caller hears the answer.
        _sellCallback = callback;
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        _openAnim.PlayForward();
        FishModel fish = GameMainManager.Instance.GetFishModelByIdWithoutCopy(level);
        Debug.LogError(level + "  " + fish.sellPrice);
        // The sprite name is built from the level, so each fish level needs a matching asset.
        _imgFish.sprite = Managers.AssetManager.Instance.GetFishByName(StringUtils.Format("yu{0}_a", level));
        _txtSellPricce.text = MiscUtils.GetDataUnit(fish.sellPrice);
        _txtSellFishInfo.text = StringUtils.Format("Lv{0}.{1}", level,fish.name);
    }

    void Trash()
    {
        for (int i = 0; i < 10; i++)
        {
        }
    }
}
