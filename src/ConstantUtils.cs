/*
 * Central store of build-wide constants: SDK keys, the app version, resource bundle folders,
 * config, audio and text asset names, fish sprite name patterns, fixed UI texts and per-channel ad
 * IDs. The paths are built once, when the class first loads, from Application.persistentDataPath
 * or Application.dataPath. The ad ID properties are recomputed on every read from
 * ApplicationController.channel, so they follow whatever channel is set at that moment.
 */
using System.IO;
using UnityEngine;

/// <summary>
/// 常量工具类
/// </summary>
public class ConstantUtils {
    public const string UMENGKEY = "YOUR_UMENG_APP_KEY";
    public const string UMENGSecret = "YOUR_UMENG_SECRET";
    public const string UMENGMsgSecret = "YOUR_UMENG_MESSAGE_SECRET";
    public const string Version = "1.0.20";
    /// <summary>
    /// Cache folder for downloaded textures in persistent storage, computed once when the class
    /// first loads.
    /// </summary>
    public static readonly string TemproryCacheTexturePath = Path.Combine(Application.persistentDataPath, "CachedTexture");
    public const string CommonJsonName = "CommonRes";
    public const string UIJsonName = "UI";
    public const string ConfigJsonName = "Config";
    public const string AudioJsonName = "Audio";
    public const string TextJsonName = "CommonText";
    public const string FishAtlasName = "fish";
    /// <summary>
    /// Sprite name patterns filled with a fish number: string.Format with 7 gives "yu7_a", "yu7_b"
    /// and "yu7_c" for the _Normal, _Lock and _Run variants in the fish atlas.
    /// </summary>
    public const string FishSNFormat_Normal = "yu{0}_a";
    public const string FishSNFormat_Lock = "yu{0}_b";
    public const string FishSNFormat_Run = "yu{0}_c";
    public const int MAX_ARROW_COUNT = 10;
    /// <summary>
    /// This is a static field rather than a const, so it can be changed at run time and every
    /// reader sees the current value.
    /// </summary>
    public static int MAXFISHLEVEL = 70;
    public const int CHEST_INTERVAL = 300;
    public const string APPName = "深海巨鲸";
    public const string IOSAppID = "YOUR_IOS_APP_ID";
    /// <summary>
    /// Ends in a slash because callers append the file name directly, as UpdateUIs does with the
    /// lowercased APK name.
    /// </summary>
    public static string APKFolderPath = Application.persistentDataPath + "/apk/";
    public static string LogErrorPath = Application.persistentDataPath + "/LogError/";
    public static string PrintScreenPath = Application.persistentDataPath + "/PrintScreen/share.jpg";
    public const string AD_IOS_FULLSCREEN = "YOUR_IOS_FULLSCREEN_AD_ID";//单图片的全频ios
    public const string AD_APPID = "YOUR_AD_APP_ID";//广告应用id
    public const string GDT_AD_APPID = "";//GDT广告应用id
    public const string GDT_AD_VIDEOID = "";//GDT广告视频id
    public const string MTGSDKAppID = "YOUR_MTG_APP_ID";
    public const string MTGSDKAppKey = "YOUR_MTG_APP_KEY";
    public const string MTGSDKVideo = "YOUR_MTG_VIDEO_ID";
    public const string KSAppID = "YOUR_KS_APP_ID";//广告应用id
    public static long KSVideo { get { return ApplicationController.channel <= Channel.S1020 ? 0L : (ApplicationController.channel <= Channel.S1026 ? 0L : (ApplicationController.channel <= Channel.S1031 ? 0L : (ApplicationController.channel <= Channel.S1036 ? 0L : (ApplicationController.channel == Channel.S1021 ? 0L : (ApplicationController.channel == Channel.S1022 ? 0L : (ApplicationController.channel <= Channel.S1046 ? 0L : 0L)))))); } }

    public static readonly string BundleInfoConfigPathName = Path.Combine(Application.dataPath, "BundleResources/BundleConfig/Bundlefest.json");
    public static readonly string ChannelConfigPathName = Path.Combine(Application.dataPath, "Resources/Channel.json");
    /// <summary>
    /// Static initializers run in textual order, so BundleRootName must stay above the folder paths
    /// built from it; if it were moved below them it would still be null when they run.
    /// </summary>
    public static readonly string BundleRootName = Path.Combine(Application.dataPath, "BundleResources");
    public static readonly string uiPath = Path.Combine(BundleRootName, "UI");
    public static readonly string configPath = Path.Combine(BundleRootName, "Config");
    public static readonly string commonPath = Path.Combine(BundleRootName, "CommonRes");
    public static readonly string audioPath = Path.Combine(BundleRootName, "Audio");
    public static readonly string TextPath = Path.Combine(BundleRootName, "CommonText");
    /// <summary>
    /// The last segment is the Platform enum name from ChannelUtils.GetPlatform, which returns
    /// Android.
    /// </summary>
    public static readonly string AssetBundleStorePath = Path.Combine("jar:file//", Application.dataPath, "AssetBundle", ChannelUtils.GetPlatform().ToString());
    public const string ItemConfigName = "item";
    public const string DataUnitConfigName = "conversion";
    public const string FishConfigName = "fish";
    public const string SignConfigName = "signin";
    public const string TaskConfigName = "task";
    public const string MiningConfigName = "mining";
    public const string EventConfigName = "Event";
    public const string CertificateConfigName = "Certificate";
    public const string CashConfigName = "Cash";
    public const string LotteryConfigName = "Luckywheel";
    public const string ChestConfigName = "box";
    public const string ProfitConfigName = "profit";
    public const string IllegalConfigName = "illicittxtconfig";

    /// <summary>
    /// Audio clip names. WhaleUpUI plays the literal "upgrade", which is the same value as
    /// UpgradeSuccess, so renaming that clip means changing both.
    /// </summary>
    public const string BackgroundMusicName = "background";
    public const string BtnSoundName = "btn";
    public const string CoinSoundName = "coin";
    public const string MergeSoundName = "merge";
    public const string RecoverySoundName = "recovery";
    public const string SwimmingSoundName = "swimming";
    public const string UnlockSoundName = "unlocknewfish";
    public const string DimondJetSoundName = "diamons";
    public const string UpgradeSuccess = "upgrade";

    /// <summary>
    /// Fixed Chinese texts shown to the player, such as the default signature for a user who has
    /// set none.
    /// </summary>
    public const string NullUserSign = "场主很懒，什么都没有留下";
    public const string DoubleRewardTip = "已获得翻倍奖励";
    public const string FreeCoinTip = "已获得免费金币";
    public const string FreeTimeLimitTip = "今日免费奖励次数已到达上限";

    /// <summary>
    /// A negative x mirrors an object horizontally while keeping its size.
    /// </summary>
    public static readonly Vector3 LeftScale = new Vector3(-1, 1, 1);

    /// <summary>
    /// Recomputed on each read from ApplicationController.channel. The tests run in order and the
    /// first true one picks the ID, so the &lt;= tests depend on the numeric order of the Channel
    /// enum. A channel past every test gets the same ID as the first branch. The next three
    /// properties repeat the same chain, so keep them aligned when a channel is added.
    /// </summary>
    public static string AD_BANNER_ID { get { return ApplicationController.channel <= Channel.S1020 ? "YOUR_BANNER_ID_1" : (ApplicationController.channel <= Channel.S1026 ? "YOUR_BANNER_ID_2" : (ApplicationController.channel <= Channel.S1031 ? "YOUR_BANNER_ID_3" : (ApplicationController.channel <= Channel.S1036 ? "YOUR_BANNER_ID_4" : (ApplicationController.channel == Channel.S1021 ? "YOUR_BANNER_ID_5" : (ApplicationController.channel == Channel.S1022 ? "YOUR_BANNER_ID_6" : (ApplicationController.channel <= Channel.S1046 ? "YOUR_BANNER_ID_7" : "YOUR_BANNER_ID_1")))))); } }
    public static string AD_SPLASH_ID { get { return ApplicationController.channel <= Channel.S1020 ? "YOUR_SPLASH_ID_1" : (ApplicationController.channel <= Channel.S1026 ? "YOUR_SPLASH_ID_2" : (ApplicationController.channel <= Channel.S1031 ? "YOUR_SPLASH_ID_3" : (ApplicationController.channel <= Channel.S1036 ? "YOUR_SPLASH_ID_4" : (ApplicationController.channel == Channel.S1021 ? "YOUR_SPLASH_ID_5" : (ApplicationController.channel == Channel.S1022 ? "YOUR_SPLASH_ID_6" : (ApplicationController.channel <= Channel.S1046 ? "YOUR_SPLASH_ID_7" : "YOUR_SPLASH_ID_1")))))); } }
    public static string CSJ_FSVideo_ID { get { return ApplicationController.channel <= Channel.S1020 ? "YOUR_FULLSCREEN_VIDEO_ID_1" : (ApplicationController.channel <= Channel.S1026 ? "YOUR_FULLSCREEN_VIDEO_ID_2" : (ApplicationController.channel <= Channel.S1031 ? "YOUR_FULLSCREEN_VIDEO_ID_3" : (ApplicationController.channel <= Channel.S1036 ? "YOUR_FULLSCREEN_VIDEO_ID_4" : (ApplicationController.channel == Channel.S1021 ? "YOUR_FULLSCREEN_VIDEO_ID_5" : (ApplicationController.channel == Channel.S1022 ? "YOUR_FULLSCREEN_VIDEO_ID_6" : (ApplicationController.channel <= Channel.S1046 ? "YOUR_FULLSCREEN_VIDEO_ID_7" : "YOUR_FULLSCREEN_VIDEO_ID_1")))))); } }
    public static string AD_DOUBLE_VDID { get { return ApplicationController.channel <= Channel.S1020 ? "YOUR_DOUBLE_VIDEO_ID_1" : (ApplicationController.channel <= Channel.S1026 ? "YOUR_DOUBLE_VIDEO_ID_2" : (ApplicationController.channel <= Channel.S1031 ? "YOUR_DOUBLE_VIDEO_ID_3" : (ApplicationController.channel <= Channel.S1036 ? "YOUR_DOUBLE_VIDEO_ID_4" : (ApplicationController.channel == Channel.S1021 ? "YOUR_DOUBLE_VIDEO_ID_5" : (ApplicationController.channel == Channel.S1022 ? "YOUR_DOUBLE_VIDEO_ID_6" : (ApplicationController.channel <= Channel.S1046 ? "YOUR_DOUBLE_VIDEO_ID_7" : "YOUR_DOUBLE_VIDEO_ID_1")))))); } }


    /// <summary>
    /// A shorter chain whose first test covers every channel up to S1036 with one ID, followed by
    /// the same remaining tests as the banner chain.
    /// </summary>
    public static string BXMFloatviewID { get { return ApplicationController.channel <= Channel.S1036 ? "YOUR_FLOATVIEW_ID_1" : (ApplicationController.channel == Channel.S1021 ? "YOUR_FLOATVIEW_ID_2" : (ApplicationController.channel == Channel.S1022 ? "YOUR_FLOATVIEW_ID_3" : (ApplicationController.channel <= Channel.S1046 ? "YOUR_FLOATVIEW_ID_4" : "YOUR_FLOATVIEW_ID_1"))); } }
}
