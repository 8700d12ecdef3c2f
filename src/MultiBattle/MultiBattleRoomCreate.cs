/*
 * Implements the room creation panel. IsReady starts loading the area banner and returns false,
 * and once the load ends OnLoadAsset calls OnShowReady. OnActive applies the banner, the level
 * title and the saved name. Any button other than "return" validates the name and sends the create
 * request. A successful reply stores the room status and switches to battle-ready content, and a
 * failed reply shows the server's error text.
 */
using UnityEngine;

namespace MultiBattle
{
	public class MultiBattleRoomCreate : MultiBattlePanel
	{
		[SerializeField] private AssetBundleLoader loader;
		[SerializeField] private UITexture texture;
		[SerializeField] private UISprite titleSprite;
		[SerializeField] private UIInputEx nameInput;
		[SerializeField] private Commons.LongTap execButton;

		//-----------------------------------------------------------------
		public override bool IsReady()
		{
			// Returning false defers showing the panel until the banner load calls OnLoadAsset.
			loader.Clear();
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
			loader.Add("multibattle/banner/" + areaData.areaid.ToString());
			EventDelegate.Set(loader.onLoad, OnLoadAsset);
			loader.Load(true);
			return false;
		}

		public override void OnLoadAsset()
		{
			OnShowReady();
		}

		public void OnChangeName()
		{
			roomName = nameInput.value;
			// The exec button stays enabled only while the name is non-empty.
			execButton.isEnabled = roomName.Length > 0;
		}

		public override void OnActive()
		{
			MonoSingleton<SceneManager>.instance.HideLoading(0f, false);

			// The path must match the one queued in IsReady, or no banner texture is found.
			texture.mainTexture = loader.LoadObject("multibattle/banner/" + areaData.areaid.ToString(), "L") as Texture2D;
			// The level is padded to two digits, so level 3 gives "multi_imgtxt_03".
			titleSprite.spriteName	= string.Format("multi_imgtxt_{0:00}", battleLevel);
			titleSprite.MakePixelPerfect();

			nameInput.value = roomName;
			execButton.isEnabled = roomName.Length > 0;
		}

		public void OnPressButton(GameObject go)
		{
			switch (go.name)
			{
			// Every button name except "return" reaches this branch and attempts creation.
			default:
				roomName = nameInput.value;
				// A non-empty name is checked for NG words first, then for a length over 20
				// characters; either check shows an alert and stops.
				if (!string.IsNullOrEmpty(roomName)) {
					if (MonoSingleton<DataManager>.instance.FindNGWord(roomName)) {
						Alert.cautionDesc = Localization.Get("CMN_CANT_SET_NG_WORD");
						MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert, null);
						return;
					}
					else if (roomName.Length > 20) {
						Alert.cautionDesc = Localization.Get("MULTI_BTL_NAME_WITHIN");
						MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert, null);
						return;
					}
				}
				// An empty name sends no request and shows no alert.
				if (roomName.Length > 0)
				{
					var service = new ProtocolService.DefaultService();
					service.url = "multibattle/room/create/";
					service.onRecieveResponse += this.OnReceiveProtocol;
					service.request.param.Add("type",	((int)roomType).ToString());
					service.request.param.Add("areaid",	areaData.areaid.ToString());
					service.request.param.Add("level",	battleLevel.ToString());
					service.request.param.Add("name",	roomName);
					service.isLoading = false;
					ProtocolManager.Request(service);
					MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
				}
				break;
			case "return":
				SetContent(CONTENT.TYPESELECT);
				break;
			}
		}

		public void OnReceiveProtocol(ProtocolService.ProtocolServiceBase service)
		{
			MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
			
			var info = new RoomInfo(service.responseObject.param);

			if (info.rcode == RCODE.OK)
			{
				roomStatus = info.status;
				SetContent(CONTENT.BATTLEREADY);
			}
			else {
				MultiBattlePopup.ShowAlert(info.err_info);
			}
		}

		public override void OnInActive()
		{
			// The banner texture is released when the panel deactivates.
			texture.mainTexture = null;
		}
	}
}
