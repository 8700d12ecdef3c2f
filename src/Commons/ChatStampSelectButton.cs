/*
 * One stamp button. Init shows it with the stamp's sprite only when the id resolves to one,
 * otherwise it deactivates it. A tap reports the stored id to the callback.
 */
using System;
using UnityEngine;

namespace Commons {
	internal class ChatStampSelectButton : MonoBehaviour {
		[SerializeField]
		private LongTap longTap;
		[SerializeField]
		private UISprite stampSprite;
		private long stampMid;
		private Action<long> onTapCallback;
		internal void Init(ChatStampUtility utility, long stampMid, Action<long> onTapCallback) {
			this.longTap.isEnableToPlaySE = false;
			this.stampMid = stampMid;
			this.onTapCallback = onTapCallback;
			// Id 0, used for empty slots, never passes this check, so those buttons are hidden.
			if(utility.TryToSetStampSprite("[stamp:" + stampMid + "]", this.stampSprite)) {
				this.gameObject.SetActive(true);
				stampSprite.MakePixelPerfect();
			}
			else {
				this.gameObject.SetActive(false);
			}
		}
		public void OnTapThis() {
			if(this.onTapCallback != null) {
				this.onTapCallback(this.stampMid);
			}

		}
	}
}
