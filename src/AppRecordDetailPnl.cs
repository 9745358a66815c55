/*
 * Shows the paged list of earnings for one date. Open stores the date and activates the panel.
 * OnEnable then requests page 1, and each scroll-triggered SendGetOnePage requests the next page.
 * RequestInfoCallback turns the response into AppCashDetailItem rows and tells the scroll view the
 * page is done, and OnDisable clears rows and paging so the next Open starts over.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UIGF;
using UnityEngine;
using UnityEngine.Networking;
using Utils;

public class AppRecordDetailPnl : MonoBehaviour
{
    [SerializeField] private GameObject _btnClose;
    [SerializeField] private ScrollRectPaged _pageRect1;
    [SerializeField] private RectTransform _traContent1;
    [SerializeField] private AppCashDetailItem _prefItem;
    [SerializeField] private GameObject _objNull;

    [SerializeField] private UnityEngine.UI.Text _txtDate;
    string _date;

    List<AppCashDetailItem> _lstItem = new List<AppCashDetailItem>();
    /// <summary>
    /// Holds the next page number to request: it is bumped right after each request and rolled back
    /// when a page comes back empty or fails.
    /// </summary>
    int _curPageNum = 1;

    private void Awake()
    {
        UGUIEventListener.Get(_btnClose, true).onClick = (a) =>
        {
            gameObject.SetActive(false);
        };
        _pageRect1.SetActions(SendGetOnePage, null);

    }

    public void Open(string date)
    {
        // _date must be set before SetActive(true), because activation runs OnEnable, which reads
        // _date for the first request.
        _date = date;
        gameObject.SetActive(true);
        _txtDate.text = date;
    }

    private void SendGetOnePage()
    {
        var data = new Dictionary<string, string>();
        data.Add("uid", UserInfoModel.Instance.UserId);
        data.Add("page", _curPageNum.ToString());
        data.Add("date", _date.Replace('.', '-'));
        NetworkUtils.SendHttpPostRequest("https://service.example/api/pupil/earningDetail", NetworkUtils.GetParamSrc(data), RequestInfoCallback, true, null, 20);
        _curPageNum++;
    }

    /// <summary>
    /// Page 1 is always requested here; OnDisable has reset the counter to 1, so the increment
    /// leaves it at 2 for the first scroll request.
    /// </summary>
    private void OnEnable()
    {
        var data = new Dictionary<string, string>();
        data.Add("uid", UserInfoModel.Instance.UserId);
        data.Add("page", "1");
        data.Add("date", _date.Replace('.', '-'));
        NetworkUtils.SendHttpPostRequest("https://service.example/api/pupil/earningDetail", NetworkUtils.GetParamSrc(data), RequestInfoCallback, true, null, 20);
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
        // JSON nulls become empty strings so the TryGet readers fall back to their defaults
        // instead of hitting null values.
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
            foreach (JsonData item in data)
            {
                var phone = item.TryGetString("phone", "");
                var avatar = item.TryGetString("avatar", "");
                var name = item.TryGetString("nickname", "");
                var amount = item.TryGetFloat("amount", 0f);
                var level = item.TryGetInt("level", 0);
                var fishLevel = item.TryGetInt("fishLevel", 0);
                var detailItem = Instantiate(_prefItem, _traContent1);
                detailItem.Init(name, avatar, phone, amount, level, fishLevel);
                _lstItem.Add(detailItem);
            }
            // An empty page undoes the earlier increment, so the next scroll asks for the same
            // page number again.
            if (data.Count <= 0)
            {
                _curPageNum--;
            }
            _objNull.SetActive(_lstItem.Count == 0);
            GetPageCallback();
        }
        else
        {
            // On a failed or invalid response the counter is rolled back and PageLoadComplete is
            // not called.
            _curPageNum--;
        }
    }

    private void GetPageCallback()
    {
        _pageRect1.PageLoadComplete();
    }
}
