/*
 * Fills one party member slot with the character's icon, level and stats.
 */
using UnityEngine;

namespace Tournament
{
	public class BattlePartyChara : MonoBehaviour
	{
		public CharacterIconBase icon;
		public UILabel level;
		public UILabel hp;
		public UILabel atk;
		public UILabel def;
		public UILabel agi;

		public void Init(CharacterIconAsset asset, BattleCharaData data)
		{
			if(data != null)
			{
				icon.Init(data, asset);
				level.text = data.level.ToString();
				hp.text = data.hp.ToString();
				atk.text = data.offense.ToString();
				def.text = data.defense.ToString();
				agi.text = data.agility.ToString();
			}

			// Without data, or with an empty cid, the icon gets no tap detail and its IDs are
			// cleared, so nothing from a previous Init stays on it.
			if(data != null && !string.IsNullOrEmpty(data.cid))
			{
				icon.detail = CharacterIconBase.DETAIL.TAP;
				icon.userID = "0";
				icon.charaID = data.cid;
			}
			else
			{
				icon.detail = CharacterIconBase.DETAIL.NONE;
				icon.userID = null;
				icon.charaID = null;
			}
		}
	}
}
