/*
 * Shows an embedded web view inside a UI rect while the component is enabled. OnEnable starts a
 * coroutine that waits one frame and then asks WebViewFactory for a view. The view loads a
 * per-user event-creation page built from the login nickname and is sized to _webUI. Rect size
 * changes resize the view, and OnDisable disposes it and clears the reference so the next enable
 * builds a fresh one.
 */
using System.Collections;
using System.Collections.Generic;
using Microsoft.MixedReality.WebView;
using UnityEngine;

public class CreateEventsTab : MonoBehaviour
{
      [SerializeField] private RectTransform _webUI;
    private IALWebView _aLWebView;

    private void OnEnable()
    {
        StartCoroutine(CreateWebView());
    }
    
    private IEnumerator CreateWebView()
    {
        yield return null;
        // This first value is replaced inside the callback before any page is loaded.
        string url = "https://www.youtube.com/";
        if (_aLWebView == null)
        {
            WebViewFactory.GetWebView(webView => 
            {
                url = "https://connect.community.example/members/" + Singleton<LoginManager>.Instance.UserNickname + "/create-event/";
			    _aLWebView = webView; 
			    _aLWebView.LoadURL(url);
			    _aLWebView.Resize(_webUI, 2);
            });
        }
        else
        {
            Debug.LogError("Al WebView is already exists");
        }
    }

    void OnRectTransformDimensionsChange()
    {
        if (_aLWebView != null)
        {
            _aLWebView.Resize(_webUI, 2);
        }
    }

    private void OnDisable()
    {
        if (_aLWebView != null)
        {
            // Clearing the reference stops OnRectTransformDimensionsChange from resizing a
            // disposed view. It also lets the next OnEnable create a new one.
            WebViewFactory.DisposeWebView();
            _aLWebView = null;
        }
        else
        {
            Debug.LogError("Al WebView is not found");
        }
    }
}
