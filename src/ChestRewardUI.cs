/*
 * Reward popup that shows one reward icon and amount, offers a rewarded video to double or triple
 * it, and reports the outcome through a stored callback. Init wires the buttons and starts looping
 * tweens; Open fetches the remaining video count and places a banner over _traAd. Open clears the
 * callback, so SetProperties or SetVideoDiamond must be called after it. The callback gets the
 * ad's completion flag, or false from the close button; the confirm and profile buttons close
 * without calling it.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UIGF;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 宝箱奖励弹窗
/// </summary>
public class ChestRewardUI : BaseUIForm
{
    [Header("奖励显示图标")]
    [SerializeField] GameObject _objRDDiamond;
    [SerializeField] GameObject _objRDNBx;
    [SerializeField] GameObject _objRDNBtc;
    [SerializeField] GameObject _objRDBnb;
    [Header("特效")]
    [SerializeField] RectTransform _traFlash;
    [SerializeField] GameObject _objEfSmall;
    [SerializeField] Text _txtRewardCount;
    [SerializeField] Text _txtBtnReward;
    [SerializeField] Text _txtDiamondReward;

    [SerializeField] GameObject _btnClose;
    [SerializeField] GameObject _btnConfirm;
    [SerializeField] GameObject _btnDouble;
    [SerializeField] GameObject _btnVideo;
    [SerializeField] GameObject _btnGotoPerson;
    [SerializeField] Text _txtVideoTimes;
    [SerializeField] RectTransform _traAd;

    System.Action<bool> _doubleCallback;

    const string VIDEO_WATCH = "剩余视频次数：{0}（每日中午、晚上12点重置）";
    const string FORMAT_DIAMOND = "钻石 +{0} (可提现)";
    /// <summary>
    /// Type codes for SetProperties; each code shows exactly one of the four icons, and only
    /// Diamond switches the amount to the diamond text format.
    /// </summary>
    public const int RewardType_Diamond = 1;
    public const int RewardType_Bx = 2;
    public const int RewardType_BTC = 3;
    public const int RewardType_BNB = 4;

    public override void Init()
    {
        base.Init();
        BindListener();
        // Turns the flash one full turn every 3 seconds, forever; FastBeyond360 keeps the 360
        // degree target from being read as no rotation at all.
        _traFlash.DORotate(new Vector3(0, 0, 360), 3, RotateMode.FastBeyond360).SetLoops(-1).SetEase(Ease.Linear);
        _objEfSmall.SetActive(true);
    }

    private bool _isMayDouble;

    private void BindListener()
    {
        // Reports false to the caller and then drops the callback, so this one SetProperties call
        // reports at most once.
        UGUIEventListener.Get(_btnClose).onClick = (GameObject a) => //点击
        {
            Close();
            ADManager.Instance.CloseBanner();
            _doubleCallback?.Invoke(false);
            _doubleCallback = null;
        };
        UGUIEventListener.Get(_btnDouble).onClick = GainDoubleClick;
        UGUIEventListener.Get(_btnConfirm).onClick = ConfirmClick;
        UGUIEventListener.Get(_btnGotoPerson).onClick = GotoPersonClick;
        UGUIEventListener.Get(_btnVideo).onClick = VideoClick;

        // Built only when absent, because Close kills and nulls it. Both buttons shake together
        // after a 1 second delay, up to 5 degrees with 6 vibrations over 1 second, looping
        // forever.
        if (se == null)
        {
            _btnDouble.transform.rotation = new Quaternion(0, 0, 0, 0);
            _btnVideo.transform.rotation = new Quaternion(0, 0, 0, 0);
            se = DOTween.Sequence();
            se.Append(_btnDouble.transform.DOPunchRotation(new Vector3(0, 0, 5), 1, 6, 1).SetDelay(1));
            se.Join(_btnVideo.transform.DOPunchRotation(new Vector3(0, 0, 5), 1, 6, 1).SetDelay(1));
            se.SetLoops(-1);
        }
    }

    public override void Open()
    {
        base.Open();
        // Shows "-" while the request runs; the last line of Open then replaces it with the cached
        // count until the server reply arrives.
        CheckAdTimes();
        var rect = CalcuAdViewRect(_traAd);
        ADManager.Instance.SetBannerRect((int)rect.x, (int)rect.y, (int)rect.width, (int)rect.height, true);
        ADManager.Instance.LoadBanner((int)rect.width);
        // Clears a callback left over from an earlier showing.
        _doubleCallback = null;
        //显示视频接口的次数
        _txtVideoTimes.text = StringUtils.Format(VIDEO_WATCH, UserInfoModel.Instance.VideoLeftTimes >= 0 ? UserInfoModel.Instance.VideoLeftTimes : 0);
    }

    /// <summary>
    /// Takes the placeholder's corners as its local position plus or minus half its size, maps them
    /// through the parent's matrix and the main camera to screen points, and flips y with
    /// Screen.height so the origin is top-left. The result holds the left, top, right and bottom
    /// edges. Example: screen height 1920 and corners (100, 200) and (980, 400) give (100, 1520,
    /// 980, 1720).
    /// </summary>
    public Rect CalcuAdViewRect(RectTransform rectTransform)
    {
        Camera cam = Camera.main;
        Matrix4x4 matrix = _traAd.parent.localToWorldMatrix;
        Vector2 minPoint = new Vector2(rectTransform.localPosition.x - rectTransform.rect.width / 2f, rectTransform.localPosition.y - rectTransform.rect.height * 0.5f);
        Vector2 maxPoint = new Vector2(rectTransform.localPosition.x + rectTransform.rect.width / 2f, rectTransform.localPosition.y + rectTransform.rect.height / 2f);
        minPoint = cam.WorldToScreenPoint(matrix.MultiplyPoint(minPoint));
        maxPoint = cam.WorldToScreenPoint(matrix.MultiplyPoint(maxPoint));
        return new Rect((int)minPoint.x, (int)(Screen.height - maxPoint.y), (int)maxPoint.x, (int)(Screen.height - minPoint.y));
    }

    public void CheckAdTimes()
    {
        //隐藏视频接口的次数
        _txtVideoTimes.text = StringUtils.Format(VIDEO_WATCH, "-");
        Dictionary<string, string> uploadRewardParam = new Dictionary<string, string>();
        uploadRewardParam.Add("uid", UserInfoModel.Instance.UserId);
        uploadRewardParam.Add("q", "1");

        Utils.NetworkUtils.SendHttpPostRequest("https://api.fishgame.example/api/user/ad",
                                               Utils.NetworkUtils.GetParamSrc(uploadRewardParam),
                                               GetUploadRewardCallback);
    }

    private void VideoClick(GameObject go)
    {
        ADManager.Instance.ShowVideoAd(DoubleWatchCallback);
    }

    private void GotoPersonClick(GameObject go)
    {
        UIManager.Instance.OpenUiForm<PersonalCenterUIs>();
        Close();
    }

    /// <summary>
    /// Same ad flow as VideoClick; this form multiplies nothing itself, and the caller's callback
    /// decides what the completion flag earns.
    /// </summary>
    private void GainDoubleClick(GameObject go)
    {
        ADManager.Instance.ShowVideoAd(DoubleWatchCallback);
    }

    /// <summary>
    /// 观看视频的回调
    /// </summary>
    private void DoubleWatchCallback(bool isCom)
    {
        _doubleCallback?.Invoke(isCom);
        _doubleCallback = null;
        Close();
    }

    public override void Close()
    {
        // Kill(true) completes the wobble first so the buttons stop at rest; nulling it lets
        // BindListener build a new sequence.
        if (se != null)
        {
            se.Kill(true);
            se = null;
        }
        base.Close();
        StopAllCoroutines();
    }

    private void ConfirmClick(GameObject go)
    {
        Close();
    }

    /// <summary>
    /// Diamond reward offered through video: SetProperties hides every optional button, and then
    /// only the video button is shown again.
    /// </summary>
    public void SetVideoDiamond(int count, Action<bool> callback)
    {
        SetProperties(RewardType_Diamond, count.ToString(), false, false, false, callback);
        _btnVideo.SetActive(true);
    }

    /// <summary>
    /// isMayDouble shows the double button, isJump shows the profile button, and isMayTrible only
    /// switches the label to triple. Example: type 3 with "12" shows the BTC icon and a plain "12";
    /// type 1 with "12" shows the formatted diamond text instead.
    /// </summary>
    public void SetProperties(int rewardType, string count, bool isMayDouble, bool isJump, bool isMayTrible, Action<bool> callback = null)
    {
        _doubleCallback = callback;
        _objRDDiamond.SetActive(rewardType == RewardType_Diamond);
        _objRDNBx.SetActive(rewardType == RewardType_Bx);
        _objRDNBtc.SetActive(rewardType == RewardType_BTC);
        _objRDBnb.SetActive(rewardType == RewardType_BNB);
        _txtBtnReward.text = isMayTrible ? "三倍领取" : "双倍领取";
        _txtRewardCount.text = count.ToString();
        _txtDiamondReward.text = StringUtils.Format(FORMAT_DIAMOND, count);
        _txtDiamondReward.gameObject.SetActive(rewardType == RewardType_Diamond);
        _txtRewardCount.gameObject.SetActive(rewardType != RewardType_Diamond);
        _btnDouble.SetActive(isMayDouble);
        _btnConfirm.SetActive(false);
        _btnGotoPerson.SetActive(isJump);
        _btnVideo.SetActive(false);
    }

    private DG.Tweening.Sequence se = null;

    private void GetUploadRewardCallback(UnityEngine.Networking.UnityWebRequest uwr)
    {
        try
        {
            var respJson = LitJson.JsonMapper.ToObject(uwr.downloadHandler.text);
            bool respValidate = Utils.NetworkUtils.ValidateResponse(ref respJson);
            if (respValidate)
            {
                var data = respJson["data"];
                UserInfoModel.Instance.VideoLeftTimes = data.TryGetInt("leftTimes");

                // Negative counts are displayed as 0.
                _txtVideoTimes.text = StringUtils.Format(VIDEO_WATCH, UserInfoModel.Instance.VideoLeftTimes >= 0 ? UserInfoModel.Instance.VideoLeftTimes : 0);
            }
        }
        catch (System.Exception ex)
        {
            LogUtils.LogError(ex.Message);
        }
    }
}
