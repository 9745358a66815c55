/*
 * Runs the main screen of a fish-merging idle game. It builds a grid of FishItem slots from the
 * user's fish list and lets the player drag a fish to swap it with another, merge it with a
 * same-level fish through a server request, start it running along a looping path, or drop it on
 * the sell button. Running fish travel a DOTween path and pay coins at one waypoint; a speed-up
 * halves each lap while a countdown coroutine runs. Buys reserve the slot and move coins before
 * the request, and failure callbacks undo that. Timed chests are spawned from Update. Most
 * callbacks share three pieces of state: _lstAllItems indexed by item, _dictPos2FishIndex mapping
 * slot to item, and _selIndex for the current drag.
 */
using UnityEngine;
using UIGF;
using UGUI;
using UnityEngine.UI;
using LitJson;
using Utils;
using DG.Tweening;
using System.Collections.Generic;
using Managers;
using System.Collections;
using UnityEngine.Networking;
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// Main UI form; Init builds all runtime state and Open decides which popup appears first, while
/// the remaining public methods are called from other UI parts such as the shop, events and gift
/// boxes.
/// </summary>
public class MainUIs : BaseUIForm
{
    public Camera MainCamera;
    public MainUISellPanels SellPanel;
    public MainUIUserInfos MainUserInfo;
    public MainUIEvents EventMgr;

    /// <summary>
    /// One FishItem per grid slot, created once in InitFish_Play in slot order; the list is never
    /// reordered, so an item's index is its identity in every callback, and only its on-screen
    /// position changes.
    /// </summary>
    private List<FishItem> _lstAllItems = new List<FishItem>();
    private List<FishModel> _lstCurFishModels = new List<FishModel>();
    /// <summary>
    /// Key is a slot index into _itemPosList, value is an index into _lstAllItems; it starts as the
    /// identity mapping and is rewritten on swaps and merges so it always says which item sits in
    /// which slot.
    /// </summary>
    private Dictionary<int, int> _dictPos2FishIndex = new Dictionary<int, int>();//<位置，对应鱼的id>
    /// <summary>
    /// Keyed by item index; the value is the separate copy that travels the path under _pathPanel
    /// while the grid item stays in place marked as running.
    /// </summary>
    private Dictionary<int, FishItem> _dictRuningFish = new Dictionary<int, FishItem>();
    private List<MainUIArrows> _lstArrows = new List<MainUIArrows>();
    /// <summary>
    /// Pool of five floating coin texts; _lstCoinTxtAnim holds the sequence for the text at the
    /// same index.
    /// </summary>
    private List<Text> _lstCoinGetTxts = new List<Text>();
    private List<Sequence> _lstCoinTxtAnim = new List<Sequence>();
    /// <summary>
    /// Item index waiting for MisteryCallback to upgrade it, or -1 when none is pending.
    /// </summary>
    private int _misteryID = -1;

    private bool _isInDrag = false;
    private bool _isInSale = false;
    private Vector3 _tmpPos;
    private Vector3 _startPos;
    private Vector3 _tmpSellLocalPos;
    private Vector3 _tmpFishWorldPos;
    private Vector3 _buyBtnPos;
    /// <summary>
    /// Placeholder item that is moved to the dragged fish's slot and shown faded; its position is
    /// the snap-back target whenever a drop, merge or sale is undone.
    /// </summary>
    private FishItem _tmpItem;
    /// <summary>
    /// Item index of the fish currently held; it stays set through the sell panel and the recycle
    /// request and is reset to -1 when they finish.
    /// </summary>
    private int _selIndex;
    /// <summary>
    /// Price and level of the next immediate buy, both written only by SetImmediateBuyInfo.
    /// </summary>
    private ComputeStringInt _imBuyPrice = 0;
    Vector3[] _lstPath;
    /// <summary>
    /// World-to-local matrix of _itemPanel, cached in Init and used to turn pointer world points
    /// into item positions while dragging.
    /// </summary>
    Matrix4x4 _fishParentMatrix;
    private Rect _sellBtnRect;
    /// <summary>
    /// Zero offset, so every pooled coin text starts at the template's position no matter which
    /// pool index it uses.
    /// </summary>
    Vector3 _coinTxtOffsetY = new Vector3(0, 0, 0);
    /// <summary>
    /// Set true when the SpeedStop countdown ends; ItemOnTerminal then puts each sped-up fish back
    /// to normal speed the next time it reaches waypoint 0.
    /// </summary>
    private bool _isStopSpeed = false;
    private Coroutine _coroSpeed;
    /// <summary>
    /// Chest spawn timer, advanced in Update: _chestTime accumulates seconds until it reaches
    /// _chestInterval.
    /// </summary>
    private bool _ChestTimeRuning = false;
    private float _chestTime = 0;
    private int _chestInterval;
    private int _imBuyLevel = 0;
    private double _curPercent = 0;
    /// <summary>
    /// True while a merge request is in flight; ItemOnDown refuses new drags until a callback
    /// clears it.
    /// </summary>
    private bool _combineLimit = false;
    /// <summary>
    /// Callback handed in by the shop purchase methods and run once when BuyFishCallback_shop
    /// finishes, whether or not the buy succeeded.
    /// </summary>
    private Action _buyAction;
    /// <summary>
    /// Bump animation on the payout point, built once with auto-kill off so it can be restarted on
    /// every payout.
    /// </summary>
    Sequence terminalSeq;

    [Header("按钮")]
    [SerializeField]
    private GameObject _taskBtn;
    [SerializeField]
    private GameObject _imdBuyBtn;
    [SerializeField]
    private GameObject _shopBtn;
    [SerializeField]
    private GameObject _inviteBtn;
    [SerializeField]
    private GameObject _sellBtn;
    [SerializeField]
    private GameObject _freeGoldBtn;
    [SerializeField]
    private GameObject _speedBtn;
    [SerializeField]
    private GameObject _honorBtn;
    [SerializeField]
    private GameObject _speedBtnDo;
    [SerializeField]
    private GameObject _bonusFishBtn;
    [SerializeField]
    private GameObject _btnVideo;
    [SerializeField]
    private Slider _sldImBuy;
    [SerializeField]
    private GameObject _btnSkip;

    [SerializeField]
    private FishItem _prefMainItem;
    [SerializeField]
    private MainUIArrows _prefArrow;
    [SerializeField]
    private GameObject _prefChest;
    [SerializeField]
    private Image _prefTmpBuyAnimation;
    [SerializeField]
    private MainUIGiftBox _prefGiftBox;

    [Header("各种panel")]
    [SerializeField]
    private RectTransform _itemPanel;
    [SerializeField]
    private RectTransform _posPanel;
    [SerializeField]
    private RectTransform _startPanel;
    [SerializeField]
    private RectTransform _pathPanel;
    [SerializeField]
    private RectTransform _terminalRect;
    [SerializeField]
    private RectTransform _chestPanel;
    [SerializeField]
    private RectTransform[] _itemPosList;
    [SerializeField]
    private RectTransform[] _fishPathPosList;
    [SerializeField]
    private RectTransform[] _eventExtraPos;

    [Header("文本")]
    [SerializeField]
    private Text _txtLevel;
    [SerializeField]
    private Text _txtPrice;
    [SerializeField]
    private Text _txtFishCount;
    [SerializeField]
    private Text _prefTextCoinGet;
    [SerializeField]
    private Text _txtFreeCoinPercent;
    [SerializeField]
    private Text _txtTime;
    [SerializeField]
    private Text _txtBonusCash;
    [SerializeField]
    private List<Sprite> _lstEventsSpr;

    [Header("教程")]
    [SerializeField]
    public Teaching _teaching;
    [SerializeField]
    public GameObject _teachA;
    [SerializeField]
    public GameObject _teachB;
    [SerializeField]
    public GameObject _taskTips;

    void Awake()
    {
        // Cached for the ScreenToWorldPoint conversions done on every drag event.
        MainCamera = Camera.main;
    }

    /// <summary>
    /// Spawns timed chests. For example, with _chestInterval 60, once 60 seconds have passed a
    /// chest appears only if chests remain for the day and none is waiting unopened; the timer
    /// resets to 0 whether or not one spawned.
    /// </summary>
    void Update()
    {
        if (_ChestTimeRuning)
        {
            _chestTime += Time.deltaTime;
            if (_chestTime >= _chestInterval)
            {
                // One unopened chest at a time: if one is still on screen the timer stops here,
                // and ChestCallback starts it again once that chest is opened.
                if (UserInfoModel.Instance.GetRestChestCount() > 0 && PlayDataManager.UnopenChestCount < 1)
                {
                    GenerateChest();
                    // The count is read before the spawned chest is opened, so a remaining count
                    // of 1 means this chest is the last and the timer stops.
                    if (UserInfoModel.Instance.GetRestChestCount() - 1 <= 0)
                    {
                        _ChestTimeRuning = false;
                    }
                }
                else
                {
                    _ChestTimeRuning = false;
                }
                _chestTime = 0;
            }
        }
    }

    /// <summary>
    /// Wires the button clicks, starts two endless idle animations, and sets initial button
    /// visibility; in check mode the bonus and invite buttons are hidden and the speed button is
    /// forced on.
    /// </summary>
    private void BindListener()
    {
        UGUIEventListener.Get(_taskBtn, true).onClick = TaskClick;
        UGUIEventListener.Get(_imdBuyBtn, true).onClick = ImmediatelyBuyClick;
        UGUIEventListener.Get(_shopBtn, true).onClick = ShopClick;
        UGUIEventListener.Get(_inviteBtn, true).onClick = InviteClick;
        UGUIEventListener.Get(_freeGoldBtn, true).onClick = FreeCoinClick;
        UGUIEventListener.Get(_sellBtn, true).onClick = SellClick;
        UGUIEventListener.Get(_speedBtn, true).onClick = SpeedClick;
        UGUIEventListener.Get(_bonusFishBtn, true).onClick = BonusFishClick;
        UGUIEventListener.Get(_btnSkip, true).onClick = SkipClick;

        // Pulses the bonus-fish button to 1.05 and back, one second each way; SetLoops(-1) repeats
        // it forever and the sequence is not stored anywhere.
        Sequence seq1 = DOTween.Sequence();
        seq1.Append(_bonusFishBtn.transform.DOScale(1.05f, 1f));
        seq1.Append(_bonusFishBtn.transform.DOScale(1f, 1f));
        seq1.SetLoops(-1);

        Sequence seq2 = DOTween.Sequence();
        // Wiggles the task tip by 5 degrees over 0.6 seconds after a one-second delay, repeated
        // forever.
        seq2.Append(_taskTips.transform.DOPunchRotation(new Vector3(0, 0, 5), 0.6f, 6, 1).SetDelay(1));
        seq2.SetLoops(-1);

        _bonusFishBtn.SetActive(!UserInfoModel.IsInCheck);

        _honorBtn.SetActive(UserInfoModel.Instance.IsShowHonor_android);

        if (UserInfoModel.IsInCheck)
        {
            _honorBtn.SetActive(false);
            _inviteBtn.SetActive(false);
        }
        _honorBtn.SetActive(false);
        // Outside check mode the speed button appears only once the best fish level reaches
        // SpeedLevelMin; CombineFishCallback turns it on later when that level is first reached.
        _speedBtn.SetActive(UserInfoModel.Instance.MaxFishLevel >= MainUIUserInfos.SpeedLevelMin);
        if (UserInfoModel.IsInCheck)
        {
            _speedBtn.SetActive(true);
        }
    }

    /// <summary>
    /// Hides whichever tutorial overlay is showing, then the skip button itself.
    /// </summary>
    private void SkipClick(GameObject go)
    {
        if (_teachA.activeSelf)
        {
            _teachA.SetActive(false);
        }
        if (_teachB.activeSelf)
        {
            _teachB.SetActive(false);
        }
        _btnSkip.SetActive(false);
    }

    /// <summary>
    /// Copies the local positions of the path markers into _lstPath with z forced to 0, for
    /// DOLocalPath on items under _pathPanel.
    /// </summary>
    private void InitFishPath()
    {
        _lstPath = new Vector3[_fishPathPosList.Length];
        for (int i = 0; i < _fishPathPosList.Length; i++)
        {
            _lstPath[i] = new Vector3(_fishPathPosList[i].localPosition.x, _fishPathPosList[i].localPosition.y, 0);
        }
        // The first marker is where running fish spawn and where they are reset when their speed
        // changes; at least one marker is needed or this indexing throws.
        _startPos = _lstPath[0];
    }

    public override void Init()
    {
        base.Init();

        // Runs first so that _buyBtnPos is known and the position panel's layout is rebuilt before
        // InitFish_Play reads slot positions from _itemPosList.
        UIAdapt();//注意这句话的位置

        BindListener();
        
        InitFishPath();

        // InitFish_Play fills _lstAllItems synchronously; the InitRuningFish coroutine started
        // next indexes into that list.
        InitFish_Play();

        StartCoroutine(InitRuningFish());

        // The arrows are created after the coroutine starts, but the coroutine waits 0.5 seconds
        // before its first UpdateArrow call, so the arrows exist by then.
        InitRaceArrow();

        InitCoinGetText();

        InitChestInfo();

        // Starts the speed-up countdown; even with no active speed-up it finishes after one second
        // and sets _isStopSpeed.
        _coroSpeed = StartCoroutine(SpeedStop());

        MainUserInfo.Init(this);

        EventMgr.Init();

        InitTeaching();

        // Handlers run in subscription order: on a coin change the button state is checked against
        // the current price before SetImmediateBuyInfo recomputes that price. OnDestroy removes
        // both handlers.
        UserInfoModel.Instance.RefreshUserCoins += RefreshIMBtnState;
        UserInfoModel.Instance.RefreshUserCoins += SetImmediateBuyInfo;
        // Called once directly so _imBuyPrice is set before RefreshIMBtnState compares coins
        // against it.
        SetImmediateBuyInfo("");
        RefreshIMBtnState(MiscUtils.GetDataUnit(UserInfoModel.Instance.CurCoins));
        


        // Cached after the layout work above so drag conversions use the settled transform of the
        // item panel.
        _fishParentMatrix = _itemPanel.worldToLocalMatrix;
        _sellBtnRect = _sellBtn.transform.GetRectTransform().rect;

        _txtBonusCash.text = $"￥{UserInfoModel.Instance.BonusFishCash}";
        AudioManager.Instance.PlayBGM(AssetManager.Instance.GetAudioByPath("background"));
    }

    /// <summary>
    /// Polls once a second. When no AnnounceUI is open and a message is pending, it opens the form
    /// and clears the text so each message shows once; the loop ends only on a tick where no
    /// announcement form is open and ApplicationController.PmdCallback is true.
    /// </summary>
    IEnumerator CheckPMD()
    {
        while (true)
        {
            yield return WaitforUtils.WaitForSeconds(1);
            if (!UIManager.Instance.GetExistsUiForm<AnnounceUI>())
            {
                if (!string.IsNullOrEmpty(AnnounceUI.PMDText))
                {
                    MainUserInfo.SetGift();
                    UIManager.Instance.OpenUiForm<AnnounceUI>().SetProperties(AnnounceStatu.Announce, AnnounceUI.PMDText);
                    AnnounceUI.PMDText = "";
                }
                if (ApplicationController.PmdCallback)
                {
                    break;
                }
            }
        }

    }

    /// <summary>
    /// Shows at most one startup popup: the activity form if enabled, otherwise the
    /// offline-earnings reward, otherwise none. The float view loads right away, or only after the
    /// reward form's final callback runs.
    /// </summary>
    public override void Open()
    {
        base.Open();

        var userInfo = UserInfoModel.Instance;

        if (UserInfoModel.IsOpenActivity)
        {
            UIManager.Instance.OpenUiForm<ActivityUI>();
        }
        else if (userInfo.OfflineEarning > 0)
        {
            // OfflineDouble receives the player's double-or-not choice; the closing lambda shows
            // the float view once the reward form is finished.
            UIManager.Instance.OpenUiForm<RewardGetUI2s>().SetUIProperties(RewardUIType.OffLine_Coin, userInfo.OfflineEarning, userInfo.CurDiamonds, true, OfflineDouble, false, 0, () =>
            {
                CJAdManager.Instance.ShowBxmFloatview();
                MainUserInfo.LoadBXMFloatView();
            });
        }
        else
        {
            CJAdManager.Instance.ShowBxmFloatview();
            MainUserInfo.LoadBXMFloatView();
        }

        // A new poller starts on every Open call.
        StartCoroutine(CheckPMD());

        TaskUIs.CheckTaskStatus();
    }

    /// <summary>
    /// In check mode, picks a random event from the "Event" table and opens it with no ad or
    /// request. Otherwise it plays a speed-up ad, unless tutorial B was just dismissed, and in both
    /// cases reports a random-event request to the server.
    /// </summary>
    public void SpeedVideo()
    {
        ThirdPartySdkManager.Instance.UmengCollect(Anlytics.Click_speed);
        // Always hides the skip button and tutorial B; returns true only when tutorial B was
        // visible, which skips the ad below.
        var complete = CompleteTeach(2);
        if (UserInfoModel.IsInCheck)
        {
            var jd = AssetManager.Instance.GetCommonJsonByPath("Event");
            // Weighted pick: draws 0 to 9999 and takes the first row whose running weight total
            // reaches the draw. For weights 3000, 5000 and 2000 with a draw of 6500, the totals
            // are 3000 and then 8000, so index 1 is chosen; if no total reaches the draw, index 0
            // is kept.
            int curWeight = UnityEngine.Random.Range(0, 10000);
            int curWeightCount = 0;
            int curIndex = 0;
            for (int i = 0; i < jd.Count; i++)
            {
                curWeightCount += JsonExtension.TryGetInt(jd[i], "Weight");
                if (curWeight <= curWeightCount)
                {
                    curIndex = i;
                    break;
                }
            }
            // The row is looked up by matching the string index+1 and the first match is used; the
            // sprite is taken by the same index, so _lstEventsSpr must follow the table's row
            // order.
            var eventJd = JsonUtils.MatchJsonDataByCol(jd, (curIndex + 1).ToString());
            eventJd = eventJd[0];
            EventItemModel eventItem = new EventItemModel
            {
                Id = JsonExtension.TryGetInt(eventJd, "Id"),
                Diamond = JsonExtension.TryGetInt(eventJd, "Diamond"),
                Duration = JsonExtension.TryGetInt(eventJd, "Duration"),
                Title = JsonExtension.TryGetString(eventJd, "Title"),
                Desc = JsonExtension.TryGetString(eventJd, "Desc"),
                BtnText = JsonExtension.TryGetString(eventJd, "Word"),
            };
            UIManager.Instance.OpenUiForm<EventUIs>().SetProperties(eventItem, _lstEventsSpr[curIndex]);
            return;
        }
        if (!complete)
        {
            ADManager.Instance.ShowVideoAd(SpeedUpCallback,false);
        }
        Dictionary<string, string> dy = new Dictionary<string, string>();
        dy.Add("uid", UserInfoModel.Instance.UserId);
        dy.Add("id", "1");
        dy.Add("type", "1");
        NetworkUtils.SendHttpPostRequest(NetworkUtils.url + "coin/randEvent",
            NetworkUtils.GetParamSrc(dy),
            null, true, null);
    }
    private void SpeedClick(GameObject go)
    {
        SpeedVideo();
    }

    /// <summary>
    /// Only a fully watched ad grants the speed-up, here 150 seconds.
    /// </summary>
    private void SpeedUpCallback(bool isCom)
    {
        if (isCom)
        {
            FishSpeedUp(150, false);
        }
    }
    private void BonusFishClick(GameObject go)
    {
        UIManager.Instance.OpenUiForm<FHFishUIs>();
    }

    /// <summary>
    /// Accepting sends the double request and leaves the earnings for the callback; declining
    /// clears them right away. The reward form closes in both cases without waiting for the
    /// response.
    /// </summary>
    void OfflineDouble(bool isDouble)
    {
        if (isDouble)
        {
            NetworkUtils.SendHttpPostRequest(NetworkUtils.url + "coin/offlineEarning",
                NetworkUtils.GetParamSrc("uid", UserInfoModel.Instance.UserId),
                OfflineDoubleCall, true);
        }
        else
        {
            UserInfoModel.Instance.OfflineEarning = 0;
        }
		UIManager.Instance.CloseUiForm<RewardGetUI2s>();
	}

    /// <summary>
    /// On a validated response adds OfflineEarning coins; the field is zeroed whether or not the
    /// response was valid, so the double can be granted only once.
    /// </summary>
    void OfflineDoubleCall(UnityWebRequest uwr)
    {
        JsonData jd = JsonMapper.ToObject(uwr.downloadHandler.text);
        if (NetworkUtils.ValidateResponse(ref jd))
        {
            TipsManager.Instance.OpenTips("已获得翻倍奖励");
            UserInfoModel.Instance.AddCoins(UserInfoModel.Instance.OfflineEarning);
        }
        UserInfoModel.Instance.OfflineEarning = 0;
        TaskUIs.CheckTaskStatus();
    }

    /// <summary>
    /// Stores the buy button's position in _itemPanel local space; bought fish fly from that point
    /// to their slot.
    /// </summary>
    public void UIAdapt()
    {
        _buyBtnPos = _itemPanel.InverseTransformPoint(_imdBuyBtn.transform.position);
        LayoutRebuilder.ForceRebuildLayoutImmediate(_posPanel);
    }

    /// <summary>
    /// Orders the saved fish by level, fills the remaining slots with empty models, creates one
    /// FishItem per slot with drag listeners, places saved gift boxes in free slots, and shows a
    /// pending bonus fish in the first empty slot.
    /// </summary>
    public void InitFish_Play()
    {
        _dictPos2FishIndex.Clear();

        var lstFishLevel = UserInfoModel.Instance.LstCurFish;
        int total = 0;
        List<int> lstSortedFish = new List<int>();

        //排序
        var trueFishCount = lstFishLevel.Count;
        // Selection sort, highest level first: each pass takes the highest-level entry (strict >
        // keeps the first on ties) and removes it from the list it reads. For levels 3, 5, 3 the
        // order becomes 5, 3, 3. Entries with level 0 never beat max, so they come out in list
        // order through index 0.
        for (int i = 0; i < trueFishCount; i++)
        {
            int max = 0;
            int maxIndex = 0;
            for (int j = 0; j < lstFishLevel.Count; j++)
            {
                if (lstFishLevel[j].Level > max)
                {
                    max = lstFishLevel[j].Level;
                    maxIndex = j;
                }
            }
            // Run, id and bonus flags are copied from the saved entry onto the model returned for
            // that level.
            var fish = GameMainManager.Instance.GetFishModelById(lstFishLevel[maxIndex].Level);
            fish.isRuning = lstFishLevel[maxIndex].IsRuning;
            fish.fishId = lstFishLevel[maxIndex].FishId;
            fish.isBonus = lstFishLevel[maxIndex].isBonus;
            _lstCurFishModels.Add(fish);
            lstFishLevel.RemoveAt(maxIndex);
        }
        //排序
        total = _lstCurFishModels.Count;

        // Pads up to one model per slot. Only _itemPosList.Length entries are shown in the loop
        // below, so fish beyond the slot count get no item.
        for (int i = 0; i < _itemPosList.Length - total; i++)
        {
            _lstCurFishModels.Add(new FishModel());
        }
        // Created before the slot items and never added to _lstAllItems; SetTmpView(0, 1) starts
        // it hidden.
        _tmpItem = Instantiate(_prefMainItem, _itemPanel);
        _tmpItem.name = "tmp";
        _tmpItem.SetTmpView(0, 1);

        //显示界面
        bool isExistBonusFish = false;
        // Index of the first slot with level 0 or less, used below for the bonus-fish view.
        int emptyPos = -1;
        for (int i = 0; i < _itemPosList.Length; i++)
        {
            if (_lstCurFishModels[i].isBonus)
            {
                isExistBonusFish = true;
            }
            var level = _lstCurFishModels[i].level;
            if (emptyPos < 0 && level <= 0)
                emptyPos = i;
            var item = Instantiate(_prefMainItem, _itemPanel);
            item.name = "" + i;

            item.SetData(_lstCurFishModels[i], FishItemType.Game);
            item.transform.position = _itemPosList[i].position;
            // The slot index i is bound only when the down handler is registered; up and drag
            // reuse the listener on the same object.
            UGUIEventListenerWithDrag.Get(item.gameObject, i).onDownWithIndex = ItemOnDown;
            UGUIEventListenerWithDrag.Get(item.gameObject).onUpWithIndex = ItemOnUp;
            UGUIEventListenerWithDrag.Get(item.gameObject).onDrag = ItemOnDrag;
            _lstAllItems.Add(item);
            // Identity mapping: slot i holds item i until a drag rearranges them.
            _dictPos2FishIndex.Add(i, i);

        }
        //显示界面

        var gifts = UserInfoModel.Instance.LstGiftBoxes;
        // Each saved gift takes a free slot through FindGiftBoxPos, which reserves it with
        // IsSetEvent; a zero position means the board is full and the gift is not shown.
        for (int i = 0; i < gifts.Count; i++)
        {
            int pos = 0;
            var posV = FindGiftBoxPos(out pos);
            if (posV != Vector3.zero)
            {
                var gift = Instantiate(_prefGiftBox, _itemPanel);
                gift.transform.position = posV;
                gifts[i].PosIndex = pos;
                gift.SetData(gifts[i]);
            }
        }

        // The bonus view is placed only outside check mode, when some saved fish carries the bonus
        // flag and the first empty slot index is above 0.
        if (!UserInfoModel.IsInCheck)
        {
            if (isExistBonusFish)
            {
                if (emptyPos > 0)
                {
                    // A positive digit type shows that reward kind; otherwise the bonus shows
                    // diamonds with its begin stamp.
                    if ((int)UserInfoModel.Instance._digitBonusFishType > 0)
                        _lstAllItems[emptyPos].SetData(null, FishItemType.Bonus, UserInfoModel.Instance.BonusFishStamp, UserInfoModel.Instance.BonusFishCash_E, 0, UserInfoModel.Instance._digitBonusFishType);
                    else
                        _lstAllItems[emptyPos].SetData(null, FishItemType.Bonus, UserInfoModel.Instance.BonusFishStamp, UserInfoModel.Instance.BonusFishCash_E, UserInfoModel.Instance.BonusFishStampBegin, DigitTypeReward.Diamond);
                }
            }
        }

    }

    /// <summary>
    /// Restores fish that were running at save time, one every 0.5 seconds: each takes a lane
    /// arrow, is marked running in the grid, and gets a path copy that loops forever. Lap time is
    /// the model's intervalSec, halved while a speed-up is active.
    /// </summary>
    IEnumerator InitRuningFish()
    {
        int scaleRun = UserInfoModel.Instance.SpeedUpTime > 0 ? 2 : 1;
        
        _speedBtnDo.SetActive(scaleRun == 2);
        for (int i = 0; i < _lstCurFishModels.Count; i++)
        {
            if (_lstCurFishModels[i].isRuning)
            {
                yield return WaitforUtils.WaitForSeconds(0.5f);
                UpdateArrow(true);
                _lstAllItems[i].SetRunStatu(true);

                var item = Instantiate(_prefMainItem, _pathPanel);
                item.transform.localPosition = _startPos;
                var model = GameMainManager.Instance.GetFishModelById(_lstAllItems[i].Level);
                item.SetData(model, FishItemType.Run);
                _dictRuningFish.Add(i, item);
                // A for-loop variable is shared by all closures made in the loop, so the index is
                // copied before the waypoint lambda captures it.
                int newI = i;
                item.IsOnSpeedup = scaleRun == 2;
                // Closed Catmull-Rom path with linear ease, facing the direction of travel;
                // onWaypointChange reports each waypoint index to ItemOnTerminal, which pays out
                // and handles speed changes.
                Tween tween = item.transform.DOLocalPath(_lstPath, model.intervalSec / scaleRun, PathType.CatmullRom, PathMode.Sidescroller2D)
                        .SetOptions(true).SetLookAt(0.01f).SetEase(Ease.Linear).SetLoops(-1);
                tween.onWaypointChange = (s) =>
                {
                    ItemOnTerminal(s, newI);
                };
            }
        }
        // Refreshes the per-second income display now that the running set is known.
        UpdateUserInterval();
    }

    public void InitRaceArrow()
    {
        // One arrow per lane slot; UpdateArrow walks indices 9 down to 0, so the constant must be
        // at least 10.
        for (int i = 0; i < ConstantUtils.MAX_ARROW_COUNT; i++)
        {
            var item = Instantiate(_prefArrow, _startPanel);
            _lstArrows.Add(item);
        }
    }

    /// <summary>
    /// Hidden clones share the template's parent, and each gets a placeholder sequence that
    /// CoinGetEffect replaces with the real animation the first time that text is used.
    /// </summary>
    public void InitCoinGetText()
    {
        for (int i = 0; i < 5; i++)
        {
            var item = Instantiate(_prefTextCoinGet, _prefTextCoinGet.transform.parent);
            item.gameObject.SetActive(false);
            _lstCoinGetTxts.Add(item);
            _lstCoinTxtAnim.Add(DOTween.Sequence());
        }
    }

    /// <summary>
    /// Tutorial runs once, for a player whose best fish is level 1 and outside check mode; the flag
    /// is saved before it starts. Otherwise the object is destroyed, and the later _teaching !=
    /// null checks turn false through Unity's destroyed-object equality.
    /// </summary>
    private void InitTeaching()
    {
        if (!PlayDataManager.IsShowTeaching && UserInfoModel.Instance.MaxFishLevel == 1 && !UserInfoModel.IsInCheck)
        {
            PlayDataManager.IsShowTeaching = true;
            _teaching.gameObject.SetActive(true);
            _teaching.TeachStart();
        }
        else
        {
            _teaching.gameObject.SetActive(false);
            Destroy(_teaching.gameObject);
        }
    }

    /// <summary>
    /// Immediate-buy price is the base price times priceIncrease raised to the number of earlier
    /// buys at that level. With a base of 100, an increase of 1.1 and 2 buys, priD is 1.21 and the
    /// price 121; with no buys the base price is used unchanged.
    /// </summary>
    public void SetImmediateBuyInfo(string coin)
    {
        int lv = GameMainManager.Instance.GetCoinMaxBuyLevel(false);
        FishModel fish = GameMainManager.Instance.GetFishModelById(lv);
        var price = GameMainManager.Instance.GetFishModelById(lv).price;
        int buyCout = UserInfoModel.Instance.GetFishBuyCountSafe(lv);
        var pri = price;
        decimal priD = 1;
        decimal priInc = (decimal)fish.priceIncrease;
        if (buyCout > 0)
        {
            for (int i = 0; i < buyCout; i++)
            {
                // Repeated multiplication in decimal builds the power one buy at a time.
                priD *= priInc;
            }
            pri = pri.ToComputeStringFloat() * priD;
        }
        // The trimmed price is both displayed and stored, so checks in ImmediatelyBuyClick and
        // RefreshIMBtnState use exactly the shown amount.
        pri = pri.TrimFloat();
        _txtPrice.text = MiscUtils.GetDataUnit(pri);
        _txtLevel.text = "" + lv;
        _imBuyLevel = lv;
        _imBuyPrice = pri;
    }

    /// <summary>
    /// Swaps the buy button and the free-coin button only when affordability changes, so the active
    /// state is not reset on every coin update.
    /// </summary>
    void RefreshIMBtnState(string curCoinStr)
    {
        if (UserInfoModel.Instance.CurCoins >= _imBuyPrice)
        {
            if (!_imdBuyBtn.gameObject.activeSelf)
            {
                _imdBuyBtn.gameObject.SetActive(true);
                _freeGoldBtn.gameObject.SetActive(false);
            }
        }
        else
        {
            if (_imdBuyBtn.gameObject.activeSelf)
            {
                _imdBuyBtn.gameObject.SetActive(false);
                _freeGoldBtn.gameObject.SetActive(true);
            }
            // When coins fall short, the progress is coins / price * 100; for example 300 coins
            // against a price of 1200 shows 25%.
            _curPercent = double.Parse((UserInfoModel.Instance.CurCoins.ToComputeStringFloat() / _imBuyPrice.ToComputeStringFloat() * 100).ToString());
            _sldImBuy.value = (float)_curPercent;
            _txtFreeCoinPercent.text = $"{_curPercent}%";
        }

        // Check mode always shows the buy button, whatever the balance.
        if (UserInfoModel.IsInCheck)
        {
            _freeGoldBtn.SetActive(false);
            _imdBuyBtn.SetActive(true);
        }
    }

    private void TaskClick(GameObject go)
    {
        UIManager.Instance.OpenUiForm<TaskUIs>();
    }

    public void InviteClick(GameObject go)
    {
        UIManager.Instance.OpenUiForm<InviteUIs>();
    }

    private void ShopClick(GameObject go)
    {
        UIManager.Instance.OpenUiForm<ShopUIs>();
    }


    /// <summary>
    /// Takes the coins and gives the slot its level before the request is sent, so FindEmptyPos no
    /// longer offers that slot; posIndex travels with the request to BuyFishCallback or
    /// BuyFishFail.
    /// </summary>
    private void BuyFishRequest(int level, int posIndex)
    {
        try
        {
			UserInfoModel.Instance.AddCoins(0 - _imBuyPrice);

			_lstAllItems[posIndex].SetLevel(level);
            Dictionary<string, string> data = new Dictionary<string, string>();
            data.Add("uid", UserInfoModel.Instance.UserId);
            data.Add("fish_id", level.ToString());
            data.Add("x", "0");
            data.Add("y", "0");
            NetworkUtils.SendHttpPostRequest(NetworkUtils.url + "fish/buy",
                NetworkUtils.GetParamSrc(data),
                posIndex,
                BuyFishCallback, true, BuyFishFail);
        }
        catch (System.Exception)
        {
            // If building or sending the request throws, the coins are returned here.
            UserInfoModel.Instance.AddCoins(_imBuyPrice);
		}
	}

    /// <summary>
    /// Network failure: refunds the current _imBuyPrice and frees the reserved slot by setting its
    /// level back to 0.
    /// </summary>
    void BuyFishFail(UnityWebRequest uwr,int pos)
    {
		UserInfoModel.Instance.AddCoins(_imBuyPrice);
		_lstAllItems[pos].SetLevel(0);
    }

    /// <summary>
    /// Handles both shop buys and free adds. levelAndPos is "level#slot" (for example "5#3" means
    /// level 5 in slot 3) and priceText is the amount already charged, which is refunded if the
    /// response is invalid.
    /// </summary>
    void BuyFishCallback_shop(UnityWebRequest uwr,string levelAndPos, string priceText)
    {
        bool isBuySuccess = false;
        string newFishId = "";
        try
        {
            JsonData jd = JsonMapper.ToObject(uwr.downloadHandler.text);
            if (NetworkUtils.ValidateResponse(ref jd))
            {
                jd = jd["data"];
                newFishId = JsonExtension.TryGetString(jd, "newFishId");
                isBuySuccess = true;
            }
        }
        catch (System.Exception e)
        {
            LogUtils.LogError(e.Message);
        }
        if (isBuySuccess)
        {
            var splitStr = levelAndPos.Split('#');
            int level = int.Parse(splitStr[0]);
			ComputeStringInt price = new ComputeStringInt(priceText) ;
			var index = int.Parse(splitStr[1]);
            _lstAllItems[index].SetLevel(level);
            FishModel model = GameMainManager.Instance.GetFishModelById(level);

            // Only paid buys raise the buy count for the level; free adds send a price of 0 and
            // leave it unchanged.
            if (price > 0)
            {
                if (UserInfoModel.Instance.HistoryBuyCount.ContainsKey(level))
                {
                    UserInfoModel.Instance.HistoryBuyCount[level] += 1;
                }
                else
                {
                    UserInfoModel.Instance.HistoryBuyCount.Add(level, 1);
                }
            }

            // A temporary image flies from the buy button to the slot in 0.2 seconds and the slot
            // gets its full data when the flight ends; if creating the image throws, the slot is
            // filled at once instead.
            try
            {
                Image tmp = Instantiate(_prefTmpBuyAnimation, _itemPanel);
                tmp.sprite = model.normalSpr;
                tmp.transform.localPosition = _buyBtnPos;
                tmp.transform.DOLocalMove(_lstAllItems[index].transform.localPosition, 0.2f).onComplete += () =>
                {
                    _lstAllItems[index].SetData(model, FishItemType.Game);
                    _lstAllItems[index].SetFishId(newFishId);
                    Destroy(tmp.gameObject);
                    RecordFishPos();
                };
            }
            catch (System.Exception)
            {
                _lstAllItems[index].SetData(model, FishItemType.Game);
                _lstAllItems[index].SetFishId(newFishId);
            }
        }
        else
        {
            //恢复
            UserInfoModel.Instance.AddCoins(new ComputeStringInt(priceText));
            // Undo: the slot reserved by the buy method goes back to empty.
            var splitStr = levelAndPos.Split('#');
            var id = int.Parse(splitStr[1]);
            _lstAllItems[id].SetLevel(0);
        }

        // The buy price is recomputed, then the caller's callback runs once and is cleared, on
        // success and failure alike.
        SetImmediateBuyInfo("");

        _buyAction?.Invoke();
        _buyAction = null;

        TaskUIs.CheckTaskStatus();
    }

    /// <summary>
    /// Result of an immediate buy. Coins were already taken in BuyFishRequest; this either
    /// completes the slot or returns the coins and empties it. Level and refund come from
    /// _imBuyLevel and _imBuyPrice as they stand when the response arrives.
    /// </summary>
    void BuyFishCallback(UnityWebRequest uwr, int posIndex)
    {
        bool isBuySuccess = false;
        string newFishId = "0";
        try
        {
            JsonData jd = JsonMapper.ToObject(uwr.downloadHandler.text);
            if (NetworkUtils.ValidateResponse(ref jd))
            {
                jd = jd["data"];
                newFishId = JsonExtension.TryGetString(jd, "newFishId");
                isBuySuccess = true;
            }
        }
        catch (System.Exception e)
        {
            LogUtils.LogError(e.Message);
        } 

        if (isBuySuccess)
        {
            _lstAllItems[posIndex].SetLevel(_imBuyLevel);
            FishModel model = GameMainManager.Instance.GetFishModelById(_imBuyLevel);
            // The server id is stored on the model before the model is attached to the slot when
            // the flight ends.
            model.fishId = newFishId;
            if (UserInfoModel.Instance.HistoryBuyCount.ContainsKey(_imBuyLevel))
            {
                UserInfoModel.Instance.HistoryBuyCount[_imBuyLevel] += 1;
            }
            else
            {
                UserInfoModel.Instance.HistoryBuyCount.Add(_imBuyLevel, 1);
            }
            Image tmp = Instantiate(_prefTmpBuyAnimation, _itemPanel);
            tmp.sprite = model.normalSpr;
            tmp.transform.localPosition = _buyBtnPos;
            tmp.transform.DOLocalMove(_lstAllItems[posIndex].transform.localPosition, 0.2f).onComplete += () =>
            {
                _lstAllItems[posIndex].SetData(model, FishItemType.Game);
                Destroy(tmp.gameObject);
                RecordFishPos();
            };
            // Recomputed now because the buy count just grew, which raises the next price.
            SetImmediateBuyInfo("");
            // Finishing a buy completes tutorial step A while the tutorial object still exists.
            if (_teaching != null)
            {
                _teaching.StepAOver();
            }
        }
        else
        {
            //恢复
            UserInfoModel.Instance.AddCoins(_imBuyPrice);
            _lstAllItems[posIndex].SetLevel(0);
        }

        TaskUIs.CheckTaskStatus();
    }

    /// <summary>
    /// Fills a slot with a fish from a gift box and clears the IsSetEvent reservation that
    /// FindGiftBoxPos placed on that slot.
    /// </summary>
    public void GetGiftFish(int posIndex, string fishId, int level)
    {
        _lstAllItems[posIndex].SetLevel(_imBuyLevel);
        FishModel model = GameMainManager.Instance.GetFishModelById(level);
        model.fishId = fishId;
        _lstAllItems[posIndex].SetData(model, FishItemType.Game);
        ReleaseEventPos(posIndex);
    }

	private void ImmediatelyBuyClick(GameObject go)
	{
        // Checked before the coin test, so a full board shows a tip and never charges coins.
        int emptyPos = FindEmptyPos();
        if (emptyPos < 0)
        {
            TipsManager.Instance.OpenTips("空余位置不够了，请合成小鱼或者回收");
            return;
        }
		
		if (_imBuyPrice <= UserInfoModel.Instance.CurCoins)
		{
            ThirdPartySdkManager.Instance.UmengCollect(Anlytics.Click_Buy_fast);
			BuyFishRequest(_imBuyLevel, emptyPos);
		}
		else
		{
			TipsManager.Instance.OpenTips("金币不足");
            // Refreshes the price so the button state matches the balance again.
            SetImmediateBuyInfo("");
        }
    }

    /// <summary>
    /// Adds a fish at no cost through the "fish/add" endpoint; the slot is reserved first and
    /// nothing is charged.
    /// </summary>
    public void BuyFishFree(int level,ComputeStringInt price, Action buyAction)
    {
        _buyAction = buyAction;

        int emptyPos = FindEmptyPos();
        if (emptyPos < 0)
        {
            TipsManager.Instance.OpenTips("空余位置不够了，请合成小鱼或者回收");
            return;
        }

        _lstAllItems[emptyPos].SetLevel(level);
        // The price sent as the refund amount is zeroed, so a failed free add gives back no coins.
        price = 0;

        Dictionary<string, string> dy = new Dictionary<string, string>();
        dy.Add("uid", UserInfoModel.Instance.UserId);
        dy.Add("fishId", level.ToString());
        MiscUtils.LogDictionary(dy);
        NetworkUtils.SendHttpPostRequest(NetworkUtils.url + "fish/add",
                                         NetworkUtils.GetParamSrc(dy),
                                         level+"#"+emptyPos, price.ToString(),
                                         BuyFishCallback_shop, true, BuyFishShopFail);
        SetImmediateBuyInfo("");
    }


    /// <summary>
    /// Shop purchase: reserves a free slot, then if coins suffice sends the buy request and
    /// subtracts the price right after; BuyFishCallback_shop or BuyFishShopFail resolves the
    /// reserved slot.
    /// </summary>
    public void BuyOneFish(int level, ComputeStringInt price, Action buyAction)
    {
        _buyAction = buyAction;

        int emptyPos = FindEmptyPos();
        if (emptyPos < 0)
        {
            TipsManager.Instance.OpenTips("空余位置不够了，请合成小鱼或者回收");
            return;
        }

        _lstAllItems[emptyPos].SetLevel(level);

        if (price <= UserInfoModel.Instance.CurCoins)
        {
            Dictionary<string, string> data = new Dictionary<string, string>();
            data.Add("uid", UserInfoModel.Instance.UserId);
            data.Add("fish_id", level.ToString());
            data.Add("x", "0");
            data.Add("y", "0");
            NetworkUtils.SendHttpPostRequest(NetworkUtils.url + "fish/buy",
                NetworkUtils.GetParamSrc(data),
                        level + "#" + emptyPos, price.ToString(),
                        BuyFishCallback_shop, true, BuyFishShopFail);
            UserInfoModel.Instance.AddCoins(0- price);
        }
        else
        {
            // Not enough coins: the reservation made a few lines up is released.
            _lstAllItems[emptyPos].SetLevel(0);
            TipsManager.Instance.OpenTips("金币不足");
            SetImmediateBuyInfo("");
        }
    }

    /// <summary>
    /// Network failure for shop buys and free adds: empties the slot parsed from "level#slot" and
    /// refunds the amount carried in priceText, which is 0 for free adds.
    /// </summary>
    void BuyFishShopFail(UnityWebRequest uwr,string levelAndPos, string priceText)
    {
        var splitStr = levelAndPos.Split('#');
        var id = int.Parse(splitStr[1]);
        _lstAllItems[id].SetLevel(0);
        UserInfoModel.Instance.AddCoins(new ComputeStringInt(priceText));
    }

    /// <summary>
    /// Clicking the sell button only shows a hint; selling happens by dropping a fish onto it.
    /// </summary>
    private void SellClick(GameObject go)
    {
        TipsManager.Instance.OpenTips("请将鱼拖到回收按钮处收回");

    }

    /// <summary>
    /// Free coins are limited per day and require a completed video ad; FreeCoinCall then asks the
    /// server.
    /// </summary>
    void FreeCoinClick(GameObject go)
    {
        if (!UserInfoModel.Instance.HasLeftFreeTimes())
        {
            TipsManager.Instance.OpenTips("今日免费奖励次数已到达上限");
            return;
        }

        ADManager.Instance.ShowVideoAd(FreeCoinCall,false);
    }

    void FreeCoinCall(bool isGet)
    {
        if (isGet)
        {
            Dictionary<string, string> dy = new Dictionary<string, string>();
            dy.Add("fish_id", _imBuyLevel.ToString());
            dy.Add("uid", UserInfoModel.Instance.UserId);
            NetworkUtils.SendHttpPostRequest(NetworkUtils.url + "coin/add",
                                             NetworkUtils.GetParamSrc(dy),
                                             FreeCoinRequestCall, true);
        }
    }

    /// <summary>
    /// On a validated response the amount added is computed on the client from
    /// GetFishCurMaxOrigiPrice(true), not read from the response.
    /// </summary>
    void FreeCoinRequestCall(UnityWebRequest uwr)
    {
        try
        {
            JsonData jd = JsonMapper.ToObject(uwr.downloadHandler.text);
            if (NetworkUtils.ValidateResponse(ref jd))
            {
				TipsManager.Instance.OpenTips("已获得免费金币");
                UserInfoModel.Instance.AddCoins(GameMainManager.Instance.GetFishCurMaxOrigiPrice(true).TrimFloat());
			}
		}
        catch (System.Exception e)
        {
            LogUtils.LogError(e.Message);
        }

        SetImmediateBuyInfo("");
    }

    /// <summary>
    /// Highest level across all slot items; needs at least one item since it starts from index 0.
    /// </summary>
    public int FindMaxLevel()
    {
        int max =  _lstAllItems[0].Level;
        foreach (var item in _lstAllItems) {
            if (item.Level > max)
            {
                max = item.Level;
            }
        }
        return max;
    }

    /// <summary>
    /// Returns an item index, not a slot key: the first item, in the map's enumeration order, that
    /// has level 0, no event or gift reservation, and is not a bonus fish. Returns -1 when the
    /// board is full.
    /// </summary>
    public int FindEmptyPos()
    {
        int curIndex = 0;
        foreach (var item in _dictPos2FishIndex.Keys)
        {
            curIndex = _dictPos2FishIndex[item];
            if (_lstAllItems[curIndex].Level == 0 && !_lstAllItems[curIndex].IsSetEvent && !_lstAllItems[curIndex].isBonusFish)
                return _dictPos2FishIndex[item];
        }
        return -1;
    }

    void RecordFishPos()
    {
    }

    /// <summary>
    /// Half the time, per Random.Range(0, 2), an event uses one of the extra positions with
    /// posIndex -1; otherwise it reserves a free slot with IsSetEvent and falls back to an extra
    /// position when none is free.
    /// </summary>
    public Vector3 FindEventPos(out int posIndex)
    {
        if (UnityEngine.Random.Range(0, 2) == 0)
        {
            var index = UnityEngine.Random.Range(0, _eventExtraPos.Length);
            posIndex = -1;
            return _eventExtraPos[index].position;
        }
        else
        {
            int pos = FindEmptyPos();
            if (pos >= 0)
            {
                _lstAllItems[pos].IsSetEvent = true;
                posIndex = pos;
                return _lstAllItems[pos].GetNormalPosition(false);
            }
            var index = UnityEngine.Random.Range(0, _eventExtraPos.Length);
            posIndex = -1;
            return _eventExtraPos[index].position;
        }
    }

    /// <summary>
    /// Reserves a free slot for a gift box and returns its position; Vector3.zero with posIndex -1
    /// signals a full board, which callers test for.
    /// </summary>
    public Vector3 FindGiftBoxPos(out int posIndex)
    {
        int pos = FindEmptyPos();
        if (pos >= 0)
        {
            _lstAllItems[pos].IsSetEvent = true;
            posIndex = pos;
            return _lstAllItems[pos].GetNormalPosition(false);
        }
        posIndex = -1;
        return Vector3.zero;
    }


    /// <summary>
    /// Clears a reservation made by the two methods above; -1 is ignored because it refers to no
    /// slot.
    /// </summary>
    public void ReleaseEventPos(int posIndex)
    {
        if (posIndex >= 0)
        {
            _lstAllItems[posIndex].IsSetEvent = false;
        }
    }

    /// <summary>
    /// Pointer down on a slot item. During tutorial step B only item 1 can be picked. Empty slots
    /// and in-flight merges are ignored, and a running fish gets a stop request instead of a drag;
    /// otherwise the fish is lifted and _tmpItem is left at its slot as a faded marker.
    /// </summary>
    public void ItemOnDown(GameObject go, PointerEventData eventData, int selIndex)
    {

        if (_teaching != null)
        {
            if (_teaching.IsInStepB() && selIndex != 1)
            {
                return;
            }
        }
        

        _selIndex = selIndex;
        var fish = _lstAllItems[selIndex];

        if (fish.Level == 0)
            return;

        if (_combineLimit)
        {
            return;
        }

        if (fish.IsRuning)
        {
            FishRunRequest(false, "" + fish.FishId, ""+fish.Level, selIndex);
            return;
        }

        // Drawn last among its siblings so the dragged fish renders above the other items.
        go.transform.SetAsLastSibling();
        Vector3 curPos = go.transform.position;

        _tmpItem.transform.position = curPos;

        _tmpItem.SetTmpView(0.5f, fish.Level, fish.isBonusFish);

        _isInDrag = true;
        // Screen point to world by the main camera, then into _itemPanel local space by the cached
        // matrix; z is flattened to 0.
        _tmpPos = _fishParentMatrix.MultiplyPoint(MainCamera.ScreenToWorldPoint(eventData.position));
        _tmpPos.z = 0;
        go.transform.localPosition = _tmpPos;
    }

    /// <summary>
    /// Moves the held fish with the pointer and tests whether the pointer, in the sell button's
    /// local space, lies inside its rect; _isInSale makes the 1.3x scale-up and the scale-back run
    /// once per entry and exit rather than every frame.
    /// </summary>
    public void ItemOnDrag(GameObject go, PointerEventData eventData)
    {
        if (_isInDrag)
        {
            _tmpFishWorldPos = MainCamera.ScreenToWorldPoint(eventData.position);

            _tmpPos = _fishParentMatrix.MultiplyPoint(_tmpFishWorldPos);
            _tmpPos.z = 0;
            go.transform.localPosition = _tmpPos;

            _tmpSellLocalPos = _sellBtn.transform.InverseTransformPoint(_tmpFishWorldPos);

            if (_sellBtnRect.Contains(_tmpSellLocalPos))
            {
                if (!_isInSale)
                {
                    _isInSale = true;
                    _sellBtn.transform.DOScale(1.3f, 0.2f);
                }
            }
            else if (_isInSale)
            {
                _isInSale = false;
                _sellBtn.transform.DOScale(1, 0.2f);
            }
        }
    }

    /// <summary>
    /// Drop: over the sell button a non-bonus fish opens the sell panel, leaving _selIndex and
    /// _isInSale for the sale callbacks. Otherwise the fish goes to the nearest slot, where it
    /// merges with an equal-level fish or swaps; invalid targets snap it back, and a non-bonus fish
    /// may then start running.
    /// </summary>
    public void ItemOnUp(GameObject go,PointerEventData eventData, int index)
    {

        if (_isInSale && !_lstAllItems[_selIndex].isBonusFish)
        {
            _sellBtn.transform.DOScale(1, 0.2f);
            _isInDrag = false;
            SellPanel.OpenSellPanel(_lstAllItems[_selIndex].Level, FishSaleCallback);
        }
        else if (_isInDrag)
        {
            _isInDrag = false;
            //计算距离最近点
            float minDisX = 1000;
            float minDisY = 1000;
            float dis;
            float dis2;
            int fishIndex = -1;
            int absIndex = -1;
            // Nearest slot is found only if the drop point lies inside the item panel, measured as
            // |dx| + |dy| in world space. A slot at dx 30, dy 10 (40) beats one at dx 5, dy 50
            // (55). The 1000 + 1000 start means any slot within a sum of 2000 qualifies.
            if (_itemPanel.rect.Contains(go.transform.localPosition))
            {
                for (int i = 0; i < _itemPosList.Length; i++)
                {
                    dis = Mathf.Abs(_itemPosList[i].position.x - go.transform.position.x);

                    dis2 = Mathf.Abs(_itemPosList[i].position.y - go.transform.position.y);
                    if((dis + dis2) < (minDisX + minDisY))
                    {
                        minDisX = dis;
                        minDisY = dis2;
                        absIndex = i;
                    }
                }
            }


            // Translates the slot into the item that sits there now.
            fishIndex = absIndex >= 0 ? _dictPos2FishIndex[absIndex] : absIndex;

            if(fishIndex >= 0)
            {
                // Running fish and slots reserved for events or gifts cannot be dropped onto, so
                // the drop falls back to snapping home.
                if (_lstAllItems[fishIndex].IsRuning || _lstAllItems[fishIndex].IsSetEvent)
                {
                    fishIndex = -1;
                }
            }


            if (fishIndex >= 0)
            {
                if (fishIndex != _selIndex)
                {
                    // The held fish moves into the target slot right away; a merge failure moves
                    // it back to _tmpItem's position.
                    _lstAllItems[_selIndex].transform.position = _itemPosList[absIndex].transform.position;

                    if (_lstAllItems[_selIndex].isBonusFish)
                    {
                        GameMainManager.Instance.SetDiamondsPosition(_lstAllItems[_selIndex]._diaPOs.position);
                    }
                    //先合成，成功上再交换位置
                    if (_lstAllItems[_selIndex].Level == _lstAllItems[fishIndex].Level && !_lstAllItems[_selIndex].isBonusFish && !_lstAllItems[fishIndex].isBonusFish)

                    {
                        int id1 = _selIndex;
                        int id2 = fishIndex;
                        _combineLimit = true;
                        int newLevel = _lstAllItems[_selIndex].Level + 1;
                        if (newLevel <= GameMainManager.Instance.GetLevelMax())
                        {
                            // The request flags a new fish when the result level is above the best
                            // level reached so far.
                            CombineFishRequest("" + _lstAllItems[_selIndex].FishId, "" + _lstAllItems[fishIndex].FishId, "" + newLevel,
                                (newLevel > UserInfoModel.Instance.MaxFishLevel), id1, id2);
                        }
                        else
                        {
                            _combineLimit = false;
                            go.transform.position = _tmpItem.transform.position;
                        }
                    }
                    else
                    {
                        // Swap: the target item moves to the held fish's old slot and the two slot
                        // entries exchange items. If item 2 is dropped on slot 5, which holds item
                        // 5, then map[5] becomes 2 and map[2] becomes 5.
                        _lstAllItems[fishIndex].transform.position = _tmpItem.transform.position;
                        var selOrigiIndex = GetCurFishPosKey(_selIndex);
                        var origiIndex = _dictPos2FishIndex[absIndex];

                        _dictPos2FishIndex[absIndex] = _selIndex;
                        _dictPos2FishIndex[selOrigiIndex] = origiIndex;
                        RecordFishPos();
                    }
                }
                else
                {
                    go.transform.position = _tmpItem.transform.position;
                }
            }
            else
            {
                go.transform.position = _tmpItem.transform.position;
            }
            // Hides the faded marker again.
            _tmpItem.SetTmpView(0, 1);

            // Checked after every non-sale drop: if the pointer ended inside the start panel, the
            // fish is sent toward the race lane.
            if (!_lstAllItems[_selIndex].isBonusFish)
            {
                Vector3 fishWorldPos = MainCamera.ScreenToWorldPoint(eventData.position);
                StartRuning(_selIndex, fishWorldPos);
            }
            _selIndex = -1;
        }
    }


    /// <summary>
    /// fromId and toId are the two fishes' server ids, fishId is the new level, and id1 and id2 are
    /// item indices passed through to the callbacks.
    /// </summary>
    void CombineFishRequest(string fromId, string toId, string fishId, bool newFish, int id1, int id2)
    {
        Dictionary<string, string> dy = new Dictionary<string, string>();
        dy.Add("uid", UserInfoModel.Instance.UserId);
        dy.Add("fromId", fromId);
        dy.Add("toId", toId);
        dy.Add("fishId", fishId);
        dy.Add("x", 0 + "");
        dy.Add("y", 0 + "");
        dy.Add("isNewFish", newFish ? "1" : "0");
        NetworkUtils.SendHttpPostRequest(NetworkUtils.url + "fish/combine",
                                         NetworkUtils.GetParamSrc(dy),
                                         id1, id2,
                                         CombineFishCallback, true, CombineFishFailed);
    }

    /// <summary>
    /// Failure: the held fish returns to its old slot and drags are unlocked; the slot map was
    /// never changed for a merge, so nothing else needs undoing.
    /// </summary>
    void CombineFishFailed(UnityWebRequest uwr, int id1, int id2)
    {
        _lstAllItems[id1].transform.position = _tmpItem.transform.position;
        _combineLimit = false;
        RecordFishPos();
    }

    /// <summary>
    /// Merge result. On success, after the compose animation: a level-100 merge becomes a bonus
    /// fish or a failure popup; other levels may unlock tutorial steps, a new fish, a bonus fish or
    /// a mystery meeting, then upgrade id1 and clear id2. Slots are swapped, drags unlocked, and
    /// any gift box dropped in.
    /// </summary>
    void CombineFishCallback(UnityWebRequest uwr, int id1, int id2)
    {
        bool isSuccess = false;
        bool isQY = false;
        bool isCandy = false;
        string newFishId = "";
        JsonData cerJd = null;
        JsonData bonusJd = null;
        JsonData digitJd = null;
        GiftBox gb = new GiftBox();
        try
        {
            JsonData jd = JsonMapper.ToObject(uwr.downloadHandler.text);
            if (NetworkUtils.ValidateResponse(ref jd))
            {
                jd = jd["data"];
                newFishId = JsonExtension.TryGetString(jd, "newFishId");
                isQY = JsonExtension.TryGetBool(jd, "meeting");
                isCandy = JsonExtension.TryGetBool(jd, "isCandy");
                isSuccess = true;
                cerJd = jd["certificate"];
                bonusJd = jd["bonusFish"];
                digitJd = jd["digitBonusFish"];
                // The gift block is read here; an empty gift id later means no box is shown.
                gb.Id = JsonExtension.TryGetString(jd["gifts"], "giftId");
                gb.Type = JsonExtension.TryGetInt(jd["gifts"], "type");
                gb.GiftNum = JsonExtension.TryGetInt(jd["gifts"], "giftNum");
            }
        }
        catch (System.Exception e)
        {
            LogUtils.LogError(e.Message);
        }



        if (isSuccess)
        {
            TaskUIs.CheckTaskStatus();
            ComposeAnimation(_lstAllItems[id1].GetNormalPosition(false), _lstAllItems[id1].TraFish, _lstAllItems[id2].TraFish, () => {
                // The animation moved the pivots near the base for the swing, so they are reset to
                // center before the items are reused.
                _lstAllItems[id1].TraFish.pivot = _lstAllItems[id2].TraFish.pivot = new Vector2(0.5f, 0.5f);
                AudioManager.Instance.PlayOneShot("merge", Vector2.zero, 1, 1, null);

                // Result level is taken from id1's level at the time the animation completes.
                var level = _lstAllItems[id1].Level + 1;

                var isBounsFish = JsonExtension.TryGetBool(bonusJd, "isBonus");
                var isBounsFishDigit = JsonExtension.TryGetBool(digitJd, "isBonus");
                // In the level-100 branch id1 is not upgraded: id2 becomes the bonus fish if the
                // server granted one, otherwise the failure popup opens and id2 is cleared.
                if (level == 100)
                {
                    if (!UserInfoModel.IsInCheck && isBounsFish)
                    {
                        //飞入钻石
                        GameMainManager.Instance.SetDiamondsPosition(_lstAllItems[id2]._diaPOs.position);
                        _lstAllItems[id2].SetData(null, FishItemType.Bonus, long.Parse(JsonExtension.TryGetString(bonusJd, "endTimeStamp")), JsonExtension.TryGetFloat(bonusJd, "bonusEarning"));
                        UIManager.Instance.OpenUiForm<RewardGetUI2s>().SetBonusProperties(RewardUIType.BonusFish, long.Parse(JsonExtension.TryGetString(bonusJd, "endTimeStamp")), DigitTypeReward.Diamond);
                    }
                    else if (!UserInfoModel.IsInCheck && isBounsFishDigit)
                    {
                        //飞入钻石
                        GameMainManager.Instance.SetDiamondsPosition(_lstAllItems[id2]._diaPOs.position);
                        _lstAllItems[id2].SetData(null, FishItemType.Bonus, long.Parse(JsonExtension.TryGetString(digitJd, "endTimeStamp")), 0, 0, (DigitTypeReward)JsonExtension.TryGetInt(digitJd, "digitId"));
                        UIManager.Instance.OpenUiForm<RewardGetUI2s>().SetBonusProperties(RewardUIType.BonusFish, long.Parse(JsonExtension.TryGetString(digitJd, "endTimeStamp")), (DigitTypeReward)JsonExtension.TryGetInt(digitJd, "digitId"));
                    }
                    else
                    {
                        UIManager.Instance.OpenUiForm<RewardGetUI2s>().SetUIProperties(RewardUIType.Combine_Failed, "0", 0, false);
                        _lstAllItems[id2].Clear();
                    }
                }
                else
                {

					// Tutorial gates: reaching SpeedLevelMin while the best level is 2 reveals the
					// speed button and tutorial B; reaching MineLevelMin while it is 3 shows
					// tutorial A and unlocks the mine.
					if (level == MainUIUserInfos.SpeedLevelMin && UserInfoModel.Instance.MaxFishLevel == 2 && !UserInfoModel.IsInCheck)
					{
						_speedBtn.SetActive(true);
						_teachB.SetActive(true);
						_btnSkip.SetActive(true);
					}
					else if (level == MainUIUserInfos.MineLevelMin && UserInfoModel.Instance.MaxFishLevel == 3 && !UserInfoModel.IsInCheck)
					{
						_btnSkip.SetActive(true);
						_teachA.SetActive(true);
						MainUserInfo.UnlockMine();
					}

					if (isBounsFish && !UserInfoModel.IsInCheck)
                    {
                        GameMainManager.Instance.SetDiamondsPosition(_lstAllItems[id2]._diaPOs.position);
                        _lstAllItems[id2].SetData(null, FishItemType.Bonus, long.Parse(JsonExtension.TryGetString(bonusJd, "endTimeStamp")), JsonExtension.TryGetFloat(bonusJd, "bonusEarning"));
                        UIManager.Instance.OpenUiForm<RewardGetUI2s>().SetBonusProperties(RewardUIType.BonusFish, long.Parse(JsonExtension.TryGetString(bonusJd, "endTimeStamp")), DigitTypeReward.Diamond);
                        //重新刷新
                        if (level > UserInfoModel.Instance.MaxFishLevel)
                        {
                            UserInfoModel.Instance.UnlockNewFish(level, newFishId, null, true);
                        }
                    }
                    else if (isBounsFishDigit && !UserInfoModel.IsInCheck)
                    {
                        //飞入钻石
                        GameMainManager.Instance.SetDiamondsPosition(_lstAllItems[id2]._diaPOs.position);
                        _lstAllItems[id2].SetData(null, FishItemType.Bonus, long.Parse(JsonExtension.TryGetString(digitJd, "endTimeStamp")), JsonExtension.TryGetFloat(digitJd, "bonusEarning"), 0, (DigitTypeReward)JsonExtension.TryGetInt(digitJd, "digitId"));
                        UIManager.Instance.OpenUiForm<RewardGetUI2s>().SetBonusProperties(RewardUIType.BonusFish, long.Parse(JsonExtension.TryGetString(digitJd, "endTimeStamp")), (DigitTypeReward)JsonExtension.TryGetInt(digitJd, "digitId"));
                        //重新刷新
                        if (level > UserInfoModel.Instance.MaxFishLevel)
                        {
                            UserInfoModel.Instance.UnlockNewFish(level, newFishId, null, true);
                        }
                    }
                    else if (level > UserInfoModel.Instance.MaxFishLevel)
                    {
                        UserInfoModel.Instance.UnlockNewFish(level, newFishId, cerJd, false,isCandy);
                    }
                    else if (isQY && !UserInfoModel.IsInCheck)
                    {
                        UIManager.Instance.OpenUiForm<MisteryUIs>().SetProperties(level, newFishId, MisteryCallback);
                        _misteryID = id1;
                    }

                    _lstAllItems[id1].UpgradeLevel(newFishId);
                    // id2 is kept when it has become a bonus fish.
                    if (!JsonExtension.TryGetBool(bonusJd, "isBonus") && !JsonExtension.TryGetBool(digitJd, "isBonus"))
                    {
                        _lstAllItems[id2].Clear();
                    }
                }
                // ItemOnUp already moved id1 onto id2's slot, so id2 goes to id1's old slot and
                // their keys swap. With id1 = 2 dragged from slot 2 onto slot 5 holding id2 = 5,
                // map[2] becomes 5 and map[5] becomes 2.
                _lstAllItems[id2].transform.position = _tmpItem.transform.position;
                var key1 = GetCurFishPosKey(id1);
                var key2 = GetCurFishPosKey(id2);
                _dictPos2FishIndex[key1] = id2;
                _dictPos2FishIndex[key2] = id1;
                _combineLimit = false;

                // A new top level can change which fish the immediate buy offers, so the price is
                // recomputed.
                SetImmediateBuyInfo("");
                //gift
                if (!string.IsNullOrEmpty(gb.Id))
                {
                    int pos = 0;
                    var posV = FindGiftBoxPos(out pos);
                    if (posV != Vector3.zero)
                    {
                        var gift = Instantiate(_prefGiftBox, _itemPanel);
                        gift.transform.position = posV;
                        // The box starts 170 units above its slot and drops into place over 0.1
                        // seconds.
                        gift.transform.localPosition = gift.transform.localPosition + new Vector3(0f, 170, 0f);
                        gift.transform.DOLocalMoveY(gift.transform.localPosition.y - 170, 0.1f);
                        gb.PosIndex = pos;
                        gift.SetData(gb);
                    }
                }
            }, _lstAllItems[id1]);
            // Runs as soon as the merge succeeds, before the animation finishes.
            if (_teaching != null)
            {
                //引导教学合成生命礼包quest1
                _teaching.StepBOver();
            }
        }
        else
        {
            //恢复
            _lstAllItems[id1].transform.position = _tmpItem.transform.position;
            _combineLimit = false;
            RecordFishPos();
        }
    }

    /// <summary>
    /// Asks the server for a bonus fish; the callback places it in the first free slot with its end
    /// time and earnings.
    /// </summary>
    public void GetServerBounsFish()
    {
        NetworkUtils.SendHttpPostRequest(NetworkUtils.url + "Synchro/giveRedFish",
                NetworkUtils.GetParamSrc("uid", UserInfoModel.Instance.UserId),
                GetBonusFishCallback, true);
    }

    void GetBonusFishCallback(UnityWebRequest uwr)
    {
        try
        {
            JsonData data = JsonMapper.ToObject(uwr.downloadHandler.text);
            if (NetworkUtils.ValidateResponse(ref data))
            {
                data = data["data"];
                long beginTime = JsonExtension.TryGetLong(data, "stime");
                long endTime = JsonExtension.TryGetLong(data, "etime");
                int bonusEarning = JsonExtension.TryGetInt(data, "bonusEarning");
                int pos2 = FindEmptyPos();
                _lstAllItems[pos2].SetData(null, FishItemType.Bonus, endTime, bonusEarning);
            }
        }
        catch (System.Exception e)
        {
            LogUtils.LogError(e.Message);
        }
    }

    /// <summary>
    /// Upgrades the item remembered from CombineFishCallback once, then forgets it.
    /// </summary>
    void MisteryCallback(string newId)
    {
        if (_misteryID > -1)
        {
            _lstAllItems[_misteryID].UpgradeLevel(newId);
            _misteryID = -1;
        }
    }

    /// <summary>
    /// True when any arrow has isInPlace false, meaning the lane can still take a fish.
    /// </summary>
    bool IsLeftArrow()
    {
        for (int i = _lstArrows.Count - 1; i >= 0; i--)
        {
            if (!_lstArrows[i].isInPlace)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Treats the arrows as a stack from index 9 down. Allocation takes the highest index with
    /// isInPlace false and shows 10 - i, so index 7 shows "3/10". Release calls SetStat(false) on
    /// the arrow just above the highest index with isInPlace false. With none of those, arrow 0 is
    /// released and "9/10" shown.
    /// </summary>
    bool UpdateArrow(bool isAlloc)
    {
        if (!isAlloc && GetArrowCount() == 0)
        {
            _lstArrows[0].SetStat(false);
            _txtFishCount.text = $"{9}/10";
            return false;
        }
        for (int i = 9; i >= 0; i--)
        {
            if (isAlloc)
            {
                if (!_lstArrows[i].isInPlace)
                {
                    _lstArrows[i].SetStat(true);
                    _txtFishCount.text = $"{10-i}/10";
                    return true;
                }
            }
            else
            {
                if (!_lstArrows[i].isInPlace)
                {
                    if(i < _lstArrows.Count-1)
                    {
                        _lstArrows[i + 1].SetStat(false);
                        _txtFishCount.text = $"{10 - GetArrowCount()}/10";
                        return false;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Number of arrows with isInPlace false.
    /// </summary>
    int GetArrowCount()
    {
        int count = 0;
        foreach (var item in _lstArrows)
        {
            if(!item.isInPlace)
                count++;
        }
        return count;
    }

    /// <summary>
    /// Reverse lookup from item index to slot key by a linear scan of the map; -1 if the item is
    /// not mapped.
    /// </summary>
    int GetCurFishPosKey(int fishIdx)
    {
        foreach (var item in _dictPos2FishIndex.Keys)
        {
            if (_dictPos2FishIndex[item] == fishIdx)
            {
                return item;
            }
        }
        return -1;
    }

    /// <summary>
    /// Merge animation. Both pivots move near the base, then a swings 70 units left of b while
    /// tilting 40 degrees, and b mirrors to the right. Both meet at b's x over 0.4 seconds. a plays
    /// the combine effect and a 0.2-second scale bump; callback fires when b's sequence ends.
    /// </summary>
    public void ComposeAnimation(Vector3 effectPos, Transform a, Transform b,Action callback,FishItem item)
    {
        float moveX = 70;
        float time = 0.2f;
        a.GetRectTransform().pivot = new Vector2(0.5f, 0.05f);
        b.GetRectTransform().pivot = new Vector2(0.5f, 0.05f);
        Sequence seq1 = DOTween.Sequence();
        seq1.Append(a.DOLocalMoveX(b.localPosition.x- moveX, time));
        seq1.Join(a.DOLocalRotate(new Vector3(0, 0, 40), time));
        seq1.Append(a.DOLocalMoveX(b.localPosition.x, time));
        seq1.Join(a.DOLocalRotate(new Vector3(0, 0, 0), time));
        seq1.AppendCallback(()=> {
            item.PlayCombTx();
        });
        seq1.Append(a.DOScale(1.2f, 0.1f));
        seq1.Append(a.DOScale(1.0f, 0.1f));


        Sequence seq2 = DOTween.Sequence();
        seq2.Append(b.DOLocalMoveX(b.localPosition.x+ moveX, time));
        seq2.Join(b.DOLocalRotate(new Vector3(0, 0, -40), time));
        seq2.Append(b.DOLocalMoveX(b.localPosition.x, time));
        seq2.Join(b.DOLocalRotate(new Vector3(0, 0, 0), time));

        seq2.onComplete = () =>
        {
            callback?.Invoke();
        };
    }

    /// <summary>
    /// Stop in two stages: the path copy glides back to its grid slot in 0.2 seconds, and only then
    /// is it destroyed, removed from _dictRuningFish, the item unmarked, and its arrow and the
    /// income display updated.
    /// </summary>
    public void StopRun(int index)
    {
        FishItem fi = _dictRuningFish[index];
        fi.DOKill();
        fi.transform.DOMove(_lstAllItems[index].GetNormalPosition(false), 0.2f).onComplete = () =>
        {
            Destroy(fi.gameObject);
            _dictRuningFish.Remove(index);
            _lstAllItems[index].SetRunStatu(false);
            UpdateArrow(false);
            UpdateUserInterval();
        };
    }

    /// <summary>
    /// pos is the pointer's world point at the drop, converted into _startPanel local space; only
    /// drops inside that panel start a run, and only if an arrow is free.
    /// </summary>
    public void StartRuning(int index,Vector3 pos)
    {
        Rect startPanel = _startPanel.rect;
        if (startPanel.Contains(_startPanel.transform.worldToLocalMatrix.MultiplyPoint(pos)))
        {
            if (IsLeftArrow())
            {
                FishRunRequest(true, "" + _lstAllItems[index].FishId, ""+_lstAllItems[index].Level, index);
            }
            else
            {
                TipsManager.Instance.OpenTips("河道已满");
            }
        }
    }

    /// <summary>
    /// One endpoint for both directions: type "1" starts and "0" stops; "id" is the fish's server
    /// id and "fishId" carries its level.
    /// </summary>
    void FishRunRequest(bool isStartRun,string fishId, string fishLevel, int id)
    {
        Dictionary<string, string> dy = new Dictionary<string, string>();
        dy.Add("uid", UserInfoModel.Instance.UserId);
        dy.Add("type", isStartRun ? "1" : "0");
        dy.Add("id", fishId);
        dy.Add("fishId", fishLevel);
        MiscUtils.LogDictionary(dy);
        if (isStartRun)
        {
            NetworkUtils.SendHttpPostRequest(NetworkUtils.url + "fish/moving",
                                             NetworkUtils.GetParamSrc(dy), id,
                                             FishRunCallback, true);

        }
        else
        {
            NetworkUtils.SendHttpPostRequest(NetworkUtils.url + "fish/moving",
                                             NetworkUtils.GetParamSrc(dy), id,
                                             FishRunCallback_Stop, true);
        }
    }

    /// <summary>
    /// A stop is applied on screen only after the server validates it.
    /// </summary>
    void FishRunCallback_Stop(UnityWebRequest uwr, int id)
    {
        try
        {
            JsonData jd = JsonMapper.ToObject(uwr.downloadHandler.text);
            Debug.LogError(uwr.downloadHandler.text);
            if (NetworkUtils.ValidateResponse(ref jd))
            {
                StopRun(id);
            }
        }
        catch (System.Exception e)
        {
            LogUtils.LogError(e.Message);
        }

    }

    /// <summary>
    /// Start: the fish runs only if an arrow can still be taken when the response arrives; then the
    /// item is marked running and a looping path copy is spawned at the current speed, as in
    /// InitRuningFish.
    /// </summary>
    void FishRunCallback(UnityWebRequest uwr, int index)
    {
        try
        {
            JsonData jd = JsonMapper.ToObject(uwr.downloadHandler.text);
            Debug.LogError(uwr.downloadHandler.text);
            if (NetworkUtils.ValidateResponse(ref jd))
            {
                if (UpdateArrow(true))
                {
                    _lstAllItems[index].SetRunStatu(true);
                    var item = Instantiate(_prefMainItem, _pathPanel);
                    item.transform.localPosition = _startPos;
                    var model = GameMainManager.Instance.GetFishModelById(_lstAllItems[index].Level);
                    item.SetData(model, FishItemType.Run);
                    _dictRuningFish.Add(index, item);
                    int scaleRun = UserInfoModel.Instance.SpeedUpTime > 0 ? 2 : 1;
                    item.IsOnSpeedup = scaleRun == 2;
                    Tween tween = item.transform.DOLocalPath(_lstPath, model.intervalSec / scaleRun, PathType.CatmullRom, PathMode.Sidescroller2D)
                    .SetOptions(true).SetLookAt(0.01f).SetEase(Ease.Linear).SetLoops(-1);
                    tween.onWaypointChange = (s) =>
                    {
                        ItemOnTerminal(s, index);
                    };
                    if (_teaching != null)
                    {
                        //引导教学运行quest3
                        _teaching.StepCOver();
                    }
                    UpdateUserInterval();
                }
            }
        }
        catch (System.Exception e)
        {
            LogUtils.LogError(e.Message);
        }

    }

    /// <summary>
    /// Seconds left are SpeedUpTime minus the current timestamp; for an end of 1000 and a current
    /// time of 880 it shows 120s and counts down once a second. The do-while shows the value and
    /// waits once even when nothing is left, then clears the speed-up and flags fish to slow down.
    /// </summary>
    IEnumerator SpeedStop()
    {
        _isStopSpeed = false;
        long endTime = UserInfoModel.Instance.SpeedUpTime;
        long now = endTime - Utils.DateUtils.GetTimeStampByDateTime(DateTime.Now);
        _speedBtnDo.SetActive(now > 0);
        do
        {
            _txtTime.text = $"{now}s";
            yield return WaitforUtils.WaitForSeconds(1.0f);
            now -= 1;
        } while (now > 0);
        yield return WaitforUtils.WaitFrame;
        _isStopSpeed = true;
        UserInfoModel.Instance.SpeedUpTime = 0;
        _coroSpeed = null;
        _speedBtnDo.SetActive(false);
        UpdateUserInterval();
    }

    /// <summary>
    /// Starting a speed-up resets every running copy to the path start, waits 0.2 seconds, then
    /// restarts each at half its interval, 0.1 seconds apart.
    /// </summary>
    IEnumerator SpeedUpCoro()
    {
        foreach (var item in _dictRuningFish.Keys)
        {
            _dictRuningFish[item].transform.DOKill();
            _dictRuningFish[item].transform.localPosition = _startPos;
        }
        yield return WaitforUtils.WaitForSeconds(0.2f);
        foreach (var index in _dictRuningFish.Keys)
        {
            yield return WaitforUtils.WaitForSeconds(0.1f);
            _dictRuningFish[index].IsOnSpeedup = true;
            Tween tween = _dictRuningFish[index].transform.DOLocalPath(_lstPath, _dictRuningFish[index].IntervalSec / 2f, PathType.CatmullRom, PathMode.Sidescroller2D)
                    .SetOptions(true).SetLookAt(0.01f).SetEase(Ease.Linear).SetLoops(-1);
            tween.onWaypointChange = (s) =>
            {
                ItemOnTerminal(s, index);
            };
        }
    }

    /// <summary>
    /// Puts one fish back to its normal lap time, restarting from the path start after a 0.2-second
    /// pause.
    /// </summary>
    IEnumerator ChangeFishStopSpeedUp(int index)
    {
        var item = _dictRuningFish[index];
        item.transform.DOKill();
        item.transform.localPosition = _startPos;
        yield return WaitforUtils.WaitForSeconds(0.2f);
        item.IsOnSpeedup = false;
        Tween tween = item.transform.DOLocalPath(_lstPath, item.IntervalSec, PathType.CatmullRom, PathMode.Sidescroller2D)
            .SetOptions(true).SetLookAt(0.01f).SetEase(Ease.Linear).SetLoops(-1);
        tween.onWaypointChange = (s) =>
        {
            ItemOnTerminal(s, index);
        };
    }

    /// <summary>
    /// With no active speed-up (or isInit) the end timestamp is set from now plus time: from 0 at
    /// time 1000, 150 seconds gives 1150, and the fast restart runs. During an active one, time
    /// seconds are added to the end. The countdown restarts, resetting _isStopSpeed to false.
    /// </summary>
    public void FishSpeedUp(int time,bool isInit)
    {
        if (UserInfoModel.Instance.SpeedUpTime <= 0 || isInit)
        {
            UserInfoModel.Instance.SpeedUpTime += Utils.DateUtils.GetTimeStampByDateTime(DateTime.Now.AddSeconds(time));
            GameMainManager.Instance.PlayCoinRain();
            StartCoroutine(SpeedUpCoro());
        }
        else
        {
            UserInfoModel.Instance.SpeedUpTime += time;
        }
        if(_coroSpeed != null)
        {
            StopCoroutine(_coroSpeed);
        }
        _coroSpeed = StartCoroutine(SpeedStop());
        UpdateUserInterval();
    }

    public void UpdateUserInterval()
    {
        UserInfoModel.Instance.RefreshUserIntervalReward?.Invoke();
    }

    /// <summary>
    /// Waypoint 0 is the lap start, where a fish whose speed-up has ended slows down. Waypoint 6 is
    /// the payout point: the slot item's IntervalReward goes to the player, with sound, coin
    /// effect, a bump and a floating text. Payout needs at least seven path markers.
    /// </summary>
    private void ItemOnTerminal(int p,int index)
    {
        if (p == 0)
        {
            if (_isStopSpeed && _dictRuningFish[index].IsOnSpeedup)
            {
                StartCoroutine(ChangeFishStopSpeedUp(index));
            }
        }
        else if (p == 6)
        {
            AudioManager.Instance.PlayOneShot("coin",Vector2.zero,1,1,null);
            var getCoin = _lstAllItems[index].IntervalReward;
            var str = $"+{MiscUtils.GetDataUnit(getCoin)}";
            GameMainManager.Instance.PlayCoinEffect(_terminalRect.transform.position);
            UserInfoModel.Instance.AddCoins(getCoin);

            if (terminalSeq != null)
            {
                terminalSeq.Restart();
            }
            else
            {
                terminalSeq = DOTween.Sequence();
                terminalSeq.SetAutoKill(false);
                terminalSeq.Append(_terminalRect.transform.DOScale(1.3f, 0.15f));
                terminalSeq.Append(_terminalRect.transform.DOScale(1f, 0.1f));
            }
            CoinGetEffect(str);
        }
    }

    /// <summary>
    /// Uses the first hidden text in the pool; if all five are showing, no text appears for this
    /// payout. A text's sequence is built the first time the text is used and restarted after that.
    /// Its completion hides the text again, returning it to the pool.
    /// </summary>
    private void CoinGetEffect(string coinCounts)
    {
        for (int i = 0; i < _lstCoinGetTxts.Count; i++)
        {

            if (!_lstCoinGetTxts[i].gameObject.activeSelf)
            {
                var txt = _lstCoinGetTxts[i];
                var tra = txt.transform;
                tra.localPosition = _prefTextCoinGet.transform.localPosition + _coinTxtOffsetY * i;
                txt.text = coinCounts;
                txt.gameObject.SetActive(true);
                int j = i;
                if (!_lstCoinTxtAnim[i].playedOnce)
                {
                    _lstCoinTxtAnim[i] = DOTween.Sequence();
                    _lstCoinTxtAnim[i].SetAutoKill(false);
                    // Targets are fixed when built, 40 and then 60 units above the start; since
                    // the text is reset to the same start each time, restarts replay the same
                    // rise.
                    _lstCoinTxtAnim[i].Append(tra.DOLocalMoveY(tra.localPosition.y + 40, 0.3f));
                    _lstCoinTxtAnim[i].Join(tra.DOScale(1.2f, 0.5f));
                    _lstCoinTxtAnim[i].Append(tra.DOLocalMoveY(tra.localPosition.y + 60, 0.2f));
                    _lstCoinTxtAnim[i].Join(tra.DOScale(1f, 0.3f));
                    _lstCoinTxtAnim[i].onComplete = (() =>
                    {
                        _lstCoinGetTxts[j].gameObject.SetActive(false);
                    });
                }else
                {
                    _lstCoinTxtAnim[i].Restart();
                }
                break;
            }
        }
    }

    /// <summary>
    /// Uses _selIndex, which ItemOnUp leaves set while the sell panel is open, so the request names
    /// the fish that was dropped on the button.
    /// </summary>
    void FishSellRequest()
    {
        Dictionary<string, string> dy = new Dictionary<string, string>();
        dy.Add("uid", UserInfoModel.Instance.UserId);
        dy.Add("fishId", "" + _lstAllItems[_selIndex].Level);
        dy.Add("id" , "" + _lstAllItems[_selIndex].FishId);
        NetworkUtils.SendHttpPostRequest(NetworkUtils.url + "fish/recycle",
                                         NetworkUtils.GetParamSrc(dy),
                                         FishSellCallback, true);
    }

    /// <summary>
    /// Validated sale: pays the level's sellPrice, empties the item and moves it back to its slot,
    /// hides the faded marker and ends the sale state.
    /// </summary>
    void FishSellCallback(UnityWebRequest uwr)
    {
        try
        {
            JsonData jd = JsonMapper.ToObject(uwr.downloadHandler.text);
            Debug.LogError(uwr.downloadHandler.text);
            if (NetworkUtils.ValidateResponse(ref jd))
            {
                ComputeStringInt getCoin = GameMainManager.Instance.GetFishModelByIdWithoutCopy(_lstAllItems[_selIndex].Level).sellPrice;
                UserInfoModel.Instance.AddCoins(getCoin);
                _lstAllItems[_selIndex].Clear();
                _lstAllItems[_selIndex].transform.position = _tmpItem.transform.position;
                _tmpItem.SetTmpView(0, 1);
                _selIndex = -1;
                _isInSale = false;
                AudioManager.Instance.PlayOneShot("recovery", Vector2.zero, 1, 1, null);

            }
        }
        catch (System.Exception e)
        {
            LogUtils.LogError(e.Message);
        }

        TaskUIs.CheckTaskStatus();
    }

    /// <summary>
    /// Called by the sell panel: confirming sends the recycle request; cancelling returns the fish
    /// to its slot and ends the drag state.
    /// </summary>
    void FishSaleCallback(bool isSaleSuccess)
    {
        if (isSaleSuccess)
        {
            FishSellRequest();
        }
        else
        {
            _lstAllItems[_selIndex].transform.position = _tmpItem.transform.position;
            _tmpItem.SetTmpView(0, 1);
            _selIndex = -1;
            _isInSale = false;
        }
    }

    /// <summary>
    /// Hides the skip button, and tutorial A for step 1 or tutorial B for step 2; returns true only
    /// when step 2's overlay was visible.
    /// </summary>
    public bool CompleteTeach(int step)
    {
        _btnSkip.SetActive(false);
        if (step == 1)
        {
            _teachA.SetActive(false);
        }
        else if(step == 2)
        {
            if (_teachB.activeSelf)
            {
                _teachB.SetActive(false);
                return true;
            }
            else
                _teachB.SetActive(false);
        }
        return false;
    }

    public void RefreshFH()
    {
        _txtBonusCash.text = $"￥{UserInfoModel.Instance.BonusFishCash}";
    }

    /// <summary>
    /// The chest starts 100 units past the right edge of the canvas and crosses to the mirror point
    /// on the left in 8 seconds, looping; for a canvas 1080 wide that is 640 to -640. Each chest
    /// already unopened adds 3 seconds of delay.
    /// </summary>
    public void GenerateChest()
    {
        var chest = Instantiate(_prefChest,_chestPanel);
        UGUIEventListener.Get(chest).onClick = OpenChest;
        float posOffx = ApplicationController.MainCanvasWidth/2 + 100;
        Vector3 pos = new Vector3(posOffx, 0, 0);
        chest.transform.localPosition = pos;
        chest.transform.DOLocalMoveX(-posOffx, 8).SetDelay(PlayDataManager.UnopenChestCount*3).SetLoops(-1);
        PlayDataManager.UnopenChestCount++;
    }

    /// <summary>
    /// The chest being opened and the last reward details, kept between ChestCallback and
    /// ChestDoubleCallback.
    /// </summary>
    GameObject _tmpChest;
    int _chestRewardType;
    string chestRewardCount ;
    bool _chestThird;
    void OpenChest(GameObject go)
    {
        Dictionary<string, string> dy = new Dictionary<string, string>();
		dy.Add("uid", UserInfoModel.Instance.UserId);
        NetworkUtils.SendHttpPostRequest(NetworkUtils.url + "coin/openBox",
                                         NetworkUtils.GetParamSrc(dy), ChestCallback, true);
        _tmpChest = go;
	}

    /// <summary>
    /// Valid response: removes the clicked chest, counts it, grants diamonds at once, and opens the
    /// reward form. A box-type reward of 1000 or more is offered without the double option, others
    /// with ChestDouble. If chests remain for the day the spawn timer resumes.
    /// </summary>
    void ChestCallback(UnityWebRequest uwr)
    {

        ThirdPartySdkManager.Instance.UmengCollect(Anlytics.Click_Treasure_chest);
        var userInfo = UserInfoModel.Instance;
        var strJson = uwr.downloadHandler.text;
        JsonData jdChest = null;
        try
        {
            JsonData jd = JsonMapper.ToObject(strJson);
            if(NetworkUtils.ValidateResponse(ref jd))
            {

                // The data node is read only when the raw text contains "data"; without it the
                // chest stays on screen.
                if(strJson.Contains("data"))
                    jdChest = jd["data"];
                userInfo.TodayChestGetCount++;
            }

        }
        catch (Exception e)
        {
            LogUtils.Log(e.Message, true);

        }
        
        if (jdChest != null)
        {
            if (_tmpChest)
            {
                _tmpChest.transform.DOKill();
                Destroy(_tmpChest);
                PlayDataManager.UnopenChestCount--;
            }
            _chestThird = JsonExtension.TryGetBool(jdChest, "third");
               chestRewardCount = JsonExtension.TryGetString(jdChest, "reward");
            _chestRewardType = JsonExtension.TryGetInt(jdChest, "type");
            if(_chestRewardType == ChestRewardUI.RewardType_Diamond)
                userInfo.AddDiamonds((int)float.Parse(chestRewardCount));

			if (float.Parse(chestRewardCount) >= 1000 && _chestRewardType == ChestRewardUI.RewardType_Bx)
			{
				UIManager.Instance.OpenUiForm<ChestRewardUI>().SetProperties(_chestRewardType, chestRewardCount, false, true, _chestThird);
			}
			else
			{
				UIManager.Instance.OpenUiForm<ChestRewardUI>().SetProperties(_chestRewardType, chestRewardCount, true, false, _chestThird, ChestDouble);
			}

			if (userInfo.GetRestChestCount() > 0)
            {
                _ChestTimeRuning = true;
            }
            TaskUIs.CheckTaskStatus();
        }
    }
   
    void ChestDouble(bool isDouble)
    {
        if (isDouble)
        {
            Dictionary<string, string> dy = new Dictionary<string, string>();
            dy.Add("uid", UserInfoModel.Instance.UserId);
            NetworkUtils.SendHttpPostRequest(NetworkUtils.url + "coin/openBoxDouble",
                                             NetworkUtils.GetParamSrc(dy), ChestDoubleCallback, true);
        }
    }

    /// <summary>
    /// Only diamond rewards are granted here, using the amount from this response; when the chest's
    /// third flag is set the amount counts twice, so a reward of "50" adds 100.
    /// </summary>
    void ChestDoubleCallback(UnityWebRequest uwr)
    {
        var strJson = uwr.downloadHandler.text;
        try
        {
            JsonData jd = JsonMapper.ToObject(strJson);
            if(NetworkUtils.ValidateResponse(ref jd))
            {
                ThirdPartySdkManager.Instance.UmengCollect(Anlytics.Click_Treasure_chest_2X);
                TipsManager.Instance.OpenTips("已获得翻倍奖励");
                if (_chestRewardType == ChestRewardUI.RewardType_Diamond)
                {
                    _chestRewardType = JsonExtension.TryGetInt(jd["data"], "type");
                    chestRewardCount = JsonExtension.TryGetString(jd["data"], "reward");
                    if(_chestThird)
                        UserInfoModel.Instance.AddDiamonds((int)float.Parse(chestRewardCount) * 2);
                    else
                        UserInfoModel.Instance.AddDiamonds((int)float.Parse(chestRewardCount));
				}
			}
        }
        catch (System.Exception e)
        {
            LogUtils.LogError(e.Message);
        }
    }

    /// <summary>
    /// Catch-up on start: elapsed time since last online divided by _chestInterval, plus chests
    /// left unopened, capped at 2 (forced to 1 if one chest remains today). Interval 300 and 900
    /// seconds away give 3, capped to 2. For 0 only the timer starts; for 1, a chest and the timer;
    /// for 2, one chest and no timer until it is opened.
    /// </summary>
    public void InitChestInfo()
    {
        _chestInterval = UserInfoModel.Instance.ChestInterval;
        int chestRest = UserInfoModel.Instance.GetRestChestCount();
        if (chestRest > 0)
        {
            int count = PlayDataManager.UnopenChestCount;
            // Reset because every chest shown from now on is counted again by GenerateChest.
            PlayDataManager.UnopenChestCount = 0;
            string lastTime = PlayDataManager.LastOnlineTimeStamp;
            long curTime = DateUtils.GetCurTimeStamp();
            long disTimes = (curTime - Convert.ToInt64(lastTime)) / _chestInterval;
            disTimes += count;
            if (disTimes > 2)
            {
                disTimes = 2;
            }

            if (chestRest == 1)
            {
                disTimes = 1;
            }

            if (disTimes == 0)
            {
                _ChestTimeRuning = true;
                return;
            }
            if (disTimes == 1)
            {
                GenerateChest();
                _ChestTimeRuning = true;
                return;
            }
            else
            {
                GenerateChest();
            }
        }
    }

    /// <summary>
    /// Income per second is the sum of Production over running items, doubled while a speed-up is
    /// active.
    /// </summary>
    public ComputeStringInt GetEverySecReward()
    {
        ComputeStringInt allReward = 0;
        for (int i = 0; i < _lstAllItems.Count; i++)
        {
            if (_lstAllItems[i].IsRuning)
            {
                allReward += _lstAllItems[i].Production;
            }
        }
        if (UserInfoModel.Instance.SpeedUpTime > 0)
        {
            allReward += allReward;
        }
        return allReward;
    }

    public void SetTaskTip(bool isActive)
    {
        _taskTips.SetActive(isActive);
    }

    /// <summary>
    /// Removes the two coin handlers added in Init.
    /// </summary>
    private void OnDestroy()
    {
        UserInfoModel.Instance.RefreshUserCoins -= RefreshIMBtnState;
        UserInfoModel.Instance.RefreshUserCoins -= SetImmediateBuyInfo;
    }

    /// <summary>
    /// On regaining focus the countdown restarts and recomputes the remaining time from the clock,
    /// since the loop only subtracts one per wait.
    /// </summary>
    private void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            if (_coroSpeed != null)
            {
                StopCoroutine(_coroSpeed);
                
            }
            _coroSpeed = StartCoroutine( SpeedStop());
        }
    }
}
