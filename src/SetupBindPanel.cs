/*
 * Shows which accounts the user has bound and lets the player bind a phone, Wx or QQ account. The
 * view refreshes on Awake and whenever UserInfoModel raises RefreshAccount, and that subscription
 * is dropped in OnDestroy. Wx and QQ binding go through a ThirdPartySdkManager login and then a
 * server POST. The ids from the login are kept in fields until the reply, and only a validated
 * reply writes them into UserInfoModel.
 */
using System.Collections.Generic;
using LitJson;
using UIGF;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Utils;

public class SetupBindPanel : MonoBehaviour
{
    [SerializeField] private Text _txtPhone;
    [SerializeField] private Text _txtWx;
    [SerializeField] private Text _txtQQ;
    [SerializeField] private GameObject _btnPhone;
    [SerializeField] private GameObject _btnWx;
    [SerializeField] private GameObject _btnQQ;
    [SerializeField] private GameObject _btnClose;


    /// <summary>
    /// Ids from the latest login, held until the bind reply arrives; a newer login overwrites them.
    /// </summary>
    private string _wxId;
    private string _wxUid;
    private string _qqId;
    public void Awake()
    {
        BindListener();
        Init();
    }

    private void BindListener()
    {
        UGUIEventListener.Get(_btnClose, isPointClick: true).onClick = CloseClick;
        UGUIEventListener.Get(_btnPhone, isPointClick: true).onClick = BindPhoneClick;
        UGUIEventListener.Get(_btnWx, isPointClick: true).onClick = BindWxClick;
        UGUIEventListener.Get(_btnQQ, isPointClick: true).onClick = BindQQClick;
    }

    private void Init()
    {
        // Subscribed here and removed in OnDestroy, so the model does not call a destroyed panel.
        UserInfoModel.Instance.RefreshAccount += RefreshView;
        RefreshView();
    }

    #region Refresh

    /// <summary>
    /// For each account, a non-empty id shows its text and hides its bind button, and an empty one
    /// does the reverse.
    /// </summary>
    public void RefreshView()
    {
        UserInfoModel model = UserInfoModel.Instance;
        _txtPhone.gameObject.SetActive(!string.IsNullOrEmpty(model.Phone));
        _txtWx.gameObject.SetActive(!string.IsNullOrEmpty(model.WXID));
        _txtQQ.gameObject.SetActive(!string.IsNullOrEmpty(model.QQID));
        _btnPhone.SetActive(string.IsNullOrEmpty(model.Phone));
        _btnQQ.SetActive(string.IsNullOrEmpty(model.QQID));
        _btnWx.SetActive(string.IsNullOrEmpty(model.WXID));

        if (UserInfoModel.IsInCheck)
        {
            // While IsInCheck is true, the whole Wx and QQ rows (the buttons' parents) are hidden
            // whatever the bind state.
            _btnQQ.transform.parent.gameObject.SetActive(false);
            _btnWx.transform.parent.gameObject.SetActive(false);
        }
    }

    #endregion

    #region Button

    private void CloseClick(GameObject go)
    {
        gameObject.SetActive(false);
    }
    
    private void BindPhoneClick(GameObject go)
    {
        // Phone binding is done in BindPhoneUIs; this panel updates only through RefreshAccount or
        // a later RefreshView.
        UIManager.Instance.OpenUiForm<BindPhoneUIs>().SetProperties(BindPhoneUIs.WayBind);
    }
    
    private void BindWxClick(GameObject go)
    {
        ThirdPartySdkManager.Instance.WechatLogin(WXLoginCallback);
    }

    #region Bind
    /// <summary>
    /// A login reply without an openid sends nothing; otherwise the ids are stored for
    /// WXBindCallback and the profile is posted with the user's uid.
    /// </summary>
    private void WXLoginCallback(string json)
    {
        JsonData jsonData = JsonMapper.ToObject(json);
        if (jsonData != null)
        {
            string openid = jsonData.TryGetString("openid", "");
            string nickname = jsonData.TryGetString("nickname", "");
            string headimgurl = jsonData.TryGetString("headimgurl", "");
            string unionid = jsonData.TryGetString("unionid", "");

            if (!string.IsNullOrEmpty(openid))
            {
                _wxId = openid;
                _wxUid = unionid;
                Dictionary<string, string> args = new Dictionary<string, string>()
                {
                    {"uid", UserInfoModel.Instance.UserId},
                    {"openid", openid},
                    {"wx_nickname", nickname},
                    {"avatar", headimgurl},
                    {"wx_unionid", unionid}
                };
                var paramSrc = NetworkUtils.GetParamSrc(args);
                MiscUtils.LogDictionary(args);
                NetworkUtils.SendHttpPostRequest("https://game-api.example/api/user/wechat", paramSrc, WXBindCallback, true);
            }
        }
    }

    /// <summary>
    /// The view is refreshed even after a failed reply, which leaves the bind button in place.
    /// </summary>
    private void WXBindCallback(UnityEngine.Networking.UnityWebRequest uwr)
    {
        JsonData jsonOb = JsonMapper.ToObject(uwr.downloadHandler.text);
        if (NetworkUtils.ValidateResponse(ref jsonOb))
        {
            UserInfoModel.Instance.WXID = _wxId;
            UserInfoModel.Instance.WX_unionid = _wxUid;
        }
        
        RefreshView();
    }

    private void BindQQClick(GameObject go)
    {
        ThirdPartySdkManager.Instance.QQLogin(QQLoginCallback);
    }

    private void QQLoginCallback(string json)
    {
        JsonData jsonData = JsonMapper.ToObject(json);
        // Reads openid, falling back to openId when the first key is missing or empty.
        string openid = jsonData.TryGetString("openid", "");
        if (string.IsNullOrEmpty(openid))
        {
            openid = jsonData.TryGetString("openId", "");
        }

        string nickname = jsonData.TryGetString("nickname", "");
        string headimgurl = jsonData.TryGetString("figureurl_qq_1", "");
        _qqId = openid;
        if (!string.IsNullOrEmpty(openid))
        {
            _wxId = openid;
            Dictionary<string, string> args = new Dictionary<string, string>()
            {
                {"uid", UserInfoModel.Instance.UserId},
                {"openid", openid},
                {"qq_nickname", nickname},
                {"avatar", headimgurl},
            };
            var paramSrc = NetworkUtils.GetParamSrc(args);
            MiscUtils.LogDictionary(args);
            NetworkUtils.SendHttpPostRequest("https://game-api.example/api/user/qq", paramSrc, QQBindCallback, true);
        }
    }

    /// <summary>
    /// Same pattern as WXBindCallback: only a validated reply stores the QQ id.
    /// </summary>
    private void QQBindCallback(UnityEngine.Networking.UnityWebRequest uwr)
    {
        JsonData jsonOb = JsonMapper.ToObject(uwr.downloadHandler.text);
        if (NetworkUtils.ValidateResponse(ref jsonOb))
        {
            UserInfoModel.Instance.QQID = _qqId;
        }

        RefreshView();
    }

    #endregion

    #endregion

    public void Open()
    {
        gameObject.SetActive(true);
    }

    private void OnDestroy()
    {
        UserInfoModel.Instance.RefreshAccount -= RefreshView;
    }
}
