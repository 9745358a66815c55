/*
 * Shows the paged list of earnings summaries, one AppCashListItems row per entry. Activating the
 * panel requests the current page, scrolling to the end calls SendGetOnePage for the next one, and
 * RequestInfoCallback appends rows and reports completion to the scroll view; deactivation
 * destroys the rows and resets paging to page 1.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UIGF;
using UnityEngine;
using UnityEngine.Networking;
using Utils;

public class AppRecordPnls : MonoBehaviour
{
    [SerializeField] private GameObject _btnClose;
    [SerializeField] private ScrollRectPaged _pageRect1;
    [SerializeField] private RectTransform _traContent1;
    [SerializeField] private AppCashListItems _prefItem;
    [SerializeField] private GameObject _objNull;

    List<AppCashListItems> _lstItem = new List<AppCashListItems>();
    /// <summary>
    /// Always the number of the next page to ask for; sends increment it before the response
    /// arrives.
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

    /// <summary>
    /// Uses the counter rather than a literal 1; since OnDisable resets it, a fresh opening still
    /// starts at page 1 and leaves 2 for the next scroll.
    /// </summary>
    private void OnEnable()
    {
        var data = new Dictionary<string, string>();
        data.Add("uid", UserInfoModel.Instance.UserId);
        data.Add("page", _curPageNum.ToString());
        NetworkUtils.SendHttpPostRequest("https://service.example/api/pupil/earningLists", NetworkUtils.GetParamSrc(data), RequestInfoCallback, true, null, 20);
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
                var title = item.TryGetString("title", "");
                // The entry's date comes from the "d" field and is later handed to the detail
                // panel by the row.
                var date = item.TryGetString("d", "");
                var amount = item.TryGetFloat("amount", 0f);
                var listItem = Instantiate(_prefItem, _traContent1);
                listItem.Init(title, date, amount);
                _lstItem.Add(listItem);
            }
            // Trace: pages 1 and 2 load, the counter is 3, page 3 returns no entries, and the
            // counter drops back to 3 after the send had raised it to 4.
            if (data.Count <= 0)
            {
                _curPageNum--;
            }

            _objNull.SetActive(_lstItem.Count == 0);
            GetPageCallback();
        }
        else
        {
            // A response that fails validation or parsing also rolls back, and the scroll view is
            // not told the load completed.
            _curPageNum--;
        }
    }

    private void SendGetOnePage()
    {
        var data = new Dictionary<string, string>();
        data.Add("uid", UserInfoModel.Instance.UserId);
        data.Add("page", _curPageNum.ToString());
        NetworkUtils.SendHttpPostRequest("https://service.example/api/pupil/earningLists", NetworkUtils.GetParamSrc(data), RequestInfoCallback, true, null, 20);
        _curPageNum++;
    }

    private void GetPageCallback()
    {
        _pageRect1.PageLoadComplete();
    }
}
