/*
 * Drives reward-video, splash, banner, express, full-screen and floating ads through a native
 * Android ad object, calling the Java methods named by the string constants below. Init must run
 * first: it gets the native object, initializes the SDKs and asks the server which reward
 * platforms are enabled, which fills _dictPlayed. ShowVideoAd either shows a cached video or calls
 * RequestVideoAD with auto-play, which starts a timeout coroutine. The string-argument Receive and
 * on...Event handlers take status codes, show the loaded video, fire the stored callback and start
 * a cooldown. A platform whose load times out is marked played, and the next unplayed one is
 * tried.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.Networking;
using Utils;


/// <summary>
/// 广告管理器
/// </summary>
public class ADManager : MonoBehaviour
{
    private static ADManager instance;
    /// <summary>
    /// On first access this creates a GameObject named after the type, adds this component and
    /// keeps the object across scene loads. Init later passes that object's name to the native
    /// side.
    /// </summary>
    public static ADManager Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject _ADManager = new GameObject();
                instance = _ADManager.AddComponent<ADManager>();
                _ADManager.name = instance.GetType().ToString();
                DontDestroyOnLoad(_ADManager);
            }
            return instance;
        }
    }

    /// <summary>
    /// Android 对象
    /// </summary>
    private AndroidJavaObject nbObj;


    /// <summary>
    /// 类名
    /// </summary>
    const string ADManagerClassName = "com.telveto.jujing.AdManager";

    /// <summary>
    /// 请求权限方法名
    /// </summary>
    const string RequestPermMN = "RequestPermission";

    /// <summary>
    /// 初始化方法名
    /// </summary>
    const string InitMN = "InitTTAdSdk";

    /// <summary>
    /// 加载视频方法名
    /// </summary>
    const string RequestVDMN = "LoadRewardVideo";

    /// <summary>
    /// 展示视频方法名
    /// </summary>
    const string ShowVDMN = "ShowRewardVideo";

    /// <summary>
    /// 加载插屏广告
    /// </summary>
    const string LoadExpADMN = "LoadIntAd";

    /// <summary>
    /// 设置插屏广告位置
    /// </summary>
    const string SetExpMN = "SetExpRect";

    /// <summary>
    /// 关闭插屏广告
    /// </summary>
    const string CloseExpMN = "CloseExpAD";

    /// <summary>
    /// 加载开屏广告
    /// </summary>
    const string LoadSplashMN = "loadSplashAd";

    /// <summary>
    /// 加载横幅广告
    /// </summary>
    const string ShowBannerMN = "ShowBanner";

    /// <summary>
    /// 加载横幅广告
    /// </summary>
    const string LoadBannerMN = "loadBannerAd";

    /// <summary>
    /// 设置横幅位置
    /// </summary>
    const string SetBannerMN = "SetBannerRect";

    /// <summary>
    /// 关闭横幅广告
    /// </summary>
    const string CloseBannerMN = "CloseBanner";


    /// <summary>
    /// 初始化广点通
    /// </summary>
    const string InitGDTMN = "InitGDTAd";
    /// <summary>
    /// 请求广点通视频
    /// </summary>
    const string RequestGDTMN = "RequestGDTVideo";

    /// <summary>
    /// 展示广点通视频
    /// </summary>
    const string ShowGDTMN = "ShowGDTVideo";


    /// <summary>
    /// 加载Mintegral
    /// </summary>
    const string InitMintegralMN = "InitMintegral";

    /// <summary>
    /// 加载Mintegral视频
    /// </summary>
    const string RequestMTGVideoMN = "RequestMTGVideo";

    /// <summary>
    /// 展示Mintegral视频
    /// </summary>
    const string ShowMTGVideoMN = "ShowMTGVideo";

    /// <summary>
    /// 快手广告
    /// </summary>
    const string InitKSSDKMN = "InitKSSDK";

    const string RequestKSVideoMN = "RequestKSVideo";
    const string ShowKSVideoMN = "ShowKSVideo";


    /// <summary>
    /// Platform ids 1 to 4 are the keys of _dictPlayed. The current platform starts at 1, the same
    /// value as _PlatCSJ.
    /// </summary>
    private int _curAdPlatform = 1;
    private int _PlatCSJ = 1;
    private int _PlatGDT = 2;
    private int _PlatMTG = 3;
    private int _PlatKS = 4;

    /// <summary>
    /// Per-platform flag that is true once that platform's load has timed out in the current
    /// rotation round. The set of keys comes from the server config.
    /// </summary>
    private Dictionary<int, bool> _dictPlayed = new Dictionary<int, bool>();

    /// <summary>
    /// True while a video requested through RequestVDMN is cached and can be shown with ShowVDMN.
    /// </summary>
    private bool _csjAdLoad;

    private bool _gdtAdLoad;

    /// <summary>
    /// Static switch checked by the floating-view methods before they call native code.
    /// </summary>
    public static bool IsOpenBXM = true;
    //视频播放回调接口
    private System.Action<bool> _vdWatchCall;

    /// <summary>
    /// Continuation for the splash flow. It is invoked directly when no splash loads, or from
    /// ReceiveSplashMsg.
    /// </summary>
    private System.Action _splashOverCall;

    /// <summary>
    /// Scene of the last request, reused when ShowVideoAd has to request again.
    /// </summary>
    private VideoScene _curVideo;

    //是否是自动播放
    private bool _autoPlay;

    private int _curAdInterval;

    /// <summary>
    /// Time stamp before which ShowVideoAd refuses calls that count toward the limit. It is set
    /// from _curAdInterval after each finished or closed video.
    /// </summary>
    private long _nextVideoTime;

    //是否上传点击观看视频的log 有部分广告是双倍模式点击无视次数
    private bool _isUploadVideoLog = false;

    public void Init()
    {
        // nbObj must be assigned before InitADManager runs, because every native call in this
        // class is skipped while nbObj is null.
        nbObj = new AndroidJavaClass(ADManagerClassName).CallStatic<AndroidJavaObject>("GetInstance",
            gameObject.name);
        InitADManager();
    }

    /// <summary>
    /// 请求android权限
    /// </summary>
    public void RequestPermission()
    {
        if (nbObj != null)
            nbObj.Call(RequestPermMN);
    }

    #region CSJ 广告聚合

    /// <summary>
    /// 初始化广告聚合
    /// </summary>
    public void InitADManager()
    {
        InitMintegral();
        InitKS();
        SendGetAdType();
        // Seeds KS, CSJ and MTG as unplayed. AdTypeCallBack clears and rebuilds this set when the
        // server replies.
        _dictPlayed.Add(_PlatKS, false);
        _dictPlayed.Add(_PlatCSJ, false);
        _dictPlayed.Add(_PlatMTG, false);
    }

    private void ResetDict()
    {
        // The keys are copied into an array first so the loop does not write to the dictionary
        // while enumerating its Keys collection. The server config is then requested again.
        int[] keys = new int[_dictPlayed.Count];
        _dictPlayed.Keys.CopyTo(keys, 0);
        for (int i = 0; i < keys.Length; i++)
        {
            _dictPlayed[keys[i]] = false;
        }
        SendGetAdType();
    }

    public void SendGetAdType()
    {
        // Posts uid, device and type to the ad-config endpoint; the reply is handled by
        // AdTypeCallBack.
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("uid", UserInfoModel.Instance.UserId);
        param.Add("device", "android");
        param.Add("type", "jili");
        NetworkUtils.SendHttpPostRequest("https://api.deepsea-game.example/api/advertisement/index",
            NetworkUtils.GetParamSrc(param), AdTypeCallBack);
    }

    private void AdTypeCallBack(UnityWebRequest uwr)
    {
        // Clearing first means that a reply failing before any entry is added leaves the set
        // empty. The selection loop below then changes nothing, so _curAdPlatform keeps its last
        // value.
        _dictPlayed.Clear();
        try
        {
            JsonData json = JsonMapper.ToObject(uwr.downloadHandler.text);

            if (NetworkUtils.ValidateResponse(ref json))
            {
                // 广告渠道（今日头条：toutiao优量汇：tengxun Mintegral：Mintegral')

                JsonData jsonArray = json["data"];
                foreach (JsonData item in jsonArray)
                {
                    // Each known ad_type maps to one platform id; unknown types are skipped and a
                    // repeated type is added once. Example: data with toutiao and kuaishou gives
                    // keys 1 and 4.
                    string ad_type = item.TryGetString("ad_type");
                    if (ad_type == "toutiao")
                    {
                        if (!_dictPlayed.ContainsKey(_PlatCSJ))
                        {
                            _dictPlayed.Add(_PlatCSJ, false);
                        }
                    }
                    else if (ad_type == "tengxun")
                    {
                        if (!_dictPlayed.ContainsKey(_PlatGDT))
                        {
                            _dictPlayed.Add(_PlatGDT, false);
                        }
                    }
                    else if (ad_type == "Mintegral")
                    {
                        if (!_dictPlayed.ContainsKey(_PlatMTG))
                        {
                            _dictPlayed.Add(_PlatMTG, false);
                        }
                    }
                    else if (ad_type == "kuaishou")
                    {
                        if (!_dictPlayed.ContainsKey(_PlatKS))
                        {
                            _dictPlayed.Add(_PlatKS, false);
                        }
                    }
                }
            }
        }
        catch (System.Exception e)
        {
            LogUtils.LogError($"ADManager ErrorMsg: {e.Message}");
        }

        // Selects the first key the enumeration yields whose flag is false. All flags are false
        // right after the rebuild.
        foreach (var item in _dictPlayed.Keys)
        {
            if (!_dictPlayed[item])
            {
                _curAdPlatform = item;
                break;
            }
        }
    }

    /// <summary>
    /// 展示视频广告
    /// </summary>
    /// <param name="callback"></param>
    /// <param name="ignoreVideoTimes"></param>
    public void ShowVideoAd(System.Action<bool> callback, bool ignoreVideoTimes = false)
    {
        Debug.LogError("广告位:" + ConstantUtils.AD_DOUBLE_VDID + "  渠道：" + ChannelUtils.GetChannel());
        // The callback stays stored until a completion, error or close code invokes and clears it.
        _vdWatchCall = callback;

        //判断是否上传log
        _isUploadVideoLog = !ignoreVideoTimes;


        //普通用户忽略 如果次数不足直接返回 
        if (!ignoreVideoTimes && UserInfoModel.Instance.VideoLeftTimes <= 0)
        {
            // Only calls with ignoreVideoTimes false are limited by VideoLeftTimes. Those same
            // calls later post the watch log.
            TipsManager.Instance.OpenTips("视频次数不足，每日12点、24点重置次数");
            return;
        }


        //检测观看间隔 
        long interval = DateUtils.GetCurTimeStamp() - _nextVideoTime;
        // interval is negative while the cooldown is still running. Example: _nextVideoTime 1000
        // and now 970 give -30, so the tip reports 30. ignoreVideoTimes skips this check as well.
        if (interval < 0 && !ignoreVideoTimes)
        {
            TipsManager.Instance.OpenTips(
                StringUtils.Format("不能频繁观看哦，请{0}秒后再试", System.Math.Abs(interval)));
            return;
        }

        // With nbObj null nothing is shown and the callback just stays stored.
        if (nbObj != null)
        {
            if (_curAdPlatform == _PlatCSJ)
            {
                // A cached video is shown at once and its flag cleared. Otherwise loading opens,
                // the optional cache tip appears, and a request goes out with auto-play so the
                // video shows as soon as its load code arrives. The request reuses _curVideo from
                // the last request.
                if (_csjAdLoad)
                {
                    nbObj.Call(ShowVDMN);
                    _csjAdLoad = false;
                }
                else
                {
                    Debug.LogError("openloading   .....");
                    TipsManager.Instance.OpenLoading();
                    if (!string.IsNullOrEmpty(UserInfoModel.Instance.AdCacheTips))
                    {
                        TipsManager.Instance.OpenTips(UserInfoModel.Instance.AdCacheTips);
                    }
                    RequestVideoAD(_curVideo, true);
                }
            }
            else if (_curAdPlatform == _PlatGDT)
            {
                if (_csjAdLoad)
                {
                    nbObj.Call(ShowVDMN);
                    _csjAdLoad = false;
                }
                else
                {
                    TipsManager.Instance.OpenLoading();
                    if (!string.IsNullOrEmpty(UserInfoModel.Instance.AdCacheTips))
                    {
                        TipsManager.Instance.OpenTips(UserInfoModel.Instance.AdCacheTips);
                    }
                    RequestVideoAD(_curVideo, true);
                }
            }
            else if (_curAdPlatform == _PlatMTG)
            {
                // The MTG and KS native show calls report whether a video was ready. False falls
                // back to an auto-play request.
                if (!ShowVideo_Mintegral())
                {
                    TipsManager.Instance.OpenLoading();
                    if (!string.IsNullOrEmpty(UserInfoModel.Instance.AdCacheTips))
                    {
                        TipsManager.Instance.OpenTips(UserInfoModel.Instance.AdCacheTips);
                    }
                    RequestVideoAD(_curVideo, true);
                }
            }
            else if (_curAdPlatform == _PlatKS)
            {
                if (!ShowKSVideo())
                {
                    TipsManager.Instance.OpenLoading();
                    if (!string.IsNullOrEmpty(UserInfoModel.Instance.AdCacheTips))
                    {
                        TipsManager.Instance.OpenTips(UserInfoModel.Instance.AdCacheTips);
                    }
                    RequestVideoAD(_curVideo, true);
                }
            }
            else
            {
                // Unknown platform ids use the same native calls as CSJ.
                if (_csjAdLoad)
                {
                    nbObj.Call(ShowVDMN);
                    _csjAdLoad = false;
                }
                else
                {
                    TipsManager.Instance.OpenLoading();
                    if (!string.IsNullOrEmpty(UserInfoModel.Instance.AdCacheTips))
                    {
                        TipsManager.Instance.OpenTips(UserInfoModel.Instance.AdCacheTips);
                    }
                    RequestVideoAD(_curVideo, true);
                }
            }
        }

    }

    /// <summary>
    /// 请求视频广告
    /// </summary>
    /// <param name="IsAutoPlay">播放时打开窗口</param>
    /// <param name="vs">大盘外 双倍</param>
    public void RequestVideoAD(VideoScene vs, bool IsAutoPlay = false)
    {
        if (IsAutoPlay)
        {
            // Started by name so CloseAdLoad can stop it with StopCoroutine("CloseLoading").
            StartCoroutine("CloseLoading");
        }

        // The current platform moves to the first unplayed one, so platforms marked played by a
        // timeout are skipped. If every platform is played, the previous value stays.
        foreach (var item in _dictPlayed.Keys)
        {
            if (!_dictPlayed[item])
            {
                _curAdPlatform = item;
                break;
            }
        }

        // Cleared so a stale cache flag cannot trigger ShowVDMN before this load reports back.
        _csjAdLoad = false;
        // While true, the load handlers show the video as soon as it loads and the timeout
        // coroutine keeps waiting.
        _autoPlay = IsAutoPlay;
        _curVideo = vs;
        if (nbObj != null)
        {
            if (_curAdPlatform == _PlatCSJ)
            {
                nbObj.Call(RequestVDMN, ConstantUtils.AD_DOUBLE_VDID);
            }
            else if (_curAdPlatform == _PlatGDT)
            {
                nbObj.Call(RequestVDMN, ConstantUtils.AD_DOUBLE_VDID);
            }
            else if (_curAdPlatform == _PlatMTG)
            {
                RequestVideo_Mintegral();
            }
            else if (_curAdPlatform == _PlatKS)
            {
                RequestKSVideo();
            }
            else
            {
                nbObj.Call(RequestVDMN, ConstantUtils.AD_DOUBLE_VDID);
            }
        }
    }

    /// <summary>
    /// Waits in 0.1 s steps. Example: AdCacheTimeout 3.0 gives waitsec 30, and the loop runs while
    /// waitsec &gt;= 0, so 31 ticks, about 3.1 s. It leaves early and closes loading once _autoPlay
    /// turns false, because a video showed or CloseAdLoad ran.
    /// </summary>
    System.Collections.IEnumerator CloseLoading()
    {
        int waitsec = (int)(UserInfoModel.Instance.AdCacheTimeout * 10.0f);
        do
        {
            yield return WaitforUtils.WaitForSeconds(0.1f);
            waitsec--;
            if (!_autoPlay)
            {
                TipsManager.Instance.CloseLoading();
                yield break;
            }
        } while (waitsec >= 0);
        TipsManager.Instance.CloseLoading();

        // On timeout the current platform is marked played and the first unplayed one becomes
        // current. If one remains, the request is retried with VideoScene.Double and auto-play,
        // which starts a fresh copy of this coroutine. If none remains, the flags are reset and
        // the config is requested again.
        _dictPlayed[_curAdPlatform] = true;
        bool allPlayed = true;
        foreach (var item in _dictPlayed.Keys)
        {
            if (!_dictPlayed[item])
            {
                _curAdPlatform = item;
                allPlayed = false;
                break;
            }
        }
        if (!allPlayed)
        {
            RequestVideoAD(VideoScene.Double, true);
        }
        else
        {
            ResetDict();
            SendGetAdType();
        }
    }

    /// <summary>
    /// Clearing _autoPlay makes later load codes only cache the video. The method also closes the
    /// loading UI and stops the timeout coroutine.
    /// </summary>
    public void CloseAdLoad()
    {
        _autoPlay = false;
        TipsManager.Instance.CloseLoading();
        StopCoroutine("CloseLoading");
    }

    /// <summary>
    /// A successful load ends the rotation round: every played flag is cleared and the config is
    /// refreshed before the wait stops.
    /// </summary>
    void AdLoadComplete()
    {
        ResetDict();
        CloseAdLoad();
    }

    /// <summary>
    /// 上传视频看完的log
    /// </summary>
    public void UploadRewardVideoLog()
    {
        _csjAdLoad = false;//视频广告缓存只能使用一次
        CloseAdLoad();
        // The analytics event fires for every completed video. The server post happens only when
        // ShowVideoAd counted the watch.
        ThirdPartySdkManager.Instance.UmengCollect(Anlytics.reward_video);

        //判断是否需要主动上传
        if (!_isUploadVideoLog)
        {
            return;
        }
        NetworkUtils.SendHttpPostRequest("https://api.deepsea-game.example/api/user/ad",
            NetworkUtils.GetParamSrc("uid", UserInfoModel.Instance.UserId), GetUploadRewardCallback);
    }

    private void GetUploadRewardCallback(UnityWebRequest uwr)
    {
        try
        {
            JsonData json = JsonMapper.ToObject(uwr.downloadHandler.text);

            if (NetworkUtils.ValidateResponse(ref json))
            {
                // The server's remaining count replaces the local one.
                UserInfoModel.Instance.VideoLeftTimes = json["data"].TryGetInt("leftTimes");
            }
        }
        catch (System.Exception e)
        {
            LogUtils.LogError(e.Message);
        }
        // Task status is checked even when the reply failed to parse.
        TaskUIs.CheckTaskStatus();
    }

    public void ReceiveVideoMsg(string code)
    {
        // The code is parsed with int.Parse, so a non-numeric string throws. Codes: 1 means not
        // loaded, 2 and 3 mean loaded, 4 and 7 fail the pending callback, 5 rewards, 6 is ignored.
        // Loading closes for every parsed code.
        TipsManager.Instance.CloseLoading();
        switch (int.Parse(code))
        {
            case 1:
                _csjAdLoad = false;
                break;
            case 2:
                _csjAdLoad = true;
                if (_autoPlay && nbObj != null)
                {
                    // If a timeout already marked CSJ played, the video is only cached. The method
                    // then returns without AdLoadComplete, so the rotation keeps going.
                    if (_dictPlayed.ContainsKey(_PlatCSJ) && _dictPlayed[_PlatCSJ])
                    {
                        return;
                    }
                    else
                    {
                        _autoPlay = false;
                        nbObj.Call(ShowVDMN);
                        _csjAdLoad = false;
                    }
                }
                AdLoadComplete();
                break;
            case 3:
                _csjAdLoad = true;

                if (_autoPlay && nbObj != null)
                {
                    if (_dictPlayed.ContainsKey(_PlatCSJ) && _dictPlayed[_PlatCSJ])
                    {
                        return;
                    }
                    else
                    {
                        _autoPlay = false;
                        nbObj.Call(ShowVDMN);
                        _csjAdLoad = false;
                    }
                }
                AdLoadComplete();
                break;
            case 4:
                //视频广告出错
                _vdWatchCall?.Invoke(false);
                _vdWatchCall = null;
                break;
            case 5:
                //视频广告完成+
                _curAdInterval = UnityEngine.Random.Range(UserInfoModel.Instance.VideoValMin, UserInfoModel.Instance.VideoValMax);
                _nextVideoTime = DateUtils.GetCurTimeStamp() + _curAdInterval;
                _vdWatchCall?.Invoke(true);
                _vdWatchCall = null;
                UploadRewardVideoLog();
                break;
            case 6:
                break;
            case 7:
                _vdWatchCall?.Invoke(false);
                _vdWatchCall = null;
                break;
        }
    }
    #endregion



    #region 快手 信息流 开关屏
    /// <summary>
    /// 加载插屏
    /// </summary>
    /// <param name="scene"></param>
    public void LoadAndShowExpressAd(ExpScene scene, int width, int height)
    {
    }

    /// <summary>
    /// 设置插屏广告位置大小
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <param name="width"></param>
    /// <param name="height"></param>
    /// <param name="isup"></param>
    public void SetAdRect(int x, int y, int width, int height, bool isup = true)
    {
        if (nbObj != null)
        {
            // Forwards position, size and isup to the native object; nothing happens before Init.
            nbObj.Call(SetExpMN, x, y, width, height, isup);
        }
    }

    /// <summary>
    /// 关闭插屏广告
    /// </summary>
    public void CloseExpAD()
    {
        if (nbObj != null)
        {
            nbObj.Call(CloseExpMN);
        }
    }

    #region 开屏
    /// <summary>
    /// 加载开屏广告
    /// </summary>
    public void LoadSplashAD(System.Action action)
    {
        // The callback is stored before the checks so early exits and native codes use the same
        // one. When IsInCheck is set or AndroidSplash is off, it runs at once and nothing loads.
        _splashOverCall = action;
        if (UserInfoModel.IsInCheck)
        {
            _splashOverCall?.Invoke();
            _splashOverCall = null;
            return;
        }
        if (!UserInfoModel.AndroidSplash)
        {
            _splashOverCall?.Invoke();
            _splashOverCall = null;
            return;
        }
        if (nbObj != null)
        {
            // The splash is sized to the full screen; its outcome arrives in ReceiveSplashMsg.
            nbObj.Call(LoadSplashMN, ConstantUtils.AD_SPLASH_ID, Screen.width, Screen.height);
        }
    }

    public void ReceiveSplashMsg(string code)
    {
        // Codes 0 (load error) and 2 (closed) both close the express and banner ads and then
        // continue through the callback. Code 1 only logs, and other codes are ignored. int.Parse
        // throws on non-numeric input.
        switch (int.Parse(code))
        {
            case 0:
                LogUtils.LogError("splash ad load error");
                CloseExpAD();
                CloseBanner();
                _splashOverCall?.Invoke();
                break;
            case 1:
                LogUtils.LogError("ad loadComplete");
                break;
            case 2:
                LogUtils.LogError("ad close");
                CloseExpAD();
                CloseBanner();
                _splashOverCall?.Invoke();
                _splashOverCall = null;
                break;
        }
    }
    #endregion


    /// <summary>
    /// 加载横幅插屏
    /// </summary>
    public void LoadBanner(int width = 0)
    {
        if (nbObj != null)
        {
            nbObj.Call(LoadBannerMN, ConstantUtils.AD_BANNER_ID, 400);
        }
    }

    public void ShowBanner()
    {
        if (nbObj != null)
        {
            nbObj.Call(ShowBannerMN);
        }
    }

    /// <summary>
    /// 设置横幅广告位置大小
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <param name="width"></param>
    /// <param name="height"></param>
    public void SetBannerRect(int x, int y, int width, int height, bool isup = true)
    {
        if (nbObj != null)
        {
            nbObj.Call(SetBannerMN, x, y, width, height, isup);
        }
    }

    /// <summary>
    /// 关闭横幅广告
    /// </summary>
    public void CloseBanner()
    {
        if (nbObj != null)
        {
            nbObj.Call(CloseBannerMN);
        }
    }

    #endregion

    #region 广点通
    public void InitGDTVideo()
    {
        if (nbObj != null)
        {
            nbObj.Call(InitGDTMN, "", "");
        }
    }

    public void RequestGDTVideo()
    {
        // Stays false until ReceiveGDTMsg gets code 1.
        _gdtAdLoad = false;
        if (nbObj != null)
        {
            nbObj.Call(RequestGDTMN);
        }
    }

    public void ShowGDTVideo()
    {
        if (nbObj != null)
        {
            nbObj.Call(ShowGDTMN);
        }
    }

    public void ReceiveGDTMsg(string code)
    {
        Debug.LogError("Receive广点通 " + code);
        // Codes: 1 loaded, shown at once when auto-play is pending; 2 and 4 are load failures,
        // with a tip only while auto-play is waiting; 3 rewards with cooldown and log; 5 fails the
        // callback. Other values are ignored.
        switch (int.Parse(code))
        {
            case 1:
                _gdtAdLoad = true;
                if (_autoPlay && nbObj != null)
                {
                    _autoPlay = false;
                    ShowGDTVideo();
                    _gdtAdLoad = false;
                }
                TipsManager.Instance.CloseLoading();
                break;
            case 2:
                _gdtAdLoad = false;
                if (_autoPlay)
                {
                    TipsManager.Instance.CloseLoading();
                    TipsManager.Instance.OpenTips("广告加载失败 ，请稍后重试");
                }
                break;
            case 3:
                //视频广告完成
                _curAdInterval = UnityEngine.Random.Range(UserInfoModel.Instance.VideoValMin, UserInfoModel.Instance.VideoValMax);
                _nextVideoTime = DateUtils.GetCurTimeStamp() + _curAdInterval;
                _vdWatchCall?.Invoke(true);
                _vdWatchCall = null;
                UploadRewardVideoLog();
                break;
            case 4:
                _gdtAdLoad = false;
                if (_autoPlay)
                {
                    TipsManager.Instance.CloseLoading();
                    TipsManager.Instance.OpenTips("广告加载失败 ，请稍后重试");
                }
                break;
            case 5:
                //视频广告出错
                _vdWatchCall?.Invoke(false);
                _vdWatchCall = null;
                break;
            default:
                break;
        }
    }
    #endregion

    #region MINTEGRAL
    public void InitMintegral()
    {
        if (nbObj != null)
        {
            // The general InitMN call goes out here, with the debug-log flag, before the MTG init.
            nbObj.Call(InitMN, "YOUR_CSJ_APP_ID", "深海巨鲸", ApplicationController.Instance.isDebugLog);
            nbObj.Call(InitMintegralMN, "YOUR_MTG_APP_ID", "YOUR_MTG_APP_KEY", "YOUR_MTG_UNIT_ID");
        }
    }

    public void RequestVideo_Mintegral()
    {
        if (nbObj != null)
        {
            nbObj.Call(RequestMTGVideoMN);
        }
    }

    public bool ShowVideo_Mintegral()
    {
        if (nbObj != null)
        {
            // Returns the native result, or false before Init. ShowVideoAd treats false as nothing
            // cached and requests a video.
            return nbObj.Call<bool>(ShowMTGVideoMN);
        }
        return false;
    }

    /// <summary>
    /// Same pattern as the CSJ load codes: the video is shown at once for pending auto-play unless
    /// MTG was marked played, and the round then ends through AdLoadComplete. The show result is
    /// ignored.
    /// </summary>
    private void onRewardedVideoLoadSuccessEvent(string adUnitId)
    {
        if (_autoPlay)
        {
            if (_dictPlayed.ContainsKey(_PlatMTG) && _dictPlayed[_PlatMTG])
            {
                return;
            }
            else
            {
                _autoPlay = false;
                ShowVideo_Mintegral();
            }
        }
        AdLoadComplete();
    }
    private void onRewardedVideoFailedEvent(string errorMsg)
    {
        // A failure only logs. A waiting auto-play ends through the CloseLoading timeout, which
        // moves to the next platform.
        Debug.LogError("MTG加载失败：" + errorMsg);
    }

    private void onRewardedVideoClosedEvent(string isComplete)
    {
        // "0" counts as completed and rewards; any other value fails the callback. Both branches
        // start the cooldown.
        if (isComplete == "0")
        {
            _curAdInterval = UnityEngine.Random.Range(UserInfoModel.Instance.VideoValMin, UserInfoModel.Instance.VideoValMax);
            _nextVideoTime = DateUtils.GetCurTimeStamp() + _curAdInterval;
            _vdWatchCall?.Invoke(true);
            _vdWatchCall = null;
            UploadRewardVideoLog();
        }
        else
        {
            _curAdInterval = UnityEngine.Random.Range(UserInfoModel.Instance.VideoValMin, UserInfoModel.Instance.VideoValMax);
            _nextVideoTime = DateUtils.GetCurTimeStamp() + _curAdInterval;
            _vdWatchCall?.Invoke(false);
            _vdWatchCall = null;
        }
    }
    #endregion
    #region KS
    public void InitKS()
    {
        if (nbObj != null)
        {
            nbObj.Call(InitKSSDKMN, Application.productName, "YOUR_KS_APP_ID", "1");
        }
    }
    public void RequestKSVideo()
    {
        if (nbObj != null)
        {
            nbObj.Call(RequestKSVideoMN, ConstantUtils.KSVideo);
        }
    }

    public bool ShowKSVideo()
    {
        if (nbObj != null)
        {
            return nbObj.Call<bool>(ShowKSVideoMN);
        }
        return false;
    }

    /// <summary>
    /// Same load handling as the MTG handler, keyed on _PlatKS.
    /// </summary>
    private void onRewardedVideoLoadSuccessEvent_KS(string msg)
    {
        if (_autoPlay)
        {
            if (_dictPlayed.ContainsKey(_PlatKS) && _dictPlayed[_PlatKS])
            {
                return;
            }
            else
            {
                _autoPlay = false;
                ShowKSVideo();
            }
        }
        AdLoadComplete();

    }
    private void onRewardedVideoFailedEvent_KS(string errorMsg)
    {
        Debug.LogError("KS加载失败：" + errorMsg);
    }

    private void onRewardedVideoClosedEvent_KS(string isComplete)
    {
        // Clearing _autoPlay lets the timeout coroutine exit on its next tick. On non-completion
        // the cooldown starts only if a callback is still pending.
        _autoPlay = false;

        if (isComplete == "0")
        {
            _curAdInterval = UnityEngine.Random.Range(UserInfoModel.Instance.VideoValMin, UserInfoModel.Instance.VideoValMax);
            _nextVideoTime = DateUtils.GetCurTimeStamp() + _curAdInterval;
            _vdWatchCall?.Invoke(true);
            _vdWatchCall = null;
            UploadRewardVideoLog();
        }
        else
        {
            if (_vdWatchCall != null)
            {
                _curAdInterval = UnityEngine.Random.Range(UserInfoModel.Instance.VideoValMin, UserInfoModel.Instance.VideoValMax);
                _nextVideoTime = DateUtils.GetCurTimeStamp() + _curAdInterval;
                _vdWatchCall?.Invoke(false);
                _vdWatchCall = null;
            }
        }
    }

    #endregion

    #region 游戏全屏广告
    string ShowFSVideo_CSJ_MN = "ShowFullScreeVideo_CSJ";
    string LoadFSVideo_CSJ_MN = "LoadFullScreenVideo_CSJ";

    /// <summary>
    /// Polled by CloseLoadFSVideo and set by FullScreenAdLoad and FullScreenLoadFailed.
    /// </summary>
    private bool _isFSVideoLoad, _isFSVideoLoadFailed;
    private System.Action _fullScreenAction;

    /// <summary>
    /// Requests a full-screen video, then waits in 0.1 s steps until it loads, fails, or waitsec
    /// reaches 0. Example: AdCacheTimeout 3.0 gives 30 ticks, about 3 s. If no load arrived, the
    /// action runs here so the caller continues; after a load it waits for FullScreenAdClose.
    /// </summary>
    IEnumerator CloseLoadFSVideo()
    {
        _isFSVideoLoad = false;
        _isFSVideoLoadFailed = false;
        if (nbObj != null)
        {
            nbObj.Call(LoadFSVideo_CSJ_MN, ConstantUtils.CSJ_FSVideo_ID);
        }
        TipsManager.Instance.OpenLoading();
        int waitsec = (int)(UserInfoModel.Instance.AdCacheTimeout * 10.0f);
        do
        {
            yield return WaitforUtils.WaitForSeconds(0.1f);
            waitsec--;
        } while (!(_isFSVideoLoad || _isFSVideoLoadFailed) && waitsec > 0);
        TipsManager.Instance.CloseLoading();
        if (!_isFSVideoLoad)
        {
            _fullScreenAction?.Invoke();
            _fullScreenAction = null;
        }
    }

    /// <summary>
    /// 展示全屏视频
    /// </summary>
    public void ShowFullScreenAd(System.Action action)
    {
        // Calling again before the flow finishes replaces the pending action.
        _fullScreenAction = action;
        StartCoroutine(CloseLoadFSVideo());
    }

    private void FullScreenAdLoad(string msg)
    {
        // Setting this flag ends the wait in CloseLoadFSVideo, and the video is shown immediately.
        _isFSVideoLoad = true;
        if (nbObj != null)
        {
            nbObj.Call<bool>(ShowFSVideo_CSJ_MN);
        }
    }

    private void FullScreenAdClose(string msg)
    {
        _fullScreenAction?.Invoke();
        _fullScreenAction = null;
    }

    private void FullScreenLoadFailed(string msg)
    {
        _isFSVideoLoadFailed = true;
    }
    #endregion

    /// <summary>
    /// 加载悬浮广告
    /// </summary>
    public void LoadBxmFloatView(int left, int top, int right, int bottom)
    {
        // Gated by the static IsOpenBXM and by IsInCheck; the rectangle is passed to native.
        if (!IsOpenBXM)
        {
            return;
        }

        if (UserInfoModel.IsInCheck)
        {
            return;
        }

        if (nbObj != null)
        {
            nbObj.Call("LoadBXMFloatview", ConstantUtils.BXMFloatviewID, left, top, right, bottom);
        }

    }

    /// <summary>
    /// Show and close check only IsOpenBXM; OpenBxmFloatV checks neither gate.
    /// </summary>
    public void ShowBxmFloatview()
    {
        if (!IsOpenBXM)
        {
            return;
        }
        if (nbObj != null)
        {
            nbObj.Call("OpenFV");
        }
    }

    /// <summary>
    /// Every 0.1 s it opens the view once _isBxmFVLoad is set. It stops without opening once
    /// _isBxmLoadFail is set.
    /// </summary>
    IEnumerator ShowBxmCor()
    {
        do
        {
            yield return WaitforUtils.WaitForSeconds(0.1f);
            if (_isBxmFVLoad)
            {
                if (nbObj != null)
                {
                    nbObj.Call("OpenFV");
                }
                break;
            }
        } while (!_isBxmLoadFail);
    }

    public void CloseBxmFV()
    {
        if (!IsOpenBXM)
        {
            return;
        }
        if (nbObj != null)
        {
            nbObj.Call("CloseFV");
        }
    }

    private bool _isBxmFVLoad;
    private bool _isBxmLoadFail;

    public void ReceiveBXMMsg(string msg)
    {
        // "1" marks loaded and "2" marks failed; other values are ignored.
        if (msg == "1")
        {
            _isBxmFVLoad = true;
        }
        else if (msg == "2")
        {
            _isBxmLoadFail = true;
        }
    }

    /// <summary>
    /// 展示uniAd悬浮模块
    /// </summary>
    public void OpenBxmFloatV()
    {
        if (nbObj != null)
        {
            nbObj.Call("OpenFV");
        }
    }
}
