/*
 * Handles phone verification in two modes: binding a phone to the current user, or logging in by
 * phone. The player requests an SMS code, which starts a 120-second cooldown whose start time is
 * saved in PlayDataManager so reopening the form resumes the countdown. The server's reply
 * supplies the value the typed code is compared to. The bind or login button then posts to the
 * matching endpoint, and login hands the response to the callback given in SetProperties. SetTips
 * hides the form's panel and shows BindTipPanel, which can switch this form into bind mode.
 */
using System.Collections;
using System.Collections.Generic;
using Common.GameCore.Events;
using DG.Tweening;
using StandardAssets.Hotfix.Utilities;
using UIGF;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Utils;
using LitJson;

public class BindPhoneUIs : BaseUIForm
{
    [SerializeField] InputField _ifPhone;
    [SerializeField] InputField _ifCode;

    [SerializeField] Text _txtBtn;

    [SerializeField] GameObject _btnCode;
    [SerializeField] GameObject _btnBind;

    [SerializeField] GameObject _objBind;
    [SerializeField] GameObject _objLogin;
    [SerializeField] Text _txtCounter;

    [SerializeField] RectTransform _traPanel;
    [SerializeField] BindTipPanel _tipPanel;

    /// <summary>
    /// Current mode, WayBind or WayLogin; it picks the visible group, the button label and the
    /// endpoint.
    /// </summary>
    int _way = WayLogin;
    public const int WayBind = 0;
    public const int WayLogin = 1;

    private System.Action<UnityWebRequest> _loginCallback;
    
    /// <summary>
    /// True while the SMS cooldown runs; GetCodeClick ignores taps while it is set.
    /// </summary>
    private bool _isCodeCD;
    /// <summary>
    /// Expected code, taken from the server reply's "salt" field; null until a request succeeds.
    /// </summary>
    string _code;
    /// <summary>
    /// Phone number the code was requested for, so a code cannot be used after the number is
    /// edited.
    /// </summary>
    string _codePhone;
    public override void Init()
    {
        base.Init();
        BindListener();


    }
    void BindListener()
    {
        UGUIEventListener.Get(_btnCode, true).onClick = GetCodeClick;
        UGUIEventListener.Get(_btnBind, true).onClick = BindOrLoginClick;
    }

    public override void Open()
    {
        base.Open();
        // The callback is cleared on every open, so callers must call SetProperties after opening
        // to supply a login callback.
        _loginCallback = null;
        StartCoroutine(ResumeTime());
    }

    public void SetProperties(int way,System.Action<UnityWebRequest> action = null)
    {
        _traPanel.gameObject.SetActive(true);
        // Pops the panel to 1.2 scale and back to 1, taking 0.2 seconds in total.
        var seq = DOTween.Sequence();
        seq.Append(_traPanel.DOScale(1.2f, 0.1f));
        seq.Append(_traPanel.DOScale(1f, 0.1f));

        _way = way;
        _objBind.SetActive(way == WayBind);
        _objLogin.SetActive(way == WayLogin);
        if (way == WayBind)
        {
            _txtBtn.text = "绑 定";
        }
        else if (way == WayLogin)
        {
            _txtBtn.text = "登 录";
        }
        _loginCallback = action;
    }

    public void SetTips(LoginMethod mtd)
    {
        _traPanel.gameObject.SetActive(false);
        _tipPanel.OpenBindTips(mtd);
    }

    void GetCodeClick(GameObject go)
    {
        // Accepts any 11-character text starting with "1"; the other characters are not checked
        // here.
        if (!string.IsNullOrEmpty(_ifPhone.text) && _ifPhone.text.Length == 11 && _ifPhone.text.StartsWith("1"))
        {
            if (!_isCodeCD)
            {
                _isCodeCD = true;
                // The cooldown starts before the request is sent, so a failed request still blocks
                // another one for 120 seconds.
                StartCoroutine(SetCodeCoolDown());
                _codePhone = _ifPhone.text;
                Dictionary<string, string> data = new Dictionary<string, string>();
                data.Add("phone", _ifPhone.text);
                NetworkUtils.SendHttpPostRequest("https://api.game.example/api/sms/index"
                    , NetworkUtils.GetParamSrc(data), PhoneCodeCallback);
            }
        }
        else
        {
            TipsManager.Instance.OpenTips("请输入合法的手机号");
        }

       
    }

    void PhoneCodeCallback(UnityWebRequest uwr)
    {
        string responseText = uwr.downloadHandler.text;
        try
        {
            JsonData rootData = LitJson.JsonMapper.ToObject(responseText);
            if (NetworkUtils.ValidateResponse(ref rootData))
            {
                // Only the "data" object is read; a missing "salt" leaves _code empty, and an
                // exception is logged with _code left unchanged.
                rootData = rootData["data"];
                _code = rootData.TryGetString("salt", "");
            }
        }
        catch (System.Exception e)
        {
            LogUtils.LogError(e.Message, true);
        }
    }

    void BindOrLoginClick(GameObject go)
    {
        // The typed code must equal the server's value and the phone must still be the one the
        // code was sent to; otherwise the tap does nothing and shows no message.
        if (string.IsNullOrEmpty(_ifCode.text) || _ifCode.text != _code || _ifPhone.text != _codePhone)
        {
            return;
        }

        if (string.IsNullOrEmpty(_ifPhone.text))
        {
            return;
        }

        if (_way == WayBind)
        {
            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add("uid", UserInfoModel.Instance.UserId);
            param.Add("phone", _ifPhone.text);
            param.Add("code", _ifCode.text);
            WWWForm formData = NetworkUtils.GetParamSrc(param);
            NetworkUtils.SendHttpPostRequest("https://api.game.example/api/user/phone", formData, BindPhoneCallback);
        }
        else
        {
            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add("imei", MiscUtils.GetDeviceSerialNumber());
            param.Add("phone", _ifPhone.text);
            param.Add("code", _ifCode.text);
            param.Add("device", ChannelUtils.GetPlatformString());
            param.Add("version", ConstantUtils.Version);
            // StartUIs.AddExtraParams adds to the login fields before they become form data; the
            // response goes straight to _loginCallback.
            WWWForm formData = NetworkUtils.GetParamSrc(StartUIs.AddExtraParams(param));
            NetworkUtils.SendHttpPostRequest("https://api.game.example/api/user/login", formData, _loginCallback);
        }
    }

    void BindPhoneCallback(UnityWebRequest uwr)
    {
        string responseText = uwr.downloadHandler.text;

        try
        {
            JsonData rootData = LitJson.JsonMapper.ToObject(responseText);
            if(NetworkUtils.ValidateResponse(ref rootData))
            {
                UserInfoModel.Instance.Phone = _ifPhone.text;
                TipsManager.Instance.OpenTips("绑定成功！");
                Close();
            }
        }
        catch (System.Exception e)
        {
            LogUtils.LogError(e.Message, true);
        }
        // The account refresh runs after every reply, whether binding succeeded, failed validation
        // or threw.
        UserInfoModel.Instance.RefreshUserAccount();
    }

    IEnumerator ResumeTime()
    {

        // The end time is the saved start time plus 120 seconds; for example, saved 1000 and now
        // 1050 give an end of 1120 and 70 remaining, so the counter resumes at "70s".
        long pauseTime = long.Parse(PlayDataManager.PhoneCodeTime);
        long endTime = pauseTime + 2 * 60;
        long remainTime = endTime - DateUtils.GetCurTimeStamp();

        if (remainTime <= 0)
        {
            _isCodeCD = false;
            _txtCounter.text = "获取验证码";
        }
        else
        {
            _isCodeCD = true;
            _txtCounter.text = remainTime.ToString() + "s";
            // The counter drops by one each second until it reaches zero, then code requests are
            // allowed again.
            do
            {
                yield return WaitforUtils.WaitForSecondsRealtime(1);
                remainTime--;
                _txtCounter.text = StringUtils.Format("{0}s", remainTime);

            } while (remainTime > 0);
            _isCodeCD = false;
            _txtCounter.text = "获取验证码";
        }

    }

    IEnumerator SetCodeCoolDown()
    {
        // Saving the start timestamp lets ResumeTime continue this countdown when the form is
        // opened again.
        PlayDataManager.PhoneCodeTime = DateUtils.GetCurTimeStamp().ToString();
        _txtCounter.text = "120s";
        int second = 120;
        do
        {
            yield return WaitforUtils.WaitForSecondsRealtime(1);
            second--;
            _txtCounter.text = StringUtils.Format("{0}s", second);

        } while (second > 0);
        _isCodeCD = false;
        _txtCounter.text = "获取验证码";
    }
}
