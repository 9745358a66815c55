// Stands in for the UniWebView plug-in (a native web view): nothing is drawn; the view keeps the page it
// loaded and logs it, and the host plays the page's part: HostOpenUrl (a link to a registered URL scheme
// reaches OnMessageReceived) and HostClose (the back button: OnShouldClose, then the view goes if allowed).
using System;
using System.Collections.Generic;
using UnityEngine;

public class UniWebView : MonoBehaviour
{
    public delegate void MessageReceivedDelegate(UniWebView webView, UniWebViewMessage message);

    public delegate bool ShouldCloseDelegate(UniWebView webView);

    public event MessageReceivedDelegate OnMessageReceived;
    public event ShouldCloseDelegate OnShouldClose;

    private static UniWebView _current;
    private readonly List<string> _schemes = new List<string> { "uniwebview" };

    // The last web view shown that still exists.
    public static UniWebView Current => _current != null ? _current : null;

    public string Url { get; private set; }

    public void Load(string url, bool skipEncoding = false, string readAccessURL = null)
    {
        Url = url;
        EngineHost.WriteLog("web view: " + url);
    }

    public void Reload()
    {
        EngineHost.WriteLog("web view: " + Url);
    }

    // `edge` is the UniWebViewTransitionEdge the game declares.
    public bool Show(bool fade = false, Enum edge = null, float duration = 0.4f, Action completionHandler = null)
    {
        _current = this;
        completionHandler?.Invoke();
        return true;
    }

    public void AddUrlScheme(string scheme)
    {
        if (!_schemes.Contains(scheme))
        {
            _schemes.Add(scheme);
        }
    }

    public void RemoveUrlScheme(string scheme)
    {
        _schemes.Remove(scheme);
    }

    public void CleanCache()
    {
    }

    // The page opens `url`: a registered scheme becomes a message, anything else a new page.
    public void HostOpenUrl(string url)
    {
        var message = new UniWebViewMessage(url);
        if (_schemes.Exists(s => string.Equals(s, message.Scheme, StringComparison.OrdinalIgnoreCase)))
        {
            OnMessageReceived?.Invoke(this, message);
        }
        else
        {
            Load(url);
        }
    }

    public void HostClose()
    {
        if (OnShouldClose?.Invoke(this) ?? true)
        {
            Destroy(this);
        }
    }

    private void OnDestroy()
    {
        if (ReferenceEquals(_current, this))
        {
            _current = null;
        }
    }
}

// A link to a registered scheme: scheme://...
public struct UniWebViewMessage
{
    public UniWebViewMessage(string rawMessage)
    {
        int colon = rawMessage.IndexOf("://", StringComparison.Ordinal);
        Scheme = colon < 0 ? "" : rawMessage.Substring(0, colon);
    }

    public string Scheme { get; }
}
