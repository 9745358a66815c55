/*
 * Bootstraps the game scene and then runs app-wide background work for as long as it lives. Awake
 * fills the reusable heartbeat and coin request bodies and sets up Android notifications, and
 * Start initialises ads, measures the canvas and shows the start UI. StartUILoad starts SDK, asset
 * and UI setup, and ResLoadCompleted counts asset completions until CheckNet waits for
 * connectivity and tells the start UI that loading is done. Once IsStartHeart is set, Update posts
 * periodic heartbeats and coin syncs, and heartbeat replies can trigger version checks,
 * maintenance popups or notice popups. Focus changes detect long backgrounding and then either
 * reload configuration or log in again to credit offline earnings, which the player can double.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using GameLib.ProtocolGen;
using LitJson;
using Managers;
using UIGF;
using Unity.Notifications.Android;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;
using UnityEngine.UI;
using Utils;

public class ApplicationController : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake; CheckNet and UpdateConf reach the main canvas and heartbeat flag through
    /// it.
    /// </summary>
    public static ApplicationController Instance;
    public Canvas MainCanvas;
    [SerializeField] private RectTransform _mainCanvasTra;
    private CanvasScaler _canvasScaler;

    public static Channel ChannelNum;
    // 适配
    public static float MainCanvasHeight;
    public static float MainCanvasWidth;
    public static float DesignHeight;
    public static float DesignWidth;
    /// <summary>
    /// Ratio of the real canvas size to the CanvasScaler reference resolution, set once in Init; a
    /// 1080x2340 canvas with a 1080x1920 reference gives X 1.0 and Y 1.21875.
    /// </summary>
    public static float CanvasScaleX;
    public static float CanvasScaleY;

    /// <summary>
    /// Read once in Awake to switch all Unity logging on or off; changing it later has no effect
    /// here.
    /// </summary>
    public bool isDebugLog = false;

    public List<AssetReference> LstAssetPathes;
    public AssetReference BundleRootJsonConfig;
    /// <summary>
    /// Number of ResLoadCompleted calls expected before loading counts as finished; each call
    /// decrements it.
    /// </summary>
    private int _resCount = 5;
    /// <summary>
    /// Seconds of frame time between saves of the last-online timestamp in Update.
    /// </summary>
    private const int MAX_t = 180;
    private float _t;
    private float _heartT;
    private float _coinT;
    /// <summary>
    /// Heartbeat and coin sync periods in seconds; UpdateUserId replaces both with its interval
    /// when that exceeds 5.
    /// </summary>
    private float _heartInterval = 20;
    private float _coinInterval = 20;

    private StartUIs startUI;
    /// <summary>
    /// Gates the heartbeat and coin timers in Update and the re-login in TempOffline; UpdateConf
    /// clears it.
    /// </summary>
    public bool IsStartHeart = false;

    /// <summary>
    /// Reused request bodies: uid is set in Awake and replaced by UpdateUserId, and the coin entry
    /// is refreshed before every coin sync.
    /// </summary>
    Dictionary<string, string> coinDict = new Dictionary<string, string>();
    Dictionary<string, string> paramHeart = new Dictionary<string, string>();
    /// <summary>
    /// Time at which focus was lost, or 0 when no backgrounding is pending; see OnApplicationFocus.
    /// </summary>
    public static long timestamp;
    /// <summary>
    /// False while the medal request sent by UpdateUserId is outstanding; set true as soon as its
    /// reply arrives, even if parsing then fails.
    /// </summary>
    public static bool PmdCallback;
    public static Channel channel;

    private void Awake()
    {
        Instance = this;
        coinDict.Add("uid", UserInfoModel.Instance.UserId);
        coinDict.Add("coin", "0");
        paramHeart.Add("uid", UserInfoModel.Instance.UserId);
        paramHeart.Add("device", ChannelUtils.GetPlatformString());
        paramHeart.Add("version", ConstantUtils.Version);
        Application.targetFrameRate = 60;
        _canvasScaler = MainCanvas.GetComponent<CanvasScaler>();

        Debug.unityLogger.logEnabled = isDebugLog;
        AndroidNotificationCenter.Initialize();
        AndroidNotificationCenter.RegisterNotificationChannel(new AndroidNotificationChannel()
        {
            Id = "AAAA",
            Name = "Default Channel",
            Importance = Importance.High,
            Description = "Generic notifications",
        });
        // Clears any notifications already scheduled or shown each time the controller wakes.
        AndroidNotificationCenter.CancelAllNotifications();

        // Stores the install channel only once, so later launches keep the first value.
        if (!PlayerPrefs.HasKey("Channels"))
        {
            PlayerPrefs.SetString("Channels", ChannelUtils.GetChannel());
        }

        channel = PlayDataManager.Channel;
    }

    void Start()
    {
        ADManager.Instance.Init();
        ADManager.Instance.SetAdRect(0, 0, Screen.width, Screen.height, false);
        Init();
    }

    private void Init()
    {
        MainCanvasHeight = _mainCanvasTra.rect.height;
        MainCanvasWidth = _mainCanvasTra.rect.width;
        DesignWidth = _canvasScaler.referenceResolution.x;
        DesignHeight = _canvasScaler.referenceResolution.y;
        CanvasScaleX = MainCanvasWidth / DesignWidth;
        CanvasScaleY = MainCanvasHeight / DesignHeight;
        // ShowStartUI has to run first because StartUICheckVersion calls into the startUI it
        // creates.
        ShowStartUI();
        StartUICheckVersion();
    }
    public void StartUILoad()
    {
        ADManager.Instance.RequestPermission();
        ThirdPartySdkManager.Instance.InitUmeng();
        AssetManager.Instance.Init();
        // From here on, each resource completion that AssetManager reports advances the loading
        // bar through ResLoadCompleted.
        AssetManager.Instance.ResourcesInitCompleted = ResLoadCompleted;
        UIManager.Instance.Init();
        NetworkUtils.SendHttpPostRequest(NetConstant.CS_Activity, NetworkUtils.GetParamSrc("uid", UserInfoModel.Instance.UserId), ActivityCallback, false);
        ThirdPartySdkManager.Instance.UmengCollect(Anlytics.loading);

        // The key only marks that a first launch happened and its value is never read here, so
        // music and sound are forced on only once per install.
        if (!PlayerPrefs.HasKey("firststart"))
        {
            PlayerPrefs.SetInt("firststart", 0);
            FirstStartUP();
        }

        DayFirstLogin();

    }
    public void UpdateUserId(string uid, int interval)
    {
        coinDict["uid"] = uid;
        paramHeart["uid"] = uid;
        // Intervals of 5 or less fall back to 20 seconds: 3 gives 20 and 10 gives 10.
        _heartInterval = interval > 5 ? interval : 20;
        _coinInterval = interval > 5 ? interval : 20;
        // Sends one heartbeat at once instead of waiting for the first Update interval; a failed
        // request goes to CoinCallback, which ignores it.
        NetworkUtils.SendHttpPostRequest("https://api.game.example/api/user/heart", NetworkUtils.GetParamSrc(paramHeart), HeartCallback, isPrevent: false, requestFailCallback: CoinCallback);
        // Cleared before the medal request so other code can tell when its reply has come back.
        PmdCallback = false;
        NetworkUtils.SendHttpPostRequest("https://api.game.example/api/user/medal", NetworkUtils.GetParamSrc("uid", UserInfoModel.Instance.UserId), PMDRequestCallback, isPrevent: true);
    }
    void PMDRequestCallback(UnityWebRequest uwr)
    {
        string src = uwr.downloadHandler.text;
        // Set before parsing so that a malformed reply still counts as answered.
        PmdCallback = true;
        try
        {
            JsonData ret = JsonMapper.ToObject(src);
            if (NetworkUtils.ValidateResponse(ref ret))
            {
                ret = ret["data"];
                // The announcement texts are replaced only when status is true, otherwise earlier
                // values stay; a non-empty PMDText later suppresses notice popups in
                // HeartCallback.
                if (ret.TryGetBool("status"))
                {
                    AnnounceUI.GiftTitle = ret.TryGetString("title");
                    AnnounceUI.GiftContent = ret.TryGetString("gift_desc");
                    AnnounceUI.PMDText = ret.TryGetString("horse_race_lamp_desc");
                }
            }

        }
        catch (Exception e)
        {
            LogUtils.LogError(e.Message);
        }
    }

    void ActivityCallback(UnityWebRequest uwr)
    {
        string src = uwr.downloadHandler.text;
        try
        {
            JsonData ret = JsonMapper.ToObject(src);
            if (NetworkUtils.ValidateResponse(ref ret))
            {
                ret = ret["data"];
                // Share settings sit under data.register; any exception while reading them is
                // logged by the catch below and nothing is set.
                ret = ret["register"];
                string shareImgUrl = ret.TryGetString("shareImgUrl");
                string shareBtnImgUrl = ret.TryGetString("shareBtnImgUrl");
                UserInfoModel.IsOpenActivity = ret.TryGetInt("isOpen")==1;

                // Both images download in parallel coroutines on this component, and each sprite
                // is assigned when its own download finishes, in either order.
                StartCoroutine(NetworkUtils.DownloadImage(shareImgUrl, (spr)=> {
                        Debug.LogError("下好了");
                        UserInfoModel.Instance.ActivityBg = spr;
                    }));
                StartCoroutine(NetworkUtils.DownloadImage(shareBtnImgUrl, (spr) => {
                    UserInfoModel.Instance.ActivityBtn = spr;
                }));
            }
        }
        catch (Exception e)
        {
            LogUtils.LogError(e.Message);
        }
    }
    void StartUICheckVersion()
    {
        startUI.CheckClientVersion();
    }
    void DayFirstLogin()
    {
        // When PlayDataManager reports a first login, the apprentice prompt flag is cleared.
        if (PlayDataManager.FirstLogin)
        {
            PlayDataManager.IsShowApprentice = false;
        }
    }
    void FirstStartUP()
    {
        AudioInit();
    }
    void AudioInit()
    {
        AudioManager.Instance.IsMusicOn = true;
        AudioManager.Instance.IsSoundOn = true;
    }
    void ShowStartUI()
    {
        // The instance is kept in startUI for later progress, version-check and completion calls.
        var startUIPrefab = Resources.Load<StartUIs>("StartUI");
        startUI = Instantiate(startUIPrefab, MainCanvas.transform);
    }
    void ResLoadCompleted()
    {
        // With _resCount starting at 5 and 16 added per call, five completions raise the progress
        // by 80 and then start CheckNet.
        _resCount--;
        startUI.AddLoadingProgress(16);
        if (_resCount <= 0)
        {
            StartCoroutine(CheckNet());
        }
    }
    IEnumerator CheckNet()
    {
        yield return WaitforUtils.WaitForSeconds(0.5f);
        GameObject LoadingObj = null;
        if (!NetworkUtils.IsNetworkConnecting())
        {
            TipsManager.Instance.OpenTips("应用需要联网，请检查您的网络环境");
            var LoadingObjPrefab = Resources.Load<GameObject>("loading");
            LoadingObj = GameObject.Instantiate(LoadingObjPrefab, Instance.MainCanvas.transform);
            LoadingObj.transform.GetChild(0).DORotate(new Vector3(0, 0, -360 * 2), 1f, RotateMode.FastBeyond360).SetLoops(-1);
            LoadingObj.transform.SetAsLastSibling();
            LoadingObj.SetActive(true);
        }
        // Polls once per frame until the network reports a connection, so loading never completes
        // while offline.
        while ((!NetworkUtils.IsNetworkConnecting()))
            yield return null;
        if (LoadingObj != null)
        {
            // The endless rotation tween is killed before the object is destroyed so that it does
            // not outlive its target.
            LoadingObj.transform.GetChild(0).DOKill();
            Destroy(LoadingObj);
        }

        startUI.LoadComplete();
    }

    public void OpenMainGameUI()
    {
        UIManager.Instance.OpenUiForm<MainUIs>();
    }

    public void Update()
    {
        // Runs every frame whatever IsStartHeart is; every 180 seconds of frame time, the current
        // timestamp is saved as the last online time.
        _t += Time.deltaTime;
        if (_t >= MAX_t)
        {
            _t = 0;
            PlayDataManager.LastOnlineTimeStamp = DateUtils.GetCurTimeStamp().ToString();
        }
        // Heartbeat and coin sync keep separate timers, and each resets to 0 when it fires, so
        // with 20 seconds a post goes out on the first frame at or past 20 s and the overshoot is
        // dropped.
        if (IsStartHeart)
        {
            _heartT += Time.deltaTime;
            if (_heartT >= _heartInterval)
            {
                _heartT = 0;
                NetworkUtils.SendHttpPostRequest("https://api.game.example/api/user/heart", NetworkUtils.GetParamSrc(paramHeart), HeartCallback, isPrevent: false);
            }
        }
        if (IsStartHeart)
        {
            _coinT += Time.deltaTime;
            if (_coinT >= _coinInterval)
            {
                _coinT = 0;
                // The current coin total is copied in just before each sync, so the body carries
                // the latest value.
                coinDict["coin"] = UserInfoModel.Instance.CurCoins;
                NetworkUtils.SendHttpPostRequest("https://api.game.example/api/user/updateCoin", NetworkUtils.GetParamSrc(coinDict), CoinCallback, isPrevent: false);
            }
        }
    }
    /// <summary>
    /// Replies to coin syncs, and the failure of the first heartbeat, are ignored.
    /// </summary>
    public void CoinCallback(UnityWebRequest uwr)
    {
    }
    public void HeartCallback(UnityWebRequest uwr)
    {
        string src = uwr.downloadHandler.text;
        try
        {
            JsonData ret = JsonMapper.ToObject(src);
            if (NetworkUtils.ValidateResponse(ref ret))
            {
                ret = ret["data"];
                // Any heartbeat reply can ask for a client version check.
                if (ret.TryGetBool("isUpdate"))
                {
                    CheckClientVersion();
                }

                // Maintenance (drop) takes priority, and notices are considered only when no drop
                // is active.
                if (ret["drop"].TryGetBool("isDrop"))
                {
                    // Comparing with the last shown text keeps the same message from reopening on
                    // every heartbeat, while a new text opens the popup again.
                    if (AnnounceUI.DropText != ret["drop"].TryGetString("content"))
                    {
                        var ui = UIManager.Instance.OpenUiForm<AnnounceUI>();
                        AnnounceUI.DropText = ret["drop"].TryGetString("content");
                        ui.SetProperties(AnnounceStatu.Maintain, AnnounceUI.DropText, ret["drop"].TryGetString("title"));
                    }
                }
                else
                {
                    // Notices are also skipped while a marquee text from the medal reply is set.
                    if (ret["notice"].TryGetBool("isNotice") && string.IsNullOrEmpty(AnnounceUI.PMDText))
                    {
                        if (AnnounceUI.AnnounceText != ret["notice"].TryGetString("content"))
                        {
                            var ui = UIManager.Instance.OpenUiForm<AnnounceUI>();
                            AnnounceUI.AnnounceText = ret["notice"].TryGetString("content");
                            ui.SetProperties(AnnounceStatu.Announce, AnnounceUI.AnnounceText, ret["notice"].TryGetString("title"), ret["notice"].TryGetInt("closeTime"));
                        }
                    }
                }

            }
        }
        catch (Exception e)
        {
            LogUtils.LogError(e.Message);
        }
    }



    /// <summary>
    /// Posts a fresh body holding device and version, and VersionCheckResult handles the reply;
    /// HeartCallback calls this whenever the server asks.
    /// </summary>
    public void CheckClientVersion()
    {
        Dictionary<string, string> paramObj = new Dictionary<string, string>();
        paramObj.Add("device", ChannelUtils.GetPlatformString());
        paramObj.Add("version", ConstantUtils.Version);
        NetworkUtils.SendHttpPostRequest("https://api.game.example/api/user/version", NetworkUtils.GetParamSrc(paramObj), VersionCheckResult, isPrevent: true);
    }

    void VersionCheckResult(UnityWebRequest uwr)
    {
        try
        {
            JsonData ret = JsonMapper.ToObject(uwr.downloadHandler.text);
            if (NetworkUtils.ValidateResponse(ref ret))
            {
                ret = ret["data"];
                int isUpdate = ret.TryGetInt("update");
                string updateURL = ret.TryGetString("url");
                string updatecontent = ret.TryGetString("content");
                int isCheck = ret.TryGetInt("isCheck", 1);
                // The splash switches are stored before the update decision, so they apply
                // whatever update value comes back; OnApplicationFocus reads the Android one.
                UserInfoModel.IOSSplash = ret.TryGetBool("iOSOpenScreenSwitch");
                UserInfoModel.AndroidSplash = ret.TryGetBool("androidOpenScreenSwitch");
                // IsInCheck is true exactly when isCheck equals 1.
                if (isCheck == 1)
                {
                    UserInfoModel.IsInCheck = true;
                }
                else
                {
                    UserInfoModel.IsInCheck = false;
                }

                //强更
                bool isforce = ret.TryGetBool("force");
                string netversion = ret.TryGetString("version");
                string h5url = ret.TryGetString("h5Url");

                // An update value of 1 ends handling, 2 offers an update, and any other value
                // falls through without showing UI.
                if (isUpdate == 1)
                {
                    return;
                }
                else if (isUpdate == 2)
                {
                    // A forced update always opens the dialog, while an optional one is skipped
                    // once UpdateUIs.IsClickNext is set.
                    if (isforce)
                    {
                        UIManager.Instance.OpenUiForm<UpdateUIs>().SetProperties(isforce, updateURL, updatecontent, null, netversion, h5url);
                    }
                    else
                    {
                        if (!UpdateUIs.IsClickNext)
                        {
                            UIManager.Instance.OpenUiForm<UpdateUIs>().SetProperties(isforce, updateURL, updatecontent, null, netversion, h5url);
                        }
                    }
                }
            }
        }
        catch (Exception e)
        {
            LogUtils.LogError(e.Message);
        }
    }

    public void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            // Elapsed time is measured in GetCurTimeStamp units: focus lost at 1000 and regained
            // at 1100 gives 100, which is over 70, so the splash ad or config check runs; regained
            // at 1050 it gives 50 and nothing happens.
            if (timestamp > 0)
            {
                long d = DateUtils.GetCurTimeStamp() - timestamp;
                if (d > 70)
                {
                    if (UserInfoModel.AndroidSplash)
                    {
                        // RequestCheckConfVersion is handed to LoadSplashAD as its callback rather
                        // than called directly.
                        ADManager.Instance.LoadSplashAD(RequestCheckConfVersion);
                    }
                    else
                    {
                        RequestCheckConfVersion();
                    }
                    // Reset only after acting, so another focus gain without a new loss does not
                    // fire again; a short absence leaves the value until the next loss overwrites
                    // it.
                    timestamp = 0;
                }
            }
        }
        else
        {
            timestamp = DateUtils.GetCurTimeStamp();
        }
    }
    void RequestCheckConfVersion()
    {
        // Sends an empty body; a failed request falls back to TempOffline, the same as an
        // unchanged version.
        NetworkUtils.SendHttpPostRequest("https://api.game.example/api/user/resVersion", NetworkUtils.GetParamSrc(new Dictionary<string, string>()), ConfCallback, isPrevent: true, requestFailCallback: (_)=>
        {
            TempOffline();
        });
    }

    void ConfCallback(UnityWebRequest uwr)
    {
        string src = uwr.downloadHandler.text;
        string ver = string.Empty;
        try
        {
            JsonData ret = JsonMapper.ToObject(src);
            if (NetworkUtils.ValidateResponse(ref ret))
            {
                ret = ret["data"];
                ver = ret.TryGetString("ver");
            }
        }
        catch (Exception e)
        {
            LogUtils.LogError(e.Message);
        }

        // A non-empty version that differs from the stored one reloads configuration, while an
        // unchanged, empty or unparseable reply leads to TempOffline instead.
        if (!string.IsNullOrEmpty(ver) && ver != PlayDataManager.ConfigVer)
        {
            UpdateConf();
            UserInfoModel.Instance.ConfigVersion = ver;
        }
        else
        {
            TempOffline();
        }
    }
    void UpdateConf()
    {

        // Stops heartbeats, logs out, puts a new start UI on the canvas to fetch the config, then
        // closes the open UI forms.
        Instance.IsStartHeart = false;
        UserInfoModel.Instance.ExitLogin();
        StartUIs startUI1 = Instantiate(Resources.Load<StartUIs>("StartUI"), Instance.MainCanvas.transform);
        startUI1.RequestConfigUrl();
        UIManager.Instance.CloseAll();
    }

    void TempOffline()
    {
        // Re-login applies only to a session whose heartbeat is running and which has a user id.
        if (IsStartHeart && !string.IsNullOrEmpty(UserInfoModel.Instance.UserId))
        {
            // IsInHonor skips one re-login and is cleared either way, so only the next resume
            // after it is set is affected.
            if (!RedEnvelopUIs.IsInHonor)
            {
                Dictionary<string, string> paramObj = new Dictionary<string, string>();
                paramObj.Add("uid", UserInfoModel.Instance.UserId);
                paramObj = StartUIs.AddExtraParams(paramObj);
                NetworkUtils.SendHttpPostRequest("https://api.game.example/api/user/login", NetworkUtils.GetParamSrc(paramObj), LoginCallback, isPrevent: true);
            }
            RedEnvelopUIs.IsInHonor = false;
        }

    }
    void LoginCallback(UnityWebRequest uwr)
    {
        JsonData ret = JsonMapper.ToObject(uwr.downloadHandler.text);
        if (NetworkUtils.ValidateResponse(ref ret))
        {
            ret = ret["data"];
            // Offline earnings are credited at once and also remembered, so that OfflineDouble can
            // pay the same amount again.
            ComputeStringInt offlineEarning = ret.TryGetBigNumber("offlineEarning");
            if (offlineEarning > 0)
            {
                var userInfo = UserInfoModel.Instance;
                RewardGetUI2s rewardGet = UIManager.Instance.OpenUiForm<RewardGetUI2s>();
                rewardGet.SetUIProperties(RewardUIType.OffLine_Coin, offlineEarning, UserInfoModel.Instance.CurDiamonds, true, OfflineDouble);
                userInfo.AddCoins(offlineEarning);
                userInfo.OfflineEarning = offlineEarning;

            }
        }
    }

    /// <summary>
    /// Callback from the reward form: declining clears the remembered amount, and accepting posts
    /// the doubling request.
    /// </summary>
    void OfflineDouble(bool isDouble)
    {
        if (isDouble)
        {
            NetworkUtils.SendHttpPostRequest("https://api.game.example/api/coin/offlineEarning", NetworkUtils.GetParamSrc("uid", UserInfoModel.Instance.UserId), OfflineDoubleCall, isPrevent: true);

        }
        else
        {
            UserInfoModel.Instance.OfflineEarning = 0;
        }
    }

    void OfflineDoubleCall(UnityWebRequest uwr)
    {
        JsonData ret = JsonMapper.ToObject(uwr.downloadHandler.text);
        if (NetworkUtils.ValidateResponse(ref ret))
        {
            TipsManager.Instance.OpenTips("已获得翻倍奖励");
            // Adds the stored amount a second time, and only on a valid reply, so 500 offline
            // coins become 1000 in total.
            UserInfoModel.Instance.AddCoins(UserInfoModel.Instance.OfflineEarning);
            UserInfoModel.Instance.OfflineEarning = 0;
        }

        // Task status is checked again whether or not the doubling succeeded.
        TaskUIs.CheckTaskStatus();

    }
}
