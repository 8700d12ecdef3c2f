/*
 * Chat popup for guild or personal rooms. It shows a virtual scrolling message list and sends
 * typed text, fixed phrases and stamps through a caller-supplied callback, with a cool-down on
 * stamps. AddAsset is expected before Init, because Init's stamp list setup reads the stamp
 * utility, send callback and usable stamp ids that AddAsset stores. Init runs once and wires the
 * scroll container's size, index and position callbacks to the messages list, whose entries carry
 * precomputed pos and size values. After new messages are assigned, ReloadMessageList resizes and
 * rescrolls the container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Commons {
	internal class ChatRoomPopupPrefab : MonoBehaviour {
		internal enum CHATTYPE {
			GUILD,
			PERSONAL,
		}

		/// <summary>
		/// This is the fallback row height. With no messages every row has this size, positions map
		/// to index by division, e.g. pos -150000 gives index 1.
		/// </summary>
		private const int defaultSize = 99999;
		[SerializeField]
		private UILabel titleLabel;
		[SerializeField]
		private UISprite bgSprite;
		[SerializeField]
		private FixedPhraseView fixedPhraseView;
		[SerializeField]
		private StampListView stampListView;
		[SerializeField]
		private GameObject showFixedPhraseviewButton;
		[SerializeField]
		private UIScrollVariableContent container;
		[SerializeField]
		private UIScrollView scrollView;
		[SerializeField]
		private UIScrollBar scrollBar;
		[SerializeField]
		private ChatStampSelectButtonContainer latestUseStamps;
		[SerializeField]
		private UIInputEx input;
		[SerializeField]
		private LongTap sendButton;
		[SerializeField]
		private UISprite sendButtonSprite;
		[SerializeField]
		private UILabel sendButtonLabel;
		[SerializeField]
		internal MessageItem calcItem;
		[SerializeField]
		internal bool isReverse;
		private Action<string> onSendActual;
		private Action onClose;
		/// <summary>
		/// This is the cool-down in seconds set after each stamp send. resendTime counts it down in
		/// Update, and SendStamp ignores taps while it is above zero.
		/// </summary>
		private float stampResendWaitSecond;
		private bool isInited = false;
		private bool isShowing = false;
		private float resendTime = 0f;

		/// <summary>
		/// Parses boot data: the mystamps and atlases arrays element by element through ToString,
		/// and stampwait as seconds. A missing key leaves an empty list or a zero wait, and a
		/// non-numeric entry makes Parse throw.
		/// </summary>
		internal class BootParam {
			internal float stampResendWaitSecond;

			internal BootParam(IDictionary<string, object> data) {
				object value;
				if (data.TryGetValue("mystamps", out value)) {
					// Field initializers run before this body, so the lists already exist here.
					myStampIds.Clear();
					myStampIds.AddRange((value as object[]).Select(o => long.Parse(o.ToString())));
				}
				if (data.TryGetValue("atlases", out value)) {
					stampAtlasIds.Clear();
					stampAtlasIds.AddRange((value as object[]).Select(o => int.Parse(o.ToString())));
				}
				if (data.TryGetValue("stampwait", out value)) {
					stampResendWaitSecond = float.Parse(value.ToString());
				}
			}

			internal List<long> myStampIds = new List<long>();
			internal List<int> stampAtlasIds = new List<int>();
		}
		private List<MessageRoomData.MessageData> _messages = new List<MessageRoomData.MessageData>();
		internal List<MessageRoomData.MessageData> messages {
			get { return _messages; }
			// Reversing builds a new list. Without isReverse the caller's list is kept by
			// reference, so later edits to it show up here.
			set { _messages = isReverse ? value.AsEnumerable().Reverse().ToList() : value; }
		}

		private List<long> useableStamps = new List<long>();
		internal ChatStampUtility chatStamp {
			get; private set;
		}
		internal CharacterIconAsset iconAsset {
			get; private set;
		}

		internal void AddAsset(
			AssetBundleLoader loader,
			Action<string> onSendActual,
			BootParam bootParam
		) {
			// Creating the utility hands each listed atlas bundle name to the loader's Add.
			this.chatStamp = new ChatStampUtility(loader, bootParam.stampAtlasIds);
			this.iconAsset = new CharacterIconAsset(loader);
			this.onSendActual = onSendActual;
			// The boot parameter's list is stored itself, not copied.
			this.useableStamps = bootParam.myStampIds;
			this.stampResendWaitSecond = bootParam.stampResendWaitSecond;
		}

		internal void Init(CHATTYPE chatType, UIWrapContent.OnInitializeItem onInitializeItem, Action onClose) {
			if(!gameObject.activeInHierarchy) {
				// This only logs; setup still continues when the object is inactive.
				Debug.LogError("Please be active in Hierarchy.");
			}
			if(isInited) {
				// Repeat calls return here, so the chat type, callbacks and onClose from the first
				// call stay in effect.
				return;
			}
			isInited = true;

			switch(chatType) {
				case CHATTYPE.GUILD:
					this.titleLabel.text = Localization.Get("GLD_GUILD_CHAT_1");
					Color ch;
					if(ColorUtility.TryParseHtmlString("#0060FF", out ch)) {
						// The chained assignment gives the popup background and the stamp list
						// background the same color.
						bgSprite.color = stampListView.bgSprite.color = ch;
					}
					showFixedPhraseviewButton.SetActive(true);
					break;
				case CHATTYPE.PERSONAL:
					this.titleLabel.text = Localization.Get("MSG_ROOM");
					Color cp;
					if(ColorUtility.TryParseHtmlString("#CCCC00", out cp)) {
						bgSprite.color = stampListView.bgSprite.color = cp;
					}
					showFixedPhraseviewButton.SetActive(true);
					break;
			}
			this.onClose = onClose;
			this.container.onInitializeItem = onInitializeItem;
			// Row height comes from each message's precomputed size, or defaultSize when there are
			// no messages.
			this.container.onItemSize = (realIndex) => {
				int calcedSize = defaultSize;
				if(messages != null && messages.Count > 0) {
					calcedSize = messages[realIndex].size;
				}
				return calcedSize;
			};
			this.container.onRealIndex = (pos) => {
				int result = (int)Mathf.Abs(pos) / defaultSize;
				if(messages != null && messages.Count > 0) {
					// offset is the bottom edge of the last message, its pos minus its size.
					// Positions below it keep the default index.
					float offset = messages.Last().pos - messages.Last().size;
					if(pos >= offset) {
						if(isReverse) {
							// This uses mirrored positions: each entry's bottom is measured from
							// offset, matching onRealItemPos in reverse mode.
							var ret = messages.Select((m, idx) => new { m = m, idx = idx }).LastOrDefault(m => (offset - (m.m.pos - m.m.size)) >= pos);
							if(ret != null) {
								result = ret.idx;
							}
						}
						else {
							// Picks the last message whose top is at or above pos. For tops 0,
							// -100, -250 and pos -120, the result is index 1.
							var ret = messages.Select((m, idx) => new { m = m, idx = idx }).LastOrDefault(m => (m.m.pos) >= pos);
							if(ret != null) {
								result = ret.idx;
							}
						}
					}
				}
				return result;
			};
			this.container.onRealItemPos = (realIndex) => {
				// Out-of-range indices or an empty list fall back to rows spaced defaultSize apart
				// going downward.
				float result = -defaultSize * realIndex;
				if(messages != null && messages.Count > 0 && realIndex >= 0 && realIndex < messages.Count) {
					if(isReverse) {
						// Reverse mode places each item at the distance between the last entry's
						// bottom and its own bottom, so the last entry sits at 0.
						result = messages.Last().pos - messages.Last().size - (messages[realIndex].pos - messages[realIndex].size);
					}
					else {
						result = messages[realIndex].pos;
					}
				}
				return result;
			};
			this.fixedPhraseView.Init(text => {
				// The draft is saved and restored around the send, so typed text survives whatever
				// the callback does to the field.
				var bu = input.value;
				if(onSendActual != null) {
					onSendActual(text);
				}
				input.value = bu;
				fixedPhraseView.Hide();
			});
			UpdateStampList();
			// This handler is added only once because of the isInited guard.
			this.input.onChange.Add(new EventDelegate(UpdateSendButtonEnabled));
			ClearInput();
			// isBeforeEnabled starts true, so with the cleared field this moves the send button to
			// its disabled look unless an onChange already did.
			UpdateSendButtonEnabled();
			ReloadMessageList();
		}

		private void UpdateStampList() {
			// Recently used stamps come first, then the rest by id. The same order feeds both the
			// full list and the latest-use row.
			var stampMids = ChatStampUtility.GetStampIdsOrderByDescendingUsedTime(useableStamps);
			this.stampListView.Init(
				this.chatStamp,
				stampMids,
				stampMid => {
					this.SendStamp(stampMid);
					// Toggling right after sending closes the list, since it is open when tapped.
					OnClickStampListButton();
				}
			);
			this.latestUseStamps.Init(this.chatStamp, stampMids, this.SendStamp);
		}

		private void SendStamp(long stampMid) {
			// Taps during the cool-down are dropped, not queued.
			if(this.resendTime > 0) { return; }
			var bu = this.input.value;
			if(this.onSendActual != null) {
				// Stamps travel as the text token [stamp:id], which
				// ChatStampUtility.GetValidStampMid parses back.
				this.onSendActual("[stamp:" + stampMid + "]");
			}
			this.input.value = bu;
			ChatStampUtility.SetLastUsedStampId(stampMid);
			this.resendTime = this.stampResendWaitSecond;
			// Recording the use and rebuilding moves this stamp to the front of both lists.
			UpdateStampList();
		}

		internal void ClearInput() {
			input.value = string.Empty;
		}

		internal void ReloadMessageList() {
			// The count is read from messages, so the setter must run before this for new data to
			// appear.
			container.maxIndex = messages.Count;
			container.SortAlphabetically();
			scrollView.ResetPosition();
			// isReverse picks which end of the list the view starts at.
			scrollBar.value = isReverse ? 0f : 1f;
		}

		/// <summary>
		/// This holds the last applied state. It starts true, so the first update with an empty
		/// field applies the disabled look.
		/// </summary>
		private bool isBeforeEnabled = true;
		private void UpdateSendButtonEnabled() {
			var enabled = !string.IsNullOrEmpty(input.value);
			// Sprite and colors change only when the state actually flips.
			if(isBeforeEnabled == enabled) { return; }
			sendButton.enabled = enabled;
			sendButtonSprite.spriteName = "common_swich_" + (enabled ? "on" : "off");
			Color col;
			if(enabled && ColorUtility.TryParseHtmlString("#0088FF", out col)) {
				sendButtonLabel.effectColor = col;
			}
			else if(ColorUtility.TryParseHtmlString("#777777", out col)) {
				sendButtonLabel.effectColor = col;
			}
			sendButton.transform.localScale = Vector3.one;
			isBeforeEnabled = enabled;
		}

		public void OnClickShowFixedPhraseView() {
			fixedPhraseView.Show();
		}

		public void OnSend() {
			if(onSendActual != null) {
				// Sends the raw field text, empty included. The field is not cleared here;
				// ClearInput does that.
				onSendActual(input.value);
			}
		}

		public void OnClickCancelButton() {
			if(onClose != null) {
				onClose();
			}
		}

		public void OnClickStampListButton() {
			// The flag starts false and mirrors the stamp list's visibility as toggled here.
			if(isShowing) {
				isShowing = false;
				stampListView.Hide();
			}
			else {
				isShowing = true;
				stampListView.Show();
			}
		}

		private void Update() {
			if(resendTime > 0) {
				// Scaled deltaTime is used, so the cool-down stalls while Time.timeScale is zero.
				resendTime -= Time.deltaTime;
			}
		}

		[Serializable]
		internal class StampListView {
			[SerializeField]
			private GameObject baseObject;
			[SerializeField]
			internal UISprite bgSprite;
			[SerializeField]
			private UIScrollView scrollView;
			[SerializeField]
			private GameObject prefab;
			private ChatStampUtility stampUtility;
			private List<List<long>> stampChunkList;
			private Action<long> onTapStampCallback;

			internal void Init(ChatStampUtility stampUtility, IEnumerable<long> useableStamps, Action<long> onTapStampCallback) {
				this.stampUtility = stampUtility;
				// Groups stamps four per row: 10 stamps give rows of 4, 4 and 2.
				this.stampChunkList = useableStamps.Chunk(4).Select(chunk => chunk.ToList()).ToList();
				this.onTapStampCallback = onTapStampCallback;
			}

			internal void Show() {
				baseObject.SetActive(true);
				// The scroll view is rebuilt on every Show, so an order set by a newer Init
				// appears the next time it opens.
				ScrollViewUtility.SetScrollView<List<long>>(
					this.scrollView,
					this.prefab,
					this.stampChunkList,
					OnInitailizeItem,
					15
				);
			}

			internal void Hide() {
				baseObject.SetActive(false);
			}

			private void OnInitailizeItem(GameObject obj, int wrapIndex, int realIndex) {
				var stampContainer = obj.GetComponent<ChatStampSelectButtonContainer>();
				// A short last row leaves its extra buttons with id 0, and those buttons hide
				// themselves.
				stampContainer.Init(
					stampUtility,
					this.stampChunkList[realIndex],
					stampId => {
						if(this.onTapStampCallback != null) {
							this.onTapStampCallback(stampId);
						}
					}
				);
			}
		}

	}
}
