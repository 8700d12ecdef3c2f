// Stand-in for the unity-webview plugin's WebViewObject (outside code): logs "WebView <url>"; shows nothing.
using System;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	public void Init(Action<string> cb = null, bool transparent = false, string ua = "", Action<string> err = null, Action<string> ld = null, bool enableWKWebView = false) { }
	public void LoadURL(string url)
	{
		if (!string.IsNullOrEmpty(url)) Debug.Log("WebView " + url);
	}
	public void SetMargins(int left, int top, int right, int bottom) { }
	public void SetVisibility(bool v) { }
}
