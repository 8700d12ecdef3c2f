/*
 * Sends a campaign present request only when DataManager holds campaign data. If the server
 * replies with status 0, the present panel is shown; any other reply removes the scene. The
 * campaign data is cleared as soon as any reply arrives, so a later start closes at once instead
 * of repeating the request.
 */
using UnityEngine;
using System.Collections;

public class CampaignPresent : MonoBehaviour {
	public GameObject main;

	void Awake() {
		// open after send request
		main.SetActive(false);
	}

	public void OnStartScene() {
		if (MonoSingleton<DataManager>.instance.campaignData == null) {
			// end
			OnClose();
		}
		else {
			// start campaign present request.
			ProtocolService.DefaultService service = new ProtocolService.DefaultService();
			service.url = "campaign/present/";
			service.request.param.Add("cid", MonoSingleton<DataManager>.instance.campaignData.cid);
			service.request.param.Add("code", MonoSingleton<DataManager>.instance.campaignData.code);
			service.onRecieveResponse += OnReceive;

			ProtocolManager.Request(service);
		}
	}

	void OnReceive(ProtocolService.ProtocolServiceBase service) {
		MonoSingleton<DataManager>.instance.campaignData = null;

		System.Collections.Generic.IDictionary<string, object> param = service.responseObject.param;

		object val = null;
		// A reply without a "status" key counts as 1, so the scene closes rather than showing
		// presents.
		int status = 1;	// default end.

		// check result
		if (param.TryGetValue("status", out val)) {
			status = int.Parse(val.ToString());
		}

		if (status==0) {
			// open presents
			main.SetActive(true);
		}
		else {
			// end
			OnClose();
		}
	}

	public void OnClose() {
		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.CampaignPresent);
	}
}
