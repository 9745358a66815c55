/*
 * Drives the mining screen. Init loads mine settings from the common "mining" JSON into MineModel
 * entries and builds one MineItems per entry. Each open posts the user id to the server, feeds
 * every item its state from the reply and reports an analytics event. When one mine's interval has
 * not yet run out, StartMine shows a countdown and starts a coroutine that moves a fish to
 * randomly placed tiny-mine images. When the timer ends, MineComplete undoes that state and the
 * matching item is told it finished. Close stops all coroutines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Networking;
using LitJson;
using DG.Tweening;
using UIGF;
using Managers;
using Utils;

/// <summary>
/// 挖矿
/// </summary>
public class MineUIs : BaseUIForm
{
    [SerializeField]
    private Text _txtRest;//已出矿
    [SerializeField]
    private GameObject _txtMine;//挖矿中

    [SerializeField]
    private MineItems _prefMineItem;

    [SerializeField]
    private RectTransform _traMinePanl;//矿场
    [SerializeField]
    private GameObject _btnClose;//关闭
    [SerializeField]
    private RectTransform _traFish;
    [SerializeField]
    private RectTransform _traLB;
    [SerializeField]
    private RectTransform _traRT;

    /// 小矿场
    [SerializeField]
    private Image _imgTinyMine;//小矿场
    [SerializeField]
    private Sprite[] _lstTinyMineSpr;

    [SerializeField]
    private Timer _timerMine;
    /// <summary>
    /// Filled once by InitMine, in the order the dictionary enumerates the models. StartMine and
    /// its timer callback index it with id - 1, so ids are expected to run 1, 2, 3 in that order.
    /// </summary>
    private List<MineItems> _lstItems = new List<MineItems>();
    private Dictionary<int, MineModel> _dictMineModels = new Dictionary<int, MineModel>();
    private JsonData _jsonMine;
    private Coroutine _coroMinePos;


    /// <summary>
    /// GetAllMineModels must run before InitMine, because InitMine creates one item per model
    /// already loaded.
    /// </summary>
    public override void Init()
    {
        base.Init();
        BindListener();
        GetAllMineModels();
        InitMine();
    }

    public override void Open()
    {
        base.Open();
        RequestMineInfo();
        ThirdPartySdkManager.Instance.UmengCollect(Anlytics.Enter_mining);
    }

    public override void Close()
    {
        base.Close();
        StopAllCoroutines();
    }

    /// <summary>
    /// 获取矿场信息
    /// </summary>
    private void RequestMineInfo()
    {
        //beginTime：开始挖矿时间
        NetworkUtils.SendHttpPostRequest(
            "https://api.fishgame.example/api/mining/index",
            NetworkUtils.GetParamSrc("uid", UserInfoModel.Instance.UserId),
            RequestMineInfoCallback);
    }

    /// <summary>
    /// 回调
    /// </summary>
    private void RequestMineInfoCallback(UnityWebRequest uwr)
    {
        // isOpen stays true unless an item is still inside its interval. When several are, the
        // last one wins: its start time, interval and index are what StartMine receives.
        bool isOpen = true;
        string responseStr = uwr.downloadHandler.text;
        long beginMineTime = 0;
        int timeInterval = 0;
        int miningIndex = 0;

        JsonData response = null;
        try
        {
            response = JsonMapper.ToObject(responseStr);
            if (NetworkUtils.ValidateResponse(ref response))
                response = response["data"];
        }
        catch (Exception ex)
        {
            LogUtils.LogError(ex.Message);
        }

        if (null != response)
        {
            for (int i = 0; i < _lstItems.Count; ++i)
            {
                string curId = _lstItems[i]._id.ToString();
                string strBeginTime = JsonExtension.TryGetString(response[curId], "beginTime", "");
                // The text "false" marks a mine that has not started and maps to 0. Any other
                // value is parsed as a timestamp.
                long curBeginMineTime = strBeginTime.ToLower() == "false" ? 0 : long.Parse(strBeginTime);
                int leftNumber = JsonExtension.TryGetInt(response[curId], "leftNumber", 0);
                int curTimeInterval = JsonExtension.TryGetInt(response[curId], "TimeInterval", 0);
                int curBeginType = JsonExtension.TryGetInt(response[curId], "type", 0);
                ComputeStringInt reward = JsonExtension.TryGetBigNumber(response[curId], "reward", 0);
                // Example: started at 1000 with interval 600 and now 1200, elapsed is 200, which
                // is less than 600, so this mine is still running with 400 left.
                if (curBeginMineTime > 0
                    && curTimeInterval > (int)(DateUtils.GetCurTimeStamp() - curBeginMineTime))
                {
                    isOpen = false;
                    beginMineTime = curBeginMineTime;
                    timeInterval = curTimeInterval;
                    miningIndex = i;
                }
                _lstItems[i].SetData(leftNumber, curBeginMineTime, curTimeInterval, reward, curBeginType);
            }
        }

        if (!isOpen)
        {
            // Elapsed time is read again here. If the interval has run out since the loop's check,
            // the screen is shown as idle instead of starting a timer at zero.
            int elapsedTime = (int)(DateUtils.GetCurTimeStamp() - beginMineTime);
            if (timeInterval - elapsedTime > 0)
            {
                StartMine(_lstItems[miningIndex]._id, (timeInterval - elapsedTime));
            }
            else
            {
                isOpen = true;
            }
        }

        _txtMine.gameObject.SetActive(!isOpen);
        _txtRest.gameObject.SetActive(isOpen);
        _timerMine.gameObject.SetActive(!isOpen);
    }

    private void BindListener()
    {
        UGUIEventListener.Get(_btnClose).onClick = CloseClick;
    }

    private void CloseClick(GameObject go)
    {
        Close();
    }

    /// <summary>
    /// 矿区完成
    /// </summary>
    private void MineComplete()
    {
        // Reverses what StartMine set up: stops the fish movement, hides the tiny mine, mining
        // label and timer, and shows the output label again.
        _txtMine.SetActive(false);
        StopCoroutine(_coroMinePos);
        _imgTinyMine.gameObject.SetActive(false);
        _timerMine.CloseTimer();
        _timerMine.gameObject.SetActive(false);
        _txtRest.gameObject.SetActive(true);
    }

    /// 初始化矿场
    private void InitMine()
    {
        // Every model is set to RewardType.RealDigit before its item is initialized with it and
        // with a reference back to this screen.
        foreach (var model in _dictMineModels.Values)
        {
            var item = Instantiate(_prefMineItem, _traMinePanl);
            model.RewardType = RewardType.RealDigit;
            item.Init(this, model);
            _lstItems.Add(item);
        }
    }

    private IEnumerator SetMinePos()
    {
        Vector3 pos = Vector3.zero;
        bool isMoving = false;
        // preX starts at 200, so the first move is compared against that x. A target at or right
        // of the previous x sets the fish's x scale to -1; a target to the left sets it to 1.
        float preX = 200f;

        while (true)
        {
            yield return WaitforUtils.WaitForSeconds(10f);
            // isMoving stays true until the move tween finishes, so a ten-second tick during a
            // move is skipped and moves never overlap.
            if (!isMoving)
            {
                isMoving = true;
                _imgTinyMine.gameObject.SetActive(true);

                // Picks a random point in the box spanned by _traLB and _traRT. The int overload
                // of Random.Range excludes its upper bound, so the right and top edges themselves
                // are never chosen.
                pos.x = UnityEngine.Random.Range((int)_traLB.localPosition.x, (int)_traRT.localPosition.x);
                pos.y = UnityEngine.Random.Range((int)_traLB.localPosition.y, (int)_traRT.localPosition.y);
                _imgTinyMine.transform.localPosition = pos;


                float direction = (pos.x >= preX) ? 1 : -1;
                preX = pos.x;
                _traFish.DOScaleX(direction * -1f, 0.3f);

                _traFish.DOLocalMove(pos, UnityEngine.Random.Range(2f, 5f)).SetDelay(0.4f)
                    .onComplete = () =>
                    {
                        isMoving = false;
                    };
            }
        }
    }



    #region 挖矿相关
    /// <summary>
    /// 开始挖矿
    /// </summary>
    public void StartMine(int id, int time)
    {
        // id is 1-based: it selects sprite id - 1 and, when the timer ends, item id - 1.
        _imgTinyMine.sprite = _lstTinyMineSpr[id - 1];
        _txtRest.gameObject.SetActive(false);
        _txtMine.SetActive(true);
        _timerMine.ResetTimer();
        _timerMine.gameObject.SetActive(true);
        _timerMine.StartTime(time);
        _timerMine.endAction = () =>
        {
            MineComplete();
            _lstItems[id - 1].MComplete();
        };
        // Stopping the previous coroutine first keeps a single move loop running when StartMine is
        // called again.
        if (_coroMinePos != null)
        {
            StopCoroutine(_coroMinePos);
        }
        _coroMinePos = StartCoroutine(SetMinePos());
    }

    public bool CheckIsOtherMine()
    {
        foreach (MineItems item in _lstItems)
        {
            if (item.MineStatus == MineStatus.MINING)
            {
                return true;
            }
        }
        return false;
    }
    #endregion



    #region 挖矿配置相关
    private void GetAllMineModels()
    {
        // Models are loaded only once and kept for later calls. A duplicate Id in the JSON makes
        // Dictionary.Add throw.
        if (_dictMineModels.Count > 0)
            return;
        _jsonMine = AssetManager.Instance.GetCommonJsonByPath("mining");
        foreach (JsonData data in _jsonMine)
        {
            MineModel mineModel = new MineModel();
            mineModel.Id = JsonExtension.TryGetInt(data, "Id", 0);
            mineModel.LimitNumber = JsonExtension.TryGetInt(data, "Num", 0);
            mineModel.Desc = JsonExtension.TryGetString(data, "Desc", "");
            mineModel.Time = JsonExtension.TryGetInt(data, "Time", 0);
            mineModel.RewardCount = 0;
            _dictMineModels.Add(mineModel.Id, mineModel);
        }
    }


    public MineModel GetMineModel(int id)
    {
        return _dictMineModels[id];
    }


    #endregion

}
