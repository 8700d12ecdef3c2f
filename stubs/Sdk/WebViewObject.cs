// Stand-in for the unity-webview plugin's WebViewObject (outside code): records URL, margins and visibility, logs "WebView <url>", shows nothing.
using System;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	Action<string> callback, onError, onLoaded;
	string url;
	bool visibility;
	int left, top, right, bottom;

	public void Init(Action<string> cb = null, bool transparent = false, string ua = "", Action<string> err = null, Action<string> ld = null, bool enableWKWebView = false)
	{
		callback = cb; onError = err; onLoaded = ld;
	}
	public void LoadURL(string url)
	{
		if (string.IsNullOrEmpty(url)) return;
		this.url = url;
		Debug.Log("WebView " + url);
		onLoaded?.Invoke(url);
	}
	public void SetMargins(int left, int top, int right, int bottom) { this.left = left; this.top = top; this.right = right; this.bottom = bottom; }
	public void SetVisibility(bool v) { visibility = v; }
}
