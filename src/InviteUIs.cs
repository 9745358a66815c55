/*
 * Builds the invite page that shows the player's apprentices, stage earnings, master details and
 * channel status. Init loads the stage table from the "profit" common JSON into _lstModels once.
 * Each Open posts the user id twice: one request refreshes the page through RequestInfoCallback,
 * and the other is sent without a callback. The callback stores the server values in fields,
 * toggles the master panels and then calls RefreshView. RefreshView turns those fields into text,
 * a progress bar and upgrade-button state. The buttons open sub-panels, other forms or rule
 * popups.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using LitJson;
using UIGF;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Utils;

public class InviteUIs : BaseUIForm
{
    [SerializeField] private Text   _txtAppCount;
    [SerializeField] private Text   _txtStageTotal;
    [SerializeField] private Text   _txtSpeed;
    [SerializeField] private Text   _txtStage;
    [SerializeField] private Text   _txtProgress;
    [SerializeField] private Text   _txtYesterdayMCount;
    [SerializeField] private Text   _txtYoayMCount;
    [SerializeField] private Text   _txtApp2;
    [SerializeField] private Text   _txtNick;
    [SerializeField] private Text   _txtTodayCash;
    [SerializeField] private Text   _txtQdExtra;
    [SerializeField] private Text   _txtQdHighst;
    [SerializeField] private Text   _txtQdHighst_title;
    [SerializeField] private Image  _imgHead;
    [SerializeField] private Image  _imgUpgrade;
    [SerializeField] private Color  _canUpgradeColor = Color.white;
    [SerializeField] private GameObject _btnMore;
    [SerializeField] private GameObject _btnCashRecord;
    [SerializeField] private GameObject _btnInvite;
    [SerializeField] private GameObject _btnRule;
    [SerializeField] private GameObject _btnWH1;
    [SerializeField] private GameObject _btnWH2;
    [SerializeField] private GameObject _btnQdHelp;
    [SerializeField] private GameObject _btnUpgrade;
    [SerializeField] private GameObject _pnlAppList;
    [SerializeField] private GameObject _pnlRecord;
    [SerializeField] private GameObject _objMaster;
    [SerializeField] private GameObject _objMasterNull;
    [SerializeField] private InviteRulePops _popRules;
    [SerializeField] public  AppRecordDetailPnl DetailPanel;
    [SerializeField] private Image _imgSlider;
    /// <summary>
    /// Stage table in file order, without the final-stage row. RefreshView indexes it by _stage -
    /// 1, so it must not be empty when a response arrives.
    /// </summary>
    private                  List<ProfitModel> _lstModels = new List<ProfitModel>();

    private const string _cashFormat   = "{0} <size=20>元</size>";
    private       int    _m1Count;
    private       int    _m2Count;
    private       int    _todayCount;
    private       int    _todayM1Count;
    private       int    _todayM2Count;
    /// <summary>
    /// The money counters below, such as _stageEaring and _masterCash, arrive as integers in
    /// ten-thousandths of a yuan. RefreshView divides them by 10000 for display.
    /// </summary>
    private       int    _yesterdayMCount;
    /// <summary>
    /// 1-based stage from the server. Values above 10 unlock the channel upgrade.
    /// </summary>
    private       int    _stage;
    private       int    _stageEaring;
    private       int    _todayChannelCount;
    private       int    _totalChannelCount;
    private       bool   _isUpgradeChannel;
    private       string _masterNick;
    private       string _masterUrl;
    private       int    _masterCash;
    /// <summary>
    /// Server-supplied rule texts that the WH1 and WH2 popups show.
    /// </summary>
    private       string _ruleTotal;
    private       string _ruleCur;
    public override void Init()
    {
        // Listeners and the stage table are set up only once here, not on every Open, so
        // re-opening the form does not stack handlers or duplicate rows.
        base.Init();
        BindListener();
        InitDataModel();
    }

    private void InitDataModel()
    {
        var jsonData = Managers.AssetManager.Instance.GetCommonJsonByPath("profit");
        foreach (JsonData itemData in jsonData)
        {
            // The row whose Des is this label is left out, so it can never be chosen by
            // RefreshView's clamped index.
            if (itemData.TryGetString("Des", "") == "最终阶段")
                continue;
                ProfitModel pm = new ProfitModel();
                pm.Id = itemData.TryGetInt("Id", 0);
                pm.Desc = itemData.TryGetString("Des", "");
                pm.Target = itemData.TryGetInt("Target", 0);
                pm.Mutiple = itemData.TryGetFloat("Multiple", 0);
                pm.Diamond = itemData.TryGetInt("Diamond", 0);
            _lstModels.Add(pm);
            
            
        }
    }

    public override void Open()
    {
        base.Open();
        Dictionary<string, string> dictParam = new Dictionary<string, string>();
        dictParam.Add("uid", UserInfoModel.Instance.UserId);
        // Only this request refreshes the view. The next one is sent without a callback, so its
        // reply is ignored.
        NetworkUtils.SendHttpPostRequest("https://api.game.example/api/pupil/index", NetworkUtils.GetParamSrc(dictParam), RequestInfoCallback);
        NetworkUtils.SendHttpPostRequest("https://api.game.example/api/pupil/stageAdd", NetworkUtils.GetParamSrc(dictParam));
    }

    private void RequestInfoCallback(UnityWebRequest uwr)
    {
        string json = uwr.downloadHandler.text;
        // Every JSON null becomes an empty string before parsing, so the TryGet readers below find
        // a string rather than a null node. A missing teacher therefore arrives as "".
        json = json.Replace(":null", ":\"\"");

        JsonData data = null;
        JsonData master = null;
        JsonData respJson = JsonMapper.ToObject(json);

       
        // A failed validation or a missing node leaves data null. The view then keeps its previous
        // contents instead of showing zeros.
        try
        {
            if (NetworkUtils.ValidateResponse(ref respJson))
            {
                data = respJson["data"];
                master = data["teacher"];
            }
        }
        catch (Exception e)
        {
            LogUtils.Log(e.Message, true);
        }

        if (data != null)
        {
            _m1Count = data.TryGetInt("m1Count", 0);
            _todayCount = data.TryGetInt("todayCount", 0);
            _todayM1Count = data.TryGetInt("todayM1Count", 0);
            _todayM2Count = data.TryGetInt("todayM2Count", 0);
            // Stage fields use TryGetIntInFalse while the counters use TryGetInt. Both default to
            // 0.
            _stage        = data.TryGetIntInFalse("stage", 0);
            _stageEaring  = data.TryGetIntInFalse("stageEarning", 0);
            _ruleTotal    = data.TryGetString("stageAllContent", "");
            _ruleCur      = data.TryGetString("stageContent", "");
            _m2Count = data.TryGetInt("m2Count", 0);
            _todayChannelCount = data.TryGetInt("channelRevenueToday", 0);
            _totalChannelCount = data.TryGetInt("channelRevenue", 0);
            _isUpgradeChannel  = data.TryGetBool("isChannel");
            _yesterdayMCount = data.TryGetInt("yesterdayCount", 0);
            UserInfoModel.Instance.ShareTips = data.TryGetString("content", "");
            // The teacher node is non-null even when the server sent null, because it was
            // rewritten to "". The string check is what tells the two cases apart.
            if (master != null && !string.IsNullOrEmpty(data.TryGetString("teacher", "")))
            {
                _masterCash = master.TryGetInt("todayCount", 0);
                _masterNick = master.TryGetString("nickname", "");
                _masterUrl  = master.TryGetString("avatar", "");
                _objMaster.SetActive(true);
                _objMasterNull.SetActive(false);
            }
            else
            {
                _objMaster.SetActive(false);
                _objMasterNull.SetActive(true);
            }
            RefreshView();
        }
    }

    private void RefreshView()
    {
        // Clamping maps _stage 0 to row 0 and any stage past the table to the last row. For
        // example, stage 3 picks _lstModels[2].
        ProfitModel model = _lstModels[Math.Clamp(_stage - 1, 0, _lstModels.Count - 1)];

        _txtAppCount.text       = StringUtils.Format("徒弟数量 {0} 人", _m1Count + _m2Count);
        // Example: _stageEaring 12345 becomes 1.2345, which rounds to 1.23 and shows as "1.23 元".
        _txtStageTotal.text     = StringUtils.Format("{0}<size=20> 元</size>", Math.Round(_stageEaring / 10000F, 2));
        _txtSpeed.text          = StringUtils.Format("{0}<size=20> 元</size>", model.Target);
        _txtStage.text          = StringUtils.Format("{0}x{1}倍加速", model.Desc, model.Mutiple);
        // Example: _stageEaring 5000 and Diamond 20000 give 0.25, which fills a quarter of the bar
        // and shows as 25% in the text below.
        float progress = (float)_stageEaring / model.Diamond;
        _imgSlider.fillAmount = progress; //当前金额 /目标
        _txtProgress.text       = StringUtils.Format("已解锁{0}%，满足{1}元后将自动转入钱包", progress * 100, model.Target);
        _txtYesterdayMCount.text =
            StringUtils.Format("{0}<size=20> 元</size>", Math.Round(_todayCount / 10000F, 2));
        _txtYoayMCount.text = StringUtils.Format("{0}<size=20> 元</size>",
            Math.Round((_todayM1Count + _todayM2Count) / 10000F, 2));
        _txtApp2.text          = StringUtils.Format("{0}<size=20> 元</size>", Math.Round(_todayM2Count / 10000F, 2));
        _txtNick.text          = _masterNick;
        _txtTodayCash.text     = StringUtils.Format("{0}<size=20> 元</size>", Math.Round(_masterCash / 10000F, 2));
        _txtQdHighst.text      = StringUtils.Format("{0}<size=20> 元</size>", Math.Round(_totalChannelCount / 10000F, 2));
        _txtQdExtra.text       = StringUtils.Format("{0}<size=20> 元</size>", Math.Round(_todayChannelCount / 10000F, 2));
        // The title and amount switch meaning once the user is a channel: accumulated revenue
        // instead of the maximum claimable. The upgrade button is hidden at that point.
        _txtQdHighst_title.text = _isUpgradeChannel ? "累计渠道收益" : "升为渠道后最高领取";
        _btnUpgrade.SetActive(!_isUpgradeChannel);
        // The grey colour only signals that the stage threshold is not yet met. UpgradeClick
        // checks the same _stage > 10 rule on its own.
        _imgUpgrade.color = (_stage > 10 ? _canUpgradeColor : Color.gray);
        if (!string.IsNullOrEmpty(_masterUrl))
        {
            // The avatar is fetched asynchronously. SetUserHead swaps the sprite in when the
            // download coroutine delivers it.
            StartCoroutine(NetworkUtils.DownloadImage(_masterUrl, SetUserHead));
        }
    }

    private void SetUserHead(Sprite spr)
    {
        _imgHead.sprite = spr;
    }
    private void BindListener()
    {
        UGUIEventListener.Get(_btnMore, true).onClick       = MoreClick;
        UGUIEventListener.Get(_btnInvite, true).onClick     = InviteClick;
        UGUIEventListener.Get(_btnRule, true).onClick       = RuleClick;
        UGUIEventListener.Get(_btnWH1, true).onClick        = WH1Click;
        UGUIEventListener.Get(_btnWH2, true).onClick        = WH2Click;
        UGUIEventListener.Get(_btnQdHelp, true).onClick     = QdHelpClick;
        UGUIEventListener.Get(_btnCashRecord, true).onClick = RecordClick;
        // Unlike the other buttons, the upgrade button is registered without the second argument.
        UGUIEventListener.Get(_btnUpgrade).onClick          = UpgradeClick;
    }

    private void MoreClick(GameObject go)
    {
        _pnlAppList.SetActive(true);
    }

    /// <summary>
    /// Below stage 11 the click does not send a request. It explains the channel requirements
    /// through the help popup instead.
    /// </summary>
    private void UpgradeClick(GameObject go)
    {
        if (_stage > 10)
        {
            // The tip is shown before the request is sent, so it appears whatever the server
            // answers.
            TipsManager.Instance.OpenTips("已发出申请，请等待审批");
            NetworkUtils.SendHttpPostRequest("https://api.game.example/api/pupil/upgradeChannel", NetworkUtils.GetParamSrc("uid", UserInfoModel.Instance.UserId), UpgradeCall);
        }
        else
        {
            QdHelpClick(null);
        }
    }

    /// <summary>
    /// The reply is only validated. Its result is not used here, and parse exceptions are dropped
    /// without logging.
    /// </summary>
    private void UpgradeCall(UnityWebRequest uwr)
    {
        try
        {
            JsonData jsonData = JsonMapper.ToObject(uwr.downloadHandler.text);
            NetworkUtils.ValidateResponse(ref jsonData);
        }
        catch (Exception)
        {
            
        }
    }
    private void InviteClick(GameObject go)
    {
        UIManager.Instance.OpenUiForm<ShareUIs>();
    }

    private void RuleClick(GameObject go)
    {
        UIManager.Instance.OpenUiForm<InviteTipUIs>();
    }

    private void WH1Click(GameObject go)
    {
        _popRules.Open("当前阶段总收益", _ruleTotal);
    }

    private void QdHelpClick(GameObject go)
    {
        // Fixed channel-rights text. UpgradeClick also shows it for players who have not reached
        // the required stage.
        _popRules.Open("渠道收益", "完成师徒第十阶段收益目标后，联系平台可升级为渠道。\n" +
                                 "渠道权益：\n" +
                                "1.一次性获得累计的预估渠道收益。\n" +
                                "\n" +
                                "2.渠道徒子徒孙活跃收益全额分成。\n" +
                                "\n" +
                                "3.徒弟有鲸同喜收益全额分成。\n" +
                                "\n" +
                                "4.升为渠道后不再为师傅贡献分红。");
    }

    private void WH2Click(GameObject go)
    {
        _popRules.Open("阶段目标说明", _ruleCur);
    }

    private void RecordClick(GameObject go)
    {
        _pnlRecord.SetActive(true);
    }
}

/// <summary>
/// One row of the "profit" stage table. Target is the amount shown as the stage goal, Mutiple is
/// read from the "Multiple" key, and Diamond is the divisor for the progress bar.
/// </summary>
public class ProfitModel
{
    public int   Id;
    public string Desc;
    public int Target;
    public float Mutiple;
    public int Diamond;
    public float RealMuti;
}
