/*
 * Runs the start screen of the game, from the first server checks to handing control to the main
 * UI. LoadComplete starts a chain of HTTP callbacks: client version check, then an optional splash
 * ad, then a config version check, then config file downloads when the stored version differs.
 * That chain ends in StartLogin, which either logs in again with a saved uid or shows the login
 * buttons. Guest, WeChat and phone logins all end in LoginCallback, which fetches the user info
 * and opens MainUIs. After the apprentice info arrives, the component destroys its own GameObject
 * and schedules local Android notifications.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using LitJson;
using Unity.Notifications.Android;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UIGF;
using Utils;
using WXWelvaBex;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

/// <summary>
/// Drives the loading slider from 0 to 100, with 80 set when loading completes and 100 once the
/// configs are current. It also owns the login panel's button layout and the login requests that go
/// through NetworkUtils.
/// </summary>
public class StartUIs : MonoBehaviour
{
    private const string ServerUrl = "https://api.fishgame.example/api/";

    [SerializeField] private Slider _sldLoading;
    [SerializeField] private GameObject _btnLoginGuest;
    [SerializeField] private GameObject _btnLoginPhone;
    [SerializeField] private GameObject _btnPrivacy;
    [SerializeField] private GameObject _btnContract;
    [SerializeField] private Toggle _tgReadContract;
    [SerializeField] private GameObject _btnQQLogin;
    [SerializeField] private GameObject _btnWXLogin;
    [SerializeField] private GameObject _btnOther;
    [SerializeField] private GameObject _btnTestLog;
    [SerializeField] private GameObject _objLogin;
    [SerializeField] private GameObject _objLogo1;
    [SerializeField] private GameObject _objLogo2;
    [SerializeField] private Text _txt;
    [SerializeField] private GameObject _TipPanel;
    [SerializeField] private GameObject _btnIKnow;
    [SerializeField] private GameObject _objTimeOut;
    [SerializeField] private Text _txtVersion;
    /// <summary>
    /// Countdown of config downloads still pending. UpdateConfig sets it and each successful
    /// DownloadConfig lowers it; login starts when it reaches 0.
    /// </summary>
    public static int ConfigCount = 0;
    public static bool FirstLogin = true;


    /// <summary>
    /// These four fields hold the WeChat profile returned by the SDK so later callbacks can send it
    /// (PhoneCheckCallback, Login_after_bind).
    /// </summary>
    private string wxOpenId;
    private string wxUnionId;
    private string _avatar;
    private string _nick;
    private void Awake()
    {
        BindListener();
        // The slider uses a 0 to 100 scale, and Unity's Slider clamps its value to that range, so
        // values from AddLoadingProgress cannot push it past 100.
        _sldLoading.maxValue = 100f;
        _sldLoading.value = 0f;
        _sldLoading.gameObject.SetActive(true);
        // The timeout notice starts hidden; only ReloadConfig shows it, when the configs are still
        // unfinished after 20 seconds.
        _objTimeOut.SetActive(false);
        _txtVersion.text = StringUtils.Format("V{0}", ConstantUtils.Version);
    }

    // 按钮绑定
    void BindListener()
    {
        UGUIEventListener.Get(_btnLoginGuest).onClick = GustLoginClick;
        UGUIEventListener.Get(_btnLoginPhone).onClick = PhoneLoginClick;
        UGUIEventListener.Get(_btnPrivacy).onClick = PrivacyClick;
        UGUIEventListener.Get(_btnContract).onClick = ContractClick;
        UGUIEventListener.Get(_btnIKnow).onClick = (a) => {Application.Quit(0);};
        UGUIEventListener.Get(_btnWXLogin).onClick = WXClick;
        UGUIEventListener.Get(_btnOther).onClick = OtherClick;
        _tgReadContract.onValueChanged.AddListener(ReadToggle);
    }

    /// <summary>
    /// 测试登录
    /// </summary>
    /// <param name="go"></param>
    void TestLogin(GameObject go)
    {
        PlayDataManager.UserId = "5570";
        PlayDataManager.StayLogin = true;
    }

    /// <summary>
    /// 进行登录操作前 检查用户是否已经阅读过用户协议
    /// </summary>
    /// <returns></returns>
    private bool CheckOnReadContract()
    {
        // Guest, WeChat and phone logins are all gated here; the privacy and contract buttons only
        // open documents and are not gated.
        if (!_tgReadContract.isOn)
        {
            TipsManager.Instance.OpenTips("请阅读并同意用户协议和隐私政策");
            return false;
        }
        return true;
    }

    /// <summary>
    /// 策划设定的进度条时间戳
    /// </summary>
    /// <param name="v"></param>
    public void AddLoadingProgress(float v)
    {
        // Adds an increment rather than setting an absolute value, so repeated calls accumulate,
        // e.g. 20 then 30 leaves the slider at 50.
        _sldLoading.value += v;
    }

    // 检查客户端版本
    public void CheckClientVersion()
    {
        var para = new Dictionary<string, string>();
        // The user/version request carries the platform string and client version, so the server
        // can choose the update mode per device.
        para.Add("device", ChannelUtils.GetPlatformString());
        para.Add("version", ConstantUtils.Version);
        Utils.NetworkUtils.SendHttpPostRequest(ServerUrl + "user/version", Utils.NetworkUtils.GetParamSrc(para),VersionCheckResult,true);  
    }
    
    //版本检查接口请求
    private void VersionCheckResult(UnityWebRequest uwr)
    {
        // Set only after the version response has parsed, so a failed or invalid response skips
        // the config check further down.
        bool haveRequestConfig = false;
        try
        {
            Debug.LogError(uwr.downloadHandler.text);
            var jd = JsonMapper.ToObject(uwr.downloadHandler.text);
            if (NetworkUtils.ValidateResponse(ref jd))
            {
                //code code等于0代表没有版本更新请求,等于1代表可以更新, 等于2代表强制更新
                jd = jd["data"];
                int updateMode = jd.TryGetInt("update",0);
                //更新文件url
                string url = jd.TryGetString("url","");
                //更新内容
                string content = jd.TryGetString("content","");
                //是否过审的时候关闭广告
                int isCheck = jd.TryGetInt("isCheck",1);
                UserInfoModel.IOSSplash = jd.TryGetBool("iOSOpenScreenSwitch");
                
                CJAdManager.isFloatAd = jd.TryGetInt("iOSFloatAd",1) == 1;
                ADManager.IsOpenBXM = jd.TryGetInt("AndroidFloatAd",1) == 1;
                UserInfoModel.AndroidSplash =jd.TryGetBool("androidOpenScreenSwitch");

                var registerReward = jd.TryGetInt("registerReward", 0);
                _txt.text = registerReward.ToString();
                
                //部分内容绑定
                _objLogo1.SetActive(true); 
                _objLogo2.SetActive(false); 

                //登录界面部分内容过审后更改
                if (isCheck == 1)
                {
                    UserInfoModel.IsInCheck = true;
                }
                else
                {
                    UserInfoModel.IsInCheck = false;
                }
               
                bool force = jd.TryGetBool("force");
                string version = jd.TryGetString("version","");
                string h5Url = jd.TryGetString("h5Url", "");
                haveRequestConfig = true;
                // Only mode 2 opens the update form, and it returns without running the splash and
                // config steps below. UpdateCallback passed to the form resumes the config check
                // later.
                if (updateMode != 1 && updateMode == 2)
                {
                    UIManager.Instance.OpenUiForm<UpdateUIs>().SetProperties(force, url, content, UpdateCallback,
                        version,h5Url,false);
                    return;
                }
            }
        }
        catch (Exception e)
        {
            LogUtils.LogError(e.Message);
        }

        // The static isSplash flag makes the splash ad load only on the first pass. Once set, the
        // method continues to the config check instead of returning here.
        if (!CJAdManager.isSplash)
        {
            CJAdManager.isSplash = true;

            ADManager.Instance.LoadSplashAD(ApplicationController.Instance.StartUILoad);
            return;
        }

        if (haveRequestConfig)
        {
            // Reached only after a successful parse with no update form, and only once the splash
            // ad has already been shown.
            UpdateCallback();
        }
    }

    private void UpdateCallback()
    {
        RequestCheckConfVersion();
    }

    /// <summary>
    /// 请求config表的url
    /// </summary>
    public void RequestConfigUrl()
    {
        // The server replies with a JSON array of config file URLs, which RequestConfigCall
        // collects.
        Utils.NetworkUtils.SendHttpPostRequest(ServerUrl + "user/resource", NetworkUtils.GetParamSrc(), RequestConfigCall,true);
       
    }
    
    private void RequestConfigCall(UnityWebRequest uwr)
    {
        // On a parse failure or invalid response, this list stays empty and UpdateConfig goes
        // straight to login.
        var reqUrls = new List<string>();
        try
        {
            var jd = JsonMapper.ToObject(uwr.downloadHandler.text);
            if (NetworkUtils.ValidateResponse(ref jd))
            {
                jd = jd["data"];
                for (int i = 0; i < jd.Count; i++)
                {
                    reqUrls.Add(jd[i].ToString());
                }
            }
        }
        catch (Exception e)
        {
            LogUtils.LogError(e.Message);
        }

        UpdateConfig(reqUrls);
    }
    
    /// <summary>
    /// 更新config
    /// </summary>
    /// <param name="urls"></param>
    void UpdateConfig(List<string> urls)
    {
        // With no URLs there is nothing to wait for, so login starts at once and no timeout
        // watcher is started.
        if (urls.Count == 0)
        {
            StartCoroutine(StartLogin());
            return;
        }
        ConfigCount = urls.Count;
        foreach (var url in urls)
        {
            // The file name without extension becomes the config name. For ".../cfg/fish.json"
            // this gives "fish". URLs without a dot after the last slash, or with no slash past
            // index 0, are not downloaded.
            int lastSlash = url.LastIndexOf('/');
            int lastDot = url.LastIndexOf('.');
            if (lastDot > lastSlash && lastSlash > 0)
            {
                string name = url.Substring(lastSlash + 1, lastDot - lastSlash - 1);
                StartCoroutine(NetworkUtils.DownloadText(url, DownloadConfig,name));
            }
        }

        // Started alongside the downloads, so the 20-second clock runs from the moment the
        // downloads are launched.
        StartCoroutine(ReloadConfig());
    }

    /// <summary>
    /// 20秒重新加载config
    /// </summary>
    /// <returns></returns>
    IEnumerator ReloadConfig()
    {
        // Shows the timeout notice but does not restart any download. LoadComplete hides it again.
        yield return WaitforUtils.WaitForSeconds(20);
        if (_sldLoading.value < 100)
        {
            _objTimeOut.SetActive(true);
        }
    }
    
    /// <summary>
    /// 每完成一个config 下载一次
    /// </summary>
    /// <param name="content">content  => </param>
    /// <param name="name">name => literal.txt</param>
    public void DownloadConfig(string content,string name)
    {
        // Empty content is ignored and leaves the countdown unchanged, so login is not started and
        // the 20-second timeout notice will appear.
        if (!string.IsNullOrEmpty(content))
        {
            Managers.AssetManager.Instance.UpdateConfig(name,content);
            ConfigCount--;
            if (ConfigCount == 0)
            {
                // The new config version is saved only after every file has arrived, so an
                // interrupted download makes ConfCallback request all configs again on the next
                // launch.
                PlayDataManager.ConfigVer = UserInfoModel.Instance.ConfigVersion;
                _sldLoading.value = 100f;
                StartCoroutine(StartLogin());      
            }
        }
    }


    //  加载config完成的回调 重置进度条增加到80f
    public void LoadComplete()
    {
        _objTimeOut.SetActive(false);
        // Puts the slider at the 80 mark before the version and config checks; it jumps to 100
        // once the configs are confirmed or downloaded.
        _sldLoading.value = 80f;
        CheckClientVersion();
    }

    //加载config完成后  检查是否登录
    IEnumerator StartLogin()
    {
       // Both the config-download path and the unchanged-config path reach this coroutine, so game
       // systems are set up with current configs before any login request.
       GameMainManager.Instance.Init();
       if (FirstLogin)
       {
           FirstLogin = false;
       }
       yield return WaitforUtils.WaitForSeconds(0.1f);
       // Automatic login needs both the saved flag and a non-empty uid. LoginCallback sets both on
       // each successful login.
       if (PlayDataManager.StayLogin && !string.IsNullOrEmpty(PlayDataManager.UserId))
       {
           var para = new Dictionary<string, string>();
           para.Add("uid", PlayDataManager.UserId);
           // The dictionary already holds no "device" key, so AddExtraParams adds it together with
           // the phone details.
           para = AddExtraParams(para);
           MiscUtils.LogDictionary(para);
           Utils.NetworkUtils.SendHttpPostRequest(ServerUrl + "user/login", NetworkUtils.GetParamSrc(para),
               LoginCallback,true);
       }
       else
       {
           // With no saved session, the slider is swapped for the login panel so the user can
           // choose a login method.
           _objLogin.SetActive(true);
           _sldLoading.gameObject.SetActive(false);
       }

       _btnQQLogin.SetActive(false);
       
       //审核状态的登录按钮和正常情况下的登录按钮
       if (UserInfoModel.IsInCheck)
       {
           _btnLoginGuest.SetActive(true);
           _btnLoginPhone.SetActive(true);
           _btnWXLogin.SetActive(false);
           _btnOther.SetActive(false);
       }
       else
       {
           if (ApplicationController.channel != Channel.S1002)
           {
               _btnLoginGuest.SetActive(true);
           }
           else
           {
               _btnLoginGuest.SetActive(false);
           }
           
           
           _btnLoginPhone.SetActive(false);
           _btnWXLogin.SetActive(true);
           _btnOther.SetActive(false);
       }
       
    }
    
    void GustLoginClick(GameObject go)
    {
        if (!CheckOnReadContract()) return;
        var para = new Dictionary<string, string>();
        // Guest accounts are keyed by the device serial number, so the same device maps to the
        // same guest login.
        para.Add("imei", MiscUtils.GetDeviceSerialNumber());
        para.Add("device", ChannelUtils.GetPlatformString());
        para.Add("version", ConstantUtils.Version);
        para = AddExtraParams(para);
        MiscUtils.LogDictionary(para);
        Utils.NetworkUtils.SendHttpPostRequest(ServerUrl + "user/login", NetworkUtils.GetParamSrc(para),LoginCallback,true);
    }



    void WXClick(GameObject go)
    {
        if (!CheckOnReadContract())
        {
            return;
        }
        // The SDK returns the WeChat profile as a JSON string to WXLoginCallback.
        ThirdPartySdkManager.Instance.WechatLogin(WXLoginCallback);  
    }

    void WXLoginCallback(string json)
    { 
        ThirdPartySdkManager.Instance.UmengCollect(Anlytics.wechat);
        var jd = JsonMapper.ToObject(json);
        // Reads the fields with empty-string defaults, so a missing openid leaves wxOpenId empty
        // and CheckPhoneBind sends nothing.
        if (jd != null)
        {
            string openId = jd.TryGetString("openid","");
            string nick = jd.TryGetString("nickname","");
            string avatar = jd.TryGetString("headimgurl","");
            string unionid = jd.TryGetString("unionid","");
            _avatar = avatar;
            _nick = nick;
            wxOpenId = openId;
            wxUnionId = unionid;
            CheckPhoneBind();
        }
    }

    /// <summary>
    /// 微信登录-》检查是否在当前唯一服注册（微信登录的时候后端会检查openId和unionId 进行绑定操作）
    /// </summary>
    private void CheckPhoneBind()
    {
        if (!string.IsNullOrEmpty(wxOpenId))
        {
            var para = new Dictionary<string, string>();
            para.Add("wx_openid", wxOpenId);
            para.Add("wx_unionid", wxUnionId);
            // The server checks the openid and unionid pair and reports whether a phone number is
            // already bound to it.
            WWWForm param = NetworkUtils.GetParamSrc(AddExtraParams(para));
            Utils.NetworkUtils.SendHttpPostRequest(ServerUrl + "user/isBindingPhone",param,PhoneCheckCallback,true);
        }
    }
    
        
    //"服务器 0代表无手机绑定 1代表有手机绑定"
    private void PhoneCheckCallback(UnityWebRequest uwr)
    {
        bool isPhone = false;
        try
        {

            var jd = JsonMapper.ToObject(uwr.downloadHandler.text);
            if (NetworkUtils.ValidateResponse(ref jd))
            {
                jd = jd["data"];
                isPhone = jd.TryGetBool("isPhone");
            }
        }
        catch (Exception e)
        {
            LogUtils.LogError(e.Message);
        }

        // A parse failure leaves isPhone false, which sends the user to the bind-phone form
        // instead of logging in.
        if (isPhone)
        {
            var para = new Dictionary<string, string>();
            para.Add("wx_openid", wxOpenId);
            para.Add("nickname", _nick);
            para.Add("avatar", _avatar);
            para.Add("wx_unionid", wxUnionId);
            para.Add("device", ChannelUtils.GetPlatformString());
            para.Add("version", ConstantUtils.Version);
            var finalpara = AddExtraParams(para);
            MiscUtils.LogDictionary(finalpara);
            WWWForm param = NetworkUtils.GetParamSrc(finalpara);
            Utils.NetworkUtils.SendHttpPostRequest(ServerUrl + "user/login", param,LoginCallback,true);
        }
        else
        {
            // The bind form calls Login_after_bind once a phone number and code have been entered.
            UIGF.UIManager.Instance.OpenUiForm<WXBindPhoneUI>().SetProperties(Login_after_bind);
        }
    }
    
    /// <summary>
    /// 微信登录后运营SDK
    /// </summary>
    void Login_after_bind()
    {
        ThirdPartySdkManager.Instance.UmengCollect(Anlytics.link_phone);
        
        
        // Gets the bind form so its verification code can be sent, together with the phone number
        // stored on UserInfoModel, in the login request.
        var bind = UIGF.UIManager.Instance.OpenUiForm<WXBindPhoneUI>();
        var para = new Dictionary<string, string>();
        para.Add("wx_openid", wxOpenId);
        para.Add("nickname", _nick);
        para.Add("avatar", _avatar);
        para.Add("wx_unionid", wxUnionId);
        para.Add("phone", UserInfoModel.Instance.Phone);
        para.Add("code", bind._code);
        para.Add("device", ChannelUtils.GetPlatformString());
        para.Add("version", ConstantUtils.Version);
        
        WWWForm param = NetworkUtils.GetParamSrc(AddExtraParams(para));
        NetworkUtils.SendHttpPostRequest(ServerUrl + "user/login", param,LoginCallback,true);
    }
    
    void PhoneLoginClick(GameObject go)
    {
        if (!CheckOnReadContract())
        {
            return;
        }
        // The phone form gets LoginCallback directly, so a phone login ends in the same result
        // handling as the other methods.
        UIGF.UIManager.Instance.OpenUiForm<BindPhoneUIs>().SetProperties(1,LoginCallback);
    }

    void PrivacyClick(GameObject go)
    {
        // Argument 1 opens the privacy policy and 0 opens the user agreement (ContractClick).
        UIGF.UIManager.Instance.OpenUiForm<ContractUIs>().SetProperties(1);
    }

    void ContractClick(GameObject go)
    {
        UIGF.UIManager.Instance.OpenUiForm<ContractUIs>().SetProperties(0);
    }


    void OtherClick(GameObject go)
    {
        // Shows the alternative login methods hidden by StartLogin and hides this button itself.
        _btnQQLogin.SetActive(true);
        _btnLoginGuest.SetActive(true);
        _btnLoginPhone.SetActive(true);
        _btnOther.SetActive(false);
    }

  //登录的时候进行userInfo的检查
    private void LoginCallback(UnityWebRequest uwr)
    {
        // Closes the bind form first, since a WeChat bind login may have left it open, whatever
        // the response turns out to be.
        UIGF.UIManager.Instance.CloseUiForm<WXBindPhoneUI>();
        var result = uwr.downloadHandler.text;
        try
        {
            var jd = JsonMapper.ToObject(result);
            // Code "10000" is checked before the normal validation and shows the tip panel, whose
            // only button quits the application.
            if (jd.TryGetString("code", "") == "10000")
            {
                _TipPanel.SetActive(true);
            }
            else if (NetworkUtils.ValidateResponse(ref jd))
            {
                jd = jd["data"];
                UserInfoModel.Instance.UserId = jd.TryGetString("uid","");
                UserInfoModel.Instance.OfflineEarning = jd.TryGetBigNumber("offlineEarning");
                UserInfoModel.Instance.ActivityRewardDiamond = jd.TryGetInt("reward");
                UserInfoModel.Instance.KFQQ = jd.TryGetString("qq");
                var para = new Dictionary<string, string>();
                para.Add("uid", UserInfoModel.Instance.UserId);
                para.Add("version", ConstantUtils.Version);
                para.Add("device", ChannelUtils.GetPlatformString());
                WWWForm param = NetworkUtils.GetParamSrc(para);
                // The user info request goes out before the session is saved. Saving the session
                // only after this success means auto-login never reuses a rejected uid.
                NetworkUtils.SendHttpPostRequest( ServerUrl+"user/getUserInfo", param,GetUserInfoCallback,true);
                //登录成功时保存UID
                PlayDataManager.StayLogin = true;
                PlayDataManager.UserId = UserInfoModel.Instance.UserId;
            }
        }
        catch (Exception e)
        {
            LogUtils.LogError(e.Message);
        }
        
    }

    /// <summary>
    /// 检查config表的version号码
    /// </summary>
    private void RequestCheckConfVersion()
    {
        var para = new Dictionary<string, string>();
        WWWForm param = NetworkUtils.GetParamSrc(para);
        NetworkUtils.SendHttpPostRequest(ServerUrl+"user/resVersion", param,ConfCallback,true);
    }
    
    //检查config表的version返回  与本地保存的比对，确认config表是否需要刷新 
    private void ConfCallback(UnityWebRequest uwr)
    {
        var result = uwr.downloadHandler.text;
        try
        {
            var jd = JsonMapper.ToObject(result);
            if (NetworkUtils.ValidateResponse(ref jd))
            {
                jd = jd["data"];
                // A different (or never saved) version triggers a full config download. A match
                // skips the download and goes straight to login at 100.
                if (PlayDataManager.ConfigVer != jd.TryGetString("ver"))
                {
                    RequestConfigUrl();
                    // Stored here and copied into PlayDataManager.ConfigVer by DownloadConfig only
                    // once every file has arrived.
                    UserInfoModel.Instance.ConfigVersion =jd.TryGetString("ver");
                }
                else
                {
                    _sldLoading.value = 100f;
                    StartCoroutine(StartLogin());
                }
            }
        }
        catch (Exception e)
        {
            LogUtils.LogError(e.Message);
        }  
    }

    private void GetUserInfoCallback(UnityWebRequest uwr)
    {
        var result = uwr.downloadHandler.text;
        try
        {
            var jd = JsonMapper.ToObject(result);
            if (NetworkUtils.ValidateResponse(ref jd))
            {
                jd = jd["data"];
                // Hands the data object to UserInfoModel by ref, then opens the main UI.
                UserInfoModel.Instance.LoginSuccess(ref jd);
                UIGF.UIManager.Instance.OpenUiForm<MainUIs>();
            }
        }
        catch (Exception e)
        {
            LogUtils.LogError(e.Message);
        }
        
        //学徒推荐人信息
        NetworkUtils.SendHttpPostRequest( ServerUrl+"pupil/pop", NetworkUtils.GetParamSrc("uid", UserInfoModel.Instance.UserId),ApprienceInfoCallback,true);
      
        NetworkUtils.SendHttpPostRequest( ServerUrl+"Synchro/firstGet",NetworkUtils.GetParamSrc("uid",UserInfoModel.Instance.UserId), WhaleUpgradeCall,true);
       
    }
    
    /// <summary>
    /// 巨鲸登录后弹窗
    /// </summary>
    /// <param name="uwr"></param>
    private void WhaleUpgradeCall(UnityWebRequest uwr)
    {
        UserInfoModel userInfo = UserInfoModel.Instance;
        string result = uwr.downloadHandler.text;
        try
        {
            var jd = JsonMapper.ToObject(result);
            if (NetworkUtils.ValidateResponse(ref jd))
            {
                jd = jd["data"];
                //status 状态 0未完结 1已完结
                int status = jd.TryGetInt("status");
                string successContent = jd.TryGetString("success_copywrit", "");
                string rewardContent = jd.TryGetString("reward_copywrit", "");
                userInfo.TodayBTC = jd.TryGetFloat("reward_profit_copywrit", 0);

                if (status == 1)
                {
                    UIGF.UIManager.Instance.OpenUiForm<WhaleUpUI>().SetContent(successContent, rewardContent);
                }
            }
        }
        catch (Exception e)
        {
            LogUtils.LogError(e.Message);
        }
    }
    
    private void ApprienceInfoCallback(UnityWebRequest uwr)
    {
        UserInfoModel userInfo = UserInfoModel.Instance;
        string result = uwr.downloadHandler.text;
        result.Replace(":null",":\"\"");
        Debug.Log(result);
        try
        {
            var jd = JsonMapper.ToObject(result);
            if (NetworkUtils.ValidateResponse(ref jd))
            {
                jd = jd["data"];
                userInfo.ContentApp1 = jd.TryGetString(
                    "content", "");
                userInfo.YestReward = jd.TryGetIntInFalse(
                    "yesterday",
                    0);
                // Switches to the nested "upper" object, so the next fields come from that object
                // rather than the top level of "data".
                jd = jd["upper"];
                userInfo.YestdMaxUserName = jd.TryGetString("username", "");
                userInfo.YestMaxCount =
                    jd.TryGetInt("diamond", 0);
                ThirdPartySdkManager.Set48Notification(userInfo.YestMaxCount);
               
            }
        }
        catch (Exception e)
        {
            LogUtils.LogError(e.Message);
        }
        
        // The start screen removes itself here. The notification coroutine is started on
        // ApplicationController because Unity stops coroutines owned by a destroyed GameObject.
        Destroy(gameObject);
        ApplicationController.Instance.StartCoroutine(SetLocalNotification());
    }

    IEnumerator SetLocalNotification()
    {
        // Waits 2 seconds, then schedules four notifications at 8, 12 and (twice) 24 hours from
        // now, each moved out of the late-night window.
        yield return WaitforUtils.WaitForSeconds(2f);
        var date = DateTime.Now.AddHours(8);
        // A time at 22:00 or later moves forward 11 hours, e.g. 23:15 becomes 10:15 the next day.
        // A time at 09:xx or earlier moves to hour 9 with its minutes kept, e.g. 03:40 becomes
        // 09:40.
        if (date.Hour >= 22)
        {
            date = date.AddHours(11);
        }
        else if (date.Hour <= 9)
        {
            date = date.AddHours(9 - date.Hour);
        }
        var notification = new AndroidNotification();
        notification.Title = "巨鲸传说";
        notification.Text = "主人，您的养鱼场离线收益已满，快去收取吧！";
        notification.FireTime = date;
        AndroidNotificationCenter.SendNotification(notification, "AAAA");    

        var date1 = DateTime.Now.AddHours(12);
        if (date1.Hour >= 22)
        {
            date1 = date1.AddHours(11);
        }
        else if (date1.Hour <= 9)
        {
            date1 = date1.AddHours(9 - date1.Hour);
        }
        var notification1 = new AndroidNotification();
        notification1.Title = "巨鲸传说";
        // Random.Range with int bounds excludes the upper bound, so num is 0, 1 or 2 and each of
        // the three texts is possible.
        var num = Random.Range(0, 3);
        if (num == 0)
        {
            notification1.Text = "主人，您的养鱼场有垃圾需求清理，鱼儿游得好累啊！";
        }
        else if( num == 1)
        {
            notification1.Text = "主人，您的鱼儿饿坏了，快去喂喂它们吧！";
        }
        else
        {
            notification1.Text = "主人，您的鱼塘需要补水了，鱼儿快要窒息了！";
        }

        notification1.FireTime = date1;
        AndroidNotificationCenter.SendNotification(notification1, "AAAA");   

        var date2 = DateTime.Now.AddHours(24);
        if (date2.Hour >= 22)
        {
            date2 = date2.AddHours(11);
        }
        else if (date2.Hour <= 9)
        {
            date2 = date2.AddHours(9 - date2.Hour);
        }
        var notification2 = new AndroidNotification();
        notification2.Title = "巨鲸传说";
        notification2.Text = "您的鱼儿又为您赚取了一个红包，快去提现吧！";
        notification2.FireTime = date2;
        AndroidNotificationCenter.SendNotification(notification2, "AAAA");   
        
        var date3 = DateTime.Now.AddHours(24);
        if (date3.Hour >= 22)
        {
            date3 = date3.AddHours(11);
        }
        else if (date3.Hour <= 9)
        {
            date3 = date3.AddHours(9 - date3.Hour);
        }
        var notification3 = new AndroidNotification();
        notification3.Title = "巨鲸传说";
        // The count is divided by 10000 and rounded to two places, e.g. 123456 becomes 12.35 in
        // the message.
        var money =Math.Round(UserInfoModel.Instance.YestMaxCount/10000d,2);
        notification3.Text = StringUtils.Format("昨天有人收徒分红了{0}元，快来收徒赚钱吧！",money);
        notification3.FireTime = date3;
        AndroidNotificationCenter.SendNotification(notification3, "AAAA"); 
    }
    
    /// <summary>
    /// 将一些手机相关参数添加到接口请求中去
    /// </summary>
    /// <param name="para"></param>
    /// <returns></returns>
    public static Dictionary<string, string> AddExtraParams(Dictionary<string, string> para)
    {
        // Changes and returns the same dictionary. Dictionary.Add throws on duplicate keys, so
        // callers must not already hold "source", "device_version", "phone_brand" or
        // "app_version". Only "device" is checked before it is added.
        if (!para.ContainsKey("device"))
        {
            para.Add("device", ChannelUtils.GetPlatformString());
        }

        para.Add("source",ApplicationController.channel.ToString());
        para.Add("device_version", SystemInfo.operatingSystem);
        para.Add("phone_brand", SystemInfo.deviceModel);
        para.Add("app_version", ConstantUtils.Version);
        return para;
    }
    
   
    
    void ReadToggle(bool isRead)
    {

    }

    void OnDestroy()
    {
    }

    void Trash()
    {
        for (int sld = 0; sld < 10; sld++)
        {
        }
    }
}
