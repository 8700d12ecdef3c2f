/*
 * Shows the guild chat through a shared chat popup. Init must run before Show: it stores the guild
 * data that the per-row callback reads and passes the loader, send callback and boot parameters to
 * the popup. Show then starts the popup in guild mode with OnInitializeItem to fill each row and
 * Hide as its close action. Other methods forward to the popup.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LMF;
using GuildData;

public class GuildHomeChatRoom : MonoBehaviour {
	[SerializeField] Commons.ChatRoomPopupPrefab chatPopup = null;

	internal MessageItem calcItem {
		get {
			return chatPopup.calcItem;
		}
	}

	GuildHomeData homeData;

	internal void Init(AssetBundleLoader loader, GuildHomeData homeData, System.Action<string> onSendActual) {
		this.homeData = homeData;
		chatPopup.AddAsset(loader, onSendActual, homeData.chatBootParam);
	}

	internal void UpdateMessages(List<MessageRoomData.MessageData> messages) {
		chatPopup.messages = messages;
	}

	internal void Show() {
		gameObject.SetActive(true);
		chatPopup.Init(Commons.ChatRoomPopupPrefab.CHATTYPE.GUILD, OnInitializeItem, Hide);
	}

	void OnInitializeItem(GameObject go, int wrapIndex, int realIndex) {
		string uid = MonoSingleton<DataManager>.instance.playerData.uid;
		var showItems = chatPopup.messages;
		// Rows whose realIndex falls outside the current message list are left unchanged.
		if (showItems != null && showItems.Count > 0 && showItems.Count > realIndex) {
			var messageItem = go.GetComponent<MessageItem>();
			var data = showItems[realIndex];
			// The sender id is converted to a string because member uids are stored as strings.
			var member = homeData.guildMembers.FirstOrDefault(m => m.uid == data.uid.ToString());
			if (member != null) {
				messageItem.Init(member, member.name, chatPopup.iconAsset, data, member.uid == uid, member.IsMaster(), member.IsSubMaster(), chatPopup.chatStamp);
			} else {
				// A sender who is no longer a member is looked up among departed members and gets
				// no self, master or sub-master flags. If neither list has them, null and an empty
				// name are passed.
				var leaved = homeData.leavedMembers.FirstOrDefault(l => l.uid == data.uid.ToString());
				messageItem.Init(leaved, leaved != null ? leaved.name : string.Empty, chatPopup.iconAsset, data, false, false, false, chatPopup.chatStamp);
			}
		}
	}

	void Hide() {
		gameObject.SetActive(false);
	}

	internal void ReloadMessageList() {
		chatPopup.ReloadMessageList();
	}

	internal void OnSend() {
		chatPopup.OnSend();
	}

	internal void ClearInput() {
		chatPopup.ClearInput();
	}
}
