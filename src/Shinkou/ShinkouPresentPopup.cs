/*
 * Opens in three steps: Show requests shinkou/present/ under the connect loading,
 * OnReceiveProtocol builds the present data and starts its asset loads, and OnLoadAsset hides the
 * loading and opens the popup with the callback that Show kept.
 */
using UnityEngine;

namespace Shinkou
{
	/// <summary>
	/// The presents the companions have sent; closes with the present data it loaded.
	/// </summary>
	public class ShinkouPresentPopup : ShinkouPopup
	{
		[SerializeField]
		private AssetBundleLoader loader;
		[SerializeField]
		private UILabel countLabel;

		private Callback callback;
		private ShinkouPresentData presentData;

		public override void Show(Callback callback)
		{
			this.callback = callback;
			var service = new ProtocolService.DefaultService();
			service.url = "shinkou/present/";
			service.onRecieveResponse += OnReceiveProtocol;
			service.isLoading = false;
			ProtocolManager.Request(service);
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
		}

		public void OnReceiveProtocol(ProtocolService.ProtocolServiceBase service)
		{
			// Cleared first so that only the new present data's loads are in the loader.
			loader.Clear();
			presentData = new ShinkouPresentData(new BonusData.Loaders(loader), service.responseObject.param);
			// Set rather than added, so OnLoadAsset is the only onLoad handler.
			EventDelegate.Set(loader.onLoad, new EventDelegate.Callback(OnLoadAsset));
			loader.Load(true);
		}

		public void OnLoadAsset()
		{
			MonoSingleton<SceneManager>.instance.HideLoading();
			countLabel.text = presentData.presents.Count.ToString();
			base.Show(callback);
		}

		public void OnPressClose()
		{
			Close(presentData);
		}
	}
}
