/*
 * Phone binding dialog. It posts the phone number to an SMS endpoint and keeps the "salt" from the
 * reply as the expected code. On bind, it stores the phone in UserInfoModel and runs the callback,
 * but only when both the code and the phone match the request. A 120-second cooldown is persisted
 * through PlayDataManager.PhoneCodeTime so that reopening the dialog resumes it. Open clears the
 * callback, so SetProperties must be called after Open.
 */
using DG.Tweening;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class WXBindPhoneUI : UIGF.BaseUIForm
{
    [SerializeField]
    InputField _ifPhone;
    [SerializeField]
    InputField _ifCode;
    [SerializeField]
    GameObject _btnCode;
    [SerializeField]
    GameObject _btnBind;
    [SerializeField]
    Text _txtCounter;
    [SerializeField]
    RectTransform _traPanel;
    private Action _loginCallback;
    private bool _isCodeCD = false;
    public string _code;
    private string _codePhone;

    public override void Init()
    {
        base.Init();
        BindListener();
    }
    private void BindListener() {
        UGUIEventListener.Get(_btnCode).onClick = GetCodeClick;
        UGUIEventListener.Get(_btnBind).onClick = BindOrLoginClick;
    }
    public override void Open()
    {
        base.Open();
        _loginCallback = null;
        StartCoroutine(ResumeTime());
    }
    public void SetProperties(Action action) {
        _traPanel.gameObject.SetActive(true);
        Sequence seq = DOTween.Sequence();
        seq.Append(_traPanel.DOScale(1.2f, 0.1f));
        seq.Append(_traPanel.DOScale(1, 0.1f));
        _loginCallback = action;
    }

    void GetCodeClick(GameObject go) {
        // The counter text also serves as the cooldown guard: while it shows a countdown, taps are
        // ignored.
        if (_txtCounter.text != "获取验证码") return;
        // Accepts any 11-character text that starts with "1".
        if (!string.IsNullOrEmpty(_ifPhone.text) && _ifPhone.text.Length == 11 && _ifPhone.text.StartsWith("1")) {
            if (!_isCodeCD) {
                _isCodeCD = true;
                StartCoroutine(SetCodeCoolDown());
                // Remembers the number the code was sent to, so editing the field afterwards makes
                // binding fail.
                _codePhone = _ifPhone.text;
                Dictionary<string, string> args = new Dictionary<string, string>();
                args.Add("phone", _ifPhone.text);
                Utils.NetworkUtils.SendHttpPostRequest("https://game-api.example/api/sms/index", Utils.NetworkUtils.GetParamSrc(args), PhoneCodeCallback, true, null, 20);
            }
        }
        else
            TipsManager.Instance.OpenTips("请输入合法的手机号");
    }

    private void PhoneCodeCallback(UnityWebRequest uwr) {
        string str = uwr.downloadHandler.text;
        try {
            JsonData json = JsonMapper.ToObject(str);
            if (Utils.NetworkUtils.ValidateResponse(ref json)) {
                json = json["data"];
                // The reply's "salt" becomes the code the player must type; a failed or unparsable
                // reply leaves the previous value in place.
                _code = json.TryGetString("salt");
            }
        }
        catch (Exception ex) {
            LogUtils.LogError(ex.Message);
        }
    }

    void BindOrLoginClick(GameObject go) {
        if (!string.IsNullOrEmpty(_ifCode.text) && _ifCode.text == _code && !string.IsNullOrEmpty(_ifPhone.text) && _ifPhone.text == _codePhone) {
            UserInfoModel.Instance.Phone = _ifPhone.text;
            _loginCallback?.Invoke();
        }
        else TipsManager.Instance.OpenTips("请输入正确的验证码");
    }
    IEnumerator ResumeTime() {
        // Remaining time is the saved send time plus 120 minus now: sent at 1000 and now 1050
        // gives 70 seconds left. At zero or below, the button is ready at once.
        long endTimeSpan = long.Parse(PlayDataManager.PhoneCodeTime) + 120;
        long counterTime = endTimeSpan - Utils.DateUtils.GetCurTimeStamp();
        if (counterTime > 0) {
            _txtCounter.text = counterTime + "s";
            while (counterTime > 0) {
                yield return WaitforUtils.WaitForSecondsRealtime(1);
                counterTime--;
                _txtCounter.text = StringUtils.Format("{0}s", counterTime);
            }
            _isCodeCD = false;
        }
        _isCodeCD = false;
        _txtCounter.text = "获取验证码";
    }
    IEnumerator SetCodeCoolDown() {
        // Saves the send time first so that ResumeTime can continue the countdown if the form is
        // reopened.
        PlayDataManager.PhoneCodeTime = Utils.DateUtils.GetCurTimeStamp().ToString();
        _txtCounter.text = 120 + "s";
        int second = 120;
        while (second > 0) {
            yield return WaitforUtils.WaitForSecondsRealtime(1);
            second--;
            _txtCounter.text = StringUtils.Format("{0}s", second);
        }
        _isCodeCD = false;
        _txtCounter.text = "获取验证码";
    }
}
