using UnityEngine;

/// <summary>
/// Shows an announcement page (a URL the caller has) in the embedded web view, as
/// CommonWebView does with a direct URL.
/// </summary>
public class AnnounceWebView : MonoBehaviour
{
	public class BootParam
	{
		public string url;
	}

	[SerializeField]
	GameObject main;
	[SerializeField]
	WebViewObject webViewObject;

	private void Awake()
	{
		main.gameObject.SetActive(false);
	}

	public void OnStartScene(object param)
	{
		AnnounceWebView.BootParam bootParam = param as AnnounceWebView.BootParam;

		UIRoot uiRoot = gameObject.GetComponent<UIRoot>();
		float rate = Screen.height / (float)uiRoot.manualHeight;
		float width = Screen.width - Screen.height * ((float)uiRoot.manualWidth / (float)uiRoot.manualHeight);
		int offsetTop = (int)(MonoSingleton<SystemSetting>.instance.webViewOffsetTop * rate);
		int offsetBottom = (int)(MonoSingleton<SystemSetting>.instance.webViewOffsetBottom * rate);
		int offsetLeft = (int)((width / 2) + MonoSingleton<SystemSetting>.instance.webViewOffsetLeft * rate);
		int offsetRight = (int)((width / 2) + MonoSingleton<SystemSetting>.instance.webViewOffsetRight * rate);

		webViewObject.Init((msg) => { return; }, true);
		webViewObject.LoadURL(CommonURL.Filter(bootParam.url));
		webViewObject.SetMargins(offsetLeft, offsetTop, offsetRight, offsetBottom);
		webViewObject.SetVisibility(true);
		main.gameObject.SetActive(true);
	}

	public void OnClickCancel()
	{
		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.AnnounceWebView);
	}
}
