/*
 * Reward popup: Init wires both buttons and starts an endless spin on the flash effect. Open
 * places a banner ad over the _traAd area in screen pixels and loads it, while SetType fills the
 * title and count texts. Closing by either button hides the form, closes the banner and shows a
 * success tip.
 */
using DG.Tweening;
using UIGF;
using UnityEngine;
using UnityEngine.UI;

public class GiftGetUI : BaseUIForm
{
    #region 特效
    [Header("特效")]

    [SerializeField] private RectTransform _traFlash;

    #endregion

    #region 文本

    [Header("文本")]
    [SerializeField] private Text _txtTitle;
    [SerializeField] private Text _txtRDCount;

    #endregion

    #region 按钮

    [Header("按钮")]

    [SerializeField] private GameObject _btnClose;
    [SerializeField] private GameObject _btnGain;

    [SerializeField] private RectTransform _traAd;
    #endregion

    #region 函数

    private void BindListener()
    {
        UGUIEventListener.Get(_btnClose, true).onClick = BtnCloseClick;
        // Both the close and gain buttons run the same handler.
        UGUIEventListener.Get(_btnGain, true).onClick = BtnCloseClick;
    }

    private void BtnCloseClick(GameObject go)
    {
        Close();
        ADManager.Instance.CloseBanner();
        TipsManager.Instance.OpenTips("领取成功");
    }
    #endregion

    public override void Init()
    {
        base.Init();
        BindListener();
        
        // Rotates a full turn every 3 seconds at constant speed; SetLoops(-1) repeats it for as
        // long as the tween lives.
        _traFlash.DORotate(new Vector3(0, 0, 360), 3f, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1);
    }
    public override void Open()
    {
        base.Open();
        var rectInUi = CalcuAdViewRect(_traAd);
        // The ad area's screen rect is computed on each Open, so the banner follows layout changes
        // between openings.
        ADManager.Instance.SetBannerRect((int)rectInUi.x, (int)rectInUi.y, (int)rectInUi.width, (int)rectInUi.height, true);
        ADManager.Instance.LoadBanner((int)rectInUi.width);
        GameMainManager.Instance.StartCaiDai();
    }
    public void SetType(string title, string content)
    {
        _txtTitle.text = title;
        _txtRDCount.text = content;
    }
    public override void Close()
    {
        base.Close();
        StopAllCoroutines();
    }

    public Rect CalcuAdViewRect(RectTransform rectTransform)
    {
        var overlayCamera = Camera.main;
        var parent = _traAd.parent;
        var matrix = parent.localToWorldMatrix;
        
        // Corners are taken as localPosition plus or minus half the rect size, then mapped through
        // the parent's localToWorldMatrix and the main camera into screen space.
        var minPoint = new Vector2(rectTransform.localPosition.x - rectTransform.rect.width / 2.0f, rectTransform.localPosition.y - rectTransform.rect.height * 0.5f);
        var maxPoint = new Vector2(rectTransform.localPosition.x + rectTransform.rect.width / 2.0f, rectTransform.localPosition.y + rectTransform.rect.height / 2.0f);
        
        minPoint = overlayCamera.WorldToScreenPoint(matrix.MultiplyPoint(minPoint));
        maxPoint = overlayCamera.WorldToScreenPoint(matrix.MultiplyPoint(maxPoint));
        // Y values are flipped against Screen.height to a top-left origin: with a 1920 pixel tall
        // screen and a top edge at 1500, y becomes 420.
        return new Rect((int)minPoint.x, (int)(Screen.height - maxPoint.y), (int)maxPoint.x, (int)(Screen.height - minPoint.y));
    }

}
