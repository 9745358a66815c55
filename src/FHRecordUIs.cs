/*
 * Paged list of bonus fish records. Open requests the current page and registers SendGetOnePage
 * with the ScrollRectPaged, so further scrolling asks for the next page. Each reply adds one
 * FHRecordItem per entry under _trContent and then tells the scroller the page has loaded.
 */
using System.Collections.Generic;
using UIGF;
using UnityEngine;

public class FHRecordUIs : BaseUIForm
{
    List<FHRecordItem> _lstRecs = new List<FHRecordItem>();
    [SerializeField] FHRecordItem _prefItem;
    [SerializeField] RectTransform _trContent;
    [SerializeField] GameObject _objNull;
    [SerializeField] ScrollRectPaged _pageRect1;

    /// <summary>
    /// Next page to request. Each request sends this number and then increments it; an empty page
    /// or a rejected reply decrements it again, so the next scroll asks for the same page. Example:
    /// Open sends page 1 (counter 2), and a scroll sends 2 (counter 3). If page 2 is empty, the
    /// counter returns to 2.
    /// </summary>
    int _curPageNum = 1;

    public override void Open()
    {
        base.Open();
        Dictionary<string, string> paramDic = new Dictionary<string, string>();
        paramDic.Add("uid", UserInfoModel.Instance.UserId);
        paramDic.Add("page", _curPageNum.ToString());

        Utils.NetworkUtils.SendHttpPostRequest("https://api.fishgame.example/api/bonus/lists",
                                               Utils.NetworkUtils.GetParamSrc(paramDic),
                                               BounsFishCallback);
        _curPageNum++;
        _pageRect1.SetActions(SendGetOnePage);
    }

    private void SendGetOnePage()
    {
        Dictionary<string, string> paramDic = new Dictionary<string, string>();
        paramDic.Add("uid", UserInfoModel.Instance.UserId);
        paramDic.Add("page", _curPageNum.ToString());
        Utils.NetworkUtils.SendHttpPostRequest("https://api.fishgame.example/api/bonus/lists",
                                               Utils.NetworkUtils.GetParamSrc(paramDic),
                                               BounsFishCallback);
        _curPageNum++;
    }

    private void BounsFishCallback(UnityEngine.Networking.UnityWebRequest uwr)
    {
        try
        {
            var respJson = LitJson.JsonMapper.ToObject(uwr.downloadHandler.text);
            bool respValidate = Utils.NetworkUtils.ValidateResponse(ref respJson);
            if (respValidate)
            {
                respJson = respJson["data"];
                // The empty-state object appears only when this reply has no entries and no rows
                // were loaded before, so an empty last page keeps the existing list visible.
                _objNull.SetActive(respJson.Count == 0 && _lstRecs.Count == 0);
                foreach (LitJson.JsonData data in respJson)
                {
                    int id = data.TryGetInt("id");
                    string nick = data.TryGetString("nickname");
                    int count = data.TryGetInt("bonusCount");
                    float cash = data.TryGetFloat("bonusFishEarning");
                    string head = data.TryGetString("avatar");

                    FHRecordItem item = Instantiate<FHRecordItem>(_prefItem, _trContent);
                    item.Init(id, nick, count, cash, head);
                    _lstRecs.Add(item);
                }

                if (respJson.Count == 0)
                {
                    //请求的最后一页
                    _curPageNum--;
                }
            }
            else
            {
                _curPageNum--;
            }
            // PageLoadComplete is reached after success, after rejection and after a caught
            // exception alike.
            GetPageCallback();
        }
        catch (System.Exception ex)
        {
            LogUtils.LogError(ex.Message);
            GetPageCallback();
        }
    }

    private void GetPageCallback()
    {
        _pageRect1.PageLoadComplete();
    }
}
