/*
 * Shows one shop row for a single fish level. Init looks up the fish model, wires the buy and
 * video buttons and draws the row. RefreshView recomputes the lock state, price, buy limit and
 * button tint, and it is also passed as the completion callback to the main UI's purchase calls.
 * When coins are short, the buy button opens a free-coin reward form whose callback posts a server
 * request and credits coins only on a valid reply. The video path shows an ad and stores a
 * cooldown timestamp on PlayDataManager, which a coroutine counts down; while the countdown text
 * is visible, both free paths do nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UIGF;
using UnityEngine;
using UnityEngine.UI;
using Utils;

public class ShopUIItems : MonoBehaviour
{
    [SerializeField]
    private Image _itemIcon;
    [SerializeField]
    private Image _imgBuy;
    [SerializeField]
    private GameObject _imgCoin;
    [SerializeField]
    private GameObject _imgDia;
    [SerializeField]
    private GameObject _imgLock;
    [SerializeField]
    private GameObject _btnBuy;
    [SerializeField]
    private GameObject _btnVideo;
    [SerializeField]
    private Text _txtLevel;
    [SerializeField]
    private Text _txtName;
    [SerializeField]
    private Text _txtPrice;
    [SerializeField]
    private Text _txtUnlock;
    [SerializeField]
    private Text _txtVideoTime;
    [SerializeField]
    private Text _txtFree;
    [SerializeField]
    private GameObject _objBuyLimit;

    /// <summary>
    /// Tint for the buy image when the fish is locked or unaffordable.
    /// </summary>
    private Color _gray = new Color(0.76f, 0.76f, 0.76f);
    /// <summary>
    /// Current price of this fish, recomputed on each refresh and compared with the coin balance in
    /// BuyClick.
    /// </summary>
    private ComputeStringInt price = 0;
    /// <summary>
    /// Reward amount fixed when the free-coin form opens and read again when the server confirms,
    /// so the credited amount matches the offer.
    /// </summary>
    private ComputeStringInt _freeCoin = 0;
    private MainUIs _mainUI;
    private FishModel _fish;

    /// <summary>
    /// Must run before RefreshView or any click, since _fish stays null until it is set here; lv is
    /// used as the fish id.
    /// </summary>
    public void Init(int lv,MainUIs mainUI)
    {
        _mainUI = mainUI;
        _fish = GameMainManager.Instance.GetFishModelById(lv);

        BindListener();
        RefreshView();
    }

    public void RefreshView()
    {
        int unlockLevel = _fish.unlockLevel;
        // Clamps to the level cap, e.g. unlock level 60 with a cap of 50 shows and compares 50.
        if (unlockLevel > GameMainManager.Instance.GetLevelMax()) unlockLevel = GameMainManager.Instance.GetLevelMax();

        // Locked while the unlock level exceeds the player's highest fish level, e.g. unlock 12
        // against highest 10.
        bool isLock = unlockLevel > UserInfoModel.Instance.MaxFishLevel;
        price = GameMainManager.Instance.GetCurPrice(_fish);
        // Hides buying after 400 purchases once the fish is 20 or more levels below the highest,
        // e.g. level 5 with highest 30 passes (5 <= 10), with highest 24 it does not.
        if (UserInfoModel.Instance.GetFishBuyCountSafe(_fish.level) >= 400 && _fish.level <= (UserInfoModel.Instance.MaxFishLevel - 20))
        {
            _objBuyLimit.SetActive(true);
            _btnBuy.SetActive(false);
        }
        else
        {
            _btnBuy.SetActive(true);
            _objBuyLimit.SetActive(false);
        }

        _txtLevel.text = StringUtils.Format("Lv {0}.", _fish.level);
        _txtName.text = _fish.name;
        _txtPrice.text = price.GetDataUnit();
        _txtUnlock.text = StringUtils.Format("Lv{0}.解锁", unlockLevel);
        _itemIcon.sprite = GameMainManager.Instance.GetFishNormalSprite(_fish.level);

        //訊息面板:
        _txtPrice.gameObject.SetActive(!isLock);
        _imgCoin.gameObject.SetActive(!isLock);
        _imgLock.gameObject.SetActive(isLock);
        _txtUnlock.gameObject.SetActive(isLock);

        // Both are hidden on every refresh regardless of lock state.
        _imgDia.gameObject.SetActive(false);
        _btnVideo.gameObject.SetActive(false);

        _itemIcon.color = isLock ? Color.black : Color.white;


        if (!isLock)
        {
            // Gray only signals a shortfall; the button stays interactive so BuyClick can offer
            // free coins.
            if (price > UserInfoModel.Instance.CurCoins) _imgBuy.color = _gray;
            else _imgBuy.color = Color.white;

            UGUIEventListener.SetInteract(_btnBuy, true);
        }
        else
        {
            _imgBuy.color = _gray;
            UGUIEventListener.SetInteract(_btnBuy, false);
        }

        if (UserInfoModel.IsInCheck)
        {
            _btnVideo.SetActive(false);
        }
    }

    public void BindListener()
    {
        UGUIEventListener.Get(_btnBuy).onClick = BuyClick;
        UGUIEventListener.Get(_btnVideo).onClick = VideoClick;
    }

    private void BuyClick(GameObject go)
    {
        if (price > UserInfoModel.Instance.CurCoins)
        {
            if (!UserInfoModel.IsInCheck && UserInfoModel.Instance.HasLeftFreeTimes())
            {
                // A visible countdown means the cooldown is still running, so the click is
                // ignored.
                if (_txtVideoTime.gameObject.activeInHierarchy)
                {
                    return;
                }
                RewardGetUI2s rewardGetUI2s = UIManager.Instance.OpenUiForm<RewardGetUI2s>();
                // Stored in the field so FreeCoinRequestCall credits this same amount.
                _freeCoin = GameMainManager.Instance.GetFishCurMaxOrigiPrice(true);
                rewardGetUI2s.SetUIProperties(RewardUIType.Free_Coin, _freeCoin.TrimFloat(), UserInfoModel.Instance.CurDiamonds, false,FreeCoinCall);
            }
            else
            {
                TipsManager.Instance.OpenTips("金币不足");
            }
        }
        else _mainUI.BuyOneFish(_fish.level, price, RefreshView);
    }
    /// <summary>
    /// Coins are not added here; only the server reply handler credits them.
    /// </summary>
    private void FreeCoinCall(bool isGet)
    {
        if (isGet)
        {
            var data = new Dictionary<string, string>();
            data.Add("fish_id", "1");
            data.Add("uid", UserInfoModel.Instance.UserId);
            NetworkUtils.SendHttpPostRequest("https://api.game-server.example/api/coin/add", NetworkUtils.GetParamSrc(data), FreeCoinRequestCall);
        }
    }
    private void FreeCoinRequestCall(UnityEngine.Networking.UnityWebRequest uwr)
    {
        try
        {
            // Any failure while parsing or validating is logged and nothing is credited.
            var reqJson = LitJson.JsonMapper.ToObject(uwr.downloadHandler.text);

            if (NetworkUtils.ValidateResponse(ref reqJson))
            {
                TipsManager.Instance.OpenTips("已获得免费金币");
                UserInfoModel.Instance.AddCoins(_freeCoin.TrimFloat());
            }
        }
        catch (Exception e)
        {
            LogUtils.LogError(e.Message);
        }
    }

    private void VideoClick(GameObject go)
    {
        // The daily limit is checked before the cooldown.
        if (!UserInfoModel.Instance.HasLeftFreeTimes())
        {
            TipsManager.Instance.OpenTips("今日免费奖励次数已到达上限");
            return;
        }
        if (_txtVideoTime.gameObject.activeInHierarchy)
        {
            return;
        }
        ADManager.Instance.ShowVideoAd(VideoBuy);
    }

    private void VideoBuy(bool isComplete)
    {
        if (isComplete)
        {
            // The integer Random.Range excludes its maximum, e.g. min 60 and max 120 give 60 to
            // 119 seconds.
            int interval = UnityEngine.Random.Range(UserInfoModel.Instance.FreeVdIntervalMin, UserInfoModel.Instance.FreeVdIntervalMax);
            // The stamp lives on PlayDataManager rather than this row, so it outlasts disabling
            // and reopening.
            PlayDataManager.FreeTimeStamp = DateUtils.GetCurTimeStamp() + interval;
            // Runs after the stamp is set so the countdown text appears before the coroutine
            // starts ticking.
            FreeVideoTimeup();
            StartCoroutine(FreeCountOn());
            ++UserInfoModel.Instance.VideoHastimes;
            _mainUI.BuyFishFree(_fish.level, price, RefreshView);
        }
    }

    private void FreeVideoTimeup()
    {
        long t = PlayDataManager.FreeTimeStamp;
        // Zero means no cooldown has been set.
        if(t == 0 || t <= DateUtils.GetCurTimeStamp())
        {
            _txtFree.gameObject.SetActive(true);
            _txtVideoTime.gameObject.SetActive(false);
            return;
        }
        _txtFree.gameObject.SetActive(false);
        _txtVideoTime.gameObject.SetActive(true);   //正運行中
    }

    private IEnumerator FreeCountOn()
    {
        long t = PlayDataManager.FreeTimeStamp;
        // Counts a local copy once per second, e.g. a stamp five seconds ahead shows 5, 4, 3, 2, 1
        // and then ends.
        if(t > 0 && t >= DateUtils.GetCurTimeStamp())
        {
            t = t - DateUtils.GetCurTimeStamp();
            do
            {
                _txtVideoTime.text = StringUtils.Format("{0}秒", t);
                yield return WaitforUtils.WaitForSeconds(1f);
                t--;
            } while (t > 0);
        }

        // Also reached when no cooldown is pending, which clears the stamp.
        _txtFree.gameObject.SetActive(true);
        _txtVideoTime.gameObject.SetActive(false);
        PlayDataManager.FreeTimeStamp = 0;
    }

    /// <summary>
    /// Remaining time is derived from the stored stamp, so reopening resumes the countdown.
    /// </summary>
    private void OnEnable()
    {
        FreeVideoTimeup();
        StartCoroutine(FreeCountOn());
    }

    /// <summary>
    /// Stopping mid-count leaves the stamp in place for the next OnEnable.
    /// </summary>
    private void OnDisable()    //重設倒數的狀態
    {
        StopAllCoroutines();
    }
}
