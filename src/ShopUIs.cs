/*
 * Shows the fish shop window. Init binds buttons and balance events, builds one ShopUIItems row
 * per level from 1 to one past the highest coin-buyable level, and measures the scroll range a
 * frame later. Open refreshes every row and restores the scroll position that Close saved in a
 * static field. Update fades in a boat overlay as the list nears the end of its scroll range.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UIGF;
using UnityEngine;
using UnityEngine.UI;


public class ShopUIs : BaseUIForm
{
    [SerializeField]
    private GameObject BtnClose;
    [SerializeField]
    private ShopUIItems _prefItem;
    [SerializeField] RectTransform _traItemPanel;
    [SerializeField]
    private Text _txtCoins;
    [SerializeField]
    private Text _txtDiamonds;
    [SerializeField]
    private CanvasGroup _cgBoat;
    [SerializeField]
    private RectTransform _traViewPort;
    [SerializeField]
    private RectTransform _traSea;
    [SerializeField]
    private GameObject _btnBitFish;
    [SerializeField]
    private GameObject _btnBuFish;
    [SerializeField]
    private GameObject _btnFHFish;
    [SerializeField]
    private ScrollRect _svShop;
    [SerializeField]
    private PopPnls _pnlPop;
    [SerializeField]
    private Text _txtBtc;


    private List<ShopUIItems> _lstShopItems = new List<ShopUIItems>();
    private MainUIs _mainUI;
    private float _scrollHeight;
    /// <summary>
    /// Static, so the saved scroll position is shared by all instances and survives the window
    /// being destroyed.
    /// </summary>
    private static Vector3 StayPos = Vector3.zero;

    public void BindListener()
    {
        UGUIEventListener.Get(BtnClose).onClick = delegate (GameObject a) { Close(); };
        UGUIEventListener.Get(_btnBitFish).onClick = BitWhaleClick;
        UGUIEventListener.Get(_btnBuFish).onClick = BuFish;
        UGUIEventListener.Get(_btnFHFish).onClick = FhFishClick;

        // Paired with the removals in OnDestroy; calling BindListener twice would subscribe twice.
        UserInfoModel.Instance.RefreshUserCoins += RefreshUserInfo_Coin;
        UserInfoModel.Instance.RefreshUserDiamonds += RefreshUserInfo_Diamonds;

        if (UserInfoModel.IsInCheck)
        {
            _btnBitFish.SetActive(false);
            _btnBuFish.SetActive(false);
            _btnFHFish.SetActive(false);
        }
    }

    private void InitShopPnl()
    {
        _mainUI = UIManager.Instance.GetExistsUiForm<MainUIs>();
        int maxBuyLv = GameMainManager.Instance.GetCoinMaxBuyLevel(false);
        ++maxBuyLv;
        // E.g. highest buyable level 10 gives 11 rows, capped at 26 when the level max is 30.
        if (maxBuyLv > GameMainManager.Instance.GetLevelMax() - 4) maxBuyLv = GameMainManager.Instance.GetLevelMax() - 4;

        for (int i = 1; i <= maxBuyLv; ++i)
        {
            ShopUIItems item = GameObject.Instantiate<ShopUIItems>(_prefItem, _traItemPanel);
            item.Init(i, _mainUI);
            _lstShopItems.Add(item);
        }
        // Moves the sea element behind the newly appended rows in sibling order.
        _traSea.SetAsLastSibling();
        // Forces layout now so the panel height already includes the new rows.
        LayoutRebuilder.ForceRebuildLayoutImmediate(_traItemPanel);
        RefreshUserInfo_Coin(UserInfoModel.Instance.GetUserStringCoin());
        RefreshUserInfo_Diamonds(UserInfoModel.Instance.CurDiamonds);
    }

    private void BitWhaleClick(GameObject go)
    {
        _pnlPop.Open(0);
    }

    private void BuFish(GameObject go)
    {
        _pnlPop.Open(1);
    }
    private void FhFishClick(GameObject go)
    {
        UIManager.Instance.OpenUiForm<FHFishUIs>();
    }

    private void RefreshUserInfo_Coin(string curCoinStr)
    {
        _txtCoins.text = curCoinStr;
    }

    private void RefreshUserInfo_Diamonds(int diamonds)
    {
        _txtDiamonds.text = diamonds.ToString();
    }

    public override void Init()
    {
        base.Init();
        BindListener();
        InitShopPnl();

        StartCoroutine(GetHeight());
        // Holds the full content height until the coroutine replaces it one frame later with
        // content minus viewport, the actual scrollable distance.
        _scrollHeight = _traItemPanel.rect.height;

        _txtBtc.text = StringUtils.Format("<size=21>BTC</size> {0}", UserInfoModel.Instance.TodayBTC);
    }
    public override void Open()
    {
        base.Open();
        for (int i = 0; i < _lstShopItems.Count; i++)
        {
            // Coins and unlocks may have changed while the window was closed.
            _lstShopItems[i].RefreshView();
        }

        _svShop.content.localPosition = StayPos;
    }

    public override void Close()
    {
        base.Close();
        StayPos = _traItemPanel.localPosition;
        Debug.LogError(_traItemPanel.localPosition);
    }

    private IEnumerator GetHeight()
    {
        yield return WaitforUtils.WaitFrame;
        _scrollHeight = _traItemPanel.rect.height - _traViewPort.rect.height;
    }

    int _frameCount = 0;
    public void Update()
    {
        // Runs the fade every second frame once the counter reaches 2.
        if (_frameCount >= 2)
        {
            // E.g. scrolled 950 of 1000 gives ratio 0.95 and alpha (0.1 - 0.05) * 10 = 0.5; at
            // 1000 the alpha is 1.
            if ((_traItemPanel.localPosition.y / _scrollHeight) >= 0.9)
            {
                _cgBoat.alpha = ((0.1f - (1 - ((_traItemPanel.localPosition.y / _scrollHeight)))) * 10);
            }
            else
            {
                // Skips a redundant assignment when already hidden.
                if (_cgBoat.alpha != 0)
                {
                    _cgBoat.alpha = 0;
                }
            }
            _frameCount = 0;
        }
        _frameCount++;
    }

    /// <summary>
    /// The user model singleton outlives this window, so the handlers must be removed here.
    /// </summary>
    protected void OnDestroy()
    {
        UserInfoModel.Instance.RefreshUserCoins -= RefreshUserInfo_Coin;
        UserInfoModel.Instance.RefreshUserDiamonds -= RefreshUserInfo_Diamonds;
    }
}
