/*
 * Fills a fixed set of stamp buttons in order from a sequence of ids. Buttons beyond the
 * sequence's length get id 0, so they hide.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Commons {
	internal class ChatStampSelectButtonContainer : MonoBehaviour {
		[SerializeField]
		List<ChatStampSelectButton> stamps = new List<ChatStampSelectButton>();

		internal void Init(ChatStampUtility utility, IEnumerable<long> stampMids, Action<long> onTapButtonCallback) {
			for(int i = 0; i < this.stamps.Count; i++) {
				this.stamps[i].Init(utility, stampMids.Count() > i ? stampMids.ElementAt(i) : 0, onTapButtonCallback);
			}
		}
	}
}
