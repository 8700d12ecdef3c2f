/*
 * Drives the treasure-draw scene. On start it requests the treasure data, picks the ticket or
 * result view from the response status, lets that view queue its assets, and loads them together
 * with the background. When loading ends it shows the background, the main panel and the chosen
 * view, and hands the loader to that view. The return button goes to the scene in the boot
 * parameters, the Colosseum by default.
 */
using UnityEngine;

public class TreasureDraw : MonoBehaviour
{
	public class BootParam
	{
		public SceneId returnSceneId = SceneId.Colosseum;
	}

	/// <summary>
	/// Values match the status code in the response.
	/// </summary>
	private enum VIEWTYPE {
		TICKET = 1,
		RESULT = 2
	}
	
	[SerializeField] private AssetBundleLoader loader;
	[SerializeField] private GameObject main;
	[SerializeField] private UILabel titleLabel;
	[SerializeField] private UITexture bgTexture;

	[SerializeField] private TreasureDrawViewTicket ticketView;
	[SerializeField] private TreasureDrawViewResult resultView;

	private BootParam bootParam;
	private TreasureDrawView activeView;

	void Awake()
	{
		main.gameObject.SetActive(false);
		ticketView.gameObject.SetActive(false);
		resultView.gameObject.SetActive(false);
	}
	
	public void OnStartScene(object param)
	{
		bootParam = param as BootParam;
		if (bootParam == null)
		{
			bootParam = new BootParam();
		}

		var request = new ProtocolService.DefaultService();
		request.url = "colosseum/treasure/";
		request.onRecieveResponse += OnReceiveResponse;
		request.isLoading = false;
		ProtocolManager.Request(request);
		SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0.0f);
	}

	private void OnReceiveResponse(ProtocolService.ProtocolServiceBase service)
	{
		var data = service.responseObject.param;
		object obj;
		// A missing status, or any value other than 2, falls back to the ticket view.
		var status = VIEWTYPE.TICKET;
		if (data.TryGetValue("status", out obj))
		{
			status = (VIEWTYPE) int.Parse(obj.ToString());
		}
		if (status == VIEWTYPE.RESULT)
		{
			titleLabel.text = Localization.Get("CLSM_TREASURE_ANNOUNCE");
			activeView = resultView;
		}
		else
		{
			titleLabel.text = Localization.Get("CLSM_TREASURE");
			activeView = ticketView;
		}

		// The loader is cleared before the active view queues its assets, so this load covers only
		// the current view and background.
		loader.Clear();
		activeView.OnReceiveResponse(loader, data);
		loader.Add("common_bg/common_bg_18");
		EventDelegate.Set(loader.onLoad, OnLoadAsset);
		loader.Load(true);
	}

	public void OnLoadAsset()
	{
		bgTexture.mainTexture = loader.LoadObject("common_bg/common_bg_18", "bg.png") as Texture2D;
		SceneManager.instance.HideLoading(0.0f);
		main.gameObject.SetActive(true);
		activeView.gameObject.SetActive(true);
		activeView.OnLoadAsset(loader);
	}

	public void OnTapReturn()
	{
		MonoSingleton<SceneManager>.instance.ChangeScene(bootParam.returnSceneId);
	}
}
