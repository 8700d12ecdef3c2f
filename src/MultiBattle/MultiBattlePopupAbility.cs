using UnityEngine;
using System.Collections.Generic;

namespace MultiBattle
{
	/// <summary>
	/// Popup listing the multi skills: owned ones can be picked, and OK closes with the picked
	/// msid ("0" for none), Close with an empty string.
	/// </summary>
	public class MultiBattlePopupAbility : MultiBattlePopupBase
	{
		/// <summary>The popup list of MultiBattlePopup finds this popup by its type.</summary>
		public MultiBattlePopupAbility()
		{
			popupType = POPUPTYPE.ABILITY;
		}

		[SerializeField] private UIGrid			grid;
		[SerializeField] private GameObject		itemPrefab;

		public class Param
		{
		}

		private List<MultiBattleAbilityItem>	items = new List<MultiBattleAbilityItem>();

		//-----------------------------------------------------------------
		public override void Show(object param, UIPopup.Callback callback)
		{
			onClose = callback;

			var service = new ProtocolService.DefaultService();
			service.url = "multibattle/ability/";
			service.onRecieveResponse += this.OnReceiveProtocol;
			service.isLoading = false;
			ProtocolManager.Request(service);
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
		}

		public void OnReceiveProtocol(ProtocolService.ProtocolServiceBase service)
		{
			MonoSingleton<SceneManager>.instance.HideLoading(0f, false);

			items.Clear();
			NGUITools.DestroyChildren(grid.transform);

			object obj;
			if (service.responseObject.param.TryGetValue("abilities", out obj)) {
				foreach (var o in obj as object[]) {
					var data = new AbilityData(o as IDictionary<string, object>);
					// The skill set now starts out picked.
					data.selected = data.isset;

					var item = NGUITools.AddChild(grid.gameObject, itemPrefab).GetComponent<MultiBattleAbilityItem>();
					item.onPress = this.OnPressItem;
					item.data = data;
					items.Add(item);
				}
			}
			grid.Reposition();

			Show(onClose);
		}

		private void OnPressItem(MultiBattleAbilityItem item)
		{
			// Skills not owned cannot be picked; picking one drops the previous pick.
			if (item.data == null || !item.data.isowned)
				return;

			foreach (var i in items) {
				i.data.selected = (i == item) ? !i.data.selected : false;
				i.UpdateData();
			}
		}

		public void OnPressOk()
		{
			long msid = 0;
			foreach (var i in items) {
				if (i.data.selected)
					msid = i.data.msid;
			}
			Close(msid.ToString());
		}

		public void OnPressClose()
		{
			Close(string.Empty);
		}
	}
}
