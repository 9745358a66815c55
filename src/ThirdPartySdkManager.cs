/*
 * Keeps one persistent instance that holds the Unity activity and a static Java helper class, and
 * sends analytics, channel lookup, QQ/WeChat login, APK installs and app launches to the Java side
 * through static calls. The Instance getter builds the object on first access and runs Init, which
 * fetches the activity and helper class and then registers QQ/WeChat once. Login requests store a
 * C# callback and ask Java to start the login. The matching *Callback method then hands a
 * non-empty result to that callback, or shows a failure tip through TipsManager.
 */
using UnityEngine;

public class ThirdPartySdkManager : MonoBehaviour
{
    private static ThirdPartySdkManager instance;
    public static ThirdPartySdkManager Instance
    {
        get
        {
            // Lazy creation on first access; later calls return the same component without running
            // Init again.
            if (instance == null)
            {
                GameObject go = new GameObject();
                instance = go.AddComponent<ThirdPartySdkManager>();
                // Names the object after its class, giving it a fixed name that other code can
                // find it by.
                go.name = instance.GetType().ToString();
                // Keeps the object, and so the stored login callbacks, alive across scene loads.
                DontDestroyOnLoad(go);
                instance.Init();
            }
            return instance;
        }
    }

    public const string WXAppID = "YOUR_WECHAT_APP_ID";
    public const string WXSecret = "YOUR_WECHAT_APP_SECRET";
    public const string QQAppID = "YOUR_QQ_APP_ID";

    public bool isRegisterToWechat = false;
    /// <summary>
    /// Set by InitQQWx and checked by QQLogin; it is never reset, so native registration happens
    /// once per instance.
    /// </summary>
    public bool isRegisterToQQ = false;

    public AndroidJavaClass tool;
    public AndroidJavaObject currentActivity;

    private void Init()
    {
		// The activity and helper class must be obtained before InitQQWx, which calls tool without
		// a null check.
		var up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        currentActivity = up.GetStatic<AndroidJavaObject>("currentActivity");
        tool = new AndroidJavaClass("com.telveto.jujing.MainTools");

        InitQQWx();
    }
    public void InitUmeng()
    {
        if (tool != null)
        {
            Debug.LogError("友盟初始化 " + ChannelUtils.GetChannel()+"  ks "+ConstantUtils.KSVideo);
            // The channel string from ChannelUtils is passed as the second argument to the native
            // InitUmeng call.
            tool.CallStatic("InitUmeng",  "YOUR_UMENG_APP_KEY",ChannelUtils.GetChannel()  ,  "YOUR_UMENG_MESSAGE_SECRET");
        }
    }
    public string GetChannelName()
    {
        if (tool != null)
        {
            return tool.CallStatic<string>("GetChannelText");
        }
        // Fixed fallback channel returned when the helper class was never obtained.
        return "S1002";
    }
    public void UmengCollect(Anlytics name)
    {
        if (tool != null)
        {
            // Sends the enum member's name as the event id, so a member named Login is reported as
            // "Login".
            tool.CallStatic("onEventObject", name.ToString());
        }
    }

    //QQ&微信初始化
    public void InitQQWx()
    {
        if (isRegisterToQQ == false)
        {
            // The native boolean result is discarded, and the flag is set whatever it returned.
            tool.CallStatic<bool>("InitQQWx");
            isRegisterToQQ = true;
        }
    }

    //QQ登录
    private System.Action<string> _qqLoginCall;
    public void QQLogin(System.Action<string> qqLoginCallback)
    {
        // The callback is stored before the registration check, so an unregistered call still
        // replaces any earlier callback but starts no login.
        _qqLoginCall = qqLoginCallback;
        if (isRegisterToQQ == false)
        {
            return;
        }

        AndroidJavaClass QQAndroid = new AndroidJavaClass("com.telveto.jujing.qq.QQLogin");
        QQAndroid.CallStatic("LoginQQ");
    }
    public void QQLoginCallback(string callBackInfo)
    {
        if (!string.IsNullOrEmpty(callBackInfo)) {
            // The QQ callback is kept after use, so a later native result reaches the same
            // handler.
            _qqLoginCall?.Invoke(callBackInfo);
        } else
        {
            TipsManager.Instance.OpenTips("登录失败，请稍后重试");
        }
    }
    public bool IsQQInstalled()
    {
        return tool.CallStatic<bool>("IsQQInstalled", currentActivity);
    }



    //微信
    private System.Action<string> _wxLoginCall;
    public void WechatLogin(System.Action<string> wxLoginCallback)
    {
        // Overwrites any pending WeChat handler; only the latest caller is notified.
        _wxLoginCall = wxLoginCallback;
        AndroidJavaClass WXAndroid = new AndroidJavaClass("com.telveto.jujing.wx.WechatLogin");
        WXAndroid.CallStatic("LoginWeChat", "app_wechat");
    }
    public void WechatLoginCallback(string callBackInfo)
    {
        if (!string.IsNullOrEmpty(callBackInfo))
            _wxLoginCall?.Invoke(callBackInfo);
        else
        {
            TipsManager.Instance.OpenTips("登录失败请重试");
        }
        // Cleared after success or failure, so a stray later result cannot reach an old handler.
        _wxLoginCall = null;
    }
    public bool IsWechatInstalled()
    {
        tool.CallStatic<bool>("IsWechatInstalled");
        return true;
    }

    public void InstallAPP(string path)
    {
        if (tool != null)
        {
            tool.CallStatic("InstallApk", path);
        }
    }

    public static void Set48Notification(int count)
    {
        // Dividing by 10000.0 keeps the fraction: count 123456 gives 12.3456, which rounds to
        // 12.35.
        double num = count / 10000.0;
        num = System.Math.Round(num, 2);

        StringUtils.Format("昨天有人收徒分红了{0}元，快来收徒赚钱吧！", num);
    }

    public void GotoBx(string pakName)
    {
        if (tool != null)
        {
            tool.CallStatic("GotoBX", pakName);
        }
    }

    public bool IsApkInstall(string pakName)
    {
        if (tool != null)
        {
            // Returns false without asking the native side when the helper class is missing.
            return tool.CallStatic<bool>("CheckAppInstalled", pakName);
        }
        return false;
    }

    void Trash() { }
}
