/*
 * Displays one day of the sign-in strip and lets the player double that day's diamonds. Init
 * stores the day's state and starts an endless flash spin, and RefreshView turns that state into
 * button visibility and labels. Clicking the double button plays a video ad. Only a completed ad
 * posts the double request, and a successful reply credits RewardCount diamonds, marks the day
 * Doubled and redraws.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System;
using Utils;

public class TaskUI_SignItems : MonoBehaviour
{
    [SerializeField]
    private GameObject _btnUnReach;
    [SerializeField]
    private GameObject _btnDouble;
    [SerializeField]
    private GameObject _btnReach;
    [SerializeField]
    private GameObject _btnMister;
    [SerializeField]
    private RectTransform _traFlash;
    [SerializeField]
    private Text _txtRdCount;
    [SerializeField]
    private Text _txtDays;

    private string _daysStr = string.Empty;

    public SignStatus ItemStatus;
    public int Id;
    public int RewardCount;
    /// <summary>
    /// Marks the mystery-gift day; it replaces the reward text and shows the mystery button while
    /// the day is unreached.
    /// </summary>
    private bool _isMister;

    public void Awake()
    {
        // Binding in Awake means the listener exists before the first Init call.
        BindListener();
    }

    public void Init(int id, SignStatus status, string days, int reward, bool isMister)
    {
        // Spins the flash one full turn every 3 seconds at constant speed, looping forever;
        // RefreshView shows it only on Reach days.
        _traFlash.DORotate(new Vector3(0f, 0f, 360f), 3f, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1);

        ItemStatus = status;
        Id = id;
        RewardCount = reward;
        _daysStr = days;
        _isMister = isMister;
        
        RefreshView();
    }

    public void RefreshView()
    {
        if (ItemStatus == SignStatus.Reach)
        {
            // Reach days pulse the double button up to 1.2 scale and back, half a second each way,
            // in an endless loop.
            var sequence = DOTween.Sequence();
            sequence.SetLoops(-1);
            sequence.Append(_btnDouble.transform.DOScale(1.2f, 0.5f));
            sequence.Append(_btnDouble.transform.DOScale(1f, 0.5f));
        }

        _btnUnReach.SetActive(ItemStatus == SignStatus.UnReach);
        _btnDouble.SetActive(ItemStatus == SignStatus.Reach);
        _btnReach.SetActive(ItemStatus == SignStatus.Doubled);
        _btnMister.SetActive(_isMister && ItemStatus == SignStatus.UnReach);
        _traFlash.gameObject.SetActive(ItemStatus == SignStatus.Reach);

        _txtRdCount.text = StringUtils.Format("+{0}", RewardCount);

        // Mystery days override the +N text set just above.
        if (_isMister)
        {
            _txtRdCount.text = ("神秘大礼");
        }

        // Any status at or after Reach in SignStatus order counts as signed and shows the signed
        // label instead of the day text.
        if (ItemStatus >= SignStatus.Reach)
        {
            _txtDays.text = "已签";
        }
        else
        {
            _txtDays.text = _daysStr;
        }

        // Comes last so that in check mode it overrides the visibility set above, hiding the
        // double button and the flash.
        if (UserInfoModel.IsInCheck)
        {
            _btnDouble.SetActive(false);
            _traFlash.gameObject.SetActive(false);
        }
    }

    private void BindListener()
    {
        UGUIEventListener.Get(_btnDouble).onClick = DoubleClick;
    }

    private void DoubleClick(GameObject go)
    {
        ADManager.Instance.ShowVideoAd(DoubleCallback);
    }

    //签到翻倍
    private void DoubleCallback(bool isComplete)
    {
        // The double request is sent only when the ad reports completion.
        if (isComplete)
        {
            NetworkUtils.SendHttpPostRequest("https://game-server.example/api/coin/signDouble",
                NetworkUtils.GetParamSrc("uid", UserInfoModel.Instance.UserId),
                DoubleRequestCallback);
        }
    }

    private void DoubleRequestCallback(UnityWebRequest uwr)
    {
        try
        {
            var jsonData = LitJson.JsonMapper.ToObject(uwr.downloadHandler.text);
            if (NetworkUtils.ValidateResponse(ref jsonData))
            {
                TipsManager.Instance.OpenTips(StringUtils.Format("恭喜获得{0}钻石翻倍奖励", RewardCount));

                // Credits RewardCount locally after the server accepts the double, then the day
                // redraws as Doubled.
                UserInfoModel.Instance.AddDiamonds(RewardCount);

                ItemStatus = SignStatus.Doubled;

                RefreshView();
            }
        }
        catch (Exception e)
        {
            LogUtils.LogError(e.Message, true);
        }
    }


}
