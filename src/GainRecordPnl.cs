/*
 * Shows the gain records for one digit type. Open makes the panel visible, shows the passed count,
 * downloads the coin icon asynchronously and posts the user id and digit id to the detail
 * endpoint. DetailCallback then creates one GainRecordItem under _traContent for each returned
 * entry and toggles the empty-state marker. Close destroys those rows and hides the panel, so the
 * list is empty for the next Open. The wallet button either opens the external app directly or
 * first shows the _pop dialog, depending on the flag captured in Open.
 */
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Utils;

public class GainRecordPnl : MonoBehaviour
{
    /// <summary>
    /// 百星
    /// </summary>
    [SerializeField]
    private GameObject _btnBXWallet;
    /// <summary>
    /// 百星弹窗
    /// </summary>
    [SerializeField]
    private JingyuIntro _pop;
    /// <summary>
    /// 币种文字
    /// </summary>
    [SerializeField]
    private Text _txtBxCoins;
    /// <summary>
    /// 币种icon
    /// </summary>
    [SerializeField]
    private Image _imgCoins;
    /// <summary>
    /// 无记录图标
    /// </summary>
    [SerializeField]
    private GameObject _objNull;
    /// <summary>
    /// 关闭按钮
    /// </summary>
    [SerializeField]
    private GameObject _btnClose;
    /// <summary>
    /// 更多按钮
    /// </summary>
    [SerializeField]
    private GameObject _btnReadMore;
    /// <summary>
    /// 详情内容
    /// </summary>
    [SerializeField]
    private RectTransform _traContent;

    /// <summary>
    /// 记录Item
    /// </summary>
    [SerializeField]
    private GainRecordItem _prefItem;

    /// <summary>
    /// 是否百星用户
    /// </summary>
    private bool _isBxUser;

    private void Awake()
    {
        UGUIEventListener.Get(_btnClose).onClick = Close;
        UGUIEventListener.Get(_btnReadMore).onClick = MoreClick;
        UGUIEventListener.Get(_btnBXWallet, true).onClick = WalletClick;
    }

    public void Open(string icon, string name, string count, DigitType type)
    {
        gameObject.SetActive(true);
        _txtBxCoins.text = count;
        // Activation happens first because StartCoroutine needs an active GameObject, and the
        // download coroutine runs on this component.
        StartCoroutine(NetworkUtils.DownloadImage(icon, SetCoinImage));
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("uid", UserInfoModel.Instance.UserId);
        // The enum is sent as its underlying integer, e.g. a DigitType with value 3 becomes the
        // string "3".
        dic.Add("digit_id", ((int)type).ToString());
        NetworkUtils.SendHttpPostRequest(NetPath.NET_PATH_DIGIT_DETAIL, NetworkUtils.GetParamSrc(dic), DetailCallback);
        // The flag is read once per Open, so WalletClick keeps using this value until the panel is
        // opened again.
        _isBxUser = UserInfoModel.Instance.IsBxUser;
    }

    private void SetCoinImage(Sprite spr)
    {
        // When the download yields no sprite, the icon already on the image stays.
        if (spr != null)
        {
            _imgCoins.sprite = spr;
        }
    }

    private void Close(GameObject go)
    {
        UIUtils.DestroyChildren(_traContent);
        gameObject.SetActive(false);
        // Resets the panel to its no-records state; DetailCallback hides the marker again once
        // rows exist.
        _objNull.SetActive(true);
    }


    private void DetailCallback(UnityEngine.Networking.UnityWebRequest uwr)
    {
        try
        {
            JsonData root = JsonMapper.ToObject(uwr.downloadHandler.text);
            // Rows are added only when ValidateResponse accepts the response; otherwise nothing is
            // instantiated and only the marker update below runs.
            if (NetworkUtils.ValidateResponse(ref root))
            {
                root = root["data"];
                foreach (JsonData item in root["lists"])
                {
                    int type_id = item.TryGetInt("digit_id");
                    string count = item.TryGetString("amount");
                    string icon = item.TryGetString("icon");
                    string created_at = item.TryGetString("created_at");
                    string name = item.TryGetString("type");
                    string number = item.TryGetString("rsync");
                    var gainRecordItem = Instantiate(_prefItem, _traContent);
                    // Each row shows the type field as its title, created_at as its date, amount
                    // as its count and the rsync field as its intro text.
                    gainRecordItem.Init(name, created_at, count, number);
                }
            }
            // The marker shows when _traContent has no children, e.g. an empty lists array leaves
            // childCount at 0 and the marker visible.
            _objNull.SetActive(_traContent.childCount <= 0);
        }
        catch (Exception e)
        {
            // On any exception only the message is logged; rows created before the failure remain
            // and the marker update above is skipped.
            LogUtils.LogError(e.Message);
        }
    }

    public void MoreClick(GameObject go)
    {
    }

    private void WalletClick(GameObject go)
    {
        // Flagged users go straight to the wallet; others see _pop first, which is handed
        // OpenBxWallet as its callback.
        if (_isBxUser)
        {
            OpenBxWallet();
            return;
        }
        _pop.Open("","",OpenBxWallet);
    }

    void OpenBxWallet()
    {
        // If the app with this package id is installed, the SDK manager opens it; otherwise the
        // update URL from UserInfoModel is opened.
        if (ThirdPartySdkManager.Instance.IsApkInstall("com.coinstation.bixiang"))
        {
            ThirdPartySdkManager.Instance.GotoBx("com.coinstation.bixiang");
        }
        else
        {
            Application.OpenURL(UserInfoModel.Instance.BxUpdateUrl);
        }
    }
}
