/*
 * Keeps the player's local state between sessions as static properties over Unity's PlayerPrefs,
 * each tied to one key constant. Every getter reads the store directly and every setter writes it
 * straight back, with no cached copy, so all callers share one global store. Flags are kept as
 * ints and 64-bit values as strings. FirstLogin is the one getter that also writes.
 */
using System;
using UnityEngine;

public class PlayDataManager : MonoBehaviour
{
    private const string UnOpenChestKey = "unopenchest";
    private const string UnClearEventKey = "unclearevent";
    
    /// <summary>
    /// 上次在线時間戳
    /// </summary>
    private const string LastOnlineTimeKey = "LastOnline";

    /// <summary>
    /// 当天登录
    /// </summary>
    private const string LoginDateKey = "logindatekey";
    
    /// <summary>
    /// 是否已經顯示過個人功能指引 1 為已經顯示過了 0 為還未顯示過
    /// </summary>
    private const string TeachingKey = "teachingKey";

    private const string PhoneKey = "phone";
    private const string QQKey = "qqid";
    private const string WXKey = "wxid";

    private const string NickKey = "nick";
    private const string AvtarKey = "avtar";
    private const string LoginSuccessKey = "loginSuccess";
    private const string UserIdKey = "uidKey";
    private const string TipAnnounceVersionKey = "tipavsion";
    private const string ShowApprenticeTodayKey = "isshowapptoday";
    private const string CurVersionKey = "curVersion";
    private const string PhoneCodeKey = "phoneCode";

    private const string FishPosKey = "fishpos";
    private const string ConfigVerKey = "configVersion";
    /// <summary>
    /// Reading this changes state: when the stored text differs from today's date string, it stores
    /// today's date and returns true. For example, the first read on a given day returns true, and
    /// every later read that day returns false. The check compares text, so the stored value must
    /// use the same format that DateTime.Now.Date.ToString() produces.
    /// </summary>
    public static bool FirstLogin
    {
        get {
            var dt = PlayerPrefs.GetString(LoginDateKey);
            var curdt = System.DateTime.Now.Date;
            if (!dt.Equals(curdt.ToString())) {
                PlayerPrefs.SetString(LoginDateKey, System.DateTime.Now.Date.ToString());
                return true;
            }
            return false;
        }
    }
    public static int UnopenChestCount
    {
        get => PlayerPrefs.GetInt(UnOpenChestKey, 0);
        set => PlayerPrefs.SetInt(UnOpenChestKey, value);
    }
    public static int UnClearEventCount
    {
        get => PlayerPrefs.GetInt(UnClearEventKey, 0);
        set => PlayerPrefs.SetInt(UnClearEventKey, value);
    }
    /// <summary>
    /// If nothing has been stored yet, this returns the current value of
    /// Utils.DateUtils.GetCurTimeStamp() as text, rather than an empty string.
    /// </summary>
    public static string LastOnlineTimeStamp {
        get => PlayerPrefs.GetString(LastOnlineTimeKey, Utils.DateUtils.GetCurTimeStamp().ToString());
        set => PlayerPrefs.SetString(LastOnlineTimeKey, value);
    }
    public static string Phone {
        get => PlayerPrefs.GetString(PhoneKey,string.Empty);
        set => PlayerPrefs.SetString(PhoneKey, value);
    }
    public static string QQ {
        get => PlayerPrefs.GetString(QQKey, string.Empty);
        set => PlayerPrefs.SetString(QQKey, value);
    }
    public static string WX {
        get => PlayerPrefs.GetString(WXKey, string.Empty);
        set => PlayerPrefs.SetString(WXKey, value);
    }
    public static string Nick {
        get => PlayerPrefs.GetString(NickKey, string.Empty);
        set => PlayerPrefs.SetString(NickKey, value);
    }
    public static string Avtar {
        get => PlayerPrefs.GetString(AvtarKey, string.Empty);
        set => PlayerPrefs.SetString(AvtarKey, value);
    }

    /// <summary>
    /// 最近公告版本号
    /// </summary>
    public static string TipAnnounceVersion {
        get => PlayerPrefs.GetString(TipAnnounceVersionKey,string.Empty);
        set => PlayerPrefs.SetString(TipAnnounceVersionKey, value);
    }
    /// <summary>
    /// Stored as 1 or 0. Any other stored int, or a missing key, reads as false.
    /// </summary>
    public static bool StayLogin {
        get => PlayerPrefs.GetInt(LoginSuccessKey, 0) == 1;
        set => PlayerPrefs.SetInt(LoginSuccessKey, value ? 1 : 0);
    }
    public static string UserId {
        get => PlayerPrefs.GetString(UserIdKey, string.Empty);
        set => PlayerPrefs.SetString(UserIdKey, value);
    }

    /// <summary>
    /// 今天是否已經顯示過了徒弟添加
    /// </summary>
    public static bool IsShowApprentice
    {
        get => PlayerPrefs.GetInt(ShowApprenticeTodayKey,0)==1;
        set => PlayerPrefs.SetInt(ShowApprenticeTodayKey, value?1:0);
    }
    /// <summary>
    /// Kept as text that defaults to "0", so a parse of a value that was never set still gives
    /// zero.
    /// </summary>
    public static string PhoneCodeTime
    {
        get => PlayerPrefs.GetString(PhoneCodeKey, "0");
        set => PlayerPrefs.SetString(PhoneCodeKey, value);
    }
    public static bool IsShowTeaching
    {
        get => PlayerPrefs.GetInt(TeachingKey, 0) == 1;
        set => PlayerPrefs.SetInt(TeachingKey, value ? 1 : 0);
    }

    /// <summary>
    /// This and ConfigVer pass no default value, so a key that was never set falls back to
    /// PlayerPrefs' own default for strings.
    /// </summary>
    public static string FishPos
    {
        get => PlayerPrefs.GetString(FishPosKey);
        set => PlayerPrefs.SetString(FishPosKey, value);
    }
    public static string ConfigVer
    {
        get => PlayerPrefs.GetString(ConfigVerKey);
        set => PlayerPrefs.SetString(ConfigVerKey, value);
    }

    /// <summary>
    /// PlayerPrefs has no long type, so the value is kept as its decimal string. For example, 12345
    /// is stored as "12345", and a missing key reads back as 0 through the "0" default. long.Parse
    /// throws if the stored text is not a valid number.
    /// </summary>
    public static long FreeTimeStamp
    {
        get => long.Parse(PlayerPrefs.GetString("FreetimeStamp", "0"));
        set => PlayerPrefs.SetString("FreetimeStamp", value.ToString());
    }
    
    
    /// <summary>
    /// A stored channel name takes priority over ChannelUtils.GetChannelEnum(), and the setter
    /// stores the enum's name so that later reads return it. Enum.Parse throws when the stored name
    /// matches no Channel member.
    /// </summary>
    public static Channel Channel
    {
        get
        {
            if (PlayerPrefs.HasKey("Channels"))
            {
               return (Channel)Enum.Parse(typeof(Channel), PlayerPrefs.GetString("Channels"));
            }
            return ChannelUtils.GetChannelEnum();
        }
        set => PlayerPrefs.SetString("Channels",value.ToString());
    }
}
