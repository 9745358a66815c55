/*
 * Invite list panel with three tabs (types 1, 2 and 0). Activation requests the current page for
 * the current type, scrolling calls SendGetOnePage for more, and RequestInfoCallback turns each
 * returned entry into an AppItemss row. Switching tabs through SetPanelOpen highlights the chosen
 * tab, clears the rows, resets paging and requests page 1 of the new type. _curType and
 * _curPageNum are shared by every request path, and the callback undoes the page increment when a
 * page is empty or fails.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UIGF;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Utils;

public class InviteAppPnls : MonoBehaviour
{
    [SerializeField] private GameObject _btnApp1;
    [SerializeField] private GameObject _btnApp2;
    [SerializeField] private GameObject _btnApp_Un;
    [SerializeField] private Text _txtApp1;
    [SerializeField] private Text _txtApp2;
    [SerializeField] private Text _txtApp3;

    [SerializeField] private GameObject _btnClose;
    [SerializeField] private GameObject _objNull;

    [SerializeField] private ScrollRectPaged _pageRect1;
    [SerializeField] private RectTransform _traContent1;
    [SerializeField] private GameObject _pnlApp1;
    [SerializeField] private GameObject _pnlApp2;
    [SerializeField] private GameObject _pnlApp_un;

    [SerializeField] private AppItemss _prefItem;

    Color _colorNormal = new Color(132 / 255f, 132 / 255f, 132 / 255f);

    List<AppItemss> _lstItem = new List<AppItemss>();
    /// <summary>
    /// Selected tab type sent as "type"; it starts at 1 and is not reset by OnDisable, so reopening
    /// the panel requests the last chosen type.
    /// </summary>
    int _curType = 1;
    /// <summary>
    /// Next page to request: incremented on every send and decremented on an empty or failed reply.
    /// </summary>
    int _curPageNum = 1;


    private void Awake()
    {
        UGUIEventListener.Get(_btnApp1).onClick = App1Click;
        UGUIEventListener.Get(_btnApp2).onClick = App2Click;
        UGUIEventListener.Get(_btnApp_Un).onClick = AppUnClick;
        UGUIEventListener.Get(_btnClose, true).onClick = (a) =>
        {
            gameObject.SetActive(false);
        };
        _pageRect1.SetActions(SendGetOnePage, null);
        
    }

    /// <summary>
    /// OnDisable has reset the page to 1, so activation loads page 1 of _curType and leaves the
    /// counter at 2.
    /// </summary>
    private void OnEnable()
    {
        var data = new Dictionary<string, string>();
        data.Add("uid", UserInfoModel.Instance.UserId);
        data.Add("type", _curType.ToString());
        data.Add("page", _curPageNum.ToString());
        NetworkUtils.SendHttpPostRequest("https://service.example/api/pupil/inviteLists", NetworkUtils.GetParamSrc(data), RequestInfoCallback, true, null, 20);
        _curPageNum++;
    }

    private void OnDisable()
    {
        _lstItem.Clear();
        _traContent1.DestroyChildren();
        _curPageNum = 1;
    }
    

    private void RequestInfoCallback(UnityWebRequest uwr)
    {
        var str = uwr.downloadHandler.text;
        // Null values are rewritten to empty strings so TryGetString returns "" and the row shows
        // blank text rather than failing.
        str = str.Replace(":null", ":\"\"");
        JsonData data = null;
        try
        {
            var root = JsonMapper.ToObject(str);
            if (NetworkUtils.ValidateResponse(ref root))
            {
                data = root["data"];
            }
        }
        catch (Exception e)
        {
            LogUtils.Log(e.Message, true);
        }
        if (data != null)
        {
            var jsonId = "";
            var jsonName = "";
            var jsonAvatar = "";
            long jsonTime = 0;
            int jsonLevel = 0;
            string phone;
            string jsonStage;
            foreach (JsonData item in data)
            {
                jsonId = item.TryGetString("id", "");
                jsonName = item.TryGetString("nickname", "");
                jsonAvatar = item.TryGetString("avatar", "");
                jsonTime = item.TryGetLong("created_at", 0);
                // The value shown as the row's level is read from the "upperFishId" field.
                jsonLevel = item.TryGetInt("upperFishId", 0);
                phone = item.TryGetString("phone", "");
                var strLoginAt = item.TryGetString("login_at", "");
                jsonStage = item.TryGetString("stage", "");
                var appItem = Instantiate(_prefItem, _traContent1);

                // Rows count as active for every tab except type 0, which drives AppItemss to show
                // the status marker instead of the phone marker.
                appItem.Init(jsonAvatar, jsonName, jsonTime,jsonLevel, _curType != 0, phone, strLoginAt, jsonStage);
                _lstItem.Add(appItem);
            }
            // With pages 1 and 2 loaded the counter is 3; an empty page 3 reply brings it back
            // from 4 to 3.
            if (data.Count <= 0)
            {
                _curPageNum--;
            }
            GetPageCallback();
            _objNull.SetActive(_lstItem.Count == 0);
        }
        else
        {
            // No rows are added and PageLoadComplete is not called when the response is invalid or
            // unparsable.
            _curPageNum--;
        }
    }

    private void SendGetOnePage()
    {
        var data = new Dictionary<string, string>();
        data.Add("uid", UserInfoModel.Instance.UserId);
        data.Add("type", _curType.ToString());
        data.Add("page", _curPageNum.ToString());
        NetworkUtils.SendHttpPostRequest("https://service.example/api/pupil/inviteLists", NetworkUtils.GetParamSrc(data), RequestInfoCallback, true, null, 20);
        _curPageNum++;
    }

    private void GetPageCallback()
    {
        _pageRect1.PageLoadComplete();
    }

    private void App1Click(GameObject go)
    {
        SetPanelOpen(1);
    }
    private void App2Click(GameObject go)
    {
        SetPanelOpen(2);
    }
    private void AppUnClick(GameObject go)
    {
        SetPanelOpen(0);
    }


    /// <summary>
    /// The first child of each tab button is its highlight; exactly one is shown, and the selected
    /// tab's text turns white while the others use the grey _colorNormal.
    /// </summary>
    private void SetPanelOpen(int click)
    {
        _btnApp1.transform.GetChild(0).gameObject.SetActive(click == 1);
        _btnApp2.transform.GetChild(0).gameObject.SetActive(click == 2);
        _btnApp_Un.transform.GetChild(0).gameObject.SetActive(click == 0);

        _txtApp1.color = click == 1 ? Color.white : _colorNormal;
        _txtApp2.color = click == 2 ? Color.white : _colorNormal;
        _txtApp3.color = click == 0 ? Color.white : _colorNormal;
        
        // Rows and paging are reset before _curType changes, so the new request starts at page 1
        // and rows from the old tab are not mixed in.
        _lstItem.Clear();
        _traContent1.DestroyChildren();
        _curPageNum = 1;
        _curType = click;
        SendGetOnePage();
    }
}
