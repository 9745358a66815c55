/*
 * Paged list of withdrawal records. Open clears earlier rows, resets to page 1 and requests it,
 * and the paged scroll view calls RequestRecord again for later pages. Each response is parsed
 * into RecordModel rows, each instantiated under the content transform. The page counter advances
 * only when a page returned items. The empty-state object is shown when no rows have been loaded
 * at all.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using LitJson;
using Utils;

public class CashRecordPanel : MonoBehaviour {

    [SerializeField]
    private ScrollRectPaged _pageSv;

    [SerializeField]
    private RectTransform _traContent;

    [SerializeField]
    private CashRecordItem _prefRecordItem;

    [SerializeField]
    private GameObject _btnClose;

    [SerializeField]
    private GameObject _objNull;

    /// <summary>
    /// Page number sent in the next request, counted from 1. Open resets it to 1, and it is
    /// incremented only after a page that returned items.
    /// </summary>
    private int _curPageNum;

    private List<CashRecordItem> _lstItems = new List<CashRecordItem>();

    public void Awake()
    {
        BindListener();
    }

    private void BindListener()
    {
        UGUIEventListener.Get(_btnClose).onClick = CloseClick;

        // The scroll view calls RequestRecord when it wants another page, and PageLoadComplete in
        // the callback tells it the load finished.
        _pageSv.SetActions(RequestRecord);
    }

    private void CloseClick(GameObject go)
    {
        Close();
    }

    private void Close()
    {
        gameObject.SetActive(false);
    }

    public void Open()
    {
        // Clearing both the children and the tracking list keeps _lstItems.Count in step with the
        // visible rows, which the empty-state checks depend on.
        UIUtils.DestroyChildren(_traContent);
        _lstItems.Clear();

        _curPageNum = 1;
        RequestRecord();

        gameObject.SetActive(true);
    }

    private void RequestRecord()
    {
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("uid", UserInfoModel.Instance.UserId);
        param.Add("page", _curPageNum.ToString());
        NetworkUtils.SendHttpPostRequest("https://game-api.example/api/withdraws/cashPage", NetworkUtils.GetParamSrc(param), RequestRecordCallback);
    }

    private void RequestRecordCallback(UnityWebRequest uwr)
    {
        string text = uwr.downloadHandler.text;
        // JSON nulls are rewritten to empty strings before parsing, so null fields such as remark
        // come through as empty text.
        text = text.Replace(":null", ":\"\"");
        JsonData jd = null;
        try
        {
            jd = JsonMapper.ToObject(text);
            if (NetworkUtils.ValidateResponse(ref jd))
            {
                jd = jd["data"];
            }
            
        }
        catch (System.Exception e)
        {
            // If parsing throws, jd stays null and the else branch below runs, which shows the
            // empty state only when no rows exist.
            LogUtils.LogError(e.Message);
        }


        if (jd != null)
        {
            // An empty page leaves the page number unchanged, so a later request asks for the same
            // page again. The empty-state object then shows only if nothing has been loaded so
            // far.
            if (jd.Count > 0)
            {
                _curPageNum += 1;
            }
            else
            {
                _objNull.SetActive(_lstItems.Count <= 0);
            }

            foreach (JsonData itemJd in jd)
            {
                RecordModel model = new RecordModel();
                model.Channel = itemJd.TryGetString("channel");
                model.Account = itemJd.TryGetString("account");
                model.Cash = itemJd.TryGetFloat("amount");
                model.Date = itemJd.TryGetString("created_at");
                model.Status = itemJd.TryGetInt("status");
                model.Remark = itemJd.TryGetString("remark");
                CashRecordItem record = Instantiate(_prefRecordItem, _traContent);
                record.Init(model);
                _lstItems.Add(record);
            }

            _pageSv.PageLoadComplete();
        }
        else
        {
            if (_lstItems.Count <= 0)
            {
                _objNull.SetActive(true);
            }
        }
    }
}
