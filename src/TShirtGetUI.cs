/*
 * Prize popup that, on open, places a banner ad over the _traAd area and loads it. Closing it
 * hides the banner, and claiming opens LotteryAddressUIs. Init wires the two buttons and starts an
 * endless linear spin of the flash effect at one full turn every 3 seconds. SetType fills only the
 * texts that were given non-empty values and keeps the prefab's defaults for the rest.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TShirtGetUI : UIGF.BaseUIForm {
    [Header("特效")]
    [SerializeField]
    private RectTransform _traFlash;
    [Header("文本")]
    [SerializeField]
    private Text _txtTitle;
    [SerializeField]
    private Text _txtRDCount;
    [SerializeField]
    private Text _txtMark;
    [Header("按钮")]
    [SerializeField]
    private GameObject _btnClose;
    [SerializeField]
    private GameObject _btnGain;
    [SerializeField]
    private RectTransform _traAd;

    private string _url;

    private void BindListener() {
        UGUIEventListener.Get(_btnClose).onClick = BtnCloseClick;
        UGUIEventListener.Get(_btnGain).onClick = BtnGetClick;
    }

    private void BtnCloseClick(GameObject go) {
        Close();
        // Hides the banner that Open placed and loaded.
        ADManager.Instance.CloseBanner();
    }

    private void BtnGetClick(GameObject go) {
        UIGF.UIManager.Instance.OpenUiForm<LotteryAddressUIs>();
        Close();
    }

    public override void Init() {
        base.Init();
        BindListener();
        _traFlash.DORotate(new Vector3(0, 0, 360), 3, RotateMode.LocalAxisAdd).SetEase(Ease.Linear).SetLoops(-1);
    }
    public override void Open() {
        base.Open();
        Rect rect = CalcuAdViewRect(_traAd);
        ADManager.Instance.SetBannerRect((int)rect.x, (int)rect.y, (int)rect.width, (int)rect.height, true);
        ADManager.Instance.LoadBanner((int)rect.width);
    }

    public void SetType(string title, string content, string mark, string url) {
        if (!string.IsNullOrEmpty(title)) {
            _txtTitle.text = title;
        }
        if (!string.IsNullOrEmpty(content)) {
            _txtRDCount.text = content;
        }
        if (!string.IsNullOrEmpty(mark)) {
            _txtMark.text = mark;
        }
        _url = url;
    }

    public override void Close() {
        base.Close();
        StopAllCoroutines();
    }

    public Rect CalcuAdViewRect(RectTransform rect) {
        Camera cam = Camera.main;
        Matrix4x4 matrix = _traAd.parent.localToWorldMatrix;
        // The corners are built as localPosition plus or minus half the rect size, which treats
        // localPosition as the centre of _traAd.
        Vector2 min = new Vector2(rect.localPosition.x - rect.rect.width / 2, rect.localPosition.y - rect.rect.height * 0.5f);
        Vector2 max = new Vector2(rect.localPosition.x + rect.rect.width / 2, rect.localPosition.y + rect.rect.height / 2);
        min = cam.WorldToScreenPoint(matrix.MultiplyPoint(min));
        max = cam.WorldToScreenPoint(matrix.MultiplyPoint(max));

        // Screen points count y from the bottom, so Screen.height is used to flip y; the rect's y
        // comes from the upper corner, max.
        return new Rect((int)min.x, (int)(Screen.height - max.y), (int)max.x, (int)(Screen.height - min.y));
    }
}
