/*
 * Shows one task or achievement row. Init binds the row to a TaskModel, picks the reward icons,
 * sets the progress bar and hides the row while the player's max fish level is below the model's
 * Unlock. TaskUIs later pushes server progress through one of the two SetData overloads, and each
 * path ends in RefreshView, which redraws the status labels and reward text from TaskStatu and the
 * shared model. Clicking the button either opens a shortcut for unfinished rows with ids 8 and 6,
 * or posts a claim for an Arrived row. The claim callback credits the reward, marks the row Getted
 * and may open a reward popup whose double choice sends a second request.
 */
using System;
using LitJson;
using Managers;
using UnityEngine;
using UnityEngine.UI;
using Utils;

public class TaskItems : MonoBehaviour
{
    /// <summary>
    /// Status codes compared with the server's status field and stored in TaskStatu: not reached,
    /// reached but unclaimed, and claimed.
    /// </summary>
    public const int UnArrive = 0;
    public const int Arrived = 1;
    public const int Getted = 2;

    /// <summary>
    /// Reward kinds matching the number before the dash in the config Gift string, as parsed by
    /// TaskUIs.GetRewardType.
    /// </summary>
    public const int RewardCoin = 1;
    public const int RewardDiamond = 2;
    public const int RewardPuzzle = 3;

    /// <summary>
    /// Values of TaskModel.Type; TaskUIs uses them to choose the task or achievement panel and
    /// which server group updates the row.
    /// </summary>
    public const int TypeTask = 1;
    public const int TypeAchivement = 2;
    [SerializeField] private GameObject _btnOperate;
    [SerializeField] private GameObject _objIconCoin;
    [SerializeField] private GameObject _objIconDia;

    [SerializeField] private GameObject _objIconCoinTiny;
    [SerializeField] private GameObject _objIconDiaTiny;
    [SerializeField] private GameObject _objReceived;
    [SerializeField] private GameObject _objGet;
    [SerializeField] private Slider _slidTaskProgress;
    [SerializeField] private Text _txtTaskString;
    [SerializeField] private Text _txtTaskReward;
    [SerializeField] private Text _txtTaskProgress;
    [SerializeField] private Text _txtUnArrive;
    [SerializeField] private Text _txtArrived;
    [SerializeField] private Text _txtGetted;
    /// <summary>
    /// Holds UnArrive, Arrived or Getted; written by both SetData overloads and by a successful
    /// claim, and read by RefreshView and OperateClick.
    /// </summary>
    public int TaskStatu;
    private TaskUIs _ui;
    
    /// <summary>
    /// Copied from the model in Init; TaskUIs matches server entries by it, and it is sent as the
    /// task id in claim and double requests.
    /// </summary>
    public int _id;
    /// <summary>
    /// Keeps the configured condition of an UnlockLevel task, because Init overwrites the model's
    /// CondValue with 1.
    /// </summary>
    private int _condUnlockLevel;
    /// <summary>
    /// Read from the claim response; when set, the diamond double credits two times the reward
    /// instead of one, and the flag is passed to the diamond reward popup.
    /// </summary>
    private bool _isThird;
    
    public int Type
    {
        get => _model.Type;
    }
    
    /// <summary>
    /// The same instance TaskUIs keeps in its dictionary, so edits made here, such as the CondValue
    /// rewrite, show there too until TaskUIs rebuilds its models.
    /// </summary>
    private TaskModel _model;
    
    /// <summary>
    /// Write-only; after each progress refresh TaskUIs copies in the count from its freshly rebuilt
    /// model, because coin rewards are recomputed from the current fish price.
    /// </summary>
    public ComputeStringInt RewardCount
    {
        set => _model.RewardCount = value;
    }
    
    public void Init(TaskUIs ui, TaskModel model)
    {
        _ui = ui;
        _id = model.Id;
        _model = model;

        // UnlockLevel tasks show progress as 0/1 or 1/1 rather than against the level number.
        if (_model.TaskTyped == TaskType.UnlockLevel)
        {
            _condUnlockLevel = _model.CondValue;
            _model.CondValue = 1;
        }

        // Icons follow the reward type; a puzzle reward or any other value leaves all four icons
        // hidden.
        _objIconCoin.SetActive(_model.RewardType == RewardCoin);
        _objIconDia.SetActive(_model.RewardType == RewardDiamond);
        _objIconCoinTiny.SetActive(_model.RewardType == RewardCoin);
        _objIconDiaTiny.SetActive(_model.RewardType == RewardDiamond);
        
        _txtTaskString.text = _model.Desc;

        // Initial progress comes from the locally kept rate for this task type; SetData later
        // replaces it with server numbers.
        var taskRate = UserInfoModel.Instance.GetTaskRate(_model.TaskTyped);
        _slidTaskProgress.maxValue = _model.CondValue;
        _slidTaskProgress.value = taskRate;
        _txtTaskProgress.text = StringUtils.Format("{0}/{1}", taskRate, _model.CondValue);

        BindListener();
        RefreshView();

        // Rows locked behind a higher fish level are hidden only after full setup, so they stay in
        // TaskUIs' list and still receive SetData calls.
        if (UserInfoModel.Instance.MaxFishLevel < model.Unlock)
        {
            gameObject.SetActive(false);
        }
    }

    private void BindListener()
    {
		UGUIEventListener.Get(_btnOperate).onClick = OperateClick;  
    }

    private void RefreshView()
    {
        //Status
        if (_id == 8)
        {
            _txtUnArrive.text = "去抽奖";
        }
        else if (_id == 6)
        {
            _txtUnArrive.text = "去加速";
        }
        else
        {
            _txtUnArrive.text = "未完成";
        }

        // Writes the trimmed count back into the shared model, so the later credits in the claim
        // callbacks use this same value.
        _model.RewardCount = _model.RewardCount.TrimFloat();

        // For each valid TaskStatu exactly one of the three labels is shown, and the claim badge
        // and claimed mark follow the same value.
        _txtUnArrive.gameObject.SetActive(TaskStatu == UnArrive);
        _txtArrived.gameObject.SetActive(TaskStatu == Arrived);
        _txtGetted.gameObject.SetActive(TaskStatu == Getted);

        _objReceived.gameObject.SetActive(TaskStatu == Getted);
        _objGet.gameObject.SetActive(TaskStatu == Arrived);

        // Coin amounts go through GetDataUnit for unit formatting; every other reward type prints
        // the raw count.
        if (_model.RewardType == RewardCoin)
        {
            _txtTaskReward.text = MiscUtils.GetDataUnit(_model.RewardCount);
        }
        else
        {
            _txtTaskReward.text = _model.RewardCount.ToString();
        }
    }

    /// <summary>
    /// Used for daily tasks. The slider gets the raw number, which Unity's Slider clamps to
    /// maxValue, while the text clamps it by hand: with CondValue 5 and number 7 it shows 5/5.
    /// </summary>
    public void SetData(bool isDouble, int number, int status)
    {
        TaskStatu = status;

        _slidTaskProgress.value = number;
        _txtTaskProgress.text = StringUtils.Format("{0}/{1}", _model.CondValue < number ? _model.CondValue : number, _model.CondValue);
        RefreshView();
    }

    /// <summary>
    /// Used for achievements, which have no numeric progress: only UnArrive gives 0, and any other
    /// status gives 1, so Arrived with CondValue 1 shows 1/1.
    /// </summary>
    public void SetData(int status)
    {
        TaskStatu = status;

        var number = status == UnArrive ? 0 : 1;
        _slidTaskProgress.value = number;
        _txtTaskProgress.text = StringUtils.Format("{0}/{1}", number, _model.CondValue);
        RefreshView();
    }

    private void OperateClick(GameObject go)
    {
        // Unfinished rows with ids 8 or 6 act as shortcuts and close the task panel; other
        // unfinished rows and claimed rows ignore the click.
        if (TaskStatu == UnArrive)
        {
            if (_id == 8)
            {
                UIGF.UIManager.Instance.OpenUiForm<LotteryUIs>();
                UIGF.UIManager.Instance.CloseUiForm<TaskUIs>();  
            }
            else if (_id == 6)
            {
                // Expects MainUIs to be open already, because the existing form is fetched and
                // used directly.
                UIGF.UIManager.Instance.GetExistsUiForm<MainUIs>().SpeedVideo();
                UIGF.UIManager.Instance.CloseUiForm<TaskUIs>(); 
            }
        }
        else if (TaskStatu == Arrived)
        {
            // The status changes to Getted in the claim callback, not here.
            TaskReceiveRequest();
        }
    }

    //完成任务
    private void TaskReceiveRequest()
    {
        // The claim carries the user id and this row's id; RequestTaskReceiveCallback handles the
        // reply.
        var sendData = new System.Collections.Generic.Dictionary<string, string>();
        sendData.Add("uid", UserInfoModel.Instance.UserId);
        sendData.Add("id", _id.ToString());

        MiscUtils.LogDictionary(sendData);
          
        var paramsFinish = NetworkUtils.GetParamSrc(sendData);
        NetworkUtils.SendHttpPostRequest("https://game-server.example/api/task/receive", 
            paramsFinish, RequestTaskReceiveCallback);
    }

    
    private void RequestTaskReceiveCallback(UnityEngine.Networking.UnityWebRequest uwr)
    {
        try
        {
            var jsonData = JsonMapper.ToObject(uwr.downloadHandler.text);
            if (NetworkUtils.ValidateResponse(ref jsonData))
            {
                // The nested data node and its third flag are read only when the raw response text
                // contains "data"; otherwise _isThird keeps its value from an earlier claim.
                if (uwr.downloadHandler.text.Contains("data"))
                {
                    jsonData = jsonData["data"];
                    _isThird = jsonData.TryGetBool("third");
                }

                // Set before the reward is shown so the final RefreshView draws the claimed state;
                // if anything earlier throws, the catch leaves the status unchanged.
                TaskStatu = Getted;

                if (_model.RewardType == RewardCoin)
                {
                    var rewardUI = UIGF.UIManager.Instance.OpenUiForm<RewardGetUI2s>();
                    // Coins are credited before the popup offers the double, and the coin popup is
                    // always given false for the third flag.
                    UserInfoModel.Instance.AddCoins(_model.RewardCount);
                    rewardUI.SetUIProperties(RewardUIType.NormalCoin, _model.RewardCount, UserInfoModel.Instance.CurDiamonds, true, TaskDoubleCallback, false, 0);
                }
                else
                {
                    UserInfoModel.Instance.AddDiamonds(int.Parse(_model.RewardCount));

                    // Achievement diamond claims only show a tip and offer no double; task diamond
                    // claims open the popup with the double option.
                    if (_model.Type == TypeAchivement)
                    {
                        TipsManager.Instance.OpenTips("已获得奖励");
                    }
                    else
                    {
                        UIGF.UIManager.Instance.OpenUiForm<RewardGetUI2s>()
                            .SetUIProperties(RewardUIType.Diamond_Normal, _model.RewardCount, UserInfoModel.Instance.CurDiamonds,
                                true, TaskDoubleCallback, _isThird, 0);
                    }
                }

                RefreshView();
            }
        }
        catch (Exception e)
        {
            // Errors are only logged; nothing is retried.
            LogUtils.LogError(e.Message, true);
        }
    }
    
    //任务悬赏奖励翻倍处理
    private void TaskDoubleCallback(bool isDouble)
    {
        // With false nothing is sent; with true the same uid and id are posted to the double
        // endpoint.
        if (isDouble)
        {
            var sendData = new System.Collections.Generic.Dictionary<string, string>();
            sendData.Add("uid", UserInfoModel.Instance.UserId);
            sendData.Add("id", _id.ToString());
            
            var paramsFinish = NetworkUtils.GetParamSrc(sendData);
            NetworkUtils.SendHttpPostRequest("https://game-server.example/api/task/double", 
                paramsFinish, TaskDoubleRequestBack);
        }        
    }

    private void TaskDoubleRequestBack(UnityEngine.Networking.UnityWebRequest uwr)
    {
        try
        {
            var jsonData = JsonMapper.ToObject(uwr.downloadHandler.text);
            if (NetworkUtils.ValidateResponse(ref jsonData))
            {
                TipsManager.Instance.OpenTips("已获得翻倍奖励");
                
                // The claim has already credited the base reward, so crediting it again leaves
                // twice the base: a 50 diamond claim ends at 100, or at 150 when _isThird adds two
                // times the base.
                if (_model.RewardType == RewardCoin)
                {
                    UserInfoModel.Instance.AddCoins(_model.RewardCount);
                }
                else
                {
                    if (_isThird)
                    {
                        UserInfoModel.Instance.AddDiamonds(int.Parse(_model.RewardCount*2));
                    }
                    else
                    {
                        UserInfoModel.Instance.AddDiamonds(int.Parse(_model.RewardCount));
                    }
                }
            }
        }
        catch (Exception e)
        {
            LogUtils.LogError(e.Message, true);
        }
    }

}
