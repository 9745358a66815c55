/*
 * Represents one mine slot in the mining UI; it holds a MineModel and shows one of four buttons
 * based on its status. RefreshView derives the status from the remaining picks and the start time:
 * able, mining until Time seconds have passed since StartTime, complete, or over. Mining is a
 * server round trip: MineClick spends a pick and posts a pick request, and the callback stamps
 * StartTime and tells MineUIs to start. Collecting opens the reward form, whose callback posts a
 * receive request and credits coins or diamonds, twice when doubled. Init must run before SetData
 * or any click.
 */
using System.Collections.Generic;
using DG.Tweening;
using LitJson;
using UIGF;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Utils;

public class MineItems : MonoBehaviour
{
    /// <summary>
    /// MineAble through MineOver are status values. RewardCoin and RewardDiamond match
    /// MineModel.RewardType, and any other type shows neither tiny icon.
    /// </summary>
    public const int MineAble = 0;
    public const int Mining = 1;
    public const int MineComplete = 2;
    public const int MineOver = 3;
    public const int RewardCoin = 1;
    public const int RewardDiamond = 2;
    public const int RewardPuzzle = 3;
    [SerializeField] private GameObject _btnMine, _btnMining, _btnGet, _btnAllFinished;
    [SerializeField] private GameObject _objBlingbling;
    [SerializeField] private Image _imgReward;
    [SerializeField] private List<Sprite> _lstSprMines = new List<Sprite>();
    [SerializeField] private GameObject _objIconCoinTiny, _objIconDiaTiny;
    [SerializeField] private Text _txtMineStr, _txtMineReward, _txtTime;
    [SerializeField] private GameObject _objVideo;
    public int MineStatus;
    /// <summary>
    /// Passes straight through to the model, so this property and SetData change the same stored
    /// value.
    /// </summary>
    public long StartTime
    {
        get
        {
            return _model.StartTime;
        }
        set
        {
            _model.StartTime = value;
        }
    }
    private MineUIs _ui;
    public int _id = 0;
    /// <summary>
    /// Holds the amount credited on collection. Only SetData assigns it, so without a SetData call
    /// it stays "0" even if the model's RewardCount differs.
    /// </summary>
    private ComputeStringInt rewardCount = "0";
    private MineModel _model;
    private bool _isDouble;

    public void Init(MineUIs ui, MineModel model)
    {
        _ui = ui;
        _id = model.Id;
        _model = model;
        BindListener();
        RefreshView();
    }

    void BindListener()
    {
        UGUIEventListener.Get(_btnMine).onClick = MineClick;
        UGUIEventListener.Get(_btnMining).onClick = MiningClick;
        UGUIEventListener.Get(_btnGet).onClick = GetClick;
        UGUIEventListener.Get(_btnAllFinished).onClick = AllFinishedClick;
    }

    public void SetData(int leftNumber, long beginTime, int timeInv, ComputeStringInt reward, int type)
    {
        _model.LeftNumber = leftNumber;
        _model.StartTime = beginTime;
        _model.Time = timeInv;
        _model.RewardCount = reward;
        _model.RewardType = type;
        rewardCount = reward;
        RefreshView();
    }
    void RefreshView()
    {
        // A mine with no picks left still counts as active while StartTime is set, so a running or
        // uncollected run can finish. Example: StartTime 1000, Time 600 and now 1300 give an
        // interval of 300, less than 600, so the status is Mining. At now 1600 the interval equals
        // Time and the status is MineComplete.
        if (_model.LeftNumber > 0 || _model.StartTime > 0)
        {
            if (_model.StartTime <= 0)
            {
                MineStatus = MineAble;
            }
            else
            {
                int interval = (int)(DateUtils.GetCurTimeStamp() - _model.StartTime);
                if (_model.Time > interval)
                {
                    MineStatus = Mining;
                }
                else
                {
                    MineStatus = MineComplete;

                }
            }
        }
        else
        {
            MineStatus = MineOver;
        }
        _objIconCoinTiny.SetActive(_model.RewardType == RewardCoin);
        _objIconDiaTiny.SetActive(_model.RewardType == RewardDiamond);
        _objBlingbling.SetActive(_model.RewardType == RewardDiamond);
        _btnMine.SetActive(MineStatus == MineAble);
        _btnMining.SetActive(MineStatus == Mining);
        _btnGet.SetActive(MineStatus == MineComplete);
        _btnAllFinished.SetActive(MineStatus == MineOver);

        // Sprites are indexed by Id minus one, so Ids must start at 1 and not exceed the list's
        // count.
        _imgReward.sprite = _lstSprMines[_model.Id - 1];
        _txtMineStr.text = _model.Desc;
        _txtMineReward.text = MiscUtils.GetDataUnit(_model.RewardCount.TrimFloat());
        // Time is in seconds and is shown as whole minutes, so 90 seconds shows as 1.
        _txtTime.text = StringUtils.Format("{0}分钟", _model.Time / 60);
        _objVideo.SetActive(false);
    }

    void MineClick(GameObject go)
    {
        if (_model.LeftNumber > 0)
        {
            // Only one mine may run at a time. The pick is taken locally before the server
            // answers.
            if (!_ui.CheckIsOtherMine())
            {
                _model.LeftNumber--;
                RequestMine();
            }
            else
            {
                TipsManager.Instance.OpenTips("已经在采矿了");
            }
        }
        else
        {
            TipsManager.Instance.OpenTips("已采完，请明日再来");
        }

    }

    /// <summary>
    /// 请求采矿
    /// </summary>
    void RequestMine()
    {
        Dictionary<string, string> paras = new Dictionary<string, string>();
        paras.Add("uid", UserInfoModel.Instance.UserId);
        paras.Add("id", _model.Id.ToString());
        NetworkUtils.SendHttpPostRequest("https://api.example/api/mining/pick", NetworkUtils.GetParamSrc(paras), RequestMineCallback);
    }

    void RequestMineCallback(UnityWebRequest uwr)
    {
        string json = uwr.downloadHandler.text;
        bool success = false;
        try
        {
            JsonData jd = JsonMapper.ToObject(json);
            if (NetworkUtils.ValidateResponse(ref jd))
            {
                success = true;
            }
        }
        catch (System.Exception e)
        {
            LogUtils.LogError(e.Message);
        }
        // A failed or unparsable response sets LeftNumber to 0, which shows the mine as over
        // unless StartTime is still set.
        if (success)
        {
            ThirdPartySdkManager.Instance.UmengCollect(Anlytics.Click_to_mine);
            // The start is stamped with the local clock once the server accepts, not with a time
            // from the response.
            _model.StartTime = DateUtils.GetCurTimeStamp();
            _ui.StartMine(_model.Id, _model.Time);
            MineStatus = Mining;
            RefreshView();
        }
        else
        {
            _model.LeftNumber = 0;
            RefreshView();
        }

    }
    void MiningClick(GameObject go)
    {
    }
    void GetClick(GameObject go)
    {
        // Clearing StartTime ends the run. RefreshView then recomputes the status from LeftNumber,
        // so the value set just below is only interim.
        _model.StartTime = 0;
        if (_model.LeftNumber > 0)
        {
            MineStatus = MineAble;
        }
        else
        {
            MineStatus = MineComplete;
        }
        RefreshView();
        // Opens the reward form directly; its callback posts the receive request with the player's
        // doubling choice.
        AdCallBack(true);
    }

    void AdCallBack(bool isCom)
    {
        RewardGetUI2s ui = UIGF.UIManager.Instance.OpenUiForm<RewardGetUI2s>();
        if (_model.RewardType == RewardCoin)
        {
            ui.SetUIProperties(RewardUIType.NormalCoin, rewardCount, UserInfoModel.Instance.CurDiamonds, true, RequestReceive);
        }
        else
        {
            ui.SetUIProperties(RewardUIType.Diamond_Normal, rewardCount, UserInfoModel.Instance.CurDiamonds, true, RequestReceive);
        }
    }

    void RequestReceive(bool isDouble)
    {
        _isDouble = isDouble;
        Dictionary<string, string> paras = new Dictionary<string, string>();
        paras.Add("uid", UserInfoModel.Instance.UserId);
        paras.Add("id", _model.Id.ToString());
        paras.Add("double", isDouble ? "1" : "0");
        NetworkUtils.SendHttpPostRequest("https://api.example/api/mining/receive", NetworkUtils.GetParamSrc(paras), RequestReceiveCallback);
    }

    void RequestReceiveCallback(UnityWebRequest uwr)
    {
        bool success = false;
        try
        {
            string json = uwr.downloadHandler.text;
            Debug.LogError("RequestMineReceiveCallback " + json);
            JsonData jd = JsonMapper.ToObject(json);
            success = NetworkUtils.ValidateResponse(ref jd);
        }
        catch (System.Exception e)
        {
            LogUtils.LogError(e.Message);
        }
        if (success)
        {
            ThirdPartySdkManager.Instance.UmengCollect(Anlytics.Click_collect_minerals);
            // Diamond rewards are parsed as an int from the reward string. Doubling credits the
            // same amount a second time.
            if (_model.RewardType == RewardCoin)
            {
                UserInfoModel.Instance.AddCoins(rewardCount);
            }
            else
            {
                UserInfoModel.Instance.AddDiamonds(int.Parse(rewardCount));
            }
            if (_isDouble)
            {
                if (_model.RewardType == RewardCoin)
                {
                    UserInfoModel.Instance.AddCoins(rewardCount);
                }
                else
                {
                    UserInfoModel.Instance.AddDiamonds(int.Parse(rewardCount));
                }
                TipsManager.Instance.OpenTips("已获得翻倍奖励");
            }
        }
    }

    void AllFinishedClick(GameObject go)
    {
        TipsManager.Instance.OpenTips("已采完");
    }

    /// <summary>
    /// Forces the complete status without checking elapsed time; any later RefreshView recomputes
    /// it from the model.
    /// </summary>
    public void MComplete()
    {
        MineStatus = MineComplete;
        RefreshView();
    }

    void Trash()
    {
        for (int i = 0; i < 10; i++)
        {
        }
    }
}
