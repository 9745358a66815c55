// Stands in for the Java classes the scripts reach: the game's ad plug-in (com.telveto.jujing.AdManager: rewarded
// video, splash, full-screen, banner, floating ads), its tools plug-in (MainTools: channel, analytics, installs,
// app checks), QQ and WeChat sign-in, and com.unity3d.player.UnityPlayer. Ads load and finish at once, sign-in
// returns this phone's user; answers go back through SendMessage on a later frame, as the plug-ins do.
// Other calls (analytics, installs, app launches, the share class) are only recorded (JavaSide.Calls).
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public static partial class JavaSide
    {
        /// <summary>
        /// Routes each recorded call by its Java class name. The ads class keeps loaded flags and
        /// answers the listener named in GetInstance through SendLater. The tools class answers the
        /// channel and install checks. The two sign-in classes reply with a JSON user built from
        /// hashes of DeviceId, and any other call returns null. Loaded flags are set through Later,
        /// so a show that comes before that action runs finds nothing loaded.
        /// </summary>
        private const string Sdk = "ThirdPartySdkManager";
        private static AndroidJavaObject _ads;
        private static string _adsListener, _mtgUnit = "";
        private static bool _videoLoaded, _mtgLoaded, _ksLoaded, _gdtLoaded;

        private static object Answer(AndroidJavaObject target, string method, object[] args)
        {
            switch (target.className)
            {
                case "com.unity3d.player.UnityPlayer":
                    return method == "currentActivity" ? new AndroidJavaObject("com.unity3d.player.UnityPlayerActivity") : null;
                case "com.telveto.jujing.AdManager":
                    return Ads(method, args);
                case "com.telveto.jujing.MainTools":
                    return Tools(method, args);
                case "com.telveto.jujing.qq.QQLogin":
                    SendLater(Sdk, "QQLoginCallback", User("qq", "QQ", "figureurl_qq_1"));
                    return null;
                case "com.telveto.jujing.wx.WechatLogin":
                    SendLater(Sdk, "WechatLoginCallback", User("wx", "微信", "headimgurl"));
                    return null;
            }
            return null;
        }

        // The same user for every sign-in on this phone (see DeviceId).
        private static string User(string kind, string label, string pictureKey)
        {
            string openId = Hash(DeviceId + kind, 28);
            var user = new Dictionary<string, string>
            {
                ["openid"] = openId,
                ["nickname"] = label + "用户" + openId.Substring(0, 4),
                [pictureKey] = $"https://avatar.{kind}.example/img/{openId}.png"
            };
            if (kind == "wx")
            {
                user["unionid"] = Hash(DeviceId + "union", 28);
            }
            return JsonSerializer.Serialize(user, new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
        }

        private static object Tools(string method, object[] args)
        {
            switch (method)
            {
                case "GetChannelText":
                    return Channel;
                case "InitQQWx":
                case "IsQQInstalled":
                case "IsWechatInstalled":
                    return true;
                case "CheckAppInstalled":
                    return args.Length > 0 && InstalledApps.Contains(args[0] as string);
            }
            return null;
        }

        private static object Ads(string method, object[] args)
        {
            string listener = _adsListener;
            switch (method)
            {
                case "GetInstance":
                    _adsListener = args.Length > 0 ? args[0] as string : null;
                    return _ads ??= new AndroidJavaObject("com.telveto.jujing.AdManager");
                case "InitMintegral":
                    _mtgUnit = args.Length > 2 ? args[2] as string : "";
                    break;
                case "LoadRewardVideo":
                    Later(() => _videoLoaded = true);
                    SendLater(listener, "ReceiveVideoMsg", "2");
                    break;
                case "ShowRewardVideo":
                    SendLater(listener, "ReceiveVideoMsg", _videoLoaded ? "5" : "4");
                    _videoLoaded = false;
                    break;
                case "RequestGDTVideo":
                    Later(() => _gdtLoaded = true);
                    SendLater(listener, "ReceiveGDTMsg", "1");
                    break;
                case "ShowGDTVideo":
                    SendLater(listener, "ReceiveGDTMsg", _gdtLoaded ? "3" : "5");
                    _gdtLoaded = false;
                    break;
                case "RequestMTGVideo":
                    Later(() => _mtgLoaded = true);
                    SendLater(listener, "onRewardedVideoLoadSuccessEvent", _mtgUnit);
                    break;
                case "ShowMTGVideo":
                    return ShowLoaded(ref _mtgLoaded, listener, "onRewardedVideoClosedEvent");
                case "RequestKSVideo":
                    Later(() => _ksLoaded = true);
                    SendLater(listener, "onRewardedVideoLoadSuccessEvent_KS", Show(args.Length > 0 ? args[0] : null));
                    break;
                case "ShowKSVideo":
                    return ShowLoaded(ref _ksLoaded, listener, "onRewardedVideoClosedEvent_KS");
                case "loadSplashAd":
                    SendLater(listener, "ReceiveSplashMsg", "1");
                    SendLater(listener, "ReceiveSplashMsg", "2");
                    break;
                case "LoadFullScreenVideo_CSJ":
                    SendLater(listener, "FullScreenAdLoad", "");
                    break;
                case "ShowFullScreeVideo_CSJ":
                    SendLater(listener, "FullScreenAdClose", "");
                    return true;
                case "LoadBXMFloatview":
                    SendLater(listener, "ReceiveBXMMsg", "1");
                    break;
            }
            return null;
        }

        // A loaded video plays to its end ("0" = watched in full); none loaded: nothing is shown.
        private static bool ShowLoaded(ref bool loaded, string listener, string closed)
        {
            if (!loaded)
            {
                return false;
            }
            loaded = false;
            SendLater(listener, closed, "0");
            return true;
        }
    }
}
