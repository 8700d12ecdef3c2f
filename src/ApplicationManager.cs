using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's application-wide handlers: every protocol service answers to OnRecieveResponse first
/// (the player's data in a reply is taken in) and, on failure, to OnRecieveResponseError (the
/// Alert scene shows the error).
/// </summary>
public class ApplicationManager : MonoSingleton<ApplicationManager>
{
	/// <summary>The device language, as Unity names it.</summary>
	public static string language { get { return "Japanese"; } }

	/// <summary>The platform sent in each request's header.</summary>
	public static string platform { get { return "Android"; } }

	/// <summary>Reset at each login: the session's one-time sends go out again.</summary>
	public static void Reset()
	{
		if (!instance) return;
		instance.sentConversionData = false;
	}

	/// <summary>The "not enough gems, go to the shop?" popup that screens open.</summary>
	public GotoShopConfirmPopup gotoShopPopup;

	private bool sentConversionData;

	/// <summary>
	/// Called each time My Page opens; the install tracker hears of the login once a session
	/// ("ac_login", the one event of AppsFlyerEvent's map that nothing else sends).
	/// </summary>
	public void SendAppsFlyerConvesionData()
	{
		if (sentConversionData) return;
		sentConversionData = true;
		AppsFlyerEvent.SendGeneralEvent("ac_login");
	}

	/// <summary>
	/// On a phone the ad service hands the device's advertising ID on; there is no ad service
	/// here, so there is nothing to send.
	/// </summary>
	public void SendAdvertisementID()
	{
	}

	/// <summary>
	/// My Page calls this once after a start from the title ("QP値の更新"); the reply of any
	/// request that carries "player" already refreshes the QP in OnRecieveResponse, and the first
	/// commit names no request of its own for it, so nothing more is sent.
	/// </summary>
	public void RequestRefreshToken()
	{
	}

	/// <summary>A reply carrying "player" updates the player's data and the header.</summary>
	public void OnRecieveResponse(ProtocolService.ProtocolServiceBase service)
	{
		object o;
		if (service.responseObject.param.TryGetValue("player", out o) && o is IDictionary<string, object>) {
			PlayerData data = new PlayerData(o as IDictionary<string, object>);
			MonoSingleton<DataManager>.instance.playerData = data;
			Header header = MonoSingleton<SceneManager>.instance.GetHeader();
			if (header != null) {
				header.player = data;
			}
		}
	}

	/// <summary>Shows the failed service in the Alert scene, once at a time.</summary>
	public void OnRecieveResponseError(ProtocolService.ProtocolServiceBase service)
	{
		if (!MonoSingleton<SceneManager>.instance.sceneIds.Contains(SceneId.Alert)) {
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert, service);
		}
	}
}
