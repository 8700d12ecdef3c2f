/*
 * Drives a three-stage popup for opening a present pack. Show stores the parent Present, the asset
 * loaders and the item, resets the confirm, success and failure views, and then shows the confirm
 * view. OnClickPackOpen sends the item id to the pack-open endpoint and, on response, shows either
 * the success view or the failure view. A successful response also builds the PackParty held in
 * packParty, which the two follow-up buttons read, and asks the parent's active tab to refresh.
 */
using System.Collections.Generic;
using ProtocolService;
using UnityEngine;

public class PresentPackItemOpenPopup : MonoBehaviour
{
	[SerializeField] ConfirmView confirmView;
	[SerializeField] SuccessView successView;
	[SerializeField] FailureView failureView;

	BonusData.Loaders loaders;
	PresentData.Item data;
	PartyData.PackParty packParty;
	Present root;

	/// <summary>
	/// All three views are hidden first so that a view left over from an earlier opening can't show
	/// behind the confirm view.
	/// </summary>
	public void Show(Present root, BonusData.Loaders loaders, PresentData.Item data)
	{
		this.root = root;
		this.loaders = loaders;
		this.data = data;

		confirmView.Hide();
		successView.Hide();
		failureView.Hide();

		gameObject.SetActive(true);

		confirmView.Show(loaders, data);
	}

	public void OnTapCancel()
	{
		gameObject.SetActive(false);
	}

	public void OnClickPackOpen()
	{
		// Cleared before each request so the set-party buttons do nothing unless this request
		// succeeds.
		packParty = null;

		var service = new DefaultService();
		service.url = "present/packopen/";
		service.request.param.Add("id", data.id);
		service.onRecieveResponse += response =>
		{
			MonoSingleton<SceneManager>.instance.HideLoading(0f, false);

			confirmView.Hide();

			IDictionary<string, object> param = response.responseObject.param;
			object value;
			// Only the presence of the success key is checked, not its value, so any response
			// without that key gets the failure view.
			if (param.TryGetValue("success", out value))
			{
				successView.Show(loaders, data, param);
				packParty = new PartyData.PackParty(param);
				root.ActiveTabView.RequestIndex(true);
			}
			else
			{
				failureView.Show(loaders, data, param);
			}
		};
		// Loading is shown through SceneManager right after the request and hidden at the top of
		// the response handler, so these two calls stay paired.
		service.isLoading = false;
		ProtocolManager.Request(service);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
	}

	public void OnClickSetPartyPack()
	{
		if (packParty != null)
		{
			MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.PartyEdit, packParty);
		}
	}

	public void OnClickNotSetPartyPack()
	{
		// The alert needs a non-empty description, so the tap is ignored when no pack was opened
		// successfully or manual_desc is empty.
		if (packParty != null && !string.IsNullOrEmpty(packParty.manual_desc))
		{
			Alert.cautionDesc = packParty.manual_desc;
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert);
		}
	}

	class BaseView
	{
		[SerializeField] GameObject baseGroup;

		public virtual void Show()
		{
			baseGroup.SetActive(true);
		}

		public void Hide()
		{
			baseGroup.SetActive(false);
		}
	}

	[System.Serializable]
	class ConfirmView : BaseView
	{
		[SerializeField] ItemIcon itemIcon;
		[SerializeField] UILabel label1;

		public void Show(BonusData.Loaders loaders, BonusData.Item item)
		{
			itemIcon.Init(loaders.itemAsset, item.category, item.type, (int)item.mid);
			label1.text = Localization.Format("PRESENT_RECEIVED_CONFIRM_FORMAT", item.name);

			Show();
		}
	}

	[System.Serializable]
	class SuccessView : BaseView
	{
		[SerializeField] ItemIcon itemIcon;
		[SerializeField] UILabel label;

		public void Show(BonusData.Loaders loaders, BonusData.Item item, IDictionary<string, object> dict)
		{
			itemIcon.Init(loaders.itemAsset, item.category, item.type, (int)item.mid);
			label.text = Localization.Format("PRESENT_SET_PARTY_CONFIRM_FORMAT",
											System.Environment.NewLine,
											item.name);
			Show();
		}
	}

	[System.Serializable]
	class FailureView : BaseView
	{
		[SerializeField] ItemIcon itemIcon;
		[SerializeField] UILabel label;

		public void Show(BonusData.Loaders loaders, BonusData.Item item, IDictionary<string, object> data)
		{
			itemIcon.Init(loaders.itemAsset, item.category, item.type, (int)item.mid);
			object value;
			// A count missing from the response shows as 0, so the failure text still formats with
			// all four values.
			label.text = Localization.Format("PRESENT_HAVE_FORMAT",
												System.Environment.NewLine,
												data.TryGetValue("own_card", out value) ? value.ToString() : 0.ToString(),
												data.TryGetValue("card_limit", out value) ? value.ToString() : 0.ToString(),
												data.TryGetValue("own_accs", out value) ? value.ToString() : 0.ToString(),
												data.TryGetValue("accs_limit", out value) ? value.ToString() : 0.ToString());
			Show();
		}
	}
}
