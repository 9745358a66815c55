/*
 * Withdrawal screen. Init binds the WeChat, Alipay and record buttons and adds CashRef to the
 * static RefreshCashMethod delegate so other code can trigger a reload. Open and CashRef both
 * fetch the withdrawal index. Its callback stores the balance, daily limit and per-tier flags,
 * builds one CashItem per tier on the first successful response only, selects tier index 2 and
 * refreshes the texts. Either withdrawal channel first requires a bound phone and then a bound
 * account. It posts the selected tier's ServerCash and, after a validated reply, deducts that
 * tier's Diamond value from the user.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UIGF;
using Utils;
using LitJson;
using UnityEngine.Networking;

public class CashUIs : BaseUIForm
{
    [SerializeField]
    private GameObject _btnWechat;

    [SerializeField]
    private GameObject _btnAlipay;

    [SerializeField]
    private GameObject _btnRecord;

    [SerializeField]
    private RectTransform _traContent;

    [SerializeField]
    private Text _txtCashNumber;

    [SerializeField]
    private Text _txtTimes;

    [SerializeField]
    private Text _txtCond;

    [SerializeField]
    private Text _txtCommission;

    [SerializeField]
    private CashItem _prefItem;

    [SerializeField]
    private CashRecordPanel _panelRecord;

    [SerializeField]
    private CashAlipayPanel _panelAlipay;


    private List<CashItem> _lstAllItems = new List<CashItem>();

    private const string _formatCondition = "提现此档位需要连续签到{0}天（当前{1}天）";

    private const string _formatCommission = "注：每档首次提现不收手续费，后续每笔手续费{0}";

    private const string _formatLimit = "今日已提现次数：{0}/{1}";

    /// <summary>
    /// Daily counters shown as "used/limit". The server's boolean today flag is mapped to 0 or 1,
    /// so the used count shown is never more than 1.
    /// </summary>
    private int TodayCashTimes = 0;

    private int MaxDayCashTimes = 1;

    private float CanCash = 0.0f;

    /// <summary>
    /// Index into _lstAllItems of the selected tier. It starts at 2 and only CashItemClick changes
    /// it, and only when the target tier exists and is not limited.
    /// </summary>
    private int _seleIndex = 2;

    /// <summary>
    /// Per-tier flags from the new_1, new_2 and new_3 fields. RefreshView passes them to SetLimit
    /// for the tiers worth 1, 2 and 0.3 respectively.
    /// </summary>
    private bool _isCash1 = false;

    private bool _isCash2 = false;

    private bool _isCash3 = false;

    private JsonData _cashJd;

    /// <summary>
    /// WeChat ids held between the login callback and the bind callback. They are copied to
    /// UserInfoModel only once the bind reply is validated.
    /// </summary>
    private string _wxId;

    private string _wxUid;

    public override void Init()
    {
        base.Init();
        BindListener();        
        LoadCashItem();
        // The delegate is static, so OnDestroy sets it to null to drop this instance's handler.
        RefreshCashMethod += CashRef;
    }

    public delegate void CashRefreshDel();

    public static CashRefreshDel RefreshCashMethod;

    private void CashRef()
    {
        NetworkUtils.SendHttpPostRequest("https://game-api.example/api/withdraws/index", NetworkUtils.GetParamSrc("uid", UserInfoModel.Instance.UserId), CashIndexCallback);
    }

    public override void Open()
    {
        base.Open();
        NetworkUtils.SendHttpPostRequest("https://game-api.example/api/withdraws/index", NetworkUtils.GetParamSrc("uid", UserInfoModel.Instance.UserId), CashIndexCallback);
    }

    private void CashIndexCallback(UnityWebRequest uwr)
    {
        string text = uwr.downloadHandler.text;
        try
        {
            JsonData jd = JsonMapper.ToObject(text);
            if (NetworkUtils.ValidateResponse(ref jd))
            {
                jd = jd["data"];
                CanCash = jd.TryGetFloat("canCash");
                MaxDayCashTimes = jd.TryGetInt("upper");
                TodayCashTimes = jd.TryGetBool("today") ? 1 : 0;
                _isCash1 = jd.TryGetBool("new_1");
                _isCash2 = jd.TryGetBool("new_2");
                _isCash3 = jd.TryGetBool("new_3");
                _cashJd = jd["cashes"];
                int index = 0;
                // Items are built only once. Later index responses update the balance and flags
                // but keep the existing tier list and its click bindings.
                if (_lstAllItems.Count <= 0)
                {
                    foreach (JsonData itemJd in _cashJd)
                    {
                        CashModel model = new CashModel();
                        model.Id = 1;
                        model.Gift = itemJd.TryGetInt("coupon");
                        // The shown cash includes the coupon, at 10000 diamonds per unit. For
                        // example, price 0.2 with coupon 1 gives Cash 1.2 and Diamond 12000.
                        model.Cash = itemJd.TryGetFloat("price") + model.Gift;
                        model.Diamond = (int)(model.Cash * 10000);
                        model.NewComer = itemJd.TryGetInt("isNew");
                        model.Days = itemJd.TryGetInt("login");
                        model.Commission = itemJd.TryGetString("charge");
                        // The loop counter is copied into a fresh local so each click lambda
                        // captures its own tier index rather than the shared counter.
                        int itemIndex = index;
                        CashItem item = Instantiate(_prefItem, _traContent);
                        item.Init(model);
                        UGUIEventListener.Get(item.gameObject).onClick = (GameObject go) => { CashItemClick(itemIndex); };
                        _lstAllItems.Add(item);

                        index += 1;
                    }
                }

                UserInfoModel.Instance.AliAccount = jd.TryGetString("ali_account");
            }
            
        }
        catch (System.Exception e)
        {
            LogUtils.LogError(e.Message);
        }

        // This runs even when the request or parsing failed, so tier 2 is reselected after every
        // index response. It returns early when fewer than three items exist.
        CashItemClick(2);

        RefreshView();
    }

    private void BindListener()
    {
        UGUIEventListener.Get(_btnWechat).onClick = WechatClick;
        UGUIEventListener.Get(_btnAlipay).onClick = AlipayClick;
        UGUIEventListener.Get(_btnRecord).onClick = RecordClick;
    }

    /// <summary>
    /// 刷新页面
    /// </summary>
    private void RefreshView()
    {
        _txtCashNumber.text = StringUtils.Format("{0}元", CanCash);
        _txtTimes.text = StringUtils.Format(_formatLimit, TodayCashTimes, MaxDayCashTimes);
        foreach (var item in _lstAllItems)
        {
            // Tiers are matched to flags by cash value within 0.01, not by position. Tiers with
            // other values keep whatever limit state they already had.
            if (System.Math.Abs(item.Cash - 1) <= 0.01f)
            {
                item.SetLimit(_isCash1);
            }
            else if (System.Math.Abs(item.Cash - 2) <= 0.01f)
            {
                item.SetLimit(_isCash2);
            }
            else if(System.Math.Abs(item.Cash - 0.3f) <= 0.01f)
            {
                item.SetLimit(_isCash3);
            }
        }
    }

    private void WechatClick(GameObject go)
    {
        UserInfoModel info = UserInfoModel.Instance;
        // The checks run in order. With no phone, phone binding opens. With missing WeChat ids,
        // WeChat login starts. Only with both does the withdrawal request go out on channel 1.
        if (string.IsNullOrEmpty(info.Phone))
        {
            UIManager.Instance.OpenUiForm<BindPhoneUIs>().SetTips(LoginMethod.Phone);
        }
        else if (string.IsNullOrEmpty(info.WXID) || string.IsNullOrEmpty(info.WX_unionid))
        {
            ThirdPartySdkManager.Instance.WechatLogin(WXLoginCallback);
        }
        else
        {
            if (System.Math.Abs(_lstAllItems[_seleIndex].Cash - 0.3f) < 0.1f)
            {
                // An analytics event is sent only when the selected tier is worth about 0.3,
                // before the request is posted.
                ThirdPartySdkManager.Instance.UmengCollect(Anlytics.Withdrawal_03);
            }
            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add("uid", UserInfoModel.Instance.UserId);
            param.Add("channel", "1");
            param.Add("amount", _lstAllItems[_seleIndex].ServerCash.ToString());
            NetworkUtils.SendHttpPostRequest("https://game-api.example/api/withdraws/confirm", NetworkUtils.GetParamSrc(param), CashRequestCallback);
        }
    }

    /// <summary>
    /// 微信登录回调
    /// </summary>
    /// <param name="json"></param>
    private void WXLoginCallback(string json)
    {
        JsonData jd = JsonMapper.ToObject(json);
        if (jd != null)
        {
            string openId = jd.TryGetString("openid");
            string nickname = jd.TryGetString("nickname");
            string headUrl = jd.TryGetString("headimgurl");
            string unionId = jd.TryGetString("unionid");
            
            // Only a login result carrying an openid triggers the bind request; otherwise the
            // callback does nothing.
            if (!string.IsNullOrEmpty(openId))
            {
                _wxId = openId;
                _wxUid = unionId;

                Dictionary<string, string> param = new Dictionary<string, string>();
                param.Add("uid", UserInfoModel.Instance.UserId);
                param.Add("openid", openId);
                param.Add("wx_nickname", nickname);
                param.Add("avatar", headUrl);
                param.Add("wx_unionid", unionId);
                WWWForm src = NetworkUtils.GetParamSrc(param);
                MiscUtils.LogDictionary(param);
                NetworkUtils.SendHttpPostRequest("https://game-api.example/api/user/wechat", src, WXBindCallback);
            }
        }
    }

    /// <summary>
    /// 绑定微信回调
    /// </summary>
    /// <param name="uwr"></param>
    private void WXBindCallback(UnityWebRequest uwr)
    {
        JsonData jd = JsonMapper.ToObject(uwr.downloadHandler.text);
        if (NetworkUtils.ValidateResponse(ref jd))
        {
            UserInfoModel.Instance.WXID = _wxId;
            UserInfoModel.Instance.WX_unionid = _wxUid;
            TipsManager.Instance.OpenTips("微信绑定成功，点击提现");
        }
        // The view is refreshed whether or not the bind succeeded. The user then presses the
        // WeChat button again to withdraw.
        RefreshView();
    }
    private void AlipayClick(GameObject go)
    {
        UserInfoModel info = UserInfoModel.Instance;
        if (string.IsNullOrEmpty(info.Phone))
        {
            UIManager.Instance.OpenUiForm<BindPhoneUIs>().SetTips(LoginMethod.Phone);
        }
        else if (string.IsNullOrEmpty(info.AliAccount))
        {
            // With no Alipay account, the Alipay panel receives the selected tier's server amount
            // and diamond cost. Once an account is known, the request goes straight out on channel
            // 2.
            _panelAlipay.OpenAlipayCash(_lstAllItems[_seleIndex].ServerCash, _lstAllItems[_seleIndex].Diamond);
        }
        else
        {
            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add("uid", UserInfoModel.Instance.UserId);
            param.Add("channel", "2");
            param.Add("amount", _lstAllItems[_seleIndex].ServerCash.ToString());
            NetworkUtils.SendHttpPostRequest("https://game-api.example/api/withdraws/confirm", NetworkUtils.GetParamSrc(param), CashRequestCallback);
        }
    }

    private void CashRequestCallback(UnityWebRequest uwr)
    {
        string text = uwr.downloadHandler.text;
        try
        {
            JsonData jd = JsonMapper.ToObject(text);
            
            if (NetworkUtils.ValidateResponse(ref jd))
            {
                TipsManager.Instance.OpenTips(jd.TryGetString("message"));
                // The local diamond balance is reduced by the selected tier's Diamond value only
                // after the server validates the withdrawal, and the server's message is shown as
                // a tip.
                UserInfoModel.Instance.AddDiamonds(-_lstAllItems[_seleIndex].Diamond);
            }
            
        }
        catch (System.Exception e)
        {
            LogUtils.LogError(e.Message);
        }
    }

    private void RecordClick(GameObject go)
    {
        _panelRecord.Open();
    }

    private void LoadCashItem()
    {
    }

    /// <summary>
    /// 提现条目点击
    /// </summary>
    /// <param name="index"></param>
    private void CashItemClick(int index)
    {
        // Out-of-range or limited tiers are ignored, which leaves the previous selection and the
        // condition and commission texts unchanged.
        if (index >= _lstAllItems.Count || (index >= 0 && _lstAllItems[index].Limit))
        {
            return;
        }
        _seleIndex = index;
        for (int i = 0, l = _lstAllItems.Count; i < l; i++)
        {
            if (i == index)
            {
                _lstAllItems[i].MainClick();
            }
            else
            {
                _lstAllItems[i].Deselect();
            }
        }
        // The condition line shows only for tiers that need consecutive sign-in days; for example,
        // 7 required with 3 current fills both numbers. The commission note hides when the charge
        // is empty or "0%".
        _txtCond.gameObject.SetActive(_lstAllItems[index].CondDays > 0);
        _txtCond.text = StringUtils.Format(_formatCondition, _lstAllItems[index].CondDays, UserInfoModel.Instance.LoginSequenceDays);
        _txtCommission.gameObject.SetActive(!string.IsNullOrEmpty(_lstAllItems[index].Commission) && _lstAllItems[index].Commission != "0%");
        _txtCommission.text = StringUtils.Format(_formatCommission, _lstAllItems[index].Commission);
    }

    void OnDestroy()
    {
        RefreshCashMethod = null;
    }
}
