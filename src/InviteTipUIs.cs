/*
 * Form that shows a web page in a UniWebView. Open loads and shows the page and registers a close
 * scheme and two close handlers. Either a message with that scheme or the view's own close request
 * runs Release, which unhooks the handlers, clears the cache, destroys the view and closes the
 * form.
 */
using System;
using UnityEngine;
using UIGF;
using UnityEngine.UI;

public class InviteTipUIs : BaseUIForm
{
    [SerializeField] private UniWebView _webMain;

    public static bool IsInHonor = false;

    public const string CloseSchema = "closeschema";

    public override void Init()
    {
        base.Init();

    }

    public override void Open()
    {
        base.Open();
        // The static flag is set on every Open and can be read from anywhere.
        IsInHonor = true;

        var url = "https://service.example/api/user/revenue";

        _webMain.Load(url, false, null);
        _webMain.Show(false, UniWebViewTransitionEdge.None, 0.4f, null);
        _webMain.OnMessageReceived += ReceiveMessage;
        // Registering the scheme makes links using it arrive as messages in ReceiveMessage.
        _webMain.AddUrlScheme(CloseSchema);
        _webMain.OnShouldClose += Release;

    }


    private void ReceiveMessage(UniWebView webView, UniWebViewMessage message)
    {
        // The scheme check ignores letter case.
        if (webView != null && message.Scheme.ToLower().Equals(CloseSchema.ToLower()))
        {
            Release(webView);
        }
    }

    /// <summary>
    /// Returning true lets the view proceed with closing; _webMain is null afterwards.
    /// </summary>
    private bool Release(UniWebView web)
    {
        _webMain.RemoveUrlScheme(CloseSchema);
        _webMain.OnMessageReceived -= ReceiveMessage;
        _webMain.OnShouldClose -= Release;
        _webMain.CleanCache();
        Destroy(_webMain.gameObject);
        Destroy(_webMain);
        _webMain = null;
        Close();
        return true;
    }

    public override void Close()
    {
        base.Close();
    }

}
