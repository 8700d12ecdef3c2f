/*
 * Row for a ranked skill. Init treats the entry's uid as a skill master id and fills in the name,
 * rank badge, score, rarity sprite and attribute sprite. It keeps the skill it found so that a tap
 * can pass it to onTap.
 */
using UnityEngine;
using MasterData;

namespace Ranking
{
	public class RankingRankerSkillPrefab : MonoBehaviour
	{
		public delegate void OnTap(Skill skill);
		public OnTap onTap;
		[SerializeField] UILabel skillNameLabel;
		[SerializeField] UISprite rankSprite;
		[SerializeField] UILabel rankLabel;
		[SerializeField] UILabel scoreLabel;
		[SerializeField] UISprite rareSprite;
		[SerializeField] UISprite attrSprite;
		RankingUserData data;
		Skill master;
		public void Init (RankingUserData data)
		{
			this.data = data;
			master = DataManager.instance.GetSkill ((int)data.uid);
			
			skillNameLabel.text = master.name;
			
			switch (data.rank) {
			case 1:
				rankSprite.spriteName = "ranking_batch_a";
				break;
			case 2:
				rankSprite.spriteName = "ranking_batch_b";
				break;
			case 3:
				rankSprite.spriteName = "ranking_batch_c";
				break;
			default:
				rankSprite.spriteName = "ranking_batch_d";
				break;
			}
			rankLabel.text = data.rank.ToString ();
			rankLabel.gameObject.SetActive (data.rank > 3);

			scoreLabel.text = string.Format("{0}", data.score);
			
			rareSprite.spriteName = CommonAtlasSprite.SkillRareSpriteName (master.rare, false) + "_l";
			// Type 1 gives the skill_ prefix and any other type gives ability_, followed by the
			// attribute name and the _l suffix.
			attrSprite.spriteName = ((master.type == 1 ? "skill_" : "ability_")) + CommonAtlasSprite.AttrName (master.attr) + "_l";
		}
		
		/// <summary>
		/// Does nothing when there is no subscriber. Before Init runs, master is null, so null
		/// would be passed.
		/// </summary>
		public void OnTapThis ()
		{
			if (onTap != null) {
				onTap (master);
			}
		}
	}
}
