/*
 * Wraps a WebView component behind IALWebView. The factory creates it on a new "WebView" object
 * and hands it to a callback. The factory remembers only the latest object, so DisposeWebView
 * destroys that one.
 */
using System;
using Microsoft.MixedReality.WebView;
using UnityEngine;

public interface IALWebView
{
    void LoadURL(string url);
    void Resize(RectTransform rectTransform, int scale);
}

public class ALWebView : IALWebView
{
    private readonly WebView _webView;

    public ALWebView(WebView webView)
    {
        _webView = webView;
    }

    public void LoadURL(string url)
    {
        _webView.Load(url);
    }

    public void Resize(RectTransform rectTransform, int scale)
    {
        // The cast truncates before the multiply: an 800.7 by 600 rect at scale 2 gives 800 × 2 =
        // 1600 by 1200.
        _webView.Resize((int)rectTransform.rect.width * scale, (int)rectTransform.rect.height * scale);
    }
}

public static class WebViewFactory
{
    private static GameObject _webViewObject;

    public static void GetWebView(Action<IALWebView> callback)
    {
        _webViewObject = new GameObject("WebView");
        callback(new ALWebView(_webViewObject.AddComponent<WebView>()));
    }

    public static void DisposeWebView()
    {
        UnityEngine.Object.Destroy(_webViewObject);
    }
}
