/*
 * Lists the user's asset balances. Open clears earlier rows and posts the user id to the list
 * endpoint. DigitCallback then creates a PersonAssetItem for each returned entry and passes
 * OpenRecordPnl as its callback, so a row's more button opens the shared GainRecordPnl for that
 * currency. The banner opens BxValueUI.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using System;
using System.Timers;
using Utils;

public class PersonAssetUIs : UIGF.BaseUIForm
{
    /// <summary>
    /// 预制
    /// </summary>
    [SerializeField]
    private PersonAssetItem _prefItem;
    /// <summary>
    /// 内容
    /// </summary>
    [SerializeField]
    private RectTransform _traContent;
    /// <summary>
    /// 记录面板
    /// </summary>
    [SerializeField]
    private GainRecordPnl _pnlRecord;
    /// <summary>
    /// 百星广告
    /// </summary>
    [SerializeField]
    private GameObject _banner;

    public override void Open()
    {
        base.Open();
        // Assigning onClick replaces any earlier handler, so repeated Open calls still leave a
        // single banner handler.
        UGUIEventListener.Get(_banner).onClick = BannerClick;
        // Old rows are destroyed before the request, so reopening the form does not duplicate
        // entries from the previous response.
        UIUtils.DestroyChildren(_traContent);
        NetworkUtils.SendHttpPostRequest(NetPath.NET_PATH_DIGIT_LIST, NetworkUtils.GetParamSrc("uid",UserInfoModel.Instance.UserId), DigitCallback);
    }

    void BannerClick(GameObject go)
    {
        UIGF.UIManager.Instance.OpenUiForm<BxValueUI>();
    }

    private void DigitCallback(UnityEngine.Networking.UnityWebRequest uwr)
    {
        try
        {
            JsonData root = JsonMapper.ToObject(uwr.downloadHandler.text);
            if (NetworkUtils.ValidateResponse(ref root))
            {
                root = root["data"];
                foreach (JsonData item in root["lists"])
                {
                    // The integer digit_id is cast directly to DigitType; GainRecordPnl later
                    // sends the same integer back as digit_id when a row's records are opened.
                    DigitType digitId = (DigitType)item.TryGetInt("digit_id");
                    string amount = item.TryGetString("amount");
                    string icon = item.TryGetString("icon");
                    string name = item.TryGetString("c_name");
                    PersonAssetItem assetItem = Instantiate(_prefItem, _traContent);
                    assetItem.Init(amount, digitId, icon, name, OpenRecordPnl);
                }
            }
        }
        catch (Exception e)
        {
            // Only the message is logged; rows created before the failure stay in the list.
            LogUtils.LogError(e.Message);
        }
    }

    /// <summary>
    /// 查看收益详情
    /// </summary>
    /// <param name="icon">icon</param>
    /// <param name="name">货币名称</param>
    /// <param name="count">数量</param>
    public void OpenRecordPnl(string icon, string name, string count, DigitType type)
    {
        _pnlRecord.Open(icon, name, count, type);
    }
}
