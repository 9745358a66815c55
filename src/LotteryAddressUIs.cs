/*
 * Shows the lottery activity page in a UniWebView, loading the URL that LotteryUIs received from
 * the server, so LotteryUIs must already exist when this form opens. The page can close the form
 * by sending the "closeschema" URL scheme, or through the web view's own close request. Both
 * routes go to Release, which destroys the web view and closes the form. IsInHonor is true while
 * the form is open.
 */
using UIGF;
using Unity.Notifications.Android;
using UnityEngine;
using UnityEngine.UI;

public class LotteryAddressUIs : BaseUIForm {
    [SerializeField]
    private UniWebView    _webMain;
    [SerializeField]
    private GameObject    _btnReload;
    public const  string  CloseSchema = "closeschema";
    public static bool IsInHonor;
    public override void Init()
    {
        base.Init();
        UGUIEventListener.Get(_btnReload,true).onClick = Refresh;
    }

    public override void Open()
    {
        base.Open();
        IsInHonor = true;
        _webMain.Load(UIManager.Instance.GetExistsUiForm<LotteryUIs>()._activityUrl);
        _webMain.Show();
        // Handlers are added on each Open and removed in Close.
        _webMain.OnMessageReceived += ReceiveMessage;
        _webMain.AddUrlScheme(CloseSchema);
        _webMain.OnShouldClose +=Release;
    }

    private void Refresh(GameObject go)
    {
        // The cache is cleared first, so the reload fetches the page again.
        _webMain.CleanCache();
        _webMain.Reload();
    }

    private void ReceiveMessage(UniWebView webView, UniWebViewMessage message) {
        // Scheme comparison ignores case, so "CloseSchema" also closes the form.
        if (webView != null && message.Scheme.ToLower() == CloseSchema.ToLower()) {
            Release(webView);
        }
    }

    private bool Release(UniWebView web) {
        _webMain.OnShouldClose      -= Release;
        _webMain.CleanCache();
        Destroy(_webMain.gameObject);
        Destroy(_webMain);
        Close();
        // Returning true answers the web view's OnShouldClose query.
        return true;
    }

    public override void Close()
    {
        _webMain.RemoveUrlScheme(CloseSchema);
        _webMain.OnMessageReceived -= ReceiveMessage;
        _webMain.OnShouldClose      -= Release;
        _webMain.CleanCache();
        Destroy(_webMain.gameObject);
        Destroy(_webMain);
        // After this the form no longer holds a web view.
        _webMain = null;
        base.Close();
        IsInHonor = false;
    }
}
