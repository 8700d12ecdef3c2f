/*
 * Drives the guild chat panel: a variable-height scroll list over the message list held by
 * LinkFieldChatLogPopup, a socket connection through ChatApiManager, and a send path. AddAsset
 * must run first, because OnLoadAsset and the row builder read the stored data. OnLoadAsset
 * registers the socket callbacks, requests the chat log over HTTP, gives every message a pos and
 * size through calcItem.SetupSize, and only then connects the socket. Live "g message" events are
 * appended below the last message, and UpdateMessages refreshes the panel and also the popup while
 * it is open.
 */
using SocketIO;
using Commons;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;

namespace LinkField
{
	public class LinkFieldChatView : MonoBehaviour
	{
		/// <summary>
		/// Fallback row height and the stride used to estimate rows that have no measured data. For
		/// example, OnRealIndex(-199998) gives 199998 / 99999 = 2, and OnRealItemPos(2) gives
		/// -199998.
		/// </summary>
		private const int defaultSize = 99999;

		[SerializeField]
		UIInputEx input;
		[SerializeField]
		MessageItem calcItem;
		[SerializeField]
		ChatApiManager chatManager;
		[SerializeField]
		FixedPhraseView fixedPhraseView;
		[SerializeField]
		UIScrollVariableContent container;
		[SerializeField]
		UIScrollView scrollView;
		[SerializeField]
		UIScrollBar scrollBar;
		[SerializeField]
		GameObject SendButton;
		[SerializeField]
		LinkFieldChatLogPopup chatLogPopup;

		LinkFieldData data;
		bool isPending;
		string pendingText;
		/// <summary>
		/// Ensures "g reset unread" is emitted at most once per view instance, even when "g
		/// connected" fires again after a reconnect.
		/// </summary>
		bool isSendedResetUnread;

		internal bool isActivatedLogPopup { get { return chatLogPopup.gameObject.activeSelf; } }

		void Awake()
		{
			// These callbacks are wired in Awake, so they are in place before any UpdateMessages
			// sets maxIndex.
			container.onInitializeItem = new UIWrapContent.OnInitializeItem( OnInitializeItem );
			container.onItemSize = OnItemSize;
			container.onRealIndex = OnRealIndex;
			container.onRealItemPos = OnRealItemPos;
			input.onChange.Add( new EventDelegate( UpdateSendButtonEnabled ) );
			UpdateSendButtonEnabled();
			fixedPhraseView.Hide();
		}

		internal void AddAsset( AssetBundleLoader loader, LinkFieldData data )
		{
			this.data = data;
			chatLogPopup.Init( loader, data );
		}

		internal void OnLoadAsset()
		{
			fixedPhraseView.Init( OnClickSetPatternStr );

			// On socket connect, joins the guild room by emitting the session id, player uid and
			// own guild id. This needs data.myGuild to be set.
			chatManager.SetEventCallback( "connect", ( e ) => {
				chatManager.Emit("g connected",
				                 new Dictionary<string, string>{
					{ "sessionid", ProtocolManager.instance.GetSessionId() },
					{ "uid", DataManager.instance.playerData.uid },
					{ "gid", data.myGuild.gid.ToString() }
				}
				);
			} );
			chatManager.SetEventCallback( "error", ( e ) => {} );
			chatManager.SetEventCallback( "close", ( e ) => {
				chatManager.Close();
			} );
			chatManager.SetEventCallback( "g connected", ( e ) =>
			{
				// Resets the unread count only when the chat API setting is off, and only once.
				if ( !SystemSetting.instance.isUseChatAPI && !isSendedResetUnread )
				{
					chatManager.Emit("g reset unread", null);
					isSendedResetUnread = true;
				}
				SceneManager.instance.HideLoading();
				// The flag is cleared before the resend, so a send that fails again is stored
				// again by OnSendActual's last callback.
				if (isPending)
				{
					isPending = false;
					OnSendActual( pendingText );
				}
			} );
			chatManager.SetEventCallback( "g message", ( e ) =>
			{
				Debug.Log("[SocketIO] Message received: " + e.name + " " + e.data);

				// 新規で送信されたデータを追加 この時点で変更できない唯一のパラメータを追加
				string uid = "0", text = string.Empty, date = string.Empty;
				e.data.GetField( ref uid, "uid" );
				e.data.GetField( ref text, "text" );
				e.data.GetField( ref date, "date" );

				// When the event has no "uid", the default "0" parses to 0.
				MessageRoomData.MessageData chat = new MessageRoomData.MessageData { uid = long.Parse(uid), msg = text, date = date };

				// NGワードの場合は何もしない
				if ( DataManager.instance.FindNGWord(chat.msg) ) return;

				List<MessageRoomData.MessageData> messages = chatLogPopup.messages;
				// Positions decrease downward, and a new message starts at the bottom of the last
				// one. For example, last pos -300 with size 80 gives a start of -380.
				if ( messages != null && messages.Count > 0 ) {
					MessageRoomData.MessageData lastMessage = messages.Last();
					calcItem.SetupSize( chat, lastMessage.pos - lastMessage.size );
					messages.Add(chat);
				} else {
					// With no list yet, a fresh list is handed to the popup and the first message
					// is placed at 0.
					chatLogPopup.UpdateMessages( messages = new List<MessageRoomData.MessageData>() );
					calcItem.SetupSize( chat, 0.0f );
					messages.Add(chat);
				}

				UpdateMessages();
			} );

			// The panel is shown and refreshed before the log response arrives. The response
			// refreshes it again.
			gameObject.SetActive(true);
			UpdateMessages();

			var request = new ProtocolService.DefaultService();
			request.url = "guild/chatlog/";
			request.request.param.Add( "gid", data.myGuild.gid );
			request.onRecieveResponse += ( response ) =>
			{
				// 1. 共通部分
				IDictionary<string, object> dic = response.responseObject.param;
				object messages = null;
				if ( dic.TryGetValue( "messages", out messages ) )
				{
					// Each raw entry is turned into a MessageData twice: once to test for an NG
					// word, and once to build the kept item.
					chatLogPopup.UpdateMessages( (messages as object[])	// リストの配列にキャストし参照に代入
					                            .Where( o => !DataManager.instance.FindNGWord( new MessageRoomData.MessageData(o as IDictionary<string, object>).msg ))	// NGワードを除外
					                            .Select( o => new MessageRoomData.MessageData( o as IDictionary<string, object> ) )
					                            .ToList() );	// 型をIEnumerable<T>からList<T>に変更
				}

				// メッセージモデルにサイズを持たせて親コンポーネントに管理させるため
				// ここで全てのメッセージのサイズを計算して、管理を任せる
				float lastSize = 0.0f;
				// Positions are laid out top-down from 0. Each SetupSize result becomes the start
				// of the next message.
				foreach( MessageRoomData.MessageData m in chatLogPopup.messages )
					lastSize = calcItem.SetupSize( m, lastSize );

				UpdateMessages();
				// The socket connects only after the log is in place, so live messages append
				// after the logged ones.
				chatManager.Connect();
				SceneManager.instance.HideLoading();
			};
			ProtocolManager.Request(request);
		}

		public void UpdateMessages()
		{
			// maxIndex follows the message count. The view is then re-sorted and reset, and the
			// scroll bar is set to its end value 1.
			container.maxIndex = chatLogPopup.messages.Count;
			container.SortAlphabetically();
			scrollView.ResetPosition();
			scrollBar.value = 1f;

			if ( chatLogPopup.gameObject.activeSelf ) chatLogPopup.ReloadMessageList();
		}

		public void OnClickSelectPatternStrBtn()
		{
			fixedPhraseView.Show();
		}

		public void OnClickSetPatternStr( string text )
		{
			// 「定型文を送信&入力を触る」は定型文選択画面が閉じた後の入力文字列の選択削除を防ぐため
			var tmpValue = input.value;
			OnSendActual( text );
			input.value = tmpValue;
			fixedPhraseView.Hide();
		}

		private void OnInitializeItem ( GameObject go, int wrapIndex, int realIndex )
		{
			string myId = DataManager.instance.playerData.uid;
			List<MessageRoomData.MessageData> list = chatLogPopup.messages;
			if ( list == null || list.Count <= 0 || list.Count <= realIndex ) return;

			MessageItem item = go.GetComponent<MessageItem>();

			MessageRoomData.MessageData msgData = list[realIndex];
			LinkFieldData.GuildMember member = data.memberList.FirstOrDefault( m => m.uid == msgData.uid.ToString() );
			if ( member != null ) item.Init( member.iconData
			                      , member.name
			                      , chatLogPopup.iconAsset
			                      , msgData                                 
			                      , member.uid == myId
			                      , member.IsMaster
			                      , member.IsSubMaster
			                      , chatLogPopup.chatStamp );
		}

		public int OnItemSize( int realIndex )
		{
			// Returns the measured size of the message. When the list is null or empty it returns
			// defaultSize.
			int size = defaultSize;
			List<MessageRoomData.MessageData> list = chatLogPopup.messages;
			if ( list != null && list.Count > 0 )
				size = list[realIndex].size;
			return size;
		}

		// container.maxIndex を更新したタイミングで最初とその直後に自動実行されるだけで
		// OnInitializeItemのような頻度で再実行されない
		public int OnRealIndex( float pos )
		{
			int wrapIndex = (int)Mathf.Abs(pos) / defaultSize;

			List<MessageRoomData.MessageData> list = chatLogPopup.messages;
			if ( list != null && list.Count > 0 )
			{
				// footerPos is the bottom edge of the last message. For pos at or above it, the
				// row is the last message whose pos is still at or above pos. With positions 0,
				// -100 and -250, pos -120 gives index 1.
				float footerPos = list.Last().pos - list.Last().size;
				if ( pos >= footerPos )
				{
					var found = list.Select((m, idx) => new { m, idx }).LastOrDefault(s => s.m.pos >= pos);
					if ( found != null ) wrapIndex = found.idx;
				}
			}
			return wrapIndex;
		}

		// container.maxIndex を更新したタイミングで本来はリストの最後の方とその直後に1度ずつ、計2回実行されるだけで
		// OnInitializeItemのような頻度で再実行されない
		public float OnRealItemPos( int realIndex )
		{
			// Uses the estimate -defaultSize * realIndex unless realIndex is inside the list, in
			// which case the stored pos is used.
			float size = - defaultSize * realIndex;
			List<MessageRoomData.MessageData> list = chatLogPopup.messages;
			if ( list != null && list.Count > 0 && realIndex >= 0 && realIndex < list.Count )
				size = list[realIndex].pos;
			return size;
		}

		public void UpdateSendButtonEnabled()
		{
			// Called on every input change, so the send button is visible only while the input has
			// text.
			SendButton.SetActive(!string.IsNullOrEmpty(input.value));
		}

		public void OnSend()
		{
			OnSendActual( input.value );
		}

		internal void OnSendActual( string text )
		{
			// On success, both this input and the popup's input are cleared. The last callback
			// stores the text and sets isPending, so the next "g connected" sends it again.
			chatManager.OnSendMessage( text
			                        , "g message"
			                        , "chat/guild/send/"
			                        , null
			                        , () => {
			                        	// 入力クリア
			                        	input.value = string.Empty;
			                        	chatLogPopup.ClearInput();
			                        }
			                        , () => { pendingText = text; isPending = true; }
			                        );
		}

		/// <summary>
		/// ログボタン
		/// </summary>
		public void OnClickOpenChatLogButton()
		{
			chatLogPopup.Show();
		}
	}
}
