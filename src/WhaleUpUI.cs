/*
 * Upgrade result form that first shows a success text. On teleport it plays a 4-second effect and
 * then switches to the completion state, showing the reward text set by SetContent. The adventure
 * button claims the bonus fish through the existing MainUIs form and closes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;


public class WhaleUpUI : UIGF.BaseUIForm
{
    [SerializeField] GameObject _objSuccess;
    [SerializeField] GameObject _objComplete;
    [SerializeField] GameObject _btnTeleport;
    [SerializeField] GameObject _btnAdventrue;
    [SerializeField] GameObject _Main;
    [SerializeField] GameObject _MainBG;
    [SerializeField] Text _txtMain;
    [SerializeField] GameObject _objEffect;
    string _rewardContent;
    void BindListener() {
        UGUIEventListener.Get(_btnTeleport).onClick = TeleportClick;
        UGUIEventListener.Get(_btnAdventrue).onClick = (a) => { UIGF.UIManager.Instance.GetExistsUiForm<MainUIs>().GetServerBounsFish(); Close(); };
    }
    public override void Init()
    {
        base.Init();
        BindListener();
    }
    public void SetContent(string successContent, string rewardContent) {
        _txtMain.text = successContent;
        _rewardContent = rewardContent;
    }
    public override void Open()
    {
        base.Open();
        // Plays the same clip as the end of the teleport; its name has the same value as
        // ConstantUtils.UpgradeSuccess.
        AudioManager.Instance.PlayOneShot("upgrade", Vector2.zero, 1, 1, null);
    }
    void TeleportClick(GameObject go) {
        _MainBG.SetActive(false);
        _Main.SetActive(false);
        _objEffect.SetActive(true);
        StartCoroutine(SetEffect());
    }
    IEnumerator SetEffect() {
        yield return WaitforUtils.WaitForSeconds(4f);
        _objEffect.SetActive(false);
        // Waits one frame after hiding the effect before showing the main panels again.
        yield return WaitforUtils.WaitFrame;
        _Main.SetActive(true);
        _MainBG.SetActive(true);
        AudioManager.Instance.PlayOneShot("upgrade", Vector2.zero, 1, 1, null);
        _objSuccess.SetActive(false);
        _objComplete.SetActive(true);
        _btnAdventrue.SetActive(true);
        _btnTeleport.SetActive(false);
        // Replaces the success text with the reward text passed to SetContent.
        _txtMain.text = _rewardContent;
    }
    void OnDestroy() {

    }
}
