/*
 * Shows a reward popup whose icons, texts and buttons are chosen by a RewardUIType. A caller opens
 * the form and then calls one of the Set...Properties methods, and each of them ends in
 * SetRewardType, which switches the widgets for that type. Open requests a video ad and shows an
 * express ad placed over _traAd. The free-coin button is gated by a cooldown stamp kept in
 * PlayDataManager and counted down by a coroutine. Ad results and the close button report to the
 * optional _doubleCallback and close the form, and the close button can then chain into an
 * offline-earnings popup whose doubling is confirmed by a server call.
 */
using System.Collections;
using Managers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Networking;
using UIGF;
using DG.Tweening;
using Utils;
using LitJson;
using System;
using System.Collections.Generic;

/// <summary>
/// 获取UI提示
/// </summary>
public class RewardGetUIs : BaseUIForm
{
    [SerializeField] private Image _imgBg;
    
    [Header("奖励显示图标")]
    [SerializeField] private GameObject _objRDCase;
    [SerializeField] private GameObject _objRDNCoin;
    [SerializeField] private GameObject _objRDNBonusFish;
    [SerializeField] private GameObject _objRDFish;
    [SerializeField] private GameObject _objRDSpeed;
    [SerializeField] private GameObject _objRDDiamond;
    [SerializeField] private GameObject _objRDLargeCoin;
    [SerializeField] private GameObject _objRDLottery;
    [SerializeField] private GameObject _objRDCombFail;
    
    [SerializeField] private GameObject _objPersonInfo;
    [SerializeField] private GameObject _objBonusFishInfo;
    [SerializeField] private GameObject _objCombInfo;
    [SerializeField] private Image _objCoinIcon;
    [SerializeField] private Image _objDiaIcon;
    [SerializeField] private GameObject _objLotIcon;
    [SerializeField] private GameObject _objNormalCt;
    [SerializeField] private GameObject _objSpeed;
    [SerializeField] private GameObject _objInvite;
    [SerializeField] private GameObject _objApprentice;
    [SerializeField] private GameObject _objBonusinfo;
    [SerializeField] private RectTransform _traAd;
    
    [Header("特效")] 
    [SerializeField] private RectTransform _traFlash;
    [SerializeField] private GameObject _objEfSmall;
    [SerializeField] private GameObject _objEfLarge;

    [Header("文本")] 
    [SerializeField] private Text _txtTitle;
    [SerializeField] private Text _txtRDCount;
    [SerializeField] private Text _txtDiamond;
    [SerializeField] private Text _txtDiamondCount;
    [SerializeField] private Text _txtMoney;
    [SerializeField] private Text _txtApDiamondCount;
    [SerializeField] private Text _txtDefeat;
    [SerializeField] private Text _txtApDesc;
    [SerializeField] private Text _txtSpeed;
    [SerializeField] private Text _txtVideoTime;
    [SerializeField] private Text _txtBtnGain;
    [SerializeField] private Timer _txtFishTime;
    [SerializeField] private GameObject _txtFreeGet;
    
    [Header("按钮")] 
    [SerializeField] private GameObject _btnClose;
    [SerializeField] private Text _txtBtnClose;
    [SerializeField] private GameObject _btnGain;
    [SerializeField] private GameObject _btnFree;
    [SerializeField] private GameObject _btnDetail;
    [SerializeField] private GameObject _btnLottery;
    [SerializeField] private GameObject _btnConfirm;
    [SerializeField] private GameObject _btnGoBonusFish;

    /// <summary>
    /// Last count passed in by a Set...Properties call; SetRewardType also reads it for the
    /// speed-up text.
    /// </summary>
    private ComputeStringInt _rewardNormalCount = 0;

    /// <summary>
    /// Stored by SetCombineFishId; stays -1 until that is called.
    /// </summary>
    private int _fishId = -1;
    private const string REWARD_GET_INTRO_FREE = "免费金币";

    private const string REWARD_TITLE_OFFLINE = "离线收益";
    private const string REWARD_TITLE_GET = "恭喜获得";
    private const string MONEY = "{0} ≈ <color=#f07232>{1}元红包</color>";
    private const string APPRENTICE = "击败{0}%玩家";

    private float _defeatPer;
    private string _appDesc;

    /// <summary>
    /// _isNormalC through _isCombFail mirror _curType and are all rewritten together in
    /// SetRewardType, so at most one of them is true after it runs.
    /// </summary>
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
    private bool _isBonusDia;
    private bool _isCombFail;
    /// <summary>
    /// Set by the Set...Properties callers rather than by the type: they decide whether the gain
    /// button appears, whether it reads as triple, and whether the lottery layout is used.
    /// _isLottery is not the same as _isLotteryType, which only says the type is Lottery.
    /// </summary>
    private bool _isMayDouble;
    private bool _isMayTriple;
    private bool _isLottery;

    /// <summary>
    /// End stamp for the bonus fish countdown, compared against DateUtils.GetCurTimeStamp().
    /// </summary>
    private long _bonusFishStamp;

    private RewardUIType _curType;

    /// <summary>
    /// Optional listener told whether an ad was watched, or false when the close button is used;
    /// cleared on each Open, so it has to be set after opening.
    /// </summary>
    private Action<bool> _doubleCallback;

    /// <summary>
    /// Wires each button once; Init calls it, so reopening the form reuses the same handlers.
    /// </summary>
    private void BindListener()
    {
        UGUIEventListener.Get(_btnClose, isPointClick: true).onClick = a =>
        {
            // Both express ads are torn down before reporting false, so a caller waiting on the
            // double result hears back when the player declines through this button.
            ADManager.Instance.CloseExpAD();
            CJAdManager.Instance.DisposeExpressIntAd();
            _doubleCallback?.Invoke(false);
            Close();
            // Runs after Close so an offline-earnings popup can follow this one; see
            // JugeOfflineReward.
            JugeOfflineReward();
        };
        UGUIEventListener.Get(_btnGain, isPointClick: true).onClick = GainDoubleClick;
        UGUIEventListener.Get(_btnFree, isPointClick: true).onClick = FreeClick;
        UGUIEventListener.Get(_btnDetail, isPointClick: true).onClick = DetailClick;
        UGUIEventListener.Get(_btnLottery, isPointClick: true).onClick = LotteryClick;
        UGUIEventListener.Get(_btnConfirm, isPointClick: true).onClick = ConfirmClick;
        UGUIEventListener.Get(_btnGoBonusFish, isPointClick: true).onClick = a=>
        {
            UIManager.Instance.OpenUiForm<FHFishUIs>();
            Close();
        };
    }

    /// <summary>
    /// One-time setup: binds the buttons and starts the flash spinning one full turn every 3
    /// seconds with linear easing, looping forever (-1 loops).
    /// </summary>
    public override void Init()
    {
        base.Init();
        BindListener();

        _traFlash.DORotate(new Vector3(0, 0, 360), 3, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1);
        _objEfSmall.SetActive(true);
    }

    public override void Open()
    {
        base.Open();

        // Requests the Double-scene video now, ahead of GainDoubleClick or FreeClick calling
        // ShowVideoAd.
        ADManager.Instance.RequestVideoAD(VideoScene.Double);
        // Screen rectangle of _traAd; see CalcuAdViewRect for what each field holds.
        Rect adRect = CalcuAdViewRect(_traAd);
        ADManager.Instance.SetAdRect((int) adRect.x, (int) adRect.y, (int) adRect.width, (int) adRect.height, true);
        ADManager.Instance.LoadAndShowExpressAd(ExpScene.Reward, (int) adRect.width, (int) adRect.height);

        // Reset on every opening so a callback from an earlier popup cannot fire for this one;
        // callers such as PopOfflineReward open the form first and then pass their callback
        // through SetUIProperties.
        _doubleCallback = null;

        // The close button is shown one frame later, with its text label hidden.
        StartCoroutine(SetCloseStat());

        // Syncs the free button's label with the stored cooldown right away, then starts the
        // coroutine that ticks it down.
        FreeVideoTimeup();
        StartCoroutine(FreeCountOn());
    }

    private IEnumerator SetCloseStat()
    {
        yield return WaitforUtils.WaitFrame;
        _btnClose.gameObject.SetActive(true);
        _txtBtnClose.gameObject.SetActive(false);
    }

    #region Event

    public void ConfirmClick(GameObject go)
    {
        Close();
    }

    public void LotteryClick(GameObject go)
    {
        Close();
        UIManager.Instance.GetExistsUiForm<LotteryUIs>().LotteryAgain();
    }

    public void GainDoubleClick(GameObject go)
    {
        // The second argument is true only for offline-coin popups; the result arrives in
        // DoubleWatchCallback.
        ADManager.Instance.ShowVideoAd(DoubleWatchCallback, RewardUIType.OffLine_Coin == _curType);
    }

    public void FreeClick(GameObject go)
    {
        // The timer text is visible only while the cooldown runs, so presses during it are ignored
        // without a message.
        if (!_txtVideoTime.gameObject.activeInHierarchy)
        {
            // The daily limit is checked before any ad is shown.
            if (!UserInfoModel.Instance.HasLeftFreeTimes())
            {
                TipsManager.Instance.OpenTips("今日免费奖励次数已到达上限");
                return;
            }

            ADManager.Instance.ShowVideoAd(FreeWatchCallback);
        }
    }

    public void DetailClick(GameObject go)
    {
        Close();
    }

    #endregion

    #region Operation

    /// <summary>
    /// Starts a new cooldown whatever isCom is: the stamp becomes now plus a random int in
    /// [FreeVdIntervalMin, FreeVdIntervalMax), or just now when the max is 0 or less. Example: min
    /// 30, max 60 and now 1000 give a stamp from 1030 to 1059.
    /// </summary>
    private void FreeWatchCallback(bool isCom)
    {
        int random = 0;
        if (UserInfoModel.Instance.FreeVdIntervalMax > 0)
        {
            random = UnityEngine.Random.Range(UserInfoModel.Instance.FreeVdIntervalMin,
                UserInfoModel.Instance.FreeVdIntervalMax);
        }
        PlayDataManager.FreeTimeStamp = Utils.DateUtils.GetCurTimeStamp() + random;
        FreeVideoTimeup();
        StartCoroutine(FreeCountOn());
        UserInfoModel.Instance.VideoHastimes++;

        _doubleCallback?.Invoke(isCom);

        // Close stops the countdown started above, but the stamp stays in PlayDataManager, so the
        // next Open resumes it.
        Close();
    }

    /// <summary>
    /// A stamp of 0 means no cooldown, and a stamp at or before now also counts as expired; either
    /// way the free label replaces the timer.
    /// </summary>
    private void FreeVideoTimeup()
    {
        long val = PlayDataManager.FreeTimeStamp;

        if (val == 0 || val <= Utils.DateUtils.GetCurTimeStamp())
        {
            _txtFreeGet.SetActive(true);
            _txtVideoTime.gameObject.SetActive(false);
        }
        else
        {
            _txtFreeGet.SetActive(false);
            _txtVideoTime.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Counts down once per second from the seconds left. Example: a stamp 5 s ahead shows 5, 4, 3,
    /// 2, 1, and after five seconds shows the free label and clears the stamp to 0. A stamp equal
    /// to now still enters the loop and shows 0 for one second, and with no pending cooldown it
    /// goes straight to the reset.
    /// </summary>
    private IEnumerator FreeCountOn()
    {
        long val = PlayDataManager.FreeTimeStamp;
        if (val > 0 && val >= Utils.DateUtils.GetCurTimeStamp())
        {
            long time = val - Utils.DateUtils.GetCurTimeStamp();
            do
            {
                _txtVideoTime.text = StringUtils.Format("下一次免费：{0}秒", time);
                yield return WaitforUtils.WaitForSeconds(1f);
                time--;
            } while (time > 0);
        }

        _txtFreeGet.SetActive(true);
        _txtVideoTime.gameObject.SetActive(false);
        PlayDataManager.FreeTimeStamp = 0;
    }
    
    /// <summary>
    /// Ad result for the gain button: forwarded unchanged, then the form closes.
    /// </summary>
    private void DoubleWatchCallback(bool isCom)
    {
        _doubleCallback?.Invoke(isCom);
        Close();
    }

    #endregion

    #region Refresh

    /// <summary>
    /// Lottery results never offer the gain button and leave _doubleCallback as Open left it;
    /// dCount is passed as 0.
    /// </summary>
    public void SetLotteryProperties(RewardUIType type, ComputeStringInt normalCount)
    {
        _isLottery = true;
        _isMayDouble = false;
        _rewardNormalCount = normalCount;

        SetRewardType(type, normalCount, 0);
    }

    /// <summary>
    /// Stores the end stamp first because SetRewardType reads it to start the countdown when the
    /// type is BonusFish; counts are passed as 0.
    /// </summary>
    public void SetBonusProperties(RewardUIType type, long timeStamp)
    {
        _bonusFishStamp = timeStamp;

        SetRewardType(type, 0, 0);
    }

    /// <summary>
    /// General entry point: callback gets the ad result, and isTriple only changes the gain button
    /// label, which is shown only when isDouble is true.
    /// </summary>
    public void SetUIProperties(RewardUIType type, ComputeStringInt normalCount, int dCount, bool isDouble, Action<bool> callback = null,
        bool isTriple = false)
    {
        _doubleCallback = callback;
        _isLottery = false;
        _rewardNormalCount = normalCount;
        _isMayDouble = isDouble;
        _isMayTriple = isTriple;
        SetRewardType(type, normalCount, dCount);
    }

    /// <summary>
    /// Overload used with a defeat percentage and description: appDCount becomes the shown count,
    /// desc fills _txtApDesc on the Diamond_Apprentice path, and defeat is kept in _defeatPer.
    /// </summary>
    public void SetUIProperties(RewardUIType type, int appDCount, int dCount, float defeat, string desc)
    {
        _isMayDouble = false;
        _isLottery = false;
        _rewardNormalCount = appDCount;
        _defeatPer = defeat;
        _appDesc = desc;
        SetRewardType(type, appDCount, dCount);
    }

    /// <summary>
    /// Turns the type and the caller-set flags into visibility, icons, titles and texts. Each
    /// listed object's visibility is set on every call, while some texts (title, gain label,
    /// apprentice texts, fish timer) are written only for the types that use them and otherwise
    /// keep earlier values.
    /// </summary>
    private void SetRewardType(RewardUIType type, ComputeStringInt normalCount, int dCount)
    {
        _curType = type;
        _isLotteryType = (type == RewardUIType.Lottery);
        _isNormalC = (type == RewardUIType.NormalCoin);
        _isSpeed = (type == RewardUIType.SpeedUp);
        _isInvite = (type == RewardUIType.Diamond_Invite);
        _isNormalD = (type == RewardUIType.Diamond_Normal);
        _isOffline = (type == RewardUIType.OffLine_Coin);
        _isFreeC = (type == RewardUIType.Free_Coin);
        _isApprentice = (type == RewardUIType.Diamond_Apprentice);
        _isNewFish = (type == RewardUIType.NewFish);
        _isBonusFish = (type == RewardUIType.BonusFish);
        _isBonusDia = (type == RewardUIType.Diamond_Bonus);
        _isCombFail = (type == RewardUIType.Combine_Failed);

        // Offline earnings get a 65% opaque backdrop, all other types a fully opaque black one.
        if (_isOffline)
        {
            _imgBg.color = new Color(0f, 0f, 0f, 0.65f);
        }
        else
        {
            _imgBg.color = Color.black;
        }
        
        _traFlash.gameObject.SetActive(!_isCombFail);

        // _objRDCase is hidden for every type.
        _objRDCase.SetActive(false);
        _objRDNCoin.SetActive(_isNormalC || _isOffline);
        _objRDSpeed.SetActive(_isSpeed);
        _objRDDiamond.SetActive(_isInvite || _isNormalD || _isApprentice || _isBonusDia);
        _objRDLargeCoin.SetActive(_isFreeC);
        _objRDLottery.SetActive(_isLotteryType);
        _objRDFish.SetActive(_isNewFish);
        _objRDCombFail.SetActive(_isCombFail);
        _objRDNBonusFish.SetActive(_isBonusFish);
        
        // Person info is hidden for lottery results even when the type would show it.
        _objPersonInfo.SetActive((_isNormalC || _isNormalD || _isBonusDia) && !_isLottery);
        _objCoinIcon.enabled = (_isNormalC || _isOffline || _isFreeC);
        _objDiaIcon.enabled = (_isNormalD || _isNewFish || _isBonusDia);
        _objLotIcon.SetActive(_isLotteryType);
        // (_isLottery && !_isSpeed) shows the count row for lottery results except speed-ups.
        _objNormalCt.SetActive(_isNormalC || _isOffline || _isFreeC || _isNormalD || _isBonusDia ||
                               (_isLottery && !_isSpeed) || _isNewFish);
        _objSpeed.SetActive(_isSpeed);
        _objInvite.SetActive(_isInvite);
        _objApprentice.SetActive(_isApprentice);
        _objBonusFishInfo.SetActive(_isBonusFish);
        _objBonusinfo.SetActive(_isBonusFish);
        _objCombInfo.SetActive(_isCombFail);

        // The gain button needs both the caller's isDouble and a type that supports doubling.
        _btnGain.SetActive(_isMayDouble && (_isNormalC || _isSpeed || _isNormalD || _isOffline || _isNewFish));
        _btnFree.SetActive(_isFreeC);
        _btnDetail.SetActive(_isApprentice || _isInvite);
        _btnLottery.SetActive(_isLottery);
        _btnConfirm.SetActive(_isBonusFish || _isCombFail);
        _btnGoBonusFish.SetActive(_isBonusDia);

        // Speed, Invite, Apprentice, BonusFish, Combine_Failed and a Lottery type passed without
        // _isLottery keep whatever title the Text already had.
        if (_isNormalC || _isNormalD || _isLottery)
        {
            _txtTitle.text = REWARD_TITLE_GET;
        }
        else if (_isBonusDia)
        {
            _txtTitle.text = "获得限时分红鲸收益";
        }
        else
        {
            if (_isOffline)
            {
                _txtTitle.text = REWARD_TITLE_OFFLINE;
            }
            else if(_isFreeC)
            {
                _txtTitle.text = REWARD_GET_INTRO_FREE;
            }
            else if(_isNewFish)
            {
                _txtTitle.text = "获得合成奖励";
            }
            else if (_isApprentice)
            {
                _txtApDiamondCount.text = normalCount.ToString();
                _txtApDesc.text = _appDesc;
            }
        }
        _txtDiamondCount.text = normalCount.ToString();
        // Invite shows a fixed x10000 instead of the passed count.
        if (_isInvite)
        {
            _txtDiamondCount.text = StringUtils.Format("x{0}", 10000);
        }
        // Diamond types show the raw count, and bonus diamonds add an amount in 元 from the count
        // divided by 10000; every other type goes through MiscUtils.GetDataUnit.
        if (_isInvite || _isNormalD || _isApprentice || _isBonusDia)
        {
            if (_isBonusDia)
            {
                _txtRDCount.text = StringUtils.Format("x{0}（≈ {1}元）", normalCount, (normalCount / 10000L));
            }
            else
            {
                _txtRDCount.text = StringUtils.Format("x{0}", normalCount);
            }
        }
        else
        {
            _txtRDCount.text = StringUtils.Format("x{0}", MiscUtils.GetDataUnit(normalCount));
        }

        // The count is read as seconds here: 600 shows as 10 minutes.
        _txtSpeed.text = StringUtils.Format("游泳速度翻倍，持续{0}分钟", _rewardNormalCount / 60);
        // dCount 12345 gives 12345 ≈ 1.23元红包, since 12345 / 10000.0 = 1.2345 rounds to 1.23.
        _txtMoney.text = StringUtils.Format(MONEY, dCount, Math.Round(dCount / 10000.0, 2));
        
        if (_isMayDouble)
        {
            _txtBtnGain.text = _isMayTriple ? "三倍获得" : "双倍获得";
        }

        // The fish icon follows the player's MaxFishLevel, e.g. level 7 loads the sprite named
        // yu7_a.
        _objRDFish.GetComponent<Image>().sprite =
            AssetManager.Instance.GetFishByName(StringUtils.Format("yu{0}_a", UserInfoModel.Instance.MaxFishLevel));

        //APPLE CHECK
        if (UserInfoModel.IsInCheck)
        {
            // While IsInCheck is true, both ad buttons are hidden and the money line shows only
            // dCount without the conversion.
            _btnFree.SetActive(false);
            _btnGain.SetActive(false);
            _txtMoney.text = StringUtils.Format("{0}", dCount);
        }

        if(_isBonusFish)
        {
            // Remaining time is the stored end stamp minus now.
            long time = _bonusFishStamp - Utils.DateUtils.GetCurTimeStamp();
            _txtFishTime.StartTime(time);
        }
    }

    public void SetCombineFishId(int fishId)
    {
        _fishId = fishId;
    }

    /// <summary>
    /// Maps the ad view's rectangle from local space to screen pixels with a top-left origin.
    /// Corners are built around localPosition, moved to world space with _traAd's parent matrix
    /// whatever adView is passed, then projected with Camera.main, so a main camera must exist.
    /// </summary>
    public Rect CalcuAdViewRect(RectTransform adView)
    {
        Camera uiCamera = Camera.main;
        var position =_traAd.parent.localToWorldMatrix; //view位置
        var point_bg_1 = new Vector2(adView.localPosition.x - adView.rect.width / 2,
            adView.localPosition.y - adView.rect.height * 0.5f); //getlocalposition获取的是中心点的值
        var point_bg_2 = new Vector2(adView.localPosition.x + adView.rect.width / 2,
            adView.localPosition.y + adView.rect.height / 2);
        point_bg_1 = uiCamera.WorldToScreenPoint(position.MultiplyPoint(point_bg_1));
        point_bg_2 = uiCamera.WorldToScreenPoint(position.MultiplyPoint(point_bg_2));
        // Screen y grows upward, so both y values are flipped against Screen.height. The Rect's
        // four slots then hold left, top, right and bottom: corners at (100,200) and (980,600) on
        // a 1920-high screen give (100, 1320, 980, 1720).
        var rect = new Rect((int) point_bg_1.x, (int) (Screen.height - point_bg_2.y), (int) point_bg_2.x,
            (int) (Screen.height - point_bg_1.y));

        return rect;
    }

    #endregion

    /// <summary>
    /// StopAllCoroutines ends the free countdown and a pending SetCloseStat; the cooldown stamp
    /// stays in PlayDataManager for the next Open.
    /// </summary>
    public override void Close()
    {
        base.Close();
        StopAllCoroutines();
    }

    /// <summary>
    /// Runs after the close button. The popup coroutine is started on ApplicationController because
    /// this form has just stopped its own coroutines in Close.
    /// </summary>
    public void JugeOfflineReward()
    {
        if (UserInfoModel.Instance.OfflineEarning > 0)
        {
            ApplicationController.Instance.StartCoroutine(PopOfflineReward());
        }
    }
    private IEnumerator PopOfflineReward()
    {
        // Short delay before the next popup; earnings are checked again in case they were cleared
        // meanwhile.
        yield return WaitforUtils.WaitForSeconds(0.2f);
        UserInfoModel model = UserInfoModel.Instance;
        if (model.OfflineEarning > 0)
        {
            // Opens a different form, RewardGetUI2s, as an offline-coin popup allowed to double,
            // with OfflineDouble as its callback.
            UIManager.Instance.OpenUiForm<RewardGetUI2s>().SetUIProperties(RewardUIType.OffLine_Coin,
                model.OfflineEarning, model.CurDiamonds, true, OfflineDouble);
        }
    }
    /// <summary>
    /// After a watched ad, asks the server to double with the user id; OfflineDoubleCall handles
    /// the reply, and the extra handler passed along also clears the earnings. Without the ad the
    /// earnings are dropped at once. RewardGetUI2s is closed in both cases without waiting for a
    /// reply.
    /// </summary>
    private void OfflineDouble(bool isDouble)
    {
        if (isDouble)
        {
            NetworkUtils.SendHttpPostRequest("https://game-api.example/api/coin/offlineEarning",
                   NetworkUtils.GetParamSrc("uid", UserInfoModel.Instance.UserId), OfflineDoubleCall, false,
                   uwr => UserInfoModel.Instance.OfflineEarning = 0);
        }
        else
        {
            UserInfoModel.Instance.OfflineEarning = 0;
        }
        UIManager.Instance.CloseUiForm<RewardGetUI2s>();
    }
    /// <summary>
    /// Adds the current OfflineEarning to coins only on a validated reply, then clears it in every
    /// case so JugeOfflineReward won't offer it again.
    /// </summary>
    private void OfflineDoubleCall(UnityWebRequest uwr)
    {
        JsonData jsonOb = JsonMapper.ToObject(uwr.downloadHandler.text);
        if (NetworkUtils.ValidateResponse(ref jsonOb))
        {
            TipsManager.Instance.OpenTips("已获得翻倍奖励");
            UserInfoModel.Instance.AddCoins(UserInfoModel.Instance.OfflineEarning);
        }

        UserInfoModel.Instance.OfflineEarning = 0;
    }
}
