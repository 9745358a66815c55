/*
 * Shows a web page in a UniWebView while the form is open, and sets IsInHonor for as long as it
 * stays open. The page can end the session by navigating to the closeschema URL scheme, or the
 * view can raise its own close request. Both go through Release, which unhooks the handlers,
 * clears the cache, destroys the view and closes the form.
 */
using UnityEngine;
using UnityEngine.UI;
using UIGF;
using Common.GameCore.Events;
using GameMain;

public class BxValueUI : BaseUIForm
{
    /// <summary>
    /// Static, so other code can tell whether this web form is currently showing.
    /// </summary>
    public static bool IsInHonor = false;
    [SerializeField] UniWebView _webMain = null;
    public const string CloseSchema = "closeschema";
    public override void Init()
    {
        base.Init();
    }
    public override void Open()
    {
        base.Open();
        IsInHonor = true;
        _webMain.Load("https://static.game.example/html/bxvalue.html?bxvalue=1&xxx");
        _webMain.Show();
        _webMain.OnMessageReceived += ReceiveMessage;
        _webMain.AddUrlScheme(CloseSchema);
        _webMain.OnShouldClose += Release;
    }
    void ReceiveMessage(UniWebView webView,UniWebViewMessage message)
    {
        // Scheme matching ignores case.
        if(webView!=null&& message.Scheme.ToLower() == CloseSchema.ToLower())
        {
            Release(webView);
        }
    }

    bool Release(UniWebView web)
    {
        _webMain.RemoveUrlScheme(CloseSchema);
        _webMain.OnMessageReceived -= ReceiveMessage;
        _webMain.OnShouldClose -= Release;
        _webMain.CleanCache();
        Destroy(_webMain.gameObject);
        Destroy(_webMain);
        _webMain = null;
        // Release nulls _webMain before calling Close, so Close skips its own teardown and only
        // runs the base close; returning true lets the web view close.
        Close();
        return true;
    }

    public override void Close()
    {
        if (_webMain != null)
        {
            _webMain.RemoveUrlScheme(CloseSchema);
            _webMain.OnMessageReceived -= ReceiveMessage;
            _webMain.OnShouldClose -= Release;
            _webMain.CleanCache();
            Destroy(_webMain.gameObject);
            Destroy(_webMain);
            _webMain = null;
        }
        base.Close();
        IsInHonor = false;
    }


}
