/*
 * Drives the lucky-wheel form. Open fetches the remaining spins and activity data, and
 * LotteryClick asks the server for a reward. LotteryClickCallback maps the reward id to a gift
 * type through the "Luckywheel" table. Lottery then spins the pointer to a slot of that type and
 * grants the reward when the animation finishes. _isInLottery blocks new spins and Close while a
 * request or spin is running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using LitJson;
using UIGF;
using Unity.Notifications.Android;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Utils;

public class LotteryUIs : BaseUIForm
{
    public const  int                    TypeCoin    = 1;
    public const  int                    TypeDiamond = 2;
    public const  int                    TypeBuff    = 3;
    public const  int                    TypeLottery = 4;
    [SerializeField] private GameObject  _objStartLot;
    [SerializeField] private RectTransform         _traPointer;
    [SerializeField] private Text                  _txtTimes;
    [SerializeField] private LotteryInvitePanels         _invitePnl;
    [SerializeField] private GameObject           _btnInvite;
    [SerializeField] private GameObject           _btnFontInvite;
    [SerializeField] private GameObject           _objInvite;
    [SerializeField] private GameObject           _objTshirt;
    [SerializeField] private GameObject           _objSpeed;
    /// <summary>
    /// Pointer z-angles in degrees for each gift type's slots on the wheel.
    /// </summary>
    public Dictionary<int, int[]>        _dictDegrees = new Dictionary<int, int[]>();
    private Coroutine              _coroCheck;
    private bool                   _isInLottery;
    private int                    _lotteryTimes;
    private int                    _type;
    private int                    _count;
    private bool                   _isActivity;
    private string                 ActivityCloseContent;
    public  string                 _activityUrl;
    public override void Init()
    {
        base.Init();
        // Dictionary.Add throws on a repeated key, so Init must run only once per instance.
        _dictDegrees.Add(TypeCoin, new[] {-45, -135, -225, -315});
        _dictDegrees.Add(TypeDiamond, new[] {-180, -360});
        _dictDegrees.Add(TypeBuff, new[] {-90, -270});
        _dictDegrees.Add(TypeLottery, new[] {-180, -360});
        BindListener();
    }

    public override void Open()
    {
        base.Open();
        NetworkUtils.SendHttpPostRequest("https://api.game.example/api/turntable/index",
            NetworkUtils.GetParamSrc("uid", UserInfoModel.Instance.UserId), LotteryCallback);
    }

    private void RefreshView()
    {
        _txtTimes.text = _lotteryTimes.ToString();
        _objSpeed.SetActive(!_isActivity);
        _objTshirt.SetActive(_isActivity);
    }

    private void LotteryCallback(UnityWebRequest uwr)
    {
        try
        {
            JsonData jsonData = JsonMapper.ToObject(uwr.downloadHandler.text);
            if (NetworkUtils.ValidateResponse(ref jsonData)) //校验签名通过
            {
                jsonData = jsonData["data"];
                _lotteryTimes = jsonData.TryGetInt("leftNumber", 0);
                // If the activity node is null, the previous activity fields are kept.
                jsonData = jsonData["activity"];
                if (jsonData != null)
                {
                    _isActivity = jsonData.TryGetBool("isActivity");
                    ActivityCloseContent = jsonData.TryGetString("content","");
                    _activityUrl = jsonData.TryGetString("url", "");
                }
                RefreshView();
            }
        }
        catch (Exception e)
        {
            LogUtils.LogError(e.Message, true);
            // The view is still refreshed on error, showing the last known values.
            RefreshView();
        }
    }

    private void BindListener()
    {
        UGUIEventListener.Get(_objStartLot, true).onClick = LotteryClick;
        UGUIEventListener.Get(_btnFontInvite).onClick     = InviteClick;
        _objInvite.SetActive(!UserInfoModel.IsInCheck);
        _btnInvite.SetActive(!UserInfoModel.IsInCheck);
    }

    private void Lottery(int type, ComputeStringInt count, bool isTShirt)
    {
        // Random.Range with int arguments excludes the upper bound, so any slot of the type can be
        // chosen. TypeBuff is forced to index 1, which is -270.
        int index       = UnityEngine.Random.Range(0, _dictDegrees[type].Length);
        if (type == TypeBuff)
        {
            index = 1;
        }
        int baseDegree  = _dictDegrees[type][index];
        // The pointer stops 15 to 29 degrees past the slot angle. Example: coin slot -225 gives a
        // value from -210 to -196.
        int randomDegree = UnityEngine.Random.Range(baseDegree + 15, baseDegree + 30);

        if (isTShirt)
        {
            // A T-shirt win overrides the gift type's angle with TypeBuff's first slot, -90,
            // landing between -75 and -61.
            baseDegree   = _dictDegrees[TypeBuff][0];
            randomDegree = UnityEngine.Random.Range(baseDegree + 15, baseDegree + 30);
        }

        // The rotation adds ten full backward turns (-3600) to the landing angle. FastBeyond360
        // keeps those turns instead of taking the shortest path, and OutQuart slows the pointer
        // over the 5 seconds.
        _traPointer.DOLocalRotate(new Vector3(0, 0, -3600 + randomDegree), 5f, RotateMode.FastBeyond360)
                   .SetEase(Ease.OutQuart)
                   .onComplete += () =>
        {
            // The flag is cleared only here, on the success path, once the pointer has stopped.
            _isInLottery = false;
            if (isTShirt)
            {
                UIManager.Instance.OpenUiForm<TShirtGetUI>().SetType("", "", ActivityCloseContent, _activityUrl);
                return;
            }
            if (type == TypeCoin)
            {
                RewardGetUI2s rw = UIManager.Instance.OpenUiForm<RewardGetUI2s>();
                UserInfoModel.Instance.AddCoins(count);
                rw.SetLotteryProperties(RewardUIType.NormalCoin, count);
                // Random.Range(1,100) yields 1 to 99, so FSVideo_Lottery 30 shows the ad for 30 of
                // the 99 outcomes.
                if (UnityEngine.Random.Range(1,100) <= UserInfoModel.Instance.FSVideo_Lottery)
                {
                    ADManager.Instance.ShowFullScreenAd(() => { });
                }
                return;
            }
            if (type == TypeDiamond)
            {
                // The diamonds are added right away. _type and _count are kept so that ADCallback
                // can show the matching reward screen when the video ends.
                ADManager.Instance.ShowVideoAd(ADCallback, true);
                _type = type;
                _count = int.Parse(count.ToString());
                UserInfoModel.Instance.AddDiamonds(int.Parse(count.ToString()));
                return;
            }
            if (type == TypeBuff)
            {
                RewardGetUI2s rw = UIManager.Instance.OpenUiForm<RewardGetUI2s>();
                UIManager.Instance.GetExistsUiForm<MainUIs>().FishSpeedUp(int.Parse(count), false);
                rw.SetLotteryProperties(RewardUIType.SpeedUp, count);
                if (UnityEngine.Random.Range(1,100) <= UserInfoModel.Instance.FSVideo_Lottery)
                {
                    ADManager.Instance.ShowFullScreenAd(() => { });
                }
                return;
            }
            // Any other type, such as TypeLottery, adds the count to the spins left after a video
            // ad.
            ADManager.Instance.ShowVideoAd(ADCallback, true);
            _type = type;
            _count = int.Parse(count);
            _lotteryTimes += int.Parse(count);
            RefreshView();
        };
    }

    private void ADCallback(bool isComplete)
    {
        // The reward screen opens whatever isComplete says. A new video ad is requested
        // afterwards.
        var rw = UIManager.Instance.OpenUiForm<RewardGetUI2s>();
        if (_type == TypeDiamond)
        {
            rw.SetLotteryProperties(RewardUIType.Diamond_Normal, _count);
        }
        else
        {
            rw.SetLotteryProperties(RewardUIType.Lottery, _count);
        }
        ADManager.Instance.RequestVideoAD(VideoScene.QY, false);
    }

    public override void Close()
    {
        // While a request or spin is running, the form stays open. The task status check runs in
        // either case.
        if (!_isInLottery)
        {
            base.Close();
        }
        TaskUIs.CheckTaskStatus();
    }

    private void InviteClick(GameObject go)
    {
        _invitePnl.OpenInvitePanel();
    }
    /// <summary>
    ///     再次转动
    /// </summary>
    public void LotteryAgain()
    {
        LotteryClick(null);
    }

    IEnumerator SetUnlottery()
    {
        yield return WaitforUtils.WaitForSeconds(5F);
        _isInLottery = false;
    }
    private void LotteryClick(GameObject go)
    {
        // Clicking during a spin restarts a 5-second timer that clears the flag. This unlocks the
        // wheel if the spin never completes.
        if (_isInLottery)
        {
            if (_coroCheck != null)
            {
                StopCoroutine(_coroCheck);
            }
            _coroCheck = StartCoroutine(SetUnlottery());
            return;
        }
        // With no spins left, the click opens the invite panel instead of contacting the server.
        if (_lotteryTimes <= 0)
        {
            _invitePnl.OpenInvitePanel();
            return;
        }
        _isInLottery = true;
        NetworkUtils.SendHttpPostRequest("https://api.game.example/api/turntable/turntableCoin", NetworkUtils.GetParamSrc("uid", UserInfoModel.Instance.UserId), LotteryClickCallback);
    }

    private void LotteryClickCallback(UnityWebRequest uwr)
    {
        try
        {
            JsonData jsonData = JsonMapper.ToObject(uwr.downloadHandler.text);
            if (NetworkUtils.ValidateResponse(ref jsonData)) //校验签名通过
            {
                ThirdPartySdkManager.Instance.UmengCollect(Anlytics.lucky); //统计
                // The local count drops as soon as the server accepts the spin, before the
                // animation starts.
                _lotteryTimes--;
                RefreshView();
                jsonData = jsonData["data"];
                var rewardId = jsonData.TryGetInt("rewardId", 0);
                bool isTShirt = jsonData.TryGetBool("activity");
                var      count     = jsonData.TryGetBigNumber("rewardNum", 0);
                JsonData jsonReward = Managers.AssetManager.Instance.GetCommonJsonByPath("Luckywheel");
                // The first table row whose Id matches rewardId supplies GiftType. Exceptions
                // thrown by this lookup land in the catch below and release the wheel.
                jsonReward       = jsonReward.MatchJsonDataByKey(rewardId.ToString(), "Id")[0];
                if (jsonReward != null)
                {
                    Lottery(jsonReward.TryGetInt("GiftType", 0), count, isTShirt);
                }
                else
                {
                    Lottery(TypeBuff, count, isTShirt);
                }
                // Returning here keeps _isInLottery set until Lottery's animation ends. Failed
                // validation or an exception falls through and clears it.
                return;
            }
        }
        catch (Exception e)
        {
            LogUtils.LogError(e.Message, true);
        }
        _isInLottery = false;
    }
}
