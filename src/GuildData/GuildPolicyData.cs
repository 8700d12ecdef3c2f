/*
 * Holds a guild's four policy choices as indices into fixed lists of localized texts and converts
 * them both ways. The text getters reset an out-of-range index to 0 in place, so reading the text
 * also repairs the stored value. The value getters return the index whose localized text equals
 * the given string. Index 0 of each list is the NONE entry.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

namespace GuildData {

	public class GuildPolicyData {
		/// <summary>
		/// List order defines the stored values, so inserting an entry shifts every later index.
		/// The four lists hold 8, 4, 5 and 5 entries.
		/// </summary>
		public static readonly List<LocalizeText> policyParamText = new List<LocalizeText> {
			new LocalizeText("GLD_POLICY_PARAM_NONE"),
			new LocalizeText("GLD_POLICY_PARAM_ANY"),
			new LocalizeText("GLD_POLICY_PARAM1"),
			new LocalizeText("GLD_POLICY_PARAM2"),
			new LocalizeText("GLD_POLICY_PARAM3"),
			new LocalizeText("GLD_POLICY_PARAM4"),
			new LocalizeText("GLD_POLICY_PARAM5"),
			new LocalizeText("GLD_POLICY_PARAM6"),
		};
		
		public static readonly List<LocalizeText> policyBattleText = new List<LocalizeText> {
			new LocalizeText("GLD_POLICY_BATTLE_NONE"),
			new LocalizeText("GLD_POLICY_BATTLE_FREE"),
			new LocalizeText("GLD_POLICY_BATTLE_AGGRESSIVE"),
			new LocalizeText("GLD_POLICY_BATTLE_MUST"),
		};
		
		public static readonly List<LocalizeText> policyTensText = new List<LocalizeText> {
			new LocalizeText("GLD_POLICY_TENSION_NONE"),
			new LocalizeText("GLD_POLICY_TENSION_SERIOUS"),
			new LocalizeText("GLD_POLICY_TENSION_MERRILY"),
			new LocalizeText("GLD_POLICY_TENSION_EASY"),
			new LocalizeText("GLD_POLICY_TENSION_BY_LITTLE"),			
		};
		
		public static readonly List<LocalizeText> policyChatText = new List<LocalizeText> {
			new LocalizeText("GLD_POLICY_CHAT_NONE"),
			new LocalizeText("GLD_POLICY_CHAT_MUCH"),
			new LocalizeText("GLD_POLICY_CHAT_GOOD_FEW"),
			new LocalizeText("GLD_POLICY_CHAT_SOMETIMES"),
			new LocalizeText("GLD_POLICY_CHAT_QUIET_OK"),
		};
		
		public int policyParam;
		public int policyBattle;
		public int policyTension;
		public int policyChat;
				
		public string GetPolicyParamText() {
			// A policyParam of 9 or -1 is rewritten to 0 and returns the NONE text.
			if (this.policyParam < 0 || policyParamText.Count <= this.policyParam) {
				this.policyParam = 0;
			}
			return policyParamText[this.policyParam].ToString();
		}
		
		public string GetPolicyBattleText() {
			if (this.policyBattle < 0 || policyBattleText.Count <= this.policyBattle) {
				this.policyBattle = 0;
			}
			return policyBattleText[this.policyBattle].ToString();
		}
		
		public string GetPolicyTensText() {
			if (this.policyTension < 0 || policyTensText.Count <= this.policyTension) {
				this.policyTension = 0;
			}
			return policyTensText[this.policyTension].ToString();
		}
		
		public string GetPolicyChatText() {
			if (this.policyChat < 0 || policyChatText.Count <= this.policyChat) {
				this.policyChat = 0;
			}
			return policyChatText[this.policyChat].ToString();
		}
		
		/// <summary>
		/// Null or empty input returns 0. With no match the loop runs to the end and returns the
		/// list count, 8 here, which GetPolicyParamText would later reset to 0. The comparison is
		/// against localized text, so the result depends on the current language.
		/// </summary>
		public int GetPolicyParamValue(string s) {
			var value = 0;
			if (!string.IsNullOrEmpty(s)) {
				for (value = 0; value < policyParamText.Count; value++) {
					if(policyParamText[value].ToString() == s) break;
				}
			}
			return value;
		}
		
		/// <summary>
		/// Same search over the battle texts, where an unmatched string returns 4.
		/// </summary>
		public int GetPolicyBattleValue(string s) {
			var value = 0;
			if (!string.IsNullOrEmpty(s)) {
				for (value = 0; value < policyBattleText.Count; value++) {
					if(policyBattleText[value].ToString() == s) break;
				}
			}
			return value;
		}
		
		public int GetPolicyTensValue(string s) {
			var value = 0;
			if (!string.IsNullOrEmpty(s)) {
				for (value = 0; value < policyTensText.Count; value++) {
					if(policyTensText[value].ToString() == s) break;
				}
			}
			return value;
		}
		
		public int GetPolicyChatValue(string s) {
			var value = 0;
			if (!string.IsNullOrEmpty(s)) {
				for (value = 0; value < policyChatText.Count; value++) {
					if(policyChatText[value].ToString() == s) break;
				}
			}
			return value;
		}
	}
}
