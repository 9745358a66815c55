/*
 * Personal center screen. Each open sends requests for a progress value, digital asset amounts and
 * user info, then draws profile, level and currency texts from cached UserInfoModel values; the
 * replies redraw them as they arrive. Buttons open other forms, show help popups through
 * JingyuIntro, or submit a new signature after local checks. Leaving for another form or closing
 * calls CloseExpAD and DisposeExpressIntAd first. CalcuAdViewRect converts the ad placeholder's
 * rectangle to screen coordinates so ShowAd can place the ad.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using UIGF;
using Managers;
using LitJson;
using UnityEngine.Networking;
using Utils;

public class PersonalCenterUIs : BaseUIForm
{
    [SerializeField]
    private Image _imgHead;//头像
    [SerializeField]
    private Text _txtNick;//昵称
    [SerializeField]
    private TextMeshProUGUI _txtNickpro;//昵称
    [SerializeField]
    private Text _txtLevel;//等级
    [SerializeField]
    private Text _txtDiamonds;
    [SerializeField]
    private Text _txtTodayDiamonds;//今日代币
    [SerializeField]
    private Text _txtFenhong;//分红
    [SerializeField]
    private Text _txtCashNumber;//提现次数
    [SerializeField]
    private Text _txtPrgress;//当日进度
    [SerializeField]
    private Text _txtHuoYue;//活跃收益
    [SerializeField]
    private Text _txtBouns;//额外收益
    [SerializeField]
    private Text _txtQdSy;//渠道收益
    [SerializeField]
    private InputField _ifSign;//个性签名
    [SerializeField]
    private RectTransform _traAd;//广告
    [SerializeField]
    private Image _imgProgress;
    [SerializeField]
    private GameObject _objFH;
    [SerializeField]
    private GameObject _btnTG;
    [SerializeField]
    private GameObject _btnCash;
    [SerializeField]
    private GameObject _btnBind;//绑定 
    [SerializeField]
    private GameObject _btnModifySign;//修改个性签名
    [SerializeField]
    private GameObject _btnEnterFH;//进入分红
    [SerializeField]
    private GameObject _btnPersonAsset;//查看资产
    [SerializeField]
    private GameObject _btnJXProblem;//查看帮助
    [SerializeField]
    private GameObject _btnQdProblem;//查看渠道帮助
    [SerializeField]
    private Text _txtBTC;//BTC
    [SerializeField]
    private Text _txtBNB;//BNB
    [SerializeField]
    private Text _txtBX;//BX
    [SerializeField] JingyuIntro _introPnl;
    [SerializeField] GameObject _digitInfo;
    /// <summary>
    /// Captured once in Init from the ad placeholder's parent. CalcuAdViewRect uses it to take the
    /// placeholder's local corners into world space.
    /// </summary>
    private Matrix4x4 _matrix = new Matrix4x4();
    private Camera _mainCamera;
    /// <summary>
    /// Both are filled by GetUserInfoCallback; InitDiamondsInfo displays _totalChannelCount.
    /// </summary>
    private int _todayChannelCount;
    private int _totalChannelCount;

    public override void Init()
    {
        base.Init();
        BindListener();
        // The matrix and camera must be set here before ShowAd or CalcuAdViewRect runs.
        _matrix = _traAd.parent.localToWorldMatrix;
        _mainCamera = Camera.main;
        // The dividend panel is hidden while the app is in check mode.
        if(UserInfoModel.IsInCheck)
        {
            _objFH.SetActive(false);
        }
    }

    public void ShowAd()
    {
        Rect rt = CalcuAdViewRect(_traAd);
        ADManager.Instance.SetAdRect((int)rt.x, (int)rt.y, (int)rt.width, (int)rt.height);
        ADManager.Instance.LoadAndShowExpressAd(ExpScene.Normal, (int)rt.width, (int)rt.height);
    }

    /// <summary>
    /// 打开个人中心界面
    /// </summary>
    public override void Open()
    {
        base.Open();
        // The three requests are independent and their replies can arrive in any order. Meanwhile
        // the calls below draw the cached values, which each callback then overwrites.
        NetworkUtils.SendHttpPostRequest(
            "https://api.fishgame.example/api/bonus/index",
            NetworkUtils.GetParamSrc("uid", UserInfoModel.Instance.UserId),
            BounsFishCallback);
        NetworkUtils.SendHttpPostRequest(
            "https://api.fishgame.example/api/digit/index",
            NetworkUtils.GetParamSrc("uid", UserInfoModel.Instance.UserId),
            MyAssetsCallback);
        InitPersonInfo();
        InitDiamondsInfo();
        InitAppPop();
        RequestUserInfo();
        // The digital asset panel shows only once the highest fish level is 20 or more.
        _digitInfo.SetActive(UserInfoModel.Instance.MaxFishLevel >= 20);
    }

    private void BounsFishCallback(UnityWebRequest uwr)
    {
        try
        {
            JsonData response = JsonMapper.ToObject(uwr.downloadHandler.text);
            if (NetworkUtils.ValidateResponse(ref response))
            {
                response = response["data"];
                // Stored on UserInfoModel so InitPersonInfo can show the last known value on the
                // next open. Example: 37.456 displays as 37.46 with a fill of 0.37456. On a failed
                // reply the old value is drawn again.
                UserInfoModel.Instance.FH_Progress = JsonExtension.TryGetFloat(response, "bonusProgress", 0f);
            }
        }
        catch (Exception ex)
        {
            LogUtils.LogError(ex.Message);
        }

        _txtPrgress.text = StringUtils.Format("已完成 {0}%", Math.Round(UserInfoModel.Instance.FH_Progress, 2));
        _imgProgress.fillAmount = UserInfoModel.Instance.FH_Progress / 100f;
    }

    private void MyAssetsCallback(UnityWebRequest uwr)
    {
        try
        {
            JsonData response = JsonMapper.ToObject(uwr.downloadHandler.text);
            if (NetworkUtils.ValidateResponse(ref response))
            {
                response = response["data"];
                // Each entry's digit_id is cast to DigitType. Ids other than BX, BTC and BNB are
                // ignored, and a type absent from the list leaves its text unchanged.
                foreach (JsonData data in response["lists"])
                {
                    DigitType digitType = (DigitType)JsonExtension.TryGetInt(data, "digit_id", 0);
                    string amount = JsonExtension.TryGetString(data, "amount", "");
                    if (digitType == DigitType.BX)
                    {
                        _txtBX.text = amount;
                    }
                    else if (digitType == DigitType.BTC)
                    {
                        _txtBTC.text = amount;
                    }
                    else if (digitType == DigitType.BNB)
                    {
                        _txtBNB.text = amount;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            LogUtils.LogError(ex.Message);
        }
    }

    /// <summary>
    /// 请求玩家信息
    /// </summary>
    private void RequestUserInfo()
    {
        var parDic = new System.Collections.Generic.Dictionary<string, string>();
        parDic.Add("uid", UserInfoModel.Instance.UserId);
        parDic.Add("version", ConstantUtils.Version);
        parDic.Add("device", ChannelUtils.GetPlatformString());

        WWWForm param = NetworkUtils.GetParamSrc(parDic);
        NetworkUtils.SendHttpPostRequest(
            "https://api.fishgame.example/api/user/getUserInfo",
            param,
            GetUserInfoCallback);
    }

    /// <summary>
    /// 玩家信息回调
    /// </summary>
    private void GetUserInfoCallback(UnityWebRequest uwr)
    {
        JsonData response = JsonMapper.ToObject(uwr.downloadHandler.text);
        if (NetworkUtils.ValidateResponse(ref response))
        {
            response = response["data"];
            //diamonds
            UserInfoModel.Instance.TodayDiamonds = JsonExtension.TryGetIntInFalse(response, "todayDiamond", 0);
            // These two are read as floats and truncated toward zero, so 12.9 becomes 12.
            UserInfoModel.Instance.TotalDiamonds = (int)JsonExtension.TryGetFloat(response, "allDiamond", 0f);
            UserInfoModel.Instance.TotalCashDivide = (int)JsonExtension.TryGetFloat(response, "diamond_division", 0f);
            UserInfoModel.Instance.CurDiamonds = JsonExtension.TryGetIntInFalse(response, "diamond", 0);
            UserInfoModel.Instance.IsBxUser = JsonExtension.TryGetBool(response, "isBiXiang");
            _todayChannelCount = JsonExtension.TryGetInt(response, "channelRevenueToday", 0);
            _totalChannelCount = JsonExtension.TryGetInt(response, "channelRevenue", 0);

            // Redraws the currency texts, including the channel total just stored, then passes the
            // current diamond count to RefreshDiamonds.
            InitDiamondsInfo();
            UserInfoModel.Instance.RefreshDiamonds(JsonExtension.TryGetIntInFalse(response, "diamond", 0));
        }
    }

    private void InitAppPop()
    {
        // Sets IsShowApprentice on the first open; after that the flag stays true.
        if (!PlayDataManager.IsShowApprentice)//应用推广
        {
            PlayDataManager.IsShowApprentice = true;
        }
    }

    private void BindListener()
    {
        UGUIEventListener.Get(_btnTG).onClick = TGClick;
        UGUIEventListener.Get(_btnCash).onClick = CashClick;
        UGUIEventListener.Get(_btnBind).onClick = BindClick;
        UGUIEventListener.Get(_btnModifySign).onClick = ModifySignClick;
        UGUIEventListener.Get(_btnEnterFH).onClick = (go) =>
        {
            UIManager.Instance.OpenUiForm<FHFishUIs>();
        };
        UGUIEventListener.Get(_btnJXProblem).onClick = ProblemClick;
        UGUIEventListener.Get(_btnQdProblem).onClick = QdProblemClick;
        UGUIEventListener.Get(_btnPersonAsset).onClick = PersonClick;
        // The cash button is hidden while the app is in check mode.
        _btnCash.SetActive(!UserInfoModel.IsInCheck);
    }

    private void ProblemClick(GameObject go)
    {
        _introPnl.Open("有鲸同喜", "您的徒弟或徒孙获得永久分红鲸，您可以获得部分永久分红鲸收益：\n1、徒弟获得永久分红鲸：10 % 收益\n2、徒孙获得永久分红鲸：5 % 收益\n\n举个栗子：\n您的徒弟有10条永久分红鲸，您每天坐享1条永久分红鲸收益。");
    }

    private void QdProblemClick(GameObject go)
    {
        _introPnl.Open("渠道收益", "完成师徒第十阶段收益目标后，联系平台可升级为渠道。\n渠道权益：\n1、一次性获得累计的预估渠道收益。\n2、渠道徒子徒孙活跃收益全额分成。\n3、徒弟有鲸同喜收益全额分成。\n4、升为渠道后不再为师傅贡献分红。");
    }

    private void PersonClick(GameObject go)
    {
        UIManager.Instance.OpenUiForm<PersonAssetUIs>();
    }

    /// <summary>
    /// 初始化玩家及等级信息
    /// </summary>
    private void InitPersonInfo()
    {
        //头像昵称
        UserInfoModel info = UserInfoModel.Instance;
        Debug.LogError(info.HeadUrl);
        // A cached sprite is reused. Otherwise the head image is downloaded, and SetUserHead
        // stores it on UserInfoModel so later opens skip the download.
        if (info.UserHeadSpr != null)
        {
            SetUserHead(info.UserHeadSpr);
        }
        else if (!string.IsNullOrEmpty(info.HeadUrl) && info.UserHeadSpr == null)
        {
            StartCoroutine(NetworkUtils.DownloadImage(info.HeadUrl, SetUserHead));
        }

        _txtNickpro.text = info.UserNick;

        //等级信息
        UserLevelModel modelLevel = GameMainManager.Instance.GetCurUserLevelModel();
        _txtLevel.text = StringUtils.Format("Lv.{0}  {1}", modelLevel.Level, modelLevel.PoolName);
        // An empty signature is replaced by a fixed placeholder text in the input field.
        _ifSign.text = string.IsNullOrEmpty(info.UserSign) ? "场主很懒，什么都没有留下" : info.UserSign;
        _txtPrgress.text = StringUtils.Format("已完成 {0}%", UserInfoModel.Instance.FH_Progress);
        _imgProgress.fillAmount = UserInfoModel.Instance.FH_Progress / 100f;

    }

    /// <summary>
    /// 初始化代币信息
    /// </summary>
    private void InitDiamondsInfo()
    {
        //玩家代币相关
        UserInfoModel info = UserInfoModel.Instance;
        // Each count is divided by 10000 and rounded to two places: 12345 gives 1.2345, shown as
        // 1.23. _txtHuoYue uses TotalDiamonds minus TotalCashDivide, so 50000 and 20000 show 3.
        _txtDiamonds.text = StringUtils.Format("{0} = <color=#E03434>{1} 元</color>", info.CurDiamonds, Math.Round(info.CurDiamonds / 10000d, 2));
        _txtTodayDiamonds.text = StringUtils.Format("{0} = <color=#E03434>{1} 元</color>", info.TodayDiamonds, Math.Round(info.TodayDiamonds / 10000d, 2));
        _txtFenhong.text = StringUtils.Format("<color=#E03434>{0} 元</color>", Math.Round(info.TotalCashDivide / 10000d, 2));
        _txtHuoYue.text = StringUtils.Format("<color=#E03434>{0} 元</color>", Math.Round((info.TotalDiamonds - info.TotalCashDivide) / 10000d, 2));
        _txtBouns.text = StringUtils.Format("<color=#E03434>{0} 元</color>", 0);
        _txtQdSy.text = StringUtils.Format("预计 <color=#E03434>{0} 元</color>", Math.Round(_totalChannelCount / 10000d, 2));
    }

    private void SetUserHead(Sprite spr)
    {
        UserInfoModel.Instance.UserHeadSpr = spr;
        _imgHead.sprite = spr;
    }

    /// <summary>
    /// 推广点击
    /// </summary>
    private void TGClick(GameObject go)
    {
        // The ads are closed and disposed before another form opens, as in CashClick, BindClick
        // and Close.
        ADManager.Instance.CloseExpAD();
        CJAdManager.Instance.DisposeExpressIntAd();
        UIManager.Instance.OpenUiForm<ShareUIs>();
    }

    /// <summary>
    /// 提现点击
    /// </summary>
    private void CashClick(GameObject go)
    {
        ADManager.Instance.CloseExpAD();
        CJAdManager.Instance.DisposeExpressIntAd();
        UIManager.Instance.OpenUiForm<CashUIs>();
    }

    /// <summary>
    /// 绑定提现
    /// </summary>
    private void BindClick(GameObject go)
    {
        ADManager.Instance.CloseExpAD();
        CJAdManager.Instance.DisposeExpressIntAd();
        UIManager.Instance.OpenUiForm<SetupUIs>();
    }

    /// <summary>
    /// 修改当前个性签名
    /// </summary>
    private void ModifySignClick(GameObject go)
    {
        string sign = _ifSign.text;
        // Rejects text longer than 40 characters by C# string length, then text that IsIlligal
        // flags. Only text that passes both checks is sent.
        if (sign.Length > 40)
        {
            TipsManager.Instance.OpenTips("宣言过长，最多支持20个汉字，请修改");
            return;
        }
        if (StringUtils.IsIlligal(sign))
        {
            TipsManager.Instance.OpenTips("您输入内容有屏蔽字符，请重新编辑");
            return;
        }
        var parDic = new System.Collections.Generic.Dictionary<string, string>();
        parDic.Add("uid", UserInfoModel.Instance.UserId);
        parDic.Add("signature", sign);

        NetworkUtils.SendHttpPostRequest(
        "https://api.fishgame.example/api/user/signature",
                NetworkUtils.GetParamSrc(parDic),
            ModifySignCallback);
    }

    private void ModifySignCallback(UnityWebRequest uwr)
    {
        string responseStr = uwr.downloadHandler.text;
        try
        {
            JsonData response = JsonMapper.ToObject(responseStr);
            if (NetworkUtils.ValidateResponse(ref response))
            {
                TipsManager.Instance.OpenTips("修改成功！");
                // The cached signature is read from the input field when the reply arrives, not
                // when the request was sent.
                UserInfoModel.Instance.UserSign = _ifSign.text;
            }
        }
        catch (Exception ex)
        {
            LogUtils.LogError(ex.Message);
        }
    }

    public override void Close()
    {
        // Leaving this screen also closes and disposes both ads.
        base.Close();
        ADManager.Instance.CloseExpAD();
        CJAdManager.Instance.DisposeExpressIntAd();
    }

    public Rect CalcuAdViewRect(RectTransform rect)
    {
        // Corners are taken from localPosition plus or minus half the rect size, so localPosition
        // is treated as the rectangle's centre.
        Vector2 startPoint = new Vector2(rect.localPosition.x - rect.rect.width / 2, rect.localPosition.y - rect.rect.height * 0.5f);
        Vector2 endPoint = new Vector2(rect.localPosition.x + rect.rect.width / 2, rect.localPosition.y + rect.rect.height / 2);

        // The parent matrix takes the corners to world space; the main camera then maps them to
        // screen pixels with the origin at the bottom-left.
        startPoint = _mainCamera.WorldToScreenPoint(_matrix.MultiplyPoint(startPoint));
        endPoint = _mainCamera.WorldToScreenPoint(_matrix.MultiplyPoint(endPoint));

        // Y values are flipped against Screen.height to a top-left origin. Example: on a
        // 1920-pixel-high screen, a top edge at y 1500 becomes 420.
        return new Rect(
                (int)startPoint.x,
                (int)(Screen.height - endPoint.y),
                (int)endPoint.x,
                (int)(Screen.height - startPoint.y));
    }
}
