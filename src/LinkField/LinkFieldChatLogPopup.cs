/*
 * Wraps a ChatRoomPopupPrefab as the guild chat log popup and holds the message list that
 * LinkFieldChatView reads and appends to through the forwarding properties. Init passes the
 * parent's fixed-phrase handler and the chat boot parameters to the popup. Show activates the
 * object and re-initialises the popup in guild mode, with this class's row builder and Hide as the
 * close callback. Init must run before Show, because rows look up senders in the stored data.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Commons;

namespace LinkField
{
	public class LinkFieldChatLogPopup : MonoBehaviour
	{
		[SerializeField]
		LinkFieldChatView parent;
		[SerializeField]
		ChatRoomPopupPrefab chatPopup;

		LinkFieldData data;

		/// <summary>
		/// Forwarding accessors. LinkFieldChatView measures with calcItem and appends incoming
		/// messages to the list it gets from messages.
		/// </summary>
		internal MessageItem calcItem { get { return chatPopup.calcItem; } }
		internal ChatStampUtility chatStamp { get { return chatPopup.chatStamp; } }
		internal CharacterIconAsset iconAsset { get { return chatPopup.iconAsset; } }
		internal List<MessageRoomData.MessageData> messages { get { return chatPopup.messages; } }

		internal void Init( AssetBundleLoader loader, LinkFieldData data )
		{
			this.data = data;
			chatPopup.AddAsset( loader, parent.OnClickSetPatternStr, data.chatBootParam );
		}

		internal void UpdateMessages( List<MessageRoomData.MessageData> messages )
		{
			chatPopup.messages = messages;
		}

		internal void Show()
		{
			gameObject.SetActive(true);
			chatPopup.Init( ChatRoomPopupPrefab.CHATTYPE.GUILD, new UIWrapContent.OnInitializeItem( OnInitializeItem ), Hide );
		}

		private void Hide()
		{
			gameObject.SetActive(false);
		}

		private void OnInitializeItem ( GameObject go, int wrapIndex, int realIndex )
		{
			string myId = MonoSingleton<DataManager>.instance.playerData.uid;
			List<MessageRoomData.MessageData> list = chatPopup.messages;
			// The guard covers a null list, an empty list and a realIndex at or past the end. For
			// example, with 3 messages a realIndex of 3 returns without touching the row.
			if ( list == null || list.Count <= 0 || list.Count <= realIndex ) return;
			
			MessageItem item = go.GetComponent<MessageItem>();

			MessageRoomData.MessageData msgData = list[realIndex];
			// The message uid is a long and the member uid is a string, so the match is on text:
			// 12345 becomes "12345". When no member matches, the row is left as it was.
			LinkFieldData.GuildMember member = data.memberList.FirstOrDefault( m => m.uid == msgData.uid.ToString() );
			if ( member != null ) item.Init( member.iconData
			                      , member.name
			                      , chatPopup.iconAsset
			                      , msgData                                 
			                      , member.uid == myId
			                      , member.IsMaster
			                      , member.IsSubMaster
			                      , chatPopup.chatStamp );
		}

		public void ReloadMessageList()
		{
			chatPopup.ReloadMessageList();
		}

		internal void OnSend()
		{
			chatPopup.OnSend();
		}

		internal void ClearInput()
		{
			chatPopup.ClearInput();
		}
	}
}
