/*
 * Runs the panel for daily sign-in, daily tasks and achievements. Init reads the task and signin
 * configs, then creates one TaskItems per task model in the task or achievement panel, plus seven
 * sign items. Each Open rebuilds the task models and asks the server for sign state and task
 * progress. The sign reply credits today's diamonds, redraws the strip and may open a popup with a
 * double offer, while the task reply sends its first group to tasks and its second to
 * achievements. The static CheckTaskStatus makes the same task query without the panel and only
 * sets the main screen's tip.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using LitJson;
using Managers;
using UIGF;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Utils;
using Object = UnityEngine.Object;

public class TaskUIs : BaseUIForm
{
    [SerializeField]
    private Slider _slidSign;
    [SerializeField]
    private GameObject _btnClose;
    [SerializeField]
    private TaskUI_SignItems _prefSignItem;
    [SerializeField]
    private RectTransform _traSignPanel;
    [SerializeField]
    private TaskItems _prefTaskItem;
    [SerializeField]
    private RectTransform _traTaskPnl;
    [SerializeField]
    private RectTransform _traAchievePnl;
    [SerializeField]
    private Image _tabTask;
    [SerializeField]
    private Image _tabArchieve;
    [SerializeField]
    private GameObject _tabTask_di;
    [SerializeField]
    private GameObject _tabArchieve_di;
    [SerializeField]
    private GameObject _objTaskPanel;
    [SerializeField]
    private GameObject _objArchiPanel;
    [SerializeField]
    private Color _normalColor = Color.white;
    [SerializeField]
    private Color _selectColor = Color.white;
    [SerializeField]
    private Text _txtTask;
    [SerializeField]
    private Text _txtArchieve;

    /// <summary>
    /// Holds every row made by InitTask, tasks and achievements together; the refresh methods
    /// filter by Type.
    /// </summary>
    private List<TaskItems> _lstTaskItems = new List<TaskItems>();
    private List<TaskUI_SignItems> _lstSignItems = new List<TaskUI_SignItems>();
    /// <summary>
    /// Keyed by Id and rebuilt on each Open, so rows created in Init still hold the earlier model
    /// instances.
    /// </summary>
    private Dictionary<int, TaskModel> _dictTaskModel = new Dictionary<int, TaskModel>();
    /// <summary>
    /// Diamond reward per sign day, indexed by day minus one; filled only once.
    /// </summary>
    private List<int> _lstSignRewards = new List<int>();
    /// <summary>
    /// These sign fields come from the last sign reply; RefreshSign reads them, and they keep their
    /// earlier values if a reply fails.
    /// </summary>
    private bool _isSignedToday;
    private int _sequenceSignDays;
    private bool _isDoubleToday;
    private int _rewardCount;
    private bool _isThird;

    /// <summary>
    /// Cached after the first load, so later rebuilds only re-read the same JSON.
    /// </summary>
    private JsonData _jsonTask;
    private JsonData _jsonSign;

    public override void Init()
    {
        // Models must exist before InitTask and InitSign create rows from them.
        base.Init();

        BindListener();

        GetAllTaskModels();
        GetAllSignModels();

        InitTask();
        InitSign();
    }

    public override void Open()
    {
        base.Open();

        // Rebuilding recomputes coin rewards from the current fish price; RefreshTask later copies
        // those counts onto the rows.
        GetAllTaskModels();
        RequestSign();
        RequestTask();
    }

    #region Sign

    //打开时申请 签到
    private void RequestSign()
    {
        NetworkUtils.SendHttpPostRequest("https://game-server.example/api/coin/sign", 
            NetworkUtils.GetParamSrc("uid", UserInfoModel.Instance.UserId),
            RequestSignCallback);
    }

    private void RequestSignCallback(UnityWebRequest uwr)
    {
        try
        {
            var jsonData = JsonMapper.ToObject(uwr.downloadHandler.text);
            if (NetworkUtils.ValidateResponse(ref jsonData))
            {
                jsonData = jsonData["data"];
                _isSignedToday = jsonData.TryGetBool("is_signed");
                _sequenceSignDays = jsonData.TryGetInt("days", 0);
                _isDoubleToday = jsonData.TryGetBool("isDouble");
                _rewardCount = jsonData.TryGetInt("diamond", 0);
                _isThird = jsonData.TryGetBool("third");
                // When today is not yet signed, the reply's diamond amount is credited at once;
                // RefreshSign then opens the reward popup for the same amount.
                if (!_isSignedToday)
                {
                    UserInfoModel.Instance.AddDiamonds(_rewardCount);
                }
            }
        }
        catch (Exception e)
        {
            LogUtils.LogError(e.Message, true);
        }

        // Runs even after a failed or thrown reply, redrawing from whatever sign fields were last
        // set.
        RefreshSign();
    }

    #endregion

    #region Task

    /// <summary>
    /// Static, so other screens can ask whether any daily task is claimable without this panel.
    /// </summary>
    public static void CheckTaskStatus()
    {
        NetworkUtils.SendHttpPostRequest_("https://game-server.example/api/task/index",
            NetworkUtils.GetParamSrc("uid", UserInfoModel.Instance.UserId),
            CheckTaskCallback, false);
    }

    private static void CheckTaskCallback(UnityWebRequest uwr)
    {
        JsonData allTasks = null;
        try
        {
            var jsonData = JsonMapper.ToObject(uwr.downloadHandler.text);
            if (NetworkUtils.ValidateResponse(ref jsonData))
            {
                allTasks = jsonData["data"];
                allTasks.SetJsonType(JsonType.Array);
            }
        }
        catch (Exception e)
        {
            LogUtils.LogError(e.Message, true);
        }

        var hasReceivable = false;
        //daily task
        if (allTasks != null && allTasks[0]!= null)
        {
            foreach (JsonData task in allTasks[0]["data"])
            {
                if (task.TryGetInt("status", 0) == TaskItems.Arrived)
                {
                    hasReceivable = true;
                    break;
                }
            }
        }

        var mainui = UIGF.UIManager.Instance.GetExistsUiForm<MainUIs>();

        // The tip is set only when the main form already exists.
        if (mainui)
        {
            mainui.SetTaskTip(hasReceivable);
        }
    }

    //打开时申请任务
    private void RequestTask()
    {
        NetworkUtils.SendHttpPostRequest("https://game-server.example/api/task/index", 
            NetworkUtils.GetParamSrc("uid", UserInfoModel.Instance.UserId),
            RequestTaskCallback);
    }

    private void RequestTaskCallback(UnityWebRequest uwr)
    {
        JsonData allTasks = null;
        try
        {
            var jsonData = JsonMapper.ToObject(uwr.downloadHandler.text);
            if (NetworkUtils.ValidateResponse(ref jsonData))
            {
                allTasks = jsonData["data"];
                allTasks.SetJsonType(JsonType.Array);
            }
        }
        catch (Exception e)
        {
            LogUtils.LogError(e.Message, true);
        }

        // A failed request leaves every row as it was.
        if (allTasks == null)
        {
            return;
        }

        // The reply is read as an array whose first element holds daily tasks and whose second
        // holds achievements, each with its own data list.
        RefreshTask(allTasks[0]);
        RefreshAchieve(allTasks[1]);
    }

    #endregion

    private void BindListener()
    {
        UGUIEventListener.Get(_btnClose).onClick = CloseClick;
        UGUIEventListener.Get(_tabTask.gameObject).onClick += TaskClick;
        UGUIEventListener.Get(_tabArchieve.gameObject).onClick += ArchieveClick;
    }

    private void CloseClick(GameObject go)
    {
        Close();
        // Unity's integer Random.Range excludes its upper bound, so the roll is 1 to 99; with
        // FSVideo_Task at 30, the ad shows on 30 of the 99 outcomes.
        if (UnityEngine.Random.Range(1, 100) <= UserInfoModel.Instance.FSVideo_Task)
        {
            ADManager.Instance.ShowFullScreenAd(null);
        }
    }

    private void InitTask()
    {
        foreach (var task in _dictTaskModel.Values)
        {
            TaskItems item;

            // Achievements and any other type go to the achievement panel.
            if (task.Type == TaskItems.TypeTask)
            {
                item = Object.Instantiate(_prefTaskItem, _traTaskPnl);
            }
            else
            {
                item = Object.Instantiate(_prefTaskItem, _traAchievePnl);
            }

            item.Init(this, task);

            _lstTaskItems.Add(item);
        }
    }

    private void InitSign()
    {
        // Uses whatever _sequenceSignDays holds when Init runs: at the default 0, day 1 is Reach
        // and days 2 to 7 are UnReach; at 2, days 1 and 2 are Doubled, day 3 is Reach and the rest
        // are UnReach.
        var sequenceDays = _sequenceSignDays;

        _slidSign.value = sequenceDays;
        for (int i = 1; i <= 7; i++)
        {
            SignStatus status;
            var item = Object.Instantiate(_prefSignItem, _traSignPanel);

            if (i <= sequenceDays)
            {
                status = SignStatus.Doubled;
            }
            else if (i > sequenceDays + 1)
            {
                status = SignStatus.UnReach;
            }
            else
            {
                status = SignStatus.Reach;
            }

            // The reward list must hold at least seven entries; day 7 is flagged as the mystery
            // day.
            item.Init(i, status, StringUtils.Format("{0}天", i), _lstSignRewards[i - 1], i == 7);

            _lstSignItems.Add(item);
        }
    }

    private void RefreshSign()
    {
        _slidSign.value = _sequenceSignDays;
        for (int i = 1; i <= _lstSignItems.Count; i++)
        {
            var item = _lstSignItems[i - 1];
            SignStatus status;

            // Unlike InitSign, the current day here is the streak count itself: with 3 days and no
            // double yet, days 1 and 2 are Doubled, day 3 is Reach and days 4 to 7 are UnReach,
            // and once the double is taken day 3 turns Doubled.
            if (i == _sequenceSignDays)
            {
                if (_isDoubleToday)
                {
                    status = SignStatus.Doubled;
                }
                else
                {
                    status = SignStatus.Reach;
                }
            }
            else if (i < _sequenceSignDays)
            {
                status = SignStatus.Doubled;
            }
            else
            {
                status = SignStatus.UnReach;
            }
            // Re-running Init on the existing items redraws them without creating new objects.
            item.Init(i, status, StringUtils.Format("{0}天", i), _lstSignRewards[i - 1], i == 7);
        }

        // The popup's double choice comes back through SignDouble.
        if (!_isSignedToday)
        {
            UIGF.UIManager.Instance.OpenUiForm<RewardGetUI2s>()
                .SetUIProperties(RewardUIType.Diamond_Normal, _rewardCount,
                    UserInfoModel.Instance.CurDiamonds, true, SignDouble, _isThird);
        }
    }

    //签到翻倍
    private void SignDouble(bool isComplete)
    {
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
            var jsonData = JsonMapper.ToObject(uwr.downloadHandler.text);
            if (NetworkUtils.ValidateResponse(ref jsonData))
            {
                TipsManager.Instance.OpenTips("已获得翻倍奖励");

                // With the third flag the double adds twice the base, otherwise the base once
                // more; a 20 diamond sign-in adds 40 or 20.
                if (_isThird)
                {
                    UserInfoModel.Instance.AddDiamonds(_rewardCount*2);
                }
                else
                {
                    UserInfoModel.Instance.AddDiamonds(_rewardCount); 
                }

                // Both flags are set so the redraw shows today as Doubled and does not reopen the
                // reward popup.
                _isDoubleToday = true; 
                _isSignedToday = true;

                RefreshSign();
            }
        }
        catch (Exception e)
        {
            LogUtils.LogError(e.Message, true);
        }
    }

    private void RefreshTask(JsonData data)
    {
        if (data!=null)
        {
            data = data["data"];
            for (int i = 0; i < _lstTaskItems.Count; i++)
            {
                if (_lstTaskItems[i].Type == TaskItems.TypeTask)
                {
                    // Takes the first server entry whose id equals the row's id.
                    var taskData = JsonUtils.MatchJsonDataByKey(data, _lstTaskItems[i]._id.ToString(), "id")[0];
                    var isDouble = taskData.TryGetBool("double");
                    // The server's number is either the text false, read as 0, or an integer
                    // string.
                    var number = taskData.TryGetString("number").ToLower().Equals("false") ? 0 : int.Parse(taskData.TryGetString("number"));
                    var status = taskData.TryGetInt("status", 0);
                    _lstTaskItems[i].SetData(isDouble, number, status);
                    // Rows hold the model from Init while the dictionary was rebuilt on Open, so
                    // the fresh reward count is copied in here.
                    _lstTaskItems[i].RewardCount = _dictTaskModel[_lstTaskItems[i]._id].RewardCount;
                }
            }
        }
    }

    private void RefreshAchieve(JsonData data)
    {
        if (data!= null)
        {
            data = data["data"];
            for (int i = 0; i < _lstTaskItems.Count; i++)
            {
                if (_lstTaskItems[i].Type == TaskItems.TypeAchivement)
                {
                    // Achievements take only the status, so progress shows as 0 or 1.
                    var taskData = JsonUtils.MatchJsonDataByKey(data, _lstTaskItems[i]._id.ToString(), "id")[0];
                    var status = taskData.TryGetInt("status", 0);
                    _lstTaskItems[i].SetData(status);
                }
            }
        }
    }

    private void TaskClick(GameObject go)
    {
        _objTaskPanel.SetActive(true);
        _objArchiPanel.SetActive(false);

        _tabTask_di.SetActive(true);
        _tabArchieve_di.SetActive(false);
        
        // The selected tab's image turns clear and its underlay object shows, while the other tab
        // goes back to white.
        _tabTask.color = Color.clear;
        _tabArchieve.color = Color.white;

        _txtTask.color = _selectColor;
        _txtArchieve.color = _normalColor;
    }

    private void ArchieveClick(GameObject go)
    {
        _objTaskPanel.SetActive(false);
        _objArchiPanel.SetActive(true);

        _tabTask_di.SetActive(false);
        _tabArchieve_di.SetActive(true);
        
        _tabTask.color = Color.white;
        _tabArchieve.color = Color.clear;

        _txtTask.color = _normalColor;
        _txtArchieve.color = _selectColor;
    }

    private void GetAllTaskModels()
    {
        // Clearing first lets Open rebuild without duplicate keys; a repeated Id inside the config
        // itself still throws on Add.
        _dictTaskModel.Clear();
        if (_jsonTask == null)
        {
            _jsonTask = AssetManager.Instance.GetCommonJsonByPath("task");
        }
        foreach (JsonData data in _jsonTask)
        {

            var model = new TaskModel();
            model.Id = data.TryGetInt("Id");
            model.Type = data.TryGetInt("Type");
            model.Desc = data.TryGetString("Desc");
            model.Unlock = data.TryGetInt("Unlock");

            // Condition and Gift are dash-separated strings; a string without a dash logs an error
            // and leaves that field at its default.
            GetTaskType(ref model.TaskTyped, ref model.CondValue, data.TryGetString("Condition"));
            GetRewardType(ref model.RewardType, ref model.RewardCount, data.TryGetString("Gift"));

            _dictTaskModel.Add(model.Id, model);
        }
    }

    private void GetTaskType(ref TaskType type, ref int condValue, string str)
    {
        if (!str.Contains("-"))
        {
            LogUtils.LogError("Task Config Error", true);
            return;
        }

        // For "3-10" the type becomes TaskType 3 and the condition becomes 10; any text after a
        // second dash is ignored.
        var taskType = str.Split('-');
        type = (TaskType)int.Parse(taskType[0]);
        condValue = int.Parse(taskType[1]);
    }

    private void GetRewardType(ref int type, ref ComputeStringInt count, string str)
    {
        if (!str.Contains("-"))
        {
            LogUtils.LogError("Task Config Error", true);
            return;
        }

        var taskReward = str.Split('-');
        type = int.Parse(taskReward[0]);
        // The *Goldcoin check must come first because that text also contains Goldcoin. For
        // 2.5*Goldcoin with a current max price of 400, the count becomes 1000.
        if (taskReward[1].Contains("*Goldcoin"))
        {
            var multiple = float.Parse(taskReward[1].Replace("*Goldcoin", string.Empty));
            var multipleCompute = (ComputeStringFloat)(multiple.ToString());

            var value = GameMainManager.Instance.GetFishCurMaxOrigiPrice(true).ToComputeStringFloat() * multipleCompute;

            count = value.TrimFloat();
        }
        else if (taskReward[1].Contains("Goldcoin"))
        {
            // Plain Goldcoin uses the current max fish price itself.
            count = (GameMainManager.Instance.GetFishCurMaxOrigiPrice(true));
        }
        else
        {
            // Any other text must be a whole-number amount.
            count = int.Parse(taskReward[1]);
        }
    }

    public TaskModel GetTaskInfoById(int id)
    {
        // The Dictionary indexer throws KeyNotFoundException for an unknown id.
        return _dictTaskModel[id];
    }

    private void GetAllSignModels()
    {
        // Sign rewards load only once, unlike task models, which are rebuilt on every Open.
        if (_lstSignRewards.Count > 0)
        {
            return;
        }

        _jsonSign = AssetManager.Instance.GetCommonJsonByPath("signin");
        foreach (JsonData data in _jsonSign)
        {
            _lstSignRewards.Add(data.TryGetInt("Diamond"));
        }
        // A fixed extra entry follows the configured rewards, so the list is one longer than the
        // config.
        _lstSignRewards.Add(500);
    }
}
