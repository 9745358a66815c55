/*
 * Drives the main screen's top bar: the head image, the coin, diamond and per-second income texts,
 * and the buttons that open other UI forms. Init must be called with the owning MainUIs before
 * use. It binds the button listeners, fills the texts and subscribes to UserInfoModel's refresh
 * events, which OnDestroy unsubscribes. Several buttons are shown or hidden by
 * UserInfoModel.IsInCheck, the max fish level and the red-dot flag. It also converts a
 * RectTransform into screen coordinates for placing a floating ad view.
 */
using DG.Tweening;
using TMPro;
using UIGF;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using Utils;
using Random = UnityEngine.Random;

public class MainUIUserInfos : MonoBehaviour
{
    [SerializeField] private Image _imgUserHead;
    [SerializeField] private Text _txtUserDiamond;
    [SerializeField] private Text _txtUserCoins;
    [SerializeField] private Text _txtUserGained;
    [SerializeField] private Sprite _sprHeadTest;

    [SerializeField]
    private GameObject _workBtn,
        _lottoryBtn,
        _setupBtn,
        _msgBtn,
        _headBtn,
        _cashBtn,
        _getBtn,
        _giftBtn,
        _bigGift;

    [SerializeField] private RectTransform _traBtn, _traFloatView;

    /// <summary>
    /// The mining button is shown once MaxFishLevel is at least MineLevelMin.
    /// </summary>
    public const int MineLevelMin = 4;
    public const int EventLevelMin = 3;
    public const int SpeedLevelMin = 3;
    
    private Sequence _seqTxtCoins;

    private MainUIs _main;

    public void Init(MainUIs main)
    {
        _main = main;
        BindListener();
        UserInfoModel info = UserInfoModel.Instance;
        _txtUserCoins.text = MiscUtils.GetDataUnit(info.CurCoins.TrimFloat());
        _txtUserDiamond.text = info.CurDiamonds.ToString();
        // The per-second income comes from MainUIs, and RefreshIntervalGainText recomputes it the
        // same way whenever the model fires its interval event.
        _txtUserGained.text = StringUtils.Format("{0} /秒", MiscUtils.GetDataUnit(main.GetEverySecReward()));
        UserInfoModel.Instance.RefreshUserIntervalReward += RefreshIntervalGainText;
        UserInfoModel.Instance.RefreshUserCoins += RefreshCurCoinText;
        UserInfoModel.Instance.RefreshUserDiamonds += RefreshDiamonds;
        // In test mode a preset sprite is used. Otherwise a cached head sprite wins, and the head
        // URL is downloaded only when there is none. SetUserHead caches the result on the model so
        // later inits skip the download.
        if (UserInfoModel.isTest)
        {
            SetUserHead(_sprHeadTest);
        }
        else
        {
            if (info.UserHeadSpr != null)
            {
                _imgUserHead.sprite = info.UserHeadSpr;
            }
            else if (!string.IsNullOrEmpty(info.HeadUrl) && info.UserHeadSpr == null)
            {
                StartCoroutine(NetworkUtils.DownloadImage(info.HeadUrl, SetUserHead));
            }
        }

        // Wiggle of _traBtn: a 2-second delay, then rotate to +20, swing to -20 and return to 0,
        // looping forever. The delay belongs to the first tween, so it repeats on every loop and
        // each cycle takes 2.4 seconds.
        Vector3 rotate1 = new Vector3(0, 0, 20);
        Vector3 rotate2 = new Vector3(0, 0, -20);
        Sequence seq = DOTween.Sequence();
        seq.Append(_traBtn.DOLocalRotate(rotate1, 0.1f).SetDelay(2))
            .Append(_traBtn.DOLocalRotate(rotate2, 0.2f))
            .Append(_traBtn.DOLocalRotate(Vector3.zero, 0.1f)).SetLoops(-1);
    }

    private void SetUserHead(Sprite spr)
    {
        UserInfoModel.Instance.UserHeadSpr = spr;
        _imgUserHead.sprite = spr;
    }

    public void UnlockMine()
    {
        _workBtn.SetActive(true);
    }

    public void OtherInit()
    {
    }

    public void SetGift()
    {
        if (!UserInfoModel.IsInCheck)
        {
            _bigGift.SetActive(true);
        }
    }

    private void BindListener()
    {
        UGUIEventListener.Get(_workBtn, true).onClick = MiningClick;
        UGUIEventListener.Get(_lottoryBtn, true).onClick = LottoryClick;
        UGUIEventListener.Get(_setupBtn, true).onClick = SetupClick;
        UGUIEventListener.Get(_msgBtn, true).onClick = MsgClick;
        UGUIEventListener.Get(_headBtn, true).onClick = HeadClick;
        UGUIEventListener.Get(_giftBtn, true).onClick = GiftClick;
        UGUIEventListener.Get(_cashBtn, true).onClick = CashClick;
        UGUIEventListener.Get(_getBtn, true).onClick = GetClick;
        // The lottery, red-envelope and cash buttons are hidden while IsInCheck is set. The second
        // check runs after the red-dot assignment, so it overrides that assignment.
        if (UserInfoModel.IsInCheck)
        {
            _lottoryBtn.SetActive(false);
        }
        else
        {
            _lottoryBtn.SetActive(true);
        }
        _workBtn.SetActive(UserInfoModel.Instance.MaxFishLevel >= MineLevelMin);
        _getBtn.SetActive(UserInfoModel.Instance.IsShowRed);
        if (UserInfoModel.IsInCheck)
        {
            _getBtn.SetActive(false);
            _cashBtn.SetActive(false);
        }
    }

    public void GiftClick(GameObject go)
    {
        GiftGetUI ui = UIGF.UIManager.Instance.OpenUiForm<GiftGetUI>();
        ui.SetType(AnnounceUI.GiftTitle, AnnounceUI.GiftContent);

        // The big gift marker is hidden only after the 1-second shake completes, not at click
        // time.
        _traBtn.DOShakePosition(1, 2, 10, 90, false, true).onComplete = () =>
        {
            _bigGift.SetActive(false);
        };
    }

    public void GetClick(GameObject go)
    {
        UIGF.UIManager.Instance.OpenUiForm<RedEnvelopUIs>();
    }

    public void CashClick(GameObject go)
    {
        UIGF.UIManager.Instance.OpenUiForm<CashUIs>();
    }

    public void MiningClick(GameObject go)
    {
        UIGF.UIManager.Instance.OpenUiForm<MineUIs>();
        _main.CompleteTeach(1);
    }

    public void LottoryClick(GameObject go)
    {
        UIGF.UIManager.Instance.OpenUiForm<LotteryUIs>();
    }

    public void SetupClick(GameObject go)
    {
        UIGF.UIManager.Instance.OpenUiForm<SetupUIs>();
    }

    public void MsgClick(GameObject go)
    {
    }
    public void HeadClick(GameObject go)
    {
        // Clicking the head first ends tutorial step D, and this still happens when IsInCheck
        // keeps the personal center from opening.
        if (_main && _main._teaching)
        {
            _main._teaching.StepDOver();
        }
        if (UserInfoModel.IsInCheck)
        {
            return;
        }
        UIGF.UIManager.Instance.OpenUiForm<PersonalCenterUIs>();
    }

    public void RefreshIntervalGainText()
    {
        _txtUserGained.text = StringUtils.Format("{0} /秒", MiscUtils.GetDataUnit(_main.GetEverySecReward()));
    }

    void RefreshDiamonds(int dia)
    {
        _txtUserDiamond.text = dia.ToString();
    }

    public void RefreshCurCoinText(string curCoinStr)
    {
        // The bump sequence is built once and kept alive with auto-kill off, then restarted on
        // every later coin change. The text itself is set directly from the given string.
        if (_seqTxtCoins != null)
        {
            _seqTxtCoins.Restart();
        }
        else
        {
            _seqTxtCoins = DOTween.Sequence();
            _seqTxtCoins.SetAutoKill(false);
            _seqTxtCoins.Append(_txtUserCoins.transform.DOScale(1.1f, 0.2f))
                .Append(_txtUserCoins.transform.DOScale(1f, 0.1f));
        }
        _txtUserCoins.text = curCoinStr;
    }

    private void OnDestroy()
    {
        UserInfoModel.Instance.RefreshUserIntervalReward -= RefreshIntervalGainText;
        UserInfoModel.Instance.RefreshUserCoins -= RefreshCurCoinText;
        UserInfoModel.Instance.RefreshUserDiamonds -= RefreshDiamonds;
    }

    /// <summary>
    /// Treats localPosition as the rect's center and builds its corners from half the width and
    /// height. It maps them through _traFloatView's parent to world space and then to screen space,
    /// and flips y so the top is 0. The returned Rect holds left, top, right and bottom, not width
    /// and height. For example, screen corners (100,50) and (300,150) with a screen height of 1000
    /// give (100, 850, 300, 950).
    /// </summary>
    public Rect CalcuAdViewRect(RectTransform rectTransform)
    {
        var cam = Camera.main;
        var matrix = _traFloatView.parent.localToWorldMatrix;


        Vector2 min = new Vector2(rectTransform.localPosition.x - rectTransform.rect.width / 2, rectTransform.localPosition.y - rectTransform.rect.height * 0.5f);
        Vector2 max = new Vector2(rectTransform.localPosition.x + rectTransform.rect.width / 2, rectTransform.localPosition.y + rectTransform.rect.height / 2);

        min = cam.WorldToScreenPoint(matrix.MultiplyPoint(min));
        max = cam.WorldToScreenPoint(matrix.MultiplyPoint(max));


        return new Rect((int)min.x, (int)(Screen.height - max.y), (int)max.x, (int)(Screen.height - min.y));
    }

    public void LoadBXMFloatView()
    {
        var rect = CalcuAdViewRect(_traFloatView);
        // The four ints go out in the left, top, right, bottom order produced by CalcuAdViewRect.
        ADManager.Instance.LoadBxmFloatView((int)rect.x, (int)rect.y, (int)rect.width, (int)rect.height);
    }

    void UpdatePlacementNow()
    {

    }
    private Rect GetScreenRectFromRectTransform(RectTransform rectTransform)
    {
        Rect rect = rectTransform.rect;
        // Stops at world coordinates without a camera projection, but uses the same left, top,
        // right, bottom layout.
        Vector2 min = rectTransform.localToWorldMatrix.MultiplyPoint(new Vector3(rect.x, rect.y));
        Vector2 max = rectTransform.localToWorldMatrix.MultiplyPoint(new Vector3(rect.x + rect.width, rect.y + rect.height));
        return new Rect((int)min.x, (int)(Screen.height - max.y), (int)max.x, (int)(Screen.height - min.y));
    }




}
