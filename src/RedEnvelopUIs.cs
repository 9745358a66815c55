/*
 * Hosts a web page in a UniWebView form. Open loads UserInfoModel.RedUrl, shows the view and
 * registers two custom URL schemes plus message and close handlers. A close-scheme message, a
 * share-scheme message or the view's own close request all lead to Release, which unhooks the
 * handlers, destroys the web view and closes the form. The share scheme also opens ShareUIs after
 * a short delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RedEnvelopUIs : UIGF.BaseUIForm
{
    [SerializeField]
    private UniWebView _webMain;
    /// <summary>
    /// Static flag set on every Open, readable by other code without a reference to this form.
    /// </summary>
    public static bool IsInHonor = false;

    public const string CloseSchema = "closeschema";
    public const string ShareSchema = "shareschema";

    public override void Init()
    {
        base.Init();
    }

    public override void Open()
    {
        base.Open();
        IsInHonor = true;
        _webMain.Load(UserInfoModel.Instance.RedUrl, false, null);
        _webMain.Show(false, UniWebViewTransitionEdge.None, 0.4f, null);
        _webMain.OnMessageReceived += ReceiveMessage;
        _webMain.AddUrlScheme(CloseSchema);
        _webMain.AddUrlScheme(ShareSchema);
        _webMain.OnShouldClose += Release;
    }

    

    private void ReceiveMessage(UniWebView webView, UniWebViewMessage message)
    {
        if (webView != null)
        {
            // Schemes are compared case-insensitively by lower-casing both sides.
            if (message.Scheme.ToLower() == CloseSchema.ToLower())
            {
                Release(webView);
                return;
            }
            if (message.Scheme.ToLower()==ShareSchema.ToLower())
            {
                Release(webView);
                // Started on ApplicationController rather than this form, so the coroutine does
                // not depend on this form after Release has closed it.
                ApplicationController.Instance.StartCoroutine(OpenShareUI());
            }
        }
    }

    System.Collections.IEnumerator OpenShareUI()
    {
        // Opening ShareUIs waits 0.2 seconds after the web view was released; IsJumpRedUI is then
        // set on the form it returns.
        yield return WaitforUtils.WaitForSeconds(0.2f);
        UIGF.UIManager.Instance.OpenUiForm<ShareUIs>().IsJumpRedUI = true;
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
        Close();
        return true;
    }

    public override void Close()
    {
        base.Close();
    }

    void Trash()
    {
        for (int i = 0; i < 10; i++)
        {
        }
    }
}
