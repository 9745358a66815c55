/*
 * Pop-up that collects an Alipay account and name and withdraws a chosen cash amount.
 * OpenAlipayCash must come first, because it stores the amount and diamond cost and plays the open
 * animation. Submitting posts the account binding, and only when that succeeds does it post the
 * withdrawal confirmation, whose success deducts the stored diamonds. Every path ends in Close,
 * which asks CashUIs to refresh and plays the animation backwards.
 */
using System.Collections.Generic;
using DG.Tweening;
using UIGF;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Utils;
using LitJson;

public class CashAlipayPanel : MonoBehaviour
{
    [SerializeField] InputField _ifAccount;
    [SerializeField] InputField _ifName;
    [SerializeField] Text _txtCash;
    [SerializeField] GameObject _btnSubmit;

    [SerializeField] RawImage _imgCloseNormal;
    [SerializeField] RawImage _imgClosePress;
    Sequence _openAnim;

    private float _cash;
    private int _diamond;
    void Awake()
    {
        InitAnimation();
        BindListener();
        transform.localScale = Vector3.zero;
    }
    void InitAnimation()
    {
        // Built once, paused and not auto-killed, so PlayForward and PlayBackwards can reuse it on
        // every open and close.
        _openAnim = DOTween.Sequence();
        _openAnim.SetAutoKill(false);
        _openAnim.Pause();
        _openAnim.Append(this.transform.DOScale(1.2f, 0.3f));
        _openAnim.Append(this.transform.DOScale(1, 0.1f));
    }

    void BindListener()
    {
        UGUIEventListener.Get(_imgCloseNormal.gameObject).onPointerDown = a => {
            ClosePointer(true);
        };
        UGUIEventListener.Get(_imgCloseNormal.gameObject).onPointerUp = a => {
            ClosePointer(false);
        };
        UGUIEventListener.Get(_btnSubmit, true).onClick = SubmitClick;
    }

    void ClosePointer(bool isDown)
    {
        _imgClosePress.gameObject.SetActive(isDown);
        if (!isDown)
        {
            Close();
        }
    }

    void SubmitClick(GameObject go)
    {
        string account = _ifAccount.text;
        string name = _ifName.text;
        // The fields are sent as typed; no check is made here for an empty account or name.
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("uid", UserInfoModel.Instance.UserId);
        param.Add("ali_account", account);
        param.Add("ali_nickname", name);
        WWWForm formData = NetworkUtils.GetParamSrc(param);
        NetworkUtils.SendHttpPostRequest("https://api.game.example/api/user/alipay", formData, AlipayBindCallback);
    }

    void AlipayBindCallback(UnityWebRequest uwr)
    {
        string responseText = uwr.downloadHandler.text;
        bool success = false;
        try
        {
            JsonData rootData = LitJson.JsonMapper.ToObject(responseText);
            if(NetworkUtils.ValidateResponse(ref rootData))
            {
                success = true;
            }
        }
        catch (System.Exception e)
        {
            LogUtils.LogError(e.Message, true);
        }

        if(success)
        {
            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add("uid", UserInfoModel.Instance.UserId);
            param.Add("channel", "2");
            // The amount stored by OpenAlipayCash is sent as text; for example, a cash value of
            // 0.3 is sent as "0.3".
            param.Add("amount", _cash.ToString());
            WWWForm formData = NetworkUtils.GetParamSrc(param);
            NetworkUtils.SendHttpPostRequest("https://api.game.example/api/withdraws/confirm", formData, CashRequestCallback);
            string account = _ifAccount.text;
            string name = _ifName.text;
            // The account is stored locally right after the withdrawal request is sent, before its
            // reply arrives.
            UserInfoModel.Instance.AliAccount = account;
            UserInfoModel.Instance.AliNickName = name;
        }
        else
        {
            // A failed or unparsable binding reply shows a retry tip and closes without attempting
            // the withdrawal.
            TipsManager.Instance.OpenTips("绑定信息失败，可能由于网络原因造成，请稍后重试");
            Close();
        }
        
    }

    void CashRequestCallback(UnityWebRequest uwr)
    {

        string responseText = uwr.downloadHandler.text;

        try
        {
            JsonData rootData = LitJson.JsonMapper.ToObject(responseText);
            if(NetworkUtils.ValidateResponse(ref rootData))
            {
                // Diamonds are deducted only after the server validates the withdrawal, and the
                // reply's "message" text is shown as the tip.
                UserInfoModel.Instance.AddDiamonds(-_diamond);
                TipsManager.Instance.OpenTips(rootData.TryGetString("message", ""));
            }
        }
        catch (System.Exception e)
        {
            LogUtils.LogError(e.Message, true);
        }
        // The panel closes whatever the outcome of the withdrawal.
        Close();

    }
      
    public void Close()
    {
        // Listeners on CashUIs.RefreshCashMethod run before the closing animation starts; the null
        // check skips the call when nothing has subscribed.
        CashUIs.RefreshCashMethod?.Invoke();
        _openAnim.PlayBackwards();
    }

    public void OpenAlipayCash(float cash, int diamond)
    {
        if (!this.gameObject.activeSelf)
        {
            this.gameObject.SetActive(true);
        }
        _openAnim.PlayForward();
        _cash = cash;
        _diamond = diamond;
        _txtCash.text = StringUtils.Format("提现金额：{0}元", cash);
    }
}
