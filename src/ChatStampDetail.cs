/*
 * Shows the detail for one chat stamp. OnStartScene looks the stamp up by the boot parameter's mid
 * and loads its atlas through the asset bundle loader; only after the load does it reveal the
 * panel and draw the sprite. OnTapCancel closes the scene.
 */
using UnityEngine;

class ChatStampDetail : MonoBehaviour {
	internal class BootParam {
		internal long mid;
		internal BootParam( long mid ) {
			this.mid = mid;
		}
	}

	[SerializeField]
	AssetBundleLoader loader;

	[SerializeField]
	GameObject main;
	
	[SerializeField]
	UISprite stampSprite;

	[SerializeField]
	UILabel nameLabel;

	[SerializeField]
	UILabel descLabel;

	MasterData.ChatStamp master;

	Commons.ChatStampUtility stampUtil;


	void Awake() {
		main.gameObject.SetActive( false );
	}

	internal void OnStartScene( object obj ) {
		MonoSingleton<SceneManager>.instance.ShowLoading( true, Loading.TYPE.CONNECT );

		BootParam param = obj as BootParam;

		this.master = MonoSingleton<DataManager>.instance.GetChatStamp( param.mid );
		this.stampUtil = new Commons.ChatStampUtility( loader, new int[] { master.atlas } );

		// The handler clears itself so it runs only once, and it is added before Load is called.
		this.loader.onLoad.Add( new EventDelegate( delegate() {
			this.loader.onLoad.Clear();

			this.main.gameObject.SetActive( true );
			this.stampUtil.TryToSetStampSprite( string.Format("[stamp:{0}]", this.master.mid), this.stampSprite );

			MonoSingleton<SceneManager>.instance.HideLoading();
		}));
		this.loader.Load( true );
	}

	public void OnTapCancel() {
		MonoSingleton<SceneManager>.instance.RemoveScene( SceneId.ChatStampDetail );
	}
}
