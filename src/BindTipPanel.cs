/*
 * Pop-up inside the phone-binding form that tells the player a phone or WeChat binding is needed
 * before withdrawing. OpenBindTips builds a scale-up sequence and fills in the text, and Close
 * plays that sequence backwards to scale zero. Its bind button switches the owning BindPhoneUIs to
 * bind mode, and its close image closes that whole form.
 */
using DG.Tweening;
using UIGF;
using UnityEngine;
using UnityEngine.UI;

public class BindTipPanel : MonoBehaviour
{
    [SerializeField] RawImage _imgCloseNormal;
    [SerializeField] RawImage _imgClosePress;
    [SerializeField] GameObject _btnBind;

    [SerializeField] Text _txtTips;
    [SerializeField] Text _txtBind; 

    [SerializeField] BindPhoneUIs _ui;
    Sequence _openAnim;

    LoginMethod _bindMethod;
    void Awake()
    {
        BindListener();
        // Starts at zero scale so the panel stays invisible until OpenBindTips plays the grow
        // animation.
        this.transform.localScale = Vector3.zero;
    }

    void BindListener()
    {
        UGUIEventListener.Get(_imgCloseNormal.gameObject).onPointerDown = a => {
            ClosePointer(true);
        };
        UGUIEventListener.Get(_imgCloseNormal.gameObject).onPointerUp = a => {
            ClosePointer(false);
        };
        UGUIEventListener.Get(_btnBind, true).onClick = BindClick;

    }

    void ClosePointer(bool isDown)
    {
        _imgClosePress.gameObject.SetActive(isDown);
        if (!isDown)
        {
            Close();
            UIManager.Instance.CloseUiForm<BindPhoneUIs>();
        }
    }

    void BindClick(GameObject go)
    {
        Close();
        _ui.SetProperties(BindPhoneUIs.WayBind, null);

    }
    public void Close()
    {

        // Auto-kill is turned back on so the sequence is disposed once the reverse play ends; each
        // OpenBindTips builds a fresh one.
        _openAnim.SetAutoKill(true);
        _openAnim.PlayBackwards();
    }

    public void OpenBindTips(LoginMethod method)
    {
        if(!this.gameObject.activeSelf)
        {
            this.gameObject.SetActive(true);
        }

        _openAnim = DOTween.Sequence();
        // Kept alive after finishing so Close can later replay it backwards.
        _openAnim.SetAutoKill(false);
        _openAnim.Append(this.transform.DOScale(1.2f, 0.3f));
        _openAnim.Append(this.transform.DOScale(1, 0.1f));

        _bindMethod = method;
        SetPanel();
    }

    void SetPanel()
    {
        // Any method other than Phone is shown as WeChat.
        string methodName = _bindMethod == LoginMethod.Phone ? "手机" : "微信";
        _txtTips.text = StringUtils.Format("亲，您还未绑定{0}，先绑定{1}后才能提现哦。", methodName, methodName);
        _txtBind.text = StringUtils.Format("绑定{0}", methodName);
    }
}
