/*
 * Shows one tournament battle party: Init binds the party data and fills each character slot, and
 * GetName returns the party's own name or a numbered localized fallback.
 */
using System.Collections.Generic;
using UnityEngine;
using Commons;

namespace Tournament {
	public class BattleParty : MonoBehaviour {
		[HideInInspector]
		public int index;
		[HideInInspector]
		public BattlePartyData data = null;

		public List<BattlePartyChara> chars = new List<BattlePartyChara> ();

		public void Init(CharacterIconAsset asset, BattlePartyData data) {
			this.data = data;
			// The slot count comes from chars, and data.GetChara is asked for each index from 0 to
			// Count-1.
			for (int i = 0; i < this.chars.Count; i++) {
				this.chars [i].Init (asset, data.GetChara (i));
			}
		}

		public string GetName() {
			if(this.data != null && !string.IsNullOrEmpty(this.data.name)) {
				return this.data.name;
			}
			// index is zero-based, so index 0 shows the CMN_PARTY text followed by 1.
			return Localization.Get("CMN_PARTY") + (this.index+1).ToString();
		}
	}
}
