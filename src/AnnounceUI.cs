/*
 * Shows an announcement or maintenance notice with a single close button whose meaning depends on
 * the mode set by SetProperties. In Announce mode the button closes the form, and an optional
 * timer can close it too. In Maintain mode the button quits the application, and a 300-second
 * timer quits it regardless. Pressing the close image shows a pressed overlay until the pointer is
 * released.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UIGF;
using Common.GameCore.Events;
using GameMain;

public class AnnounceUI : BaseUIForm
{
    [SerializeField] private Text _txtAnnounce = null;
    [SerializeField] private Text _txtButton = null;
    [SerializeField] private Text _txtTitle = null;
    [SerializeField] RawImage _imgCloseNormal;
    [SerializeField] RawImage _imgClosePress;
    [SerializeField] GameObject _btnClose;
    AnnounceStatu _curStatu;
    public static string AnnounceText;
    public static string DropText;
    public static string PMDText;
    public static string GiftTitle;
    public static string GiftContent;

    const string BtnMaintainText = "退出";
    const string BtnAnnounceText = "我知道了"; 
    public override void Init()
    {
        base.Init();
        // Pointer down only shows the pressed image; the close or quit happens on pointer up or on
        // a click of _btnClose.
        UGUIEventListener.Get(_imgCloseNormal.gameObject).onPointerDown = a => {
            ClosePointer(true);
        };
        UGUIEventListener.Get(_btnClose.gameObject).onClick = a=> {
            ClosePointer(false);
        };
        UGUIEventListener.Get(_imgCloseNormal.gameObject).onPointerUp = a => {
            ClosePointer(false);
        };
    }
    public void SetProperties(AnnounceStatu statu,string content,string title = "",int autoCloseTime = 0)
    {
        _curStatu = statu;
        // Any status other than Announce gets the exit label, matching ClosePointer, which quits
        // for every non-Announce status.
        _txtButton.text = _curStatu == AnnounceStatu.Announce ? BtnAnnounceText : BtnMaintainText;
        _txtTitle.text = title;
        _txtAnnounce.text = content;
        if (statu == AnnounceStatu.Maintain)
            StartCoroutine(AutoExit());

        // autoCloseTime is in seconds; zero or less, the default, leaves the announcement open
        // until the player closes it.
        if (statu == AnnounceStatu.Announce && autoCloseTime > 0)
            StartCoroutine(AutoClose(autoCloseTime));
        // Forces the layout to recalculate now so the text area reflects the new content this
        // frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(_txtAnnounce.rectTransform);
    }

    IEnumerator AutoClose(int time)
    {
        yield return WaitforUtils.WaitForSeconds(time);
        Close();
    }
    void ClosePointer(bool isDown)
    {
        _imgClosePress.gameObject.SetActive(isDown);
        if(!isDown)
        {
            if(_curStatu==AnnounceStatu.Announce)
                Close();
            else
                Application.Quit();

            
            
        }
    }
    IEnumerator AutoExit()
    {
        yield return WaitforUtils.WaitForSeconds(300);
        Application.Quit();
    }

    public void SetText(string text)
    {
        _txtAnnounce.text = text;
    }

}
