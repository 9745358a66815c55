/*
 * Drives one slot of the fish pool and holds the player's profile. FishItem shows a FishModel in
 * one of four image modes. A bonus slot runs a countdown, raises its shown reward each second,
 * then posts the user id to the server and opens a reward form with the result. UserInfoModel is a
 * lazily created singleton that LoginSuccess fills from the login JSON. Its Add/Set/Refresh
 * methods change currencies and fire the refresh delegates so listening views can redraw.
 * UnlockNewFish, FishDouble, FishDoubleCallback and CertPop share three private fields that carry
 * one unlock's data through the optional doubling request and the certificate popup.
 */
using Managers;
using System.Collections;
using System.Collections.Generic;
using UI;
using UnityEngine;
using UIGF;
using UnityEngine.UI;
using Utils;
using UnityEngine.Networking;
using System;
using LitJson;

/// <summary>
/// Level, IntervalReward, Production, NormalSprite, IntervalSec and FishId all read through
/// _itemModel, so SetData must have received a non-null model before any of them is read.
/// </summary>
public class FishItem : MonoBehaviour
{
    [SerializeField]
    Image _imgFishNormal;
    [SerializeField]
    Image _imgFishRun;
    [SerializeField]
    Image _imgFishLock;
    [SerializeField]
    Image _imgFishBonus;
    [SerializeField]
    CanvasGroup _cvsGroup;
    [SerializeField]
    Text _txt;

    [SerializeField]
    Timer _txtTime;

    [SerializeField]
    Timer _txtDigitTime;

    [SerializeField]
    Text _txtCash;

    //个人信息原钻石滚动文本
    [SerializeField]
    GameObject _objTmpBouns;

    //数字货币
    [SerializeField]
    GameObject _objDigitFish;

    [SerializeField]
    Image _imgBounsFish;

    /// <summary>
    /// Its world position is where DiamondEffect asks GameMainManager to play the diamond effect.
    /// </summary>
    [SerializeField]
    public Transform _diaPOs;

    [SerializeField]
    GameObject _objBNB;

    [SerializeField]
    GameObject _objBTC;
    [SerializeField]
    GameObject _txComb;

    public RectTransform TraFish;
    public bool IsSetEvent;
    /// <summary>
    /// SetData stores the caller's reference, not a copy, so SetFishId, SetLevel, UpgradeLevel and
    /// Clear change that same FishModel object for every holder of it.
    /// </summary>
    FishModel _itemModel;
    public int Level { get { return _itemModel.level; } }
    public ComputeStringInt IntervalReward { get { return _itemModel.intervalReward; } }
    public ComputeStringInt Production { get { return _itemModel.production; } }
    public Sprite NormalSprite { get { return _itemModel.normalSpr; } }
    public float IntervalSec { get { return _itemModel.intervalSec; } }
    public bool IsRuning;
    public bool IsOnSpeedup;

    public bool isBonusFish;
    /// <summary>
    /// End of the bonus countdown, in the same units as DateUtils.GetCurTimeStamp;
    /// RefreshBonusStatu subtracts the two to get the seconds left.
    /// </summary>
    public long BonusEndTime;

    /// <summary>
    /// Total bonus length in seconds, and the divisor for the per-second rate in RefreshBonusStatu.
    /// </summary>
    public int AllSec;
    public int BonusDia;

    public string FishId { get { return _itemModel.fishId; } }

    /// <summary>
    /// Kept so the two reward callbacks can stop the repeating effect once the bonus is claimed.
    /// </summary>
    Coroutine _diamondEffect;
    /// <summary>
    /// Chooses which reward endpoint and callback the countdown uses and whether the rolling amount
    /// is shown; Clear puts it back to Diamond.
    /// </summary>
    DigitTypeReward _digitType;

    public void SetFishId(string id)
    {
        _itemModel.fishId = id;
        // Keeps the on-screen label in step with the stored id.
        _txt.text = _itemModel.fishId.ToString();
    }
    public void SetLevel(int level)
    {
        _itemModel.level = level;
    }
    /// <summary>
    /// Turns on exactly the one image that matches itemType. A null model keeps the previous model
    /// and sprites. Level 0 gives alpha 0, so an empty slot stays invisible. For a Bonus slot the
    /// alpha is forced to 1 afterwards, and the effect loop starts, plus the countdown unless
    /// UserInfoModel.isTest is set.
    /// </summary>
    public void SetData(FishModel itemModel, FishItemType itemType)
    {
        _imgFishRun.gameObject.SetActive(itemType == FishItemType.Run);
        _imgFishNormal.gameObject.SetActive(itemType == FishItemType.Game);
        _imgFishLock.gameObject.SetActive(itemType == FishItemType.Shop);
        _imgFishBonus.gameObject.SetActive(itemType == FishItemType.Bonus);
        if (itemModel != null)
        {
            _itemModel = itemModel;
            _cvsGroup.alpha = itemModel.level > 0 ? 1 : 0;

            _imgFishNormal.sprite = itemModel.normalSpr;
            _imgFishRun.sprite = itemModel.runSpr;
            _imgFishLock.sprite = itemModel.lockSpr;
        }
        isBonusFish = (itemType == FishItemType.Bonus);
        if (isBonusFish)
        {
            _diamondEffect = StartCoroutine(DiamondEffect());
            _cvsGroup.alpha = 1;
            if (!UserInfoModel.isTest)
            {
                // StartCoroutine runs RefreshBonusStatu at once up to its first yield, so
                // BonusEndTime, AllSec, BonusDia and _digitType must already hold the bonus values
                // at this point.
                StartCoroutine(RefreshBonusStatu());
            }
        }
    }

    /// <summary>
    /// Waits 7 seconds, then plays the diamond effect every 7 seconds. It plays only while MainUIs
    /// is the topmost form. It runs until a reward callback stops it through _diamondEffect.
    /// </summary>
    IEnumerator DiamondEffect()
    {
        yield return WaitforUtils.WaitForSeconds(7);
        while(true)
        {
            if (UIManager.Instance.GetLastUI().GetType() == typeof(MainUIs))
            {
                GameMainManager.Instance.PlayDiamondEffect(_diaPOs.position, _digitType);
            }
            yield return WaitforUtils.WaitForSeconds(7);
        }
    }

    IEnumerator RefreshBonusStatu()
    {
        // Seconds left; zero or less skips the countdown and goes straight to claiming the reward.
        long sec = BonusEndTime - DateUtils.GetCurTimeStamp();
        if (sec > 0)
        {
            // The digit timer wins when both timers are active in the hierarchy; only one timer is
            // started.
            if (_txtDigitTime.gameObject.activeInHierarchy)
            {
                _txtDigitTime.StartTime(sec);
                _txtDigitTime.isOnce = true;
            }
            else if (_txtTime.gameObject.activeInHierarchy)
            {
                _txtTime.StartTime(sec);
                _txtTime.isOnce = true;
            }

            // Integer rate per second, which needs AllSec to be nonzero. With BonusDia 600, AllSec
            // 300 and 120 seconds left, the rate is 2, the shown amount starts at (300-120)*2 =
            // 360 and reaches 600 when sec hits 0.
            int cashPerSec = BonusDia / AllSec;
            float curCash = (AllSec - sec) * cashPerSec;
            while (sec > 0)
            {
                // Only diamond bonuses show the rolling amount; digit rewards leave _txtCash
                // untouched.
                if(_digitType == DigitTypeReward.Diamond)
                    _txtCash.text = StringUtils.Format("{0}", curCash);
                yield return WaitforUtils.WaitForSeconds(1);
                sec--;
                curCash += cashPerSec;
            }
        }

        // The claim goes out only when UserInfoModel.IsInCheck is false. The endpoint and its
        // callback both follow _digitType.
        if (!UserInfoModel.IsInCheck)
        {
            if (_digitType == DigitTypeReward.Diamond)
            {
                Utils.NetworkUtils.SendHttpPostRequest("https://api.fishgame.example/api/fish/addBonusEarning", Utils.NetworkUtils.
                   GetParamSrc("uid", UserInfoModel.Instance.UserId), GetBonusFishCash);
            }
            else
            {
                Utils.NetworkUtils.SendHttpPostRequest("https://api.fishgame.example/api/fish/addBonusDigitEarning", Utils.NetworkUtils.
                    GetParamSrc("uid", UserInfoModel.Instance.UserId), GetDigitFishCash);
            }
        }
    }

    /// <summary>
    /// Reads the string digitEarning and the int candyEarning from data, opens RewardGetUI2s as a
    /// DigitBonus reward and empties the slot. It records the get_bonus event only when the earning
    /// is not the string "0".
    /// </summary>
    public void GetDigitFishCash(UnityWebRequest uwr)
    {
        try
        {
            JsonData jd = JsonMapper.ToObject(uwr.downloadHandler.text);
            if (Utils.NetworkUtils.ValidateResponse(ref jd))
            {
                jd = jd["data"];
                string digitEarning = jd.TryGetString("digitEarning");
                int candyEarning = jd.TryGetInt("candyEarning");
                UIManager.Instance.OpenUiForm<RewardGetUI2s>().SetBonusProperties_reward(RewardUIType.DigitBonus, digitEarning, candyEarning, _digitType);
                Clear();
                if (digitEarning != "0")
                {
                    ThirdPartySdkManager.Instance.UmengCollect(Anlytics.get_bonus);
                }
            }
        }
        catch (Exception e)
        {
            // A parse or validation exception is only logged; the slot then keeps its bonus state
            // because Clear is skipped.
            LogUtils.LogError(e.Message, true);
        }

        // Sits outside the try, so the effect and its loop stop whether or not the response was
        // usable.
        GameMainManager.Instance.StopDiamond();
        if (_diamondEffect != null)
        {
            StopCoroutine(_diamondEffect);
        }
    }

    /// <summary>
    /// Same flow as GetDigitFishCash, but for a diamond bonus: the diamond count from data is
    /// credited to the profile before the form opens.
    /// </summary>
    public void GetBonusFishCash(UnityWebRequest uwr)
    {
        try
        {
            JsonData jd = JsonMapper.ToObject(uwr.downloadHandler.text);
            if (Utils.NetworkUtils.ValidateResponse(ref jd))
            {
                jd = jd["data"];
                int diamonds = jd.TryGetIntInFalse("diamond");
                // Crediting first means CurDiamonds, passed to the reward form below, already
                // includes this bonus.
                UserInfoModel.Instance.AddDiamonds(diamonds);

                UIManager.Instance.OpenUiForm<RewardGetUI2s>().SetUIProperties(RewardUIType.Diamond_Bonus, diamonds, UserInfoModel.Instance.CurDiamonds,false);
                Clear();
                if (diamonds > 0)
                {
                    ThirdPartySdkManager.Instance.UmengCollect(Anlytics.get_bonus);
                }
            }
        }
        catch (Exception e)
        {
            LogUtils.LogError(e.Message, true);
        }

        GameMainManager.Instance.StopDiamond();
        if (_diamondEffect != null)
        {
            StopCoroutine(_diamondEffect);
        }
    }

    public void PlayCombTx()
    {
        _txComb.SetActive(true);
    }

    /// <summary>
    /// Sets the bonus fields, then calls the plain SetData, which starts the countdown that reads
    /// them. AllSec is counted from beginTime when it is positive, else from now. For example,
    /// endTime 1000 and beginTime 400 give 600, while beginTime 0 at time 700 gives 300. The cash
    /// value is cut to an int.
    /// </summary>
    public void SetData(FishModel itemModel, FishItemType itemType, long endTime, float cash, long beginTime = 0, DigitTypeReward digitType = DigitTypeReward.Diamond)
    {
        if (beginTime <= 0)
        {
            AllSec = (int)(endTime - DateUtils.GetCurTimeStamp());
        }
        else{
            AllSec = (int)(endTime - beginTime);
        }
        _digitType = digitType;
        BonusEndTime = endTime;
        BonusDia = (int)cash;

        // Digit and diamond views exclude each other; BNB and BTC each show their own marker.
        _objDigitFish.SetActive(digitType != DigitTypeReward.Diamond);
        _objTmpBouns.SetActive(digitType == DigitTypeReward.Diamond);
        _objBNB.SetActive(digitType == DigitTypeReward.BNB);
        _objBTC.SetActive(digitType == DigitTypeReward.BTC);

        _imgBounsFish.enabled = digitType == DigitTypeReward.Diamond;

        SetData(itemModel, itemType);

        // Runs after the inner SetData, so with UserInfoModel.isTest set the diamond text stays
        // hidden even for a Diamond bonus.
        if (UserInfoModel.isTest)
        {
            _objTmpBouns.SetActive(false);
        }
    }

    /// <summary>
    /// Preview only: it changes images, alpha and the normal sprite, and never reads or changes
    /// _itemModel.
    /// </summary>
    public void SetTmpView(float alpha,int level,bool isBonus = false)
    {
        _imgFishBonus.gameObject.SetActive(isBonus);
        _imgFishNormal.gameObject.SetActive(!isBonus);
        _cvsGroup.alpha = alpha;
        // The sprite name is built from the level argument, not from the model.
        _imgFishNormal.sprite = AssetManager.Instance.GetFishByName(StringUtils.Format("yu{0}_a", level));
    }

    public void SetRunStatu(bool isStart)
    {
        IsRuning = isStart;
        // A running fish is drawn at half alpha, otherwise fully opaque.
        _cvsGroup.alpha = isStart ? 0.5f : 1;
    }

    public Vector3 GetNormalPosition(bool isLocal = false)
    {
        if (!isLocal)
        {
            return _imgFishNormal.transform.position;
        }
        else
        {
            return _imgFishNormal.transform.localPosition;
        }
    }

    /// <summary>
    /// Sets the new id, raises the level by one, then copies that level's stats from
    /// GameMainManager into the existing model. Reset leaves fishId alone, so the id set first
    /// survives the copy. The sprite and label are then refreshed to match.
    /// </summary>
    public void UpgradeLevel(string newFishId)
    {
        _itemModel.fishId = newFishId;
        _itemModel.level++;
        FishModel cpyFishModel = GameMainManager.Instance.GetFishModelById(_itemModel.level);
        _itemModel.Reset(cpyFishModel);
        _imgFishNormal.sprite = AssetManager.Instance.GetFishByName(StringUtils.Format("yu{0}_a", _itemModel.level));
        _txt.text = _itemModel.fishId.ToString();
    }

    /// <summary>
    /// Level 0 and alpha 0 make the slot read as empty. It does not stop coroutines; the reward
    /// callbacks do that themselves.
    /// </summary>
    public void Clear()
    {
        _cvsGroup.alpha = 0;
        _itemModel.level = 0;
        isBonusFish = false;
        _digitType = DigitTypeReward.Diamond;
        _objDigitFish.SetActive(false);
        _objTmpBouns.SetActive(false);
        _imgBounsFish.enabled = false;
    }
}
/// <summary>
/// Stats for one fish level, plus the slot's id and its three sprites.
/// </summary>
public class FishModel
{
    public string fishId;
    public int level;                       //等级（图鉴权重按等级排序）
    public string name;                           //名字
    public ComputeStringInt production;                   //每秒产出
    public int interval;                    //产出间隔多少秒
    public float intervalSec;               //间隔中产出的奖励
    public ComputeStringInt intervalReward;               //间隔合计奖励
    public ComputeStringInt price;                        //每次购买价格
    public float priceIncrease;             //价格是上次的多少倍
    public int priceDiamond;                //每次购买价格(钻石)
    public int priceDiamondIncrease;        //价格是上次的多少倍(钻石)
    public int unlockReward;                //解锁可以获得的钻石
    public int unlockLevel;                 //解锁条件需要达到的等级
    public ComputeStringInt sellPrice;                    //售出价格
    public string des;                            //鱼的描述
    public int candy; //升级获取的水晶
    public bool isRuning;
    public bool isBonus;

    public Sprite normalSpr;
    public Sprite runSpr;
    public Sprite lockSpr;

    public FishModel() { }

    /// <summary>
    /// Copies the listed stats and sprites field by field. fishId, candy, isRuning and isBonus are
    /// left at their defaults.
    /// </summary>
    public FishModel(FishModel cpy)
    {
        level = cpy.level;                      //等级（图鉴权重按等级排序）
        name = cpy.name;                            //名字
        production = cpy.production;                    //每秒产出
        interval = cpy.interval;                        //产出间隔多少秒
        intervalSec = cpy.intervalSec;                  //间隔中产出的奖励
        intervalReward = cpy.intervalReward;                //间隔合计奖励
        price = cpy.price;                          //每次购买价格
        priceIncrease = cpy.priceIncrease;              //价格是上次的多少倍
        priceDiamond = cpy.priceDiamond;                //每次购买价格(钻石)
        priceDiamondIncrease = cpy.priceDiamondIncrease;    //价格是上次的多少倍(钻石)
        unlockReward = cpy.unlockReward;                //解锁可以获得的钻石
        unlockLevel = cpy.unlockLevel;                  //解锁条件需要达到的等级
        sellPrice = cpy.sellPrice;                      //售出价格
        des = cpy.des;                              //鱼的描述

        normalSpr = cpy.normalSpr;
        runSpr = cpy.runSpr;
        lockSpr = cpy.lockSpr;
    }

    /// <summary>
    /// Same field set as the copy constructor, written onto this instance so every holder of it
    /// sees the new stats. fishId, candy, isRuning and isBonus keep their current values.
    /// </summary>
    public void Reset(FishModel cpy)
    {
        level = cpy.level;                      //等级（图鉴权重按等级排序）
        name = cpy.name;                            //名字
        production = cpy.production;                    //每秒产出
        interval = cpy.interval;                        //产出间隔多少秒
        intervalSec = cpy.intervalSec;                  //间隔中产出的奖励
        intervalReward = cpy.intervalReward;                //间隔合计奖励
        price = cpy.price;                          //每次购买价格
        priceIncrease = cpy.priceIncrease;              //价格是上次的多少倍
        priceDiamond = cpy.priceDiamond;                //每次购买价格(钻石)
        priceDiamondIncrease = cpy.priceDiamondIncrease;    //价格是上次的多少倍(钻石)
        unlockReward = cpy.unlockReward;                //解锁可以获得的钻石
        unlockLevel = cpy.unlockLevel;                  //解锁条件需要达到的等级
        sellPrice = cpy.sellPrice;                      //售出价格
        des = cpy.des;                              //鱼的描述

        normalSpr = cpy.normalSpr;
        runSpr = cpy.runSpr;
        lockSpr = cpy.lockSpr;
    }
}
/// <summary>
/// Player profile and server-supplied settings. One shared instance is reached through Instance and
/// filled by LoginSuccess.
/// </summary>
public class UserInfoModel
{
    /// <summary>
    /// These static flags belong to the class, not the instance, so ExitLogin does not reset them.
    /// </summary>
    public static bool isTest = false;
    public static bool IsInCheck = true;
    public static bool IOSSplash = false;
    public static bool AndroidSplash = false;
    public static bool IsFullScreenShow = false;
    public string UserId = "";
    public string KFQQ = "123456789";
    public string UserNick = "player";
    public string UserSign = string.Empty;
    public string AliAccount = string.Empty;
    /// <summary>
    /// Starting coin value; LoginSuccess replaces it with the server's value.
    /// </summary>
    ComputeStringInt curCoins = 100000;
    int curDiamonds = 0;
    public bool IsBxUser = false;
    public string ConfigVersion;
    public long BonusFishStamp;
    public long BonusFishStampBegin;
    public float BonusFishCash_E = 0;
    public DigitTypeReward _digitBonusFishType = DigitTypeReward.Diamond;
    public Sprite ActivityBg;
    public Sprite ActivityBtn;
    public static bool IsOpenActivity = false;
    public string AliNickName;
    public float BonusFishCash;

    public string YestdMaxUserName;
    public int YestMaxCount;
    public int YestDefeatPer;
    public int YestReward;

    public float FH_Progress;

    public string HonorUrl;
    public bool IsShowHonor = false;
    public bool IsShowHonor_android = false;
    public bool IsShowHonor_iOS = false;

    public float App1Per;
    public float App2Per;

    public int LotteryTimes = 3;

    public string ContentApp1;

    public string ShareTips;
    public int TodayDiamonds = 0;

    public int TotalCashDivide;
    public int TotalDiamonds = 0;

    public int LoginSequenceDays;

    public string Phone = "";
    public string QQID = "";
    public string WXID = "";
    public string WXNick = "";
    public string WX_unionid;

    public bool BonusFishListSwitch;
    public string BxUpdateUrl;

    //红包H5活动
    public bool IsShowRed;
    public string RedUrl;

    public float TodayBTC;

    public float AdCacheTimeout = 3;


    public int FreeVdIntervalMax;
    public int FreeVdIntervalMin;
    public int VideoUpper;
    public int VideoHastimes;
    public string AdCacheTips;
    public int VideoValMin;
    public int VideoValMax;
    public int VideoLeftTimes;

    public int FSVideo_Lottery = 50;
    public int FSVideo_Task = 50;

    public int ActivityRewardDiamond;

    public long SpeedUpTime;
    public Sprite UserHeadSpr;

    public Dictionary<int, int> DictAdsCount = new Dictionary<int, int>();
    public delegate void UserIntervalRewardDel();
    public delegate void UserCoinDel(string cc);
    public delegate void UserDiamondDel(int count);
    public delegate void UserAccountDel();
    public ComputeStringInt OfflineEarning = 0; //离线收益
    public string InviteUrl = string.Empty;

    public int UserLevel = 1;
    public int TodayChestGetCount = 0;
    public int TodayEventGetCount = 0;

    /// <summary>
    /// Highest unlocked fish level; after login only UnlockNewFish raises it, and never lowers it.
    /// </summary>
    private int maxFishLevel = 1;
    private string headUrl = string.Empty;
    /// <summary>
    /// Fish level to lifetime purchase count; filled by LoginSuccess and read through
    /// GetFishBuyCountSafe.
    /// </summary>
    private Dictionary<int, int> historyBuyCount = new Dictionary<int, int>();
    private List<FishStatModel> _lstFishStats = new List<FishStatModel>();
    /// <summary>
    /// Views hook these delegates; each currency change below invokes the matching one if it is
    /// set.
    /// </summary>
    public UserIntervalRewardDel RefreshUserIntervalReward;
    public UserCoinDel RefreshUserCoins;
    public UserDiamondDel RefreshUserDiamonds;
    public UserAccountDel RefreshAccount;
    private static UserInfoModel instance;

    public Dictionary<TaskType, int> DictCurTaskProgress = new Dictionary<TaskType, int>();
    public List<string> LstShareImage = new List<string>();


    public int MaxFishLevel { get { return maxFishLevel; } }
    public string HeadUrl { get { return headUrl; } }
    public ComputeStringInt CurCoins { get { return curCoins; } }
    public int CurDiamonds { get { return curDiamonds; } set { curDiamonds = value; } }
    public float CurMoney { get { return Utils.MathUtils.ConvertPointNum(curDiamonds, 2); } }
    public Dictionary<int, int> HistoryBuyCount { get { return historyBuyCount; } }
    public List<FishStatModel> LstCurFish { get { return _lstFishStats; } }
    public int MaxDayChestCount = 6;
    public int ChestInterval = 20;
    public int MaxDayEventCount = 10;
    public int EventInterval = 20;

    public void LoginSuccess()
    {

    }

    /// <summary>
    /// Created on first access. ExitLogin sets it back to null, so the next access returns a fresh
    /// default profile.
    /// </summary>
    public static UserInfoModel Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new UserInfoModel();
            }
            return instance;
        }
        set
        {
            instance = value;
        }
    }

    /// <summary>
    /// Fills this instance from the login response. It must run once per instance: Dictionary.Add
    /// on ads keys 1 and 2 throws if they already exist. UserId is not assigned here, so it has to
    /// be set before this call, because the last step passes it to ApplicationController.
    /// </summary>
    public void LoginSuccess(ref JsonData jd)
    {
        LstShareImage.Clear();
        DictAdsCount.Add(1,0);
        DictAdsCount.Add(2,0);

        AliAccount = jd.TryGetString("ali_account");
        AliNickName = jd.TryGetString("ali_nickname");
        UserNick = jd.TryGetString("nickname");
        Phone = jd.TryGetString("phone");
        maxFishLevel = jd.TryGetIntInFalse("upperFishId");
        UserLevel = jd.TryGetInt("level");

        IsBxUser = jd.TryGetBool("isBiXiang");
        TodayChestGetCount = jd.TryGetIntInFalse("treasureNumber");
        TodayEventGetCount = jd.TryGetIntInFalse("boxNumber");

        TodayDiamonds = jd.TryGetIntInFalse("todayDiamond");
        LoginSequenceDays = jd.TryGetIntInFalse("loginDays");

        // The box and event sections are applied only when present; otherwise ChestInterval 20,
        // MaxDayChestCount 6 and MaxDayEventCount 10 stay in place.
        var boxJD = jd["box"];
        if (boxJD != null)
        {
            ChestInterval = boxJD.TryGetIntInFalse("each");
            MaxDayChestCount = boxJD.TryGetIntInFalse("todayUpper");
        }

        var eventJD = jd["event"];
        if (eventJD != null)
        {
            MaxDayEventCount = eventJD.TryGetIntInFalse("todayUpper");
        }

        var dividJD = jd["divide"];
        if (dividJD != null)
        {
            // A fraction becomes a whole percent, cut toward zero: 0.155 gives 15.
            App1Per = (int)(dividJD.TryGetFloat("apprentice") * 100);
            App2Per = (int)(dividJD.TryGetFloat("disciple") * 100);
        }

        UserSign = jd.TryGetString("signature");
        curDiamonds = jd.TryGetInt("diamond");


        TotalDiamonds = (int)(jd.TryGetFloat("allDiamond"));
        curCoins = jd.TryGetBigNumber("jinbi");
        curCoins = curCoins.TrimFloat();
        TotalCashDivide = jd.TryGetInt("diamond_division");

        WXID = jd.TryGetString("wx_openid");
        WXNick = jd.TryGetString("wx_nickname");
        headUrl = jd.TryGetString("avatar");
        WX_unionid = jd.TryGetString("wx_unionid");

        // speedTime is either "false" or a timestamp. Any other text makes long.Parse throw. A
        // time already past becomes 0, so a nonzero SpeedUpTime always lies in the future at
        // login.
        string speedTime = jd.TryGetString("speedTime");
        SpeedUpTime = (speedTime.ToLower() == "false" ? 0 : long.Parse(speedTime));
        if (SpeedUpTime <= DateUtils.GetCurTimeStamp())
        {
            SpeedUpTime = 0;
        }

        JsonData jdPoolFish = jd["poolFishes"];
        jdPoolFish.SetJsonType(JsonType.Array);

        JsonData bonusFishJD = jd["bonusFish"];

        // -1 marks that no bonusFish section came back.
        int bonusLevel = -1;
        if (bonusFishJD != null)
        {
            bonusLevel = bonusFishJD.TryGetInt("bonusFishId");
            BonusFishStamp = bonusFishJD.TryGetLong("endTimeStamp");
            BonusFishCash_E = bonusFishJD.TryGetFloat("bonusEarning");
            BonusFishStampBegin = bonusFishJD.TryGetLong("beginTimeStamp");
        }

        // When a digit bonus is present, it sets the end stamp and zeroes the diamond cash. The
        // begin stamp from bonusFish, if any, is kept.
        JsonData bonusDigitFishJD = jd["bonusDigitFish"];

        if(bonusDigitFishJD != null)
        {
            _digitBonusFishType = (DigitTypeReward)bonusDigitFishJD.TryGetIntInFalse("digitId");
            BonusFishCash_E = 0;
            BonusFishStamp = bonusDigitFishJD.TryGetLong("endTimeStamp");
        }

        for (int i = 0; i < jdPoolFish.Count; i++)
        {
            // Only the first pool entry can be flagged as bonus. It is flagged when bonusLevel is
            // neither -1 nor 0, or when the digit type's int value is above 0. For example,
            // bonusFishId 5 flags entry 0; with no bonus sections and a digit type of 0 nothing is
            // flagged.
            if (i == 0 && ((bonusLevel != -1 && bonusLevel != 0)||(int)_digitBonusFishType > 0) )
            {
                //最高级那条鱼设置为limit
                LstCurFish.Add(new FishStatModel(jdPoolFish[i].TryGetInt("fish_id"), jdPoolFish[i].TryGetBool("is_moving"), jdPoolFish[i].TryGetString("id"),true));
            }
            else
            {
                LstCurFish.Add(new FishStatModel(jdPoolFish[i].TryGetInt("fish_id"), jdPoolFish[i].TryGetBool("is_moving"), jdPoolFish[i].TryGetString("id"), false));
            }
        }

        // At most 15 fish are kept; entries past index 14 are dropped from the end.
        if (LstCurFish.Count > 15)
        {
            LstCurFish.RemoveRange(15, LstCurFish.Count - 15);
        }

        // Rows with the same fish_id add their buy_times together instead of replacing each other.
        foreach (JsonData item in jd["fishes"])
        {
            if (historyBuyCount.ContainsKey(item.TryGetInt("fish_id")))
            {
                historyBuyCount[item.TryGetInt("fish_id")] += item.TryGetInt("buy_times"); ;
            }
            else
            {
                historyBuyCount.Add(item.TryGetInt("fish_id"), item.TryGetInt("buy_times")); ;
            }
        }

        JsonData inviteJD = jd["invite"];
        InviteUrl = inviteJD.TryGetString("url");
        JsonData imgJD = inviteJD["images"];
        for (int i = 0; i < imgJD.Count; i++)
        {
            LstShareImage.Add(imgJD[i].ToString());
        }

        JsonData honorJD = jd["honor"];
        IsShowHonor = honorJD.TryGetBool("isShow");
        HonorUrl = honorJD.TryGetString("url");
        IsShowHonor_android = honorJD.TryGetBool("androidIsShow");
        IsShowHonor_iOS = honorJD.TryGetBool("iOSIsShow");

        JsonData vdInterval = jd["timeInterval"];
        FreeVdIntervalMin = vdInterval.TryGetInt("min");
        FreeVdIntervalMax = vdInterval.TryGetInt("max");


        JsonData freeVideoJD = jd["free"];
        VideoUpper = freeVideoJD.TryGetInt("upper");
        VideoHastimes = freeVideoJD.TryGetInt("hasTimes");

        BonusFishCash = jd.TryGetFloat("bonusFishEarning");

        BonusFishListSwitch = jd.TryGetBool("bonusShow");

        BxUpdateUrl = jd.TryGetString("bixiangUpdateUrl");

        // Any exception in the video or redEnvelop reads is swallowed. The remaining fields keep
        // their earlier values and login continues.
        try
        {
            //视频失效是否提示
            var video = jd["video"];
            VideoValMax = video.TryGetInt("max");
            VideoValMin = video.TryGetInt("min");
            VideoLeftTimes = jd.TryGetInt("leftTimes");

            var redEnv = jd["redEnvelop"];
            IsShowRed = redEnv.TryGetBool("isShow");
            RedUrl = redEnv.TryGetString("url");
        }
        catch (Exception ex)
        {

        }

        JsonData adCacheTipsJD = jd["ad"];
        AdCacheTips = adCacheTipsJD.TryGetString("title");
        AdCacheTimeout = adCacheTipsJD.TryGetFloat("timeout");

        adCacheTipsJD = jd["fullScreenAd"];
        FSVideo_Task = adCacheTipsJD.TryGetInt("task");
        FSVideo_Lottery = adCacheTipsJD.TryGetInt("lottery");

        // Gifts read before an exception stay in LstGiftBoxes; the rest are skipped.
        try
        {
            foreach (JsonData item in jd["gifts"])
            {
                GiftBox g = new GiftBox();
                g.Id = item.TryGetString("giftId");
                g.Type = item.TryGetInt("type");
                g.GiftNum = item.TryGetInt("giftNum");
                LstGiftBoxes.Add(g);
            }
        }
        catch (Exception ex)
        {

        }
        // Runs last, after every profile field is set, and hands the user id and uTimes to
        // ApplicationController before IsStartHeart is set.
        ApplicationController.Instance.UpdateUserId(UserId, jd.TryGetInt("uTimes"));
        ApplicationController.Instance.IsStartHeart = true;
        
        
    }

    /// <summary>
    /// Not clamped: a count of 7 against a maximum of 6 returns -1.
    /// </summary>
    public int GetRestChestCount()
    {
        return MaxDayChestCount - TodayChestGetCount;
    }

    public int GetRestEventCount()
    {
        return MaxDayEventCount - TodayEventGetCount;
    }

    /// <summary>
    /// 增加硬币
    /// </summary>
    /// <param name="v"></param>
    public void AddCoins(ComputeStringInt v)
    {
        curCoins += v;
        RefreshUserCoins?.Invoke(Utils.MiscUtils.GetDataUnit(CurCoins));
    }

    /// <summary>
    /// 增加钻石
    /// </summary>
    /// <param name="v"></param>
    public void AddDiamonds(int v)
    {
        curDiamonds += v;
        RefreshUserDiamonds?.Invoke(curDiamonds);
    }

    /// <summary>
    /// 设置硬币
    /// </summary>
    /// <param name="v"></param>
    public void SetCoins(ComputeStringInt v)
    {
        curCoins = v;
        RefreshUserCoins?.Invoke(Utils.MiscUtils.GetDataUnit(CurCoins));
    }

    /// <summary>
    /// 刷新钻石
    /// </summary>
    /// <param name="v"></param>
    public void RefreshDiamonds(int v)
    {
        curDiamonds = v;
        RefreshUserDiamonds?.Invoke(curDiamonds);
    }

    public void RefreshUserAccount()
    {
        RefreshAccount?.Invoke();
    }

    /// <summary>
    /// Caps the result at 400. A level not yet seen is added with 0 as a side effect, so later
    /// increments can use the indexer.
    /// </summary>
    public int GetFishBuyCountSafe(int level)
    {
        if (historyBuyCount.ContainsKey(level))
        {
            return Math.Min(historyBuyCount[level], 400);
        }
        else
        {
            historyBuyCount.Add(level, 0);
            return 0;
        }
    }

    public string GetUserStringCoin()
    {
        return MiscUtils.GetDataUnit(curCoins);
    }

    /// <summary>
    /// The first increase creates the entry at 1; later ones add 1.
    /// </summary>
    public void TaskRateIncrease(TaskType t)
    {
        if (DictUserTaskRate.ContainsKey(t))
        {
            DictUserTaskRate[t]++;
        }
        else
        {
            DictUserTaskRate.Add(t, 1);
        }
    }

    /// <summary>
    /// Reading an unknown task type stores 0 for it.
    /// </summary>
    public int GetTaskRate(TaskType t)
    {
        if (!DictUserTaskRate.ContainsKey(t))
        {
            DictUserTaskRate.Add(t, 0);
        }

        return DictUserTaskRate[t];
    }

    public bool HasLeftFreeTimes()
    {
        return VideoHastimes < VideoUpper;
    }

    /// <summary>
    /// 解锁新的鱼
    /// </summary>
    /// <param name="v"></param>
    public void UnlockNewFish(int unlockLevel, string newFishId, JsonData jd,bool isBonus = false, bool isBX = false)
    {
        if (unlockLevel > maxFishLevel)
        {
            TaskUIs.CheckTaskStatus();
            AudioManager.Instance.PlayOneShot("unlocknewfish");

            maxFishLevel = unlockLevel;


            if (isBonus==false)
            {
                FishModel fm = GameMainManager.Instance.GetFishModelByIdWithoutCopy(unlockLevel);
                if (fm.unlockReward > 0)
                {
                    var ui = UIManager.Instance.OpenUiForm<RewardGetUI2s>();
                    AddDiamonds(fm.unlockReward);
                    ui.SetUIProperties(RewardUIType.NewFish, fm.unlockReward, curDiamonds,true, FishDouble, false, isBX ? fm.candy : 0);
                }                
                
                // Stored even when no form opened because unlockReward was 0.
                _newReward = fm.unlockReward;
                _cerJd = jd;
                _newFishId = newFishId;                
            }
        }
    }
    /// <summary>
    /// Carried from UnlockNewFish to FishDouble, FishDoubleCallback and CertPop. A second unlock
    /// before they run overwrites the first one's values.
    /// </summary>
    private JsonData _cerJd;
    private string _newFishId;
    private int _newReward;
    /// <summary>
    /// Both branches end in CertPop. Choosing to double sends uid and newFishId first, and CertPop
    /// then runs from the request callback.
    /// </summary>
    private void FishDouble(bool isDouble)
    {
        if (isDouble)
        {
            Dictionary<string, string> param = new Dictionary<string, string>();

            param.Add("uid", UserId);
            param.Add("newFishId", _newFishId.ToString());

            Utils.NetworkUtils.SendHttpPostRequest(
                "https://api.fishgame.example/api/fish/combineDouble",

                Utils.NetworkUtils.GetParamSrc(param),
                    FishDoubleCallback);
        }
        else
        {
            CertPop();
        }
    }
    /// <summary>
    /// A validated response credits _newReward a second time; for an unlock reward of 50, the
    /// player ends with 100. CertPop runs even when the request failed.
    /// </summary>
    private void FishDoubleCallback(UnityWebRequest uwr)
    {
        bool isSuccess = false;
        try
        {
            JsonData jd = JsonMapper.ToObject(uwr.downloadHandler.text);

            if (Utils.NetworkUtils.ValidateResponse(ref jd))
            {
                isSuccess = true;
            }
        }
        catch (Exception e)
        {
            LogUtils.LogError(e.Message, true);
        }

        if (isSuccess)
        {
            ThirdPartySdkManager.Instance.UmengCollect(Anlytics.Double_rewards_newfish);
            AddDiamonds(_newReward);
            TipsManager.Instance.OpenTips("已获得翻倍奖励");
        }
        CertPop();
    }

    /// <summary>
    /// One-shot: it clears _cerJd afterwards, so later calls return at once. When reward is 1 it
    /// opens CertUIs and credits that response's coin and diamond amounts.
    /// </summary>
    private void CertPop()
    {
        if (_cerJd == null)
            return;
        int isWelcom = _cerJd.TryGetInt("reward");
        int d = _cerJd.TryGetInt("diamond");
        ComputeStringInt c = _cerJd.TryGetBigNumber("coin");
        string ct = _cerJd.TryGetString("content");
        if (isWelcom == 1)
        {
            UIManager.Instance.OpenUiForm<CertUIs>().SetData(ct, c, d);
            AddCoins(c);
            AddDiamonds(d);
        }
        _cerJd = null;
    }

    /// <summary>
    /// Only drops the shared instance. Objects still holding the old reference keep it, and the
    /// static flags keep their values.
    /// </summary>
    public void ExitLogin()
    {
        instance = null;
    }

    /// <summary>
    /// Filled from the gifts array during LoginSuccess; never cleared here.
    /// </summary>
    public List<GiftBox> LstGiftBoxes = new List<GiftBox>();

    /// <summary>
    /// Backing store for TaskRateIncrease and GetTaskRate; separate from DictCurTaskProgress.
    /// </summary>
    public Dictionary<TaskType, int> DictUserTaskRate = new Dictionary<TaskType, int>();
}
/// <summary>
/// Saved state of one pool slot from login: level, moving flag, server id, and whether it is the
/// bonus slot.
/// </summary>
public class FishStatModel
{
    public int Level;
    public bool IsRuning;
    public string FishId;
    public bool isBonus;

    public FishStatModel(int level, bool isRuning,string fishId,bool isBonus)
    {
        Level = level;
        IsRuning = isRuning;
        FishId = fishId;
        this.isBonus = isBonus;
    }
}

public class AdsModel
{
    public int priority;
    public int Platform;
    public int Limit;
    public int Percent;
}
