/*
 * Shows a friend-invitation screen. OnStartScene requests "invitation/" and parses the reply into
 * InvitationData. It queues the bundled banner only when no banner URL came back, then reveals the
 * panel once the bundle loader finishes. OnSendInvitation shares the received text and URL, so it
 * needs the response to have arrived first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FriendInvitation : MonoBehaviour 
{
	[SerializeField] AssetBundleLoader loader;
	[SerializeField] ImageLoader imageLoader;
	[SerializeField] GameObject main;
	[SerializeField] UITexture bannerTexture;
	[SerializeField] UILabel remainLabel;

	BonusData.Loaders loaders;
	InvitationData invitationData;
	[SerializeField]
	List<RewardBox> rewardBoxes = new List<RewardBox>();

	void Awake()
	{
		// Stays hidden until the loader's onLoad callback runs.
		main.SetActive(false);
	}
	
	public void OnStartScene()
	{
		loaders = new BonusData.Loaders(loader);
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "invitation/";
		service.onRecieveResponse += (response) => {
			invitationData = new InvitationData(loaders, response.responseObject.param);

			remainLabel.text = string.Format(invitationData.format, invitationData.remain);

			if (string.IsNullOrEmpty(invitationData.bannerUrl)) {
				loader.Add("common/notice/invitation");
			}

			loader.onLoad.Add(new EventDelegate(() => {
				main.SetActive(true);

				for (int i = 0; i < rewardBoxes.Count; i++) {
					// The last `remain` boxes are closed. For example, with 5 boxes and remain 2,
					// i+1 exceeds 3 only for indices 3 and 4.
					rewardBoxes[i].isClose = i + 1 > rewardBoxes.Count - invitationData.remain;
				}

				if (string.IsNullOrEmpty(invitationData.bannerUrl)) {
					bannerTexture.mainTexture = loader.LoadObject("common/notice/invitation", "invitation.png") as Texture2D;
				} else {
					imageLoader.LoadTexture(bannerTexture, invitationData.bannerUrl, true);
				}

				SceneManager.instance.HideLoading(0f, false);
			}));
			// Load is called in both branches because the panel is only shown from the onLoad
			// callback.
			loader.Load(true);
		};

		service.isLoading = false;
		ProtocolManager.Request(service);
		// The loading indicator is hidden again at the end of that onLoad callback.
		SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
	}

	public void OnSendInvitation()
	{
		SocialConnector.Share(invitationData.text, invitationData.url, null);
	}

	public void OnClose()
	{
		SceneManager.instance.RemoveScene(SceneId.FriendInvitation);
	}

	class InvitationData 
	{
		public int remain;
		public string url = string.Empty;
		public string text = string.Empty;
		public string format = string.Empty;
		List<BonusData.Item> rewards = new List<BonusData.Item>();
		public string bannerUrl = string.Empty;
		
		public InvitationData(BonusData.Loaders loaders, IDictionary<string, object> data)
		{
			object obj;
			if (data.TryGetValue("url", out obj)) url = obj.ToString();
			if (data.TryGetValue("text", out obj)) text = obj.ToString();
			if (data.TryGetValue("format", out obj)) format = obj.ToString();
			// The value must parse as an integer, or int.Parse throws. If the key is missing,
			// remain stays 0 and every box opens.
			if (data.TryGetValue("remain", out obj)) remain = int.Parse(obj.ToString());
			if (data.TryGetValue("banner", out obj)) bannerUrl = obj.ToString();
		}
	}

	[System.Serializable]
	class RewardBox
	{
		[SerializeField] GameObject closeSprite;
		[SerializeField] GameObject openSprite;

		public bool isClose
		{
			get {
				return closeSprite.activeSelf;
			}
			set {
				closeSprite.SetActive(value);
				// Reads back closeSprite's state, so exactly one sprite is active.
				openSprite.SetActive(!closeSprite.activeSelf);
			}
		}
	}
}
