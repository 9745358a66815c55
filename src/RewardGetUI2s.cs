/*
 * Shows a pop-up window that reports a reward (coins, diamonds, a speed boost, lottery results, a
 * new fish, bonus-fish passes, digital-coin income or a failed combine) and offers follow-up
 * actions such as watching a video for a multiplied or free reward. The caller opens the form,
 * whose Open resets the callback and starts the banner, ad-count request and free-video countdown.
 * The caller then calls one of the Set...Properties methods, each of which ends in SetRewardType,
 * which switches every widget on or off for the chosen type. Video results come back through
 * FreeWatchCallback or DoubleWatchCallback, which pass the outcome to the caller's callback and
 * close the window. Closing kills the tween and coroutines, runs the one-shot close action, and
 * may chain a new instance of this form for pending offline earnings.
 */
using DG.Tweening;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UIGF;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Utils;

public class RewardGetUI2s : BaseUIForm {


    [SerializeField]
    Image _imgBg;

    [Header("奖励显示图标")]
    [SerializeField]
    GameObject _objRDCase;
    [SerializeField]
    GameObject _objRDNCoin;
    [SerializeField]
    GameObject _objRDNBonusFish;
    [SerializeField]
    GameObject _objRDFish;
    [SerializeField]
    GameObject _objRDSpeed;
    [SerializeField]
    GameObject _objRDDiamond;
    [SerializeField]
    GameObject _objRDLargeCoin;
    [SerializeField]
    GameObject _objRDLottery;
    [SerializeField]
    GameObject _objRDCombFail;
    [SerializeField]
    GameObject _objPersonInfo;
    [SerializeField]
    GameObject _objBonusFishInfo;
    [SerializeField]
    GameObject _objCombInfo;
    [SerializeField]
    Image _objCoinIcon;
    [SerializeField]
    Image _objDiaIcon;
    [SerializeField]
    GameObject _objLotIcon;
    [SerializeField]
    GameObject _objNormalCt;
    [SerializeField]
    GameObject _objSpeed;
    [SerializeField]
    GameObject _objInvite;
    [SerializeField]
    GameObject _objApprentice;
    [SerializeField]
    GameObject _objBonusinfo;

    [SerializeField]
    RectTransform _traAd;
    [SerializeField]
    GameObject _objBxIcon;

    [SerializeField]
    GameObject _objBNBFish_icon;

    [SerializeField]
    GameObject _objBTCFish_icon;
    [SerializeField]
    GameObject _objRDNBonusFish_digit;




    [Header("特效")]
    [SerializeField]
    RectTransform _traFlash;
    [SerializeField]
    GameObject _objEfSmall;
    [SerializeField]
    GameObject _objEfLarge;

    [Header("文本")]
    [SerializeField]
    Text _txtTitle;
    [SerializeField]
    Text _txtBounsTitle;
    [SerializeField]
    Text _txtRDCount;
    [SerializeField]
    Text _txtDiamond;
    [SerializeField]
    Text _txtDiamondCount;
    [SerializeField]
    Text _txtMoney;
    [SerializeField]
    Text _txtApDiamondCount;
    [SerializeField]
    Text _txtDefeat;
    [SerializeField]
    Text _txtApDesc;
    [SerializeField]
    Text _txtSpeed;
    [SerializeField]
    Text _txtVideoTime;
    [SerializeField]
    Text _txtBtnGain;
    [SerializeField]
    Text _txtVideoTimes;
    [SerializeField]
    Timer _txtFishTime;
    [SerializeField]
    Text _txtBonusRMB;
    [SerializeField]
    Text _txtBonusTime;
    [SerializeField]
    Text _txtBonusBz;
    [SerializeField]
    GameObject _txtFreeGet;
    [SerializeField]
    Text _txtBxCoin;


    [SerializeField]
    GameObject _objBNB_bonus;
    [SerializeField]
    GameObject _objBTC_bonus;

    [SerializeField]
    Text _txtDigitCoinCount_bouns;

    [SerializeField]
    GameObject _bxProblem;

    [Header("按钮")]
    [SerializeField]
    GameObject _btnClose;
    [SerializeField]
    Text _txtBtnClose;
    [SerializeField]
    GameObject _btnGain;
    [SerializeField]
    GameObject _btnWallet;
    [SerializeField]
    GameObject _btnFree;
    [SerializeField]
    GameObject _btnDetail;
    [SerializeField]
    GameObject _btnLottery;
    [SerializeField]
    GameObject _btnConfirm;
    [SerializeField]
    GameObject _btnGoBonusFish;

    private const string REWARD_GET_INTRO_FREE = "金币不足";
    private const string REWARD_TITLE_OFFLINE = "离线收益";
    private const string REWARD_TITLE_GET = "恭喜获得";
    private const string VIDEO_WATCH = "剩余视频次数：{0}（每日中午、晚上12点重置）";
    private const string MONEY = "{0} ≈ <color=#f07232>{1}元红包</color>";
    private const string APPRENTICE = "击败{0}%玩家";

    /// <summary>
    /// Reward amount from the last setup call; SetRewardType reads it only to build the speed-boost
    /// duration text.
    /// </summary>
    private ComputeStringInt _rewardNormalCount = 0;
    private float _defeatPer;
    private string _appDesc;

    //标识奖励类型
    private bool _isNormalC;
    private bool _isSpeed;
    private bool _isInvite;
    private bool _isNormalD;
    private bool _isOffline;
    private bool _isFreeC;
    private bool _isApprentice;
    private bool _isLotteryType;
    private bool _isNewFish;
    private bool _isBonusFish;
    private bool _isDigitBonus;

    private bool _isBonusDia;
    private bool _isCombFail;

    /// <summary>
    /// Set per setup call; it gates the multiply button and the remaining-video text, and hides the
    /// personal info panel.
    /// </summary>
    private bool _isMayDouble;
    private bool _isMayTriple;
    private bool _isLottery;

    private bool _isFirstAndroidBanner = true;

    /// <summary>
    /// End time of the bonus-fish pass, in the same units as DateUtils.GetCurTimeStamp;
    /// SetRewardType subtracts the current stamp from it to get the remaining time.
    /// </summary>
    private long _bonusFishStamp;//红鲸时间戳

    private int _candyCount;//糖果数量
    private string _digitCount;//数字货币

    /// <summary>
    /// No setup call other than the two bonus ones assigns this, so other reward types see the
    /// value left by an earlier call, and the BNB/BTC icons follow it.
    /// </summary>
    private DigitTypeReward _digitType;//数字货币类型

    /// <summary>
    /// Filled in Init; SetRewardType indexes it with _digitType, so every DigitTypeReward value it
    /// can meet must be added there first or the lookup throws.
    /// </summary>
    private Dictionary<DigitTypeReward, string> _digitTitle = new Dictionary<DigitTypeReward, string>();

    private int _fishId = -1;

    /// <summary>
    /// Run once by Close and then cleared, so a later close does not fire it again.
    /// </summary>
    private Action _closeAction;

    /// <summary>
    /// Receives true or false from a video or close result; callers clear it after use so it fires
    /// at most once per setup.
    /// </summary>
    private Action<bool> _doubleCallback;

    /// <summary>
    /// Looping wobble tween on the gain button; Open builds it when null and Close kills and nulls
    /// it, so each opening gets a fresh one.
    /// </summary>
    public Sequence se;

    private void BindListener() {
        // Closing without watching reports false to the pending callback before it is dropped, so
        // the caller can settle a reward that was not multiplied.
        UGUIEventListener.Get(_btnClose).onClick = a => {
            Close();
            ADManager.Instance.CloseBanner();

            if (_doubleCallback != null) {
                _doubleCallback(false);
                _doubleCallback = null;
            }

            // Runs after this window is closed, so a pending offline-earnings pop-up can open a
            // new instance of this form.
            JugeOfflineReward();
        };

        UGUIEventListener.Get(_btnGain).onClick = GainDoubleClick;
        UGUIEventListener.Get(_btnFree).onClick = FreeClick;
        UGUIEventListener.Get(_btnDetail).onClick = DetailClick;
        UGUIEventListener.Get(_btnLottery).onClick = LotteryClick;
        UGUIEventListener.Get(_btnConfirm).onClick = ConfirmClick;
        UGUIEventListener.Get(_btnWallet).onClick = WalletClick;
        UGUIEventListener.Get(_btnGoBonusFish).onClick = a => {
            //去分红鲸页面
            UIManager.Instance.OpenUiForm<FHFishUIs>();
            Close();
        };
        UGUIEventListener.Get(_bxProblem).onClick = a => {
            UIManager.Instance.OpenUiForm<BxValueUI>();
        };
    }

    /// <summary>
    /// Dictionary.Add throws on a duplicate key, so Init must run only once per instance, and
    /// before any setup call that reads _digitTitle.
    /// </summary>
    public override void Init() {
        base.Init();
        BindListener();
        _digitTitle.Add(DigitTypeReward.Diamond, "");
        _digitTitle.Add(DigitTypeReward.BTC, "BTC");
        _digitTitle.Add(DigitTypeReward.BNB, "BNB");
        // Full turn every 3 seconds, looped forever with linear easing, so the flash keeps
        // spinning at a steady speed for the life of the object.
        _traFlash.DORotate(new Vector3(0, 0, 360), 3, RotateMode.FastBeyond360)
            .SetLoops(-1)
            .SetEase(Ease.Linear);
        _objEfSmall.SetActive(true);
    }

    /// <summary>
    /// 打开窗口
    /// </summary>
    public override void Open() {
        base.Open();
        // Shows a placeholder count at once; the server reply later replaces it.
        CheckAdTimes();


        // The banner is placed over the _traAd area, converted to the top-left-origin pixel
        // rectangle from CalcuAdViewRect.
        Rect rect = CalcuAdViewRect(_traAd);
        ADManager.Instance.SetBannerRect((int)rect.x, (int)rect.y, (int)rect.width, (int)rect.height);
        ADManager.Instance.LoadBanner((int)rect.width);
        // Clears any callback from an earlier opening, so SetUIProperties must be called after
        // Open for its callback to survive.
        _doubleCallback = null;
        // The close button is turned on one frame after opening rather than at once.
        StartCoroutine(SetCloseStat());

        // Sets the free-button state at once; FreeCountOn then runs the per-second countdown.
        FreeVideoTimeup();
        StartCoroutine(FreeCountOn());

        //视频次数
        _txtVideoTimes.text = StringUtils.Format(VIDEO_WATCH,
            UserInfoModel.Instance.VideoLeftTimes >= 0 ? UserInfoModel.Instance.VideoLeftTimes : 0);

        if (se == null) {
            se = DOTween.Sequence();
            var trans = _btnGain.transform;
            trans.rotation = new Quaternion(0, 0, 0, 0);

            // Punch rotation of 5 degrees about the z axis over 1 second with vibrato 6, after a 1
            // second delay, repeated forever through SetLoops(-1).
            se.Append(trans.DOPunchRotation(Vector3.forward * 5, 1f, 6).SetDelay(1f));
            se.SetLoops(-1);
        }
    }

    private IEnumerator SetCloseStat() {
        yield return WaitforUtils.WaitFrame;
        _btnClose.gameObject.SetActive(true);
        _txtBtnClose.gameObject.SetActive(false);
    }



    public void ConfirmClick(GameObject go) {
        Close();
    }

    /*
        去  钱包
    */
    public void WalletClick(GameObject go) {
        UIManager.Instance.OpenUiForm<PersonalCenterUIs>();
        Close();
    }

    /*
        再次  抽奖
    */
    public void LotteryClick(GameObject go) {
        Close();
        UIManager.Instance.GetExistsUiForm<LotteryUIs>().LotteryAgain();
    }
    /*
        双倍  领取
    */
    public void GainDoubleClick(GameObject go) {
        ADManager.Instance.ShowVideoAd(DoubleWatchCallback);
    }
    /*
        免费  领取
    */
    public void FreeClick(GameObject go) {
        // While the countdown label is visible the free reward is still cooling down, so the click
        // is ignored.
        if (_txtVideoTime.gameObject.activeInHierarchy) {
            return;
        }
        if(!UserInfoModel.Instance.HasLeftFreeTimes()) {
            //提示免费次数用完
            TipsManager.Instance.OpenTips("今日免费奖励次数已到达上限");
            return;
        }
        //播放广告
        ADManager.Instance.ShowVideoAd(FreeWatchCallback);
    }
    /*
        去  明细
    */
    public void DetailClick(GameObject go) {
        Close();
    }


    /// <summary>
    /// 获得免费金币回调
    /// </summary>
    /// <param name="isCom"></param>
    private void FreeWatchCallback(bool isCom) {
        // When FreeVdIntervalMax is 0 or less there is no cooldown; otherwise int Random.Range
        // excludes the maximum, so min 30 and max 60 give a delay of 30 to 59.
        int delay = 0;
        if (UserInfoModel.Instance.FreeVdIntervalMax > 0) {
            delay = UnityEngine.Random.Range(UserInfoModel.Instance.FreeVdIntervalMin, UserInfoModel.Instance.FreeVdIntervalMax);
        }
        // Runs whatever the video result was, so even an unfinished video starts the cooldown and
        // counts as watched.
        PlayDataManager.FreeTimeStamp = DateUtils.GetCurTimeStamp() + delay;
        FreeVideoTimeup();
        StartCoroutine(FreeCountOn());

        UserInfoModel.Instance.VideoHastimes++;

        // Unlike DoubleWatchCallback this does not clear _doubleCallback; Open clears it on the
        // next opening.
        if (_doubleCallback != null) _doubleCallback(isCom);

        Close();
    }

    //免费次数倒计时
    private void FreeVideoTimeup() {
        // A stamp of 0 means no cooldown is pending.
        long time = PlayDataManager.FreeTimeStamp;


        if (time == 0 || time <= DateUtils.GetCurTimeStamp()) {
            _txtFreeGet.SetActive(true);
            _txtVideoTime.gameObject.SetActive(false);
        }
        else {
            _txtFreeGet.SetActive(false);
            _txtVideoTime.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Counts down once per second from the stored stamp; with a stamp 3 seconds ahead it shows 3,
    /// 2 and 1, then ends. A stamp equal to the current time still shows 0 for one second, because
    /// the do-while runs its body once before testing.
    /// </summary>
    private IEnumerator FreeCountOn() {
        long time = PlayDataManager.FreeTimeStamp;
        if (time > 0 && time >= DateUtils.GetCurTimeStamp()) {
            long restTime = time - DateUtils.GetCurTimeStamp();
            do {
                _txtVideoTime.text = StringUtils.Format("下一次免费：{0}秒", restTime);
                yield return WaitforUtils.WaitForSeconds(1);
                restTime--;
            } while (restTime > 0);
        }
        // Reached on expiry or when no cooldown was pending; the stamp is reset to 0 so
        // FreeVideoTimeup treats the reward as available.
        _txtFreeGet.SetActive(true);
        _txtVideoTime.gameObject.SetActive(false);
        PlayDataManager.FreeTimeStamp = 0;
    }


    /// <summary>
    /// 获得双倍回调
    /// </summary>
    /// <param name="isCom"></param>
    private void DoubleWatchCallback(bool isCom) {
        // The callback is cleared before Close so the close path cannot report a second result.
        if (_doubleCallback != null) _doubleCallback(isCom);
        _doubleCallback = null;

        Close();
    }

    /*
        设置  结算类型 ——》  抽奖额外奖励
    */
    public void SetLotteryProperties(RewardUIType type, ComputeStringInt normalCount) {
        // Lottery results never offer a multiply button, and the diamond amount is passed as 0.
        _candyCount = 0;
        _isLottery = true;
        _isMayDouble = false;
        _rewardNormalCount = normalCount;

        SetRewardType(type, normalCount, 0);
    }

    /// <summary>
    /// timeStamp is the end time of the bonus-fish pass; the remaining time is computed later in
    /// SetRewardType.
    /// </summary>
    public void SetBonusProperties(RewardUIType type, long timeStamp, DigitTypeReward digitType) {
        _candyCount = 0;
        _isMayDouble = false;
        _isLottery = false;
        _bonusFishStamp = timeStamp;
        _digitType = digitType;
        SetRewardType(type, 0, 0);
    }

    /// <summary>
    /// Only this call sets _digitCount, which SetRewardType prints for digital-coin income.
    /// </summary>
    public void SetBonusProperties_reward(RewardUIType type, string digitCount, int candyCount, DigitTypeReward digitType = DigitTypeReward.Diamond) {
        _isMayDouble = false;
        _isLottery = false;
        _candyCount = candyCount;
        _digitCount = digitCount;
        _digitType = digitType;
        SetRewardType(type, 0, 0);
    }

    /// <summary>
    /// 查询广告次数
    /// </summary>
    public void CheckAdTimes() {
        // The placeholder stays if the request fails or the reply is rejected.
        _txtVideoTimes.text = StringUtils.Format(VIDEO_WATCH, "-");
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("uid", UserInfoModel.Instance.UserId);
        dic.Add("q", "1");
        NetworkUtils.SendHttpPostRequest("https://game.api.example/api/user/ad"
           , NetworkUtils.GetParamSrc(dic)
           , GetUploadRewardCallback);
    }

    /// <summary>
    /// 查看广告请求回调
    /// </summary>
    /// <param name="uwr"></param>
    private void GetUploadRewardCallback(UnityWebRequest uwr) {
        try {
            // Any parse or lookup error is caught and logged, leaving the placeholder text in
            // place.
            JsonData jd = JsonMapper.ToObject(uwr.downloadHandler.text);
            if (NetworkUtils.ValidateResponse(ref jd)) {
                // A missing leftTimes field is read as 0.
                UserInfoModel.Instance.VideoLeftTimes = jd["data"].TryGetInt("leftTimes", 0);
                _txtVideoTimes.text = StringUtils.Format(VIDEO_WATCH,
                    UserInfoModel.Instance.VideoLeftTimes >= 0 ? UserInfoModel.Instance.VideoLeftTimes : 0);
            }
        }
        catch (Exception e) {
            LogUtils.LogError(e.Message);
        }



    }

    /// <summary>
    /// 设置结算类型 ——》  水晶、鱼值
    /// 奖励种类、小鱼币、钻石、收益翻倍否
    /// </summary>
    public void SetUIProperties(RewardUIType type, ComputeStringInt normalCount, int dCount, bool isDouble, Action<bool> callback = null, bool isTriple = false, int candy = 0, Action closeAction = null) {
        // The only setup call that stores a close action and a result callback; it must follow
        // Open, which clears _doubleCallback.
        _closeAction = closeAction;
        _doubleCallback = callback;
        _isLottery = false;
        _rewardNormalCount = normalCount;
        _isMayDouble = isDouble;
        _isMayTriple = isTriple;
        _candyCount = candy;

        SetRewardType(type, normalCount, dCount);
    }

    /*
        设置 结算类型 ——》 师徒奖
    */
    public void SetUIProperties(RewardUIType type, int appDCount, int dCount, float defeat, string desc) {
        // Apprentice rewards pass an int that is converted to ComputeStringInt for the shared
        // display path.
        _isMayDouble = false;
        _isLottery = false;
        _rewardNormalCount = appDCount;
        _defeatPer = defeat;
        _appDesc = desc;

        SetRewardType(type, appDCount, dCount);
    }
    /// <summary>
    /// 设置 确认键类型、背景等
    /// </summary>
    private void SetRewardType(RewardUIType type, ComputeStringInt normalCount, int dCount) {
        // Each flag is an exact match on type, so at most one is true; a type not listed leaves
        // all flags false.
        _isLotteryType = RewardUIType.Lottery == type;
        _isNormalC = RewardUIType.NormalCoin == type;
        _isSpeed = RewardUIType.SpeedUp == type;
        _isInvite = RewardUIType.Diamond_Invite == type;
        _isNormalD = RewardUIType.Diamond_Normal == type;
        _isOffline = RewardUIType.OffLine_Coin == type;
        _isFreeC = RewardUIType.Free_Coin == type;
        _isApprentice = RewardUIType.Diamond_Apprentice == type;
        _isNewFish = RewardUIType.NewFish == type;
        _isBonusFish = RewardUIType.BonusFish == type;
        _isBonusDia = RewardUIType.Diamond_Bonus == type;
        _isCombFail = RewardUIType.Combine_Failed == type;

        _isDigitBonus = RewardUIType.DigitBonus == type;


        _imgBg.color = new Color(0, 0, 0, 0.65f);
        _traFlash.gameObject.SetActive(!_isCombFail);

        _objRDCase.SetActive(false);
        _objRDNCoin.SetActive(_isNormalC || _isOffline);
        _objRDSpeed.SetActive(_isSpeed);
        _objRDDiamond.SetActive(_isInvite || _isNormalD || _isApprentice || _isBonusDia);
        _objRDCase.SetActive(_isFreeC);
        _objRDLottery.SetActive(_isLotteryType);
        _objRDFish.SetActive(_isNewFish);
        _objRDCombFail.SetActive(_isCombFail);

        //这儿需要判断 数字本金和常规的分别
        if (_isBonusFish) {
            _objRDNBonusFish.SetActive(_digitType == DigitTypeReward.Diamond);
            _objRDNBonusFish_digit.SetActive(_digitType != DigitTypeReward.Diamond);
        }
        else {
            _objRDNBonusFish_digit.SetActive(_isDigitBonus);
            _objRDNBonusFish.SetActive(false);
        }

        _objBNBFish_icon.SetActive(_digitType == DigitTypeReward.BNB);
        _objBTCFish_icon.SetActive(_digitType == DigitTypeReward.BTC);
        _txtDigitCoinCount_bouns.gameObject.SetActive(_isDigitBonus);
        _objBNB_bonus.SetActive(_isDigitBonus && _digitType == DigitTypeReward.BNB);
        _objBTC_bonus.SetActive(_isDigitBonus && _digitType == DigitTypeReward.BTC);

        _objPersonInfo.SetActive((_isNormalC || _isNormalD || _isBonusDia) && !_isLottery);
        _objCoinIcon.enabled = _isNormalC || _isOffline || _isFreeC;
        _objDiaIcon.enabled = _isNormalD || _isNewFish || _isBonusDia;
        _objLotIcon.SetActive(_isLotteryType);
        // && binds tighter than ||, so this reads (_isLottery && !_isSpeed) || _isNewFish ||
        // _isDigitBonus together with the leading terms.
        _objNormalCt.SetActive(_isNormalC || _isOffline || _isFreeC || _isNormalD || _isBonusDia || (_isLottery && !_isSpeed || _isNewFish || _isDigitBonus));
        _objSpeed.SetActive(_isSpeed);
        _objInvite.SetActive(_isInvite);
        _objApprentice.SetActive(_isApprentice);
        _objBonusFishInfo.SetActive(_isBonusFish);
        _objBonusinfo.SetActive(_isBonusFish);
        _objCombInfo.SetActive(_isCombFail);

        // The multiply button needs both a multipliable setup and one of five reward types; a
        // lottery or bonus reward never gets it.
        _btnGain.SetActive(_isMayDouble && (_isNormalC || _isSpeed || _isNormalD || _isOffline || _isNewFish));
        _btnFree.SetActive(_isFreeC);
        _btnDetail.SetActive(_isApprentice || _isInvite);
        _btnLottery.SetActive(_isLottery);
        _btnConfirm.SetActive(_isBonusFish || _isCombFail);
        _btnGoBonusFish.SetActive(_isBonusDia);
        _btnWallet.SetActive(_isDigitBonus);
        _txtBonusRMB.gameObject.SetActive(_isBonusDia);

        _txtRDCount.gameObject.SetActive(!_isBonusDia && !_isDigitBonus);
        _objCoinIcon.gameObject.SetActive(!_isBonusDia);
        _txtBonusBz.gameObject.SetActive(_isBonusFish && _digitType == DigitTypeReward.Diamond);

        // The lookup throws if Init has not added _digitType, and the diamond entry adds an empty
        // prefix.
        _txtBounsTitle.text =
            StringUtils.Format("获得{0}分红鲸", _digitTitle[_digitType]);
        _txtFishTime.timeTxtFormat = StringUtils.Format("{0}限时分红鲸", _digitTitle[_digitType]) + " {0}";

        if (_isBonusDia) {
            // The count must parse as an int or int.Parse throws; for example, 12340 gives 1.234
            // after dividing by 10000 and rounding to three places.
            _txtBonusRMB.text = StringUtils.Format("{0} 元", Math.Round(int.Parse(normalCount.ToString()) / 10000d, 3));
        }

        if (_isDigitBonus) _txtTitle.text = StringUtils.Format("获得{0}限时分红鲸收益", _digitTitle[_digitType]);

        _txtVideoTimes.gameObject.SetActive(_isMayDouble || _isFreeC);
        // Runs after _objPersonInfo was set above, so a multipliable or free reward always hides
        // the personal info panel.
        if (_isMayDouble || _isFreeC) _objPersonInfo.SetActive(false);

        // The apprentice branch fills its own texts and does not set the title, and types outside
        // this chain keep the title already shown, such as the one set for digital-coin income
        // just above.
        if (_isNormalC || _isNormalD || _isLottery) {
            _txtTitle.text = REWARD_TITLE_GET;
        }
        else if (_isBonusDia) {
            _txtTitle.text = "获得限时分红鲸收益";
        }
        else if (_isOffline) {
            _txtTitle.text = REWARD_TITLE_OFFLINE;
        }
        else if (_isFreeC) {
            _txtTitle.text = REWARD_GET_INTRO_FREE;
        }
        else if (_isNewFish) {
            _txtTitle.text = "获得合成奖励";
        }
        else if (_isApprentice) {
            _txtApDiamondCount.text = normalCount.ToString();
            _txtApDesc.text = _appDesc;
        }
        _txtDiamondCount.text = StringUtils.Format("+ {0}", normalCount);
        if (_isInvite) {
            _txtDiamondCount.text = StringUtils.Format("x{0}", 10000);
        }
        _txtDiamond.gameObject.SetActive(false);
        // Diamond-like rewards show the diamond line; bonus diamonds instead show the count with a
        // value estimate. Other types fall to the else branch, where the count is formatted
        // through MiscUtils.GetDataUnit.
        if (_isInvite || _isNormalD || _isApprentice || _isBonusDia || _isNewFish) {
            _txtRDCount.gameObject.SetActive(true);
            _txtDiamond.gameObject.SetActive(true);
            if (_isBonusDia) {
                _txtRDCount.text = StringUtils.Format("x{0}（≈ {1}元）", normalCount, normalCount / 10000);
            }
            else {
                _txtRDCount.gameObject.SetActive(false);
                _txtRDCount.text = StringUtils.Format("+ {0}", normalCount);
                _txtDiamond.text = StringUtils.Format("钻石 +{0} (可提现)", normalCount);
            }
        }
        else {
            _txtRDCount.gameObject.SetActive(true);
            _txtDiamond.gameObject.SetActive(false);
            _txtRDCount.text = StringUtils.Format("{0}", MiscUtils.GetDataUnit(normalCount.TrimFloat()));
        }

        // The reward amount is treated as seconds; 600 becomes 10 minutes.
        _txtSpeed.text = StringUtils.Format("游泳速度翻倍，持续{0}分钟", _rewardNormalCount / 60);

        // dCount 25000 shows as 2.5, rounded to four places.
        _txtMoney.text = StringUtils.Format(MONEY, dCount, Math.Round(dCount / 10000d, 4));
        if (_isMayDouble) {
            _txtBtnGain.text = _isMayTriple ? "三倍获得" : "双倍获得";
        }
        // The sprite name comes from the highest fish level; level 12 gives yu12_a.
        _objRDFish.GetComponent<Image>().sprite =
            Managers.AssetManager.Instance.GetFishByName(StringUtils.Format("yu{0}_a", UserInfoModel.Instance.MaxFishLevel));

        // In review mode the video buttons are hidden and the money text shows only the raw
        // number.
        if (UserInfoModel.IsInCheck) {
            _btnFree.SetActive(false);
            _btnGain.SetActive(false);
            _txtMoney.text = StringUtils.Format("{0}", dCount);
        }

        if (_isBonusFish) {
            // Remaining seconds; the minute count below is (stamp - 10) / 60 + 1, so 600 gives 10,
            // 70 gives 2 and 10 gives 1.
            long stamp = _bonusFishStamp - DateUtils.GetCurTimeStamp();
            _txtFishTime.StartTime(stamp);


            if (_digitType == DigitTypeReward.Diamond) {
                _txtBonusTime.text = StringUtils.Format("可持续获得{0}分钟内平台广告收益分红", ((int)stamp - 10) / 60 + 1);
            }
            else {
                _txtBonusTime.text = StringUtils.Format("可持续获得{0}分钟内平台数字货币奖励", ((int)stamp - 10) / 60 + 1);
            }
        }
        // Candy text and icon appear only for a positive count; setups that do not pass candy
        // reset it to 0.
        _txtBxCoin.gameObject.SetActive(_candyCount > 0);
        _objBxIcon.SetActive(_candyCount > 0);
        _txtBxCoin.text = StringUtils.Format("+ {0}", _candyCount);

        _txtDigitCoinCount_bouns.text = StringUtils.Format("+ {0}", _digitCount);

        // The help button shows only for users whose IsBxUser flag is false.
        _bxProblem.SetActive(!UserInfoModel.Instance.IsBxUser);
        if (UserInfoModel.IsInCheck) {
            _txtVideoTimes.gameObject.SetActive(false);
        }
    }

    // 设置 合成鱼Id 打开
    public void SetCombineFishId(int fishId) {
        // Stores the id only; nothing else in this class reads it.
        _fishId = fishId;
    }

    /// <summary>
    /// Treats trs.localPosition as the centre of trs and builds its corners in the space of
    /// _traAd's parent. It maps them to world space and then to screen pixels, whose origin Unity
    /// puts at the bottom left.
    /// </summary>
    public Rect CalcuAdViewRect(RectTransform trs) {
        var cam = Camera.main;
        var mtx = _traAd.parent.localToWorldMatrix;

        //计算左下角点坐标
        Vector2 btmLeft = new Vector2(trs.localPosition.x - trs.rect.width / 2, trs.localPosition.y - trs.rect.height * 0.5f);
        //计算右上角点坐标
        Vector2 tpRight = new Vector2(trs.localPosition.x + trs.rect.width / 2, trs.localPosition.y + trs.rect.height / 2);

        btmLeft = cam.WorldToScreenPoint(mtx.MultiplyPoint(btmLeft));
        tpRight = cam.WorldToScreenPoint(mtx.MultiplyPoint(tpRight));

        //左下角屏幕坐标转换为运营商中原点位于左上角的坐标，右上角坐标直接转换为宽高
        return new Rect((int)btmLeft.x, (int)(Screen.height - tpRight.y),
            (int)(tpRight.x),
            (int)(Screen.height - btmLeft.y));
    }

    /// <summary>
    /// The tween is killed before the base close; StopAllCoroutines also ends any free-video
    /// countdown.
    /// </summary>
    public override void Close() {
        if (se != null) {
            se.Kill();
            se = null;
        }
        base.Close();

        StopAllCoroutines();
        // The action is cleared after running so a second Close does not repeat it.
        if (_closeAction != null) {
            _closeAction();
            _closeAction = null;
        }
    }


    public void JugeOfflineReward() {
        if (UserInfoModel.Instance.OfflineEarning > 0) {
            // Runs on ApplicationController, not this form, so StopAllCoroutines in Close cannot
            // cancel it.
            ApplicationController.Instance.StartCoroutine(PopOfflineReward());
        }
    }

    private IEnumerator PopOfflineReward() {
        // After a 0.2 second delay the earnings are checked again, because they may have been
        // settled in the meantime.
        yield return WaitforUtils.WaitForSeconds(0.2f);
        var userModel = UserInfoModel.Instance;
        if (userModel.OfflineEarning > 0) {
            // Opens a new offline-coin reward that can be multiplied, with OfflineDouble as the
            // callback, so its close button reports false.
            UIManager
                .Instance
                .OpenUiForm<RewardGetUI2s>()
                .SetUIProperties(RewardUIType.OffLine_Coin, userModel.OfflineEarning,
                userModel.CurDiamonds, true, OfflineDouble);
        }
    }



    /// <summary>
    /// True asks the server to grant the multiplied earnings, and the request's error handler
    /// zeroes them. False zeroes them at once so the pop-up is not offered again.
    /// </summary>
    private void OfflineDouble(bool isDouble) {
        if (isDouble) {
            NetworkUtils.SendHttpPostRequest("https://game.api.example/api/coin/offlineEarning"
                , NetworkUtils.GetParamSrc("uid", UserInfoModel.Instance.UserId),
                OfflineDoubleCall, false, (a) => {
                    UserInfoModel.Instance.OfflineEarning = 0;
                }
                );
        }
        else {
            UserInfoModel.Instance.OfflineEarning = 0;
        }
        UIManager.Instance.CloseUiForm<RewardGetUIs>();
    }

    /// <summary>
    /// On a valid reply the coins are added before the earnings are cleared; a rejected reply only
    /// clears them.
    /// </summary>
    private void OfflineDoubleCall(UnityWebRequest uwr) {
        JsonData jd = JsonMapper.ToObject(uwr.downloadHandler.text);
        if (NetworkUtils.ValidateResponse(ref jd)) {
            TipsManager.Instance.OpenTips("已获得翻倍奖励");
            UserInfoModel.Instance.AddCoins(UserInfoModel.Instance.OfflineEarning);
        }
        UserInfoModel.Instance.OfflineEarning = 0;
    }
}
