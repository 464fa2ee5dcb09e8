// Stand-in for UniWebView: a web view that records the page it loads and raises the page events (no rendering).
using System.Collections.Generic;
using UnityEngine;
using UnityStandIn;

public class UniWebView : MonoBehaviour, IScreenItem
{
    public delegate void PageStartedDelegate(UniWebView webView, string url);
    public delegate void PageFinishedDelegate(UniWebView webView, int statusCode, string url);
    public delegate bool ShouldCloseDelegate(UniWebView webView);

    private readonly List<string> _history = new List<string>();

    public event PageStartedDelegate OnPageStarted;
    public event PageFinishedDelegate OnPageFinished;
    /// <summary>
    /// Handlers are thrown away, so unlike UniWebView no close request ever reaches them.
    /// </summary>
    public event ShouldCloseDelegate OnShouldClose { add { } remove { } }

    public float Alpha { get; set; } = 1f;
    public bool CanGoBack => _history.Count > 1;
    public string ScreenText => "[web " + (_history.Count > 0 ? _history[^1] : "") + "]";

    public void Load(string url)
    {
        Engine.Log.WriteLine("UniWebView.Load: " + url);
        _history.Add(url);
        RaisePageEvents(url);
    }

    public void GoBack()
    {
        if (!CanGoBack) return;
        _history.RemoveAt(_history.Count - 1);
        RaisePageEvents(_history[^1]);
    }

    /// <summary>
    /// Nothing is displayed or hidden here, and these calls always report success.
    /// </summary>
    public bool Show(bool fade = false) => true;
    public bool Hide(bool fade = false) => true;

    private void RaisePageEvents(string url) => Engine.Post(() =>
    {
        if (this == null) return;
        OnPageStarted?.Invoke(this, url);
        OnPageFinished?.Invoke(this, 200, url);
    });
}
