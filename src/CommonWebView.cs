/*
 * Shows a page inside an embedded web view as its own scene, or hands it to the external browser.
 * OnStartScene reads a BootParam and sets the title. It then either opens the given URL at once or
 * asks the server for one. While the server request runs, a connection loader is shown. OnReceive
 * hides the loader and picks the display mode from the response. The onOpen callback runs once the
 * page has been shown by either route. OnClickCancel closes the scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class CommonWebView : MonoBehaviour
{
	/*=========================================================================*/
	/* TYPE : CLASS
	/*=========================================================================*/
	// シーン引数
	public class BootParam
	{
		public	CommonWebView.TYPE		type;
		public	int						urlid;
		public	int						subid;
		public	string					title;
		/// <summary>
		/// When non-empty, the server request is skipped and this URL is loaded directly.
		/// </summary>
		public	string					directUrl;
		/// <summary>
		/// Not set by the constructor, so a caller assigns it after construction; OnStartScene
		/// copies it into the component's own onOpen.
		/// </summary>
		public	CommonWebView.OnOpenCallback	onOpen;

		public BootParam(
			CommonWebView.TYPE type = CommonWebView.TYPE.NONE, 
			int urlid = 0,
			int subid = 0,
			string title = null,
			string url = null)
		{
			this.type      = type;
			this.urlid     = urlid;
			this.subid     = subid;
			this.title     = title;
			this.directUrl = url;
			this.onOpen    = null;
		}
	}

	/*=========================================================================*/
	/* TYPE : DELEGATE
	/*=========================================================================*/
	public					delegate void		OnOpenCallback();

	/*=========================================================================*/
	/* TYPE : ENUM
	/*=========================================================================*/
	public enum TYPE
	{
		// 自作code
		NONE				= 0,

		// server側code
		HELP				= 1,
		GACHARATE			= 10,
		INQUIRY				= 100,
	}

	/*=========================================================================*/
	/* VAR
	/*=========================================================================*/
	private static				Action<string>				cmx;
	public						OnOpenCallback				onOpen;

	/// <summary>
	/// Only HELP and GACHARATE have default localization keys, so NONE and INQUIRY get a blank
	/// title unless one is passed in.
	/// </summary>
	private static  readonly	Dictionary<TYPE, string>	defaultTitle = new Dictionary<TYPE, string>()
																		{
																			{ TYPE.HELP,		"CMN_HELP"					},
																			{ TYPE.GACHARATE,	"GACHA_PROVISION_PERCENTAGE"},
																		};

	[SerializeField]
								GameObject 					main;
	[SerializeField]
								UILabel 					titleLabel;
	[SerializeField]
								WebViewObject				webViewObject;

	/*---------------------------------------------------------------------------*/
	private void Awake()
	{
		// The panel stays hidden until OpenWebView runs, so it is never shown when the page goes
		// to the external browser.
		main.gameObject.SetActive(false);
	}

	public void OnStartScene(object param)
	{
		CommonWebView.BootParam bootParam = param as CommonWebView.BootParam;
		if(bootParam == null)
		{
			// A null or wrongly typed argument falls back to the HELP page with urlid 1.
			bootParam = new CommonWebView.BootParam(CommonWebView.TYPE.HELP, 1);
		}

		onOpen = bootParam.onOpen;

		if(string.IsNullOrEmpty(bootParam.title))
		{
			titleLabel.text = defaultTitle.ContainsKey(bootParam.type) ? Localization.Get(defaultTitle[bootParam.type]) : string.Empty;
		}
		else
		{
			titleLabel.text = bootParam.title;
		}

		if(string.IsNullOrEmpty(bootParam.directUrl))
		{
			ProtocolService.DefaultService	service = new ProtocolService.DefaultService();

			service.url		= "announce/url/";
			// The enum is sent as its integer value, so GACHARATE goes out as 10.
			service.request.param.Add("type"   , (int)bootParam.type);
			service.request.param.Add("urlid"  , bootParam.urlid);
			service.request.param.Add("subid"  , bootParam.subid);
			service.onRecieveResponse	+= OnReceive;
			service.isLoading			= false;
			ProtocolManager.Request(service);

			// Paired with HideLoading in OnReceive, which runs when the response arrives.
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
		}
		else
		{
			OpenWebView(bootParam.directUrl);
		}
	}

	private void OnReceive(ProtocolService.ProtocolServiceBase service)
	{
		IDictionary<string, object>	param = service.responseObject.param;

		string	url		= string.Empty;
		string	title	= string.Empty;

		object	value;
		// A missing url leaves an empty string, which is still passed to CommonURL.Filter.
		if(param.TryGetValue("url",   out value))	url   = value.ToString();
		if(param.TryGetValue("title", out value))	title = value.ToString();

		// A server title replaces the one set in OnStartScene only when it is non-empty.
		if(!string.IsNullOrEmpty(title))
		{
			titleLabel.text = title;
		}

		int		mode	= 0;
		// int.Parse throws if mode is present but not numeric text; an absent mode means 0, the
		// web view.
		if(param.TryGetValue("mode",  out value))	mode  = int.Parse(value.ToString());

		MonoSingleton<SceneManager>.instance.HideLoading(0f, false);

		if(mode == 1)
		{
			// In mode 1, onOpen still fires, and the scene is removed right away since nothing is
			// shown in-app.
			Application.OpenURL(CommonURL.Filter(url));
			if(onOpen != null)
			{
				onOpen();
			}
			MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.CommonWebView);
		}
		else
		{
			OpenWebView(url);
		}
	}

	private void OpenWebView(string url)
	{
		// The design resolution comes from the UIRoot on this same object, so the component must
		// sit beside it.
		UIRoot uiRoot = gameObject.GetComponent<UIRoot>();

		int screenWidth     = uiRoot.manualWidth;
		int screenHeight    = uiRoot.manualHeight;
		// 縮小率を求めるのに幅が変動するものを求める意味がないので高さで
		// Screen.width/(float)screenWidth = Screen.height/(float)screenHeight
		float rate          = Screen.height / (float)screenHeight;

		// スクリーン高さ px
		int offsetTop       = (int)(MonoSingleton<SystemSetting>.instance.webViewOffsetTop    * rate);    // スクリーン上px余白
		// Offsets from SystemSetting are in design units and scaled to pixels, e.g. design height
		// 1280 on a 1920 px screen gives rate 1.5, so 100 becomes 150 px.
		int offsetBottom    = (int)(MonoSingleton<SystemSetting>.instance.webViewOffsetBottom * rate);    // スクリーン下px余白
		// スクリーン幅 px
		float width         = Screen.width - Screen.height * ((float)screenWidth / (float)screenHeight);
		int offsetLeft      = (int)((width / 2)  + MonoSingleton<SystemSetting>.instance.webViewOffsetLeft  * rate); // スクリーン左px余白
		int offsetRight     = (int)((width / 2)  + MonoSingleton<SystemSetting>.instance.webViewOffsetRight * rate); // スクリーン右px余白

		// Messages sent from the page are ignored.
		webViewObject.Init(
			(msg) =>
			{
				return;
			},
			true
		);
		webViewObject.LoadURL(CommonURL.Filter(url));
		// Margins are in screen pixels, matching the values computed above.
		webViewObject.SetMargins(offsetLeft, offsetTop, offsetRight, offsetBottom);
		webViewObject.SetVisibility(true);

		main.gameObject.SetActive(true);
		if(onOpen != null)
		{
			onOpen();
		}
	}

	/*---------------------------------------------------------------------------*/
	public void OnClickCancel()
	{
		// The scene id comes from the SceneRoot on this object, so the same handler closes
		// whichever scene id this instance was given.
		SceneId	id = this.GetComponent<SceneRoot>().sceneId;
		MonoSingleton<SceneManager>.instance.RemoveScene(id);
	}
}
