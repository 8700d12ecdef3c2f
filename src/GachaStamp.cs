/*
 * Shows a stamp card. Show sends a "gacha/stamp/" request. OnReceiveResponse fills the labels, the
 * stamp list and the reset popup data, then starts the asset load, whose OnLoadAsset fills the
 * slots and hides the loading indicator. Reset goes OnTapResetButton, confirm popup,
 * OnExecuteReset, "gacha/stamp/reset/", then OnReceiveResetResponse. That last step either reloads
 * assets through OnLoadResetedAsset or goes straight to OnFinishedReset, which shows the result
 * popup. stampData, imageUrl, imageSize and the popup data are shared across these steps.
 */
using System.Collections.Generic;
using UnityEngine;

public class GachaStamp : MonoBehaviour
{
	/// <summary>
	/// The defaults of 400×100 are used only for a key missing from an "imgsize" entry. int.Parse
	/// throws on non-numeric text.
	/// </summary>
	private class ImageSize
	{
		public int width = 400;

		public int height = 100;

		public ImageSize(IDictionary<string, object> data)
		{
			object value;
			if (data.TryGetValue("width", out value))
			{
				width = int.Parse(value.ToString());
			}
			if (data.TryGetValue("height", out value))
			{
				height = int.Parse(value.ToString());
			}
		}
	}

	[SerializeField]
	private AssetBundleLoader loader;

	[SerializeField]
	private ImageLoader imageLoader;

	[SerializeField]
	private UITable table;

	[SerializeField]
	private UITexture headerTexture;

	[SerializeField]
	private UILabel headLabel;

	[SerializeField]
	private UILabel sheetLabel;

	[SerializeField]
	private UILabel bottomLabel;

	[SerializeField]
	private Commons.LongTap resetBtn;

	[SerializeField]
	private GachaStampPopup resetPopup;

	[SerializeField]
	private List<GachaStampItem> items = new List<GachaStampItem>();

	private string imageUrl;

	private List<GachaStampItem.Data> stampData = new List<GachaStampItem.Data>();

	private BonusData.Loaders loaders;

	private GachaStampPopup.Data resultPopData;

	private GachaStampPopup.Data resetPopData;

	private int currentStampId;

	private ImageSize imageSize;

	public void Show(GachaData.Gacha data)
	{
		// The id is kept so that OnExecuteReset can send the same stamp id.
		currentStampId = data.stampId;
		if (loaders == null)
		{
			loaders = new BonusData.Loaders(loader);
		}
		stampData.Clear();
		// The old header image is cleared so it is not shown while the new one loads.
		headerTexture.mainTexture = null;
		ProtocolService.DefaultService defaultService = new ProtocolService.DefaultService();
		defaultService.url = "gacha/stamp/";
		defaultService.request.param.Add("stamp", currentStampId);
		defaultService.onRecieveResponse += OnReceiveResponse;
		defaultService.isLoading = false;
		ProtocolManager.Request(defaultService);
		// The loading indicator shown here is hidden in OnLoadAsset.
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
	}

	private void OnReceiveResponse(ProtocolService.ProtocolServiceBase service)
	{
		IDictionary<string, object> param = service.responseObject.param;
		loader.Clear();
		object value;
		// A missing key leaves the value from an earlier Show in place, and that also holds for
		// imageUrl and imageSize.
		if (param.TryGetValue("imgurl", out value))
		{
			imageUrl = value.ToString();
		}
		if (param.TryGetValue("topmsg", out value))
		{
			headLabel.text = value.ToString();
		}
		if (param.TryGetValue("shtmsg", out value))
		{
			sheetLabel.text = value.ToString();
		}
		if (param.TryGetValue("btmmsg", out value))
		{
			bottomLabel.text = value.ToString();
		}
		if (param.TryGetValue("stamps", out value))
		{
			foreach (object item in value as object[])
			{
				stampData.Add(new GachaStampItem.Data(loaders, item as IDictionary<string, object>));
			}
		}
		if (param.TryGetValue("resetpop", out value))
		{
			resetPopData = new GachaStampPopup.Data(value as IDictionary<string, object>);
		}
		else
		{
			resetPopData = null;
		}
		// The reset button is visible only when the response supplied reset popup data.
		resetBtn.gameObject.SetActive(resetPopData != null);
		if (param.TryGetValue("imgsize", out value))
		{
			imageSize = new ImageSize(value as IDictionary<string, object>);
		}
		// EventDelegate.Set replaces the delegates already in onLoad, so only OnLoadAsset runs for
		// this load.
		EventDelegate.Set(loader.onLoad, OnLoadAsset);
		loader.Load(true);
	}

	private void OnLoadAsset()
	{
		gameObject.SetActive(true);
		if (!string.IsNullOrEmpty(imageUrl))
		{
			bool force = true;
			// With a known size, the texture is sized here and force is false; with no size, force
			// is true.
			if (imageSize != null)
			{
				headerTexture.width = imageSize.width;
				headerTexture.height = imageSize.height;
				force = false;
			}
			imageLoader.LoadTexture(headerTexture, imageUrl, force);
		}
		for (int i = 0; i < items.Count; i++)
		{
			GachaStampItem.Data data = null;
			GachaStampItem gachaStampItem = items[i];
			// Slots past the stamp count get null, and GachaStampItem.Init hides them.
			if (i < stampData.Count)
			{
				data = stampData[i];
			}
			gachaStampItem.Init(loaders, data);
		}
		// The table is laid out again after slots have been shown or hidden.
		table.Reposition();
		MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
	}

	public void OnClose()
	{
		// Hides the panel and releases the parsed stamps, loaded images and loader assets.
		gameObject.SetActive(false);
		stampData.Clear();
		imageLoader.Clear();
		loader.Unload();
		loaders.ClearCache();
	}

	public void OnTapResetButton()
	{
		resetPopup.ShowResetConfirm(resetPopData, OnExecuteReset);
	}

	public void OnExecuteReset()
	{
		ProtocolService.DefaultService defaultService = new ProtocolService.DefaultService();
		defaultService.url = "gacha/stamp/reset/";
		defaultService.request.param.Add("stamp", currentStampId);
		defaultService.onRecieveResponse += OnReceiveResetResponse;
		defaultService.isLoading = false;
		ProtocolManager.Request(defaultService);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
	}

	private void OnReceiveResetResponse(ProtocolService.ProtocolServiceBase service)
	{
		IDictionary<string, object> param = service.responseObject.param;
		// Decides whether the slots are rebuilt after a fresh asset load or only have their marks
		// cleared.
		bool hasNewStamps = false;
		object value;
		if (param.TryGetValue("imgurl", out value))
		{
			imageUrl = value.ToString();
			bool force = true;
			// "imgsize" is read only when the reset response also has "imgurl"; otherwise the
			// header stays unchanged.
			if (param.TryGetValue("imgsize", out value))
			{
				imageSize = new ImageSize(value as IDictionary<string, object>);
				headerTexture.width = imageSize.width;
				headerTexture.height = imageSize.height;
				force = false;
			}
			imageLoader.LoadTexture(headerTexture, imageUrl, force);
		}
		if (param.TryGetValue("stamps", out value))
		{
			stampData.Clear();
			foreach (object item in value as object[])
			{
				stampData.Add(new GachaStampItem.Data(loaders, item as IDictionary<string, object>));
			}
			hasNewStamps = true;
		}
		else
		{
			// With no new stamps, the slots keep their icons but every get mark is turned off.
			foreach (GachaStampItem stampItem in items)
			{
				stampItem.Mark(false);
			}
		}
		// A missing "resultpop" sets the data to null, and that null is what ShowResetResult
		// receives.
		if (param.TryGetValue("resultpop", out value))
		{
			resultPopData = new GachaStampPopup.Data(value as IDictionary<string, object>);
		}
		else
		{
			resultPopData = null;
		}
		if (param.TryGetValue("resetpop", out value))
		{
			resetPopData = new GachaStampPopup.Data(value as IDictionary<string, object>);
		}
		else
		{
			resetPopData = null;
		}
		// The button follows the new reset data, so a response without "resetpop" hides it.
		resetBtn.gameObject.SetActive(resetPopData != null);
		if (hasNewStamps)
		{
			// onLoad is pointed at OnLoadResetedAsset, so the reset load does not run
			// OnLoadAsset's header and show logic.
			EventDelegate.Set(loader.onLoad, OnLoadResetedAsset);
			loader.Load(true);
		}
		else
		{
			OnFinishedReset();
		}
	}

	private void OnLoadResetedAsset()
	{
		for (int i = 0; i < items.Count; i++)
		{
			GachaStampItem.Data data = null;
			GachaStampItem gachaStampItem = items[i];
			if (i < stampData.Count)
			{
				data = stampData[i];
			}
			gachaStampItem.Init(loaders, data);
		}
		table.Reposition();
		OnFinishedReset();
	}

	private void OnFinishedReset()
	{
		// Both reset paths end here, which hides the loading indicator started in OnExecuteReset.
		resetPopup.ShowResetResult(resultPopData);
		MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
	}
}
