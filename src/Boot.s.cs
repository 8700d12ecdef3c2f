using UnityEngine;

public class Boot : MonoBehaviour {

	void OnStartScene(object param) {
		MonoSingleton<CommonDebugWindow>.instance.AddMessage("InVer."+MonoSingleton<SystemSetting>.instance.version);

		MonoSingleton<SystemSetting>.instance.ReplaceDomain("http://app.gameserver.example/alchro/");
		MonoSingleton<SystemSetting>.instance.ReplaceImgDomain("http://patch.gameserver.example/alchro/");
		MonoSingleton<SystemSetting>.instance.ReplaceChatUrl("ws://chat.gameserver.example/socket.io/?EIO=4&transport=websocket");
		
		// for debug domain persistence
		MonoSingleton<SystemSetting>.instance.ReplaceDomain(MonoSingleton<SystemSetting>.instance.domain);
		MonoSingleton<SystemSetting>.instance.ReplaceImgDomain(MonoSingleton<SystemSetting>.instance.imgDomain);
		MonoSingleton<SystemSetting>.instance.ReplaceChatUrl(MonoSingleton<SystemSetting>.instance.chaturl);

		AppsFlyerEvent.Init();
		AppsFlyerEvent.SendGeneralEvent("af_start");
		
		#if UNITY_ANDROID
		GooglePlayGames.BasicApi.PlayGamesClientConfiguration config = new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder ().Build ();
		GooglePlayGames.PlayGamesPlatform.InitializeInstance (config);
		// recommended for debugging:
		GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
		// Activate the Google Play Games platform
		GooglePlayGames.PlayGamesPlatform.Activate ();
		#endif
		
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.Title, null);
	}
}
