/*
 * Subtype list item for a colosseum group: assigning data reads sub_type as a COLOSSEUMGROUP
 * number, picks the tower and text sprites for groups S through F, then shows the title.
 */
using UnityEngine;

namespace Ranking
{
	public class RankingGroupSelectPrefab : RankingSubtypeItem {
		[SerializeField] private UISprite towerSprite;
		[SerializeField] private UISprite groupSprite;
		[SerializeField] private UILabel groupLabel;
		
		public override SubTypeListData data {
			get {
				return _data;
			}
			set {
				_data = value;
				// sub_type must be integer text, or int.Parse throws. A value outside S–F matches
				// no case, so both sprites keep their previous names while the label is still
				// updated.
				switch ((COLOSSEUMGROUP)int.Parse (data.sub_type)) {
				case COLOSSEUMGROUP.S:
					towerSprite.spriteName = "colosseum_S_00";
					groupSprite.spriteName = "text_tower_s";
					break;
				case COLOSSEUMGROUP.A:
					towerSprite.spriteName = "colosseum_A_00";
					groupSprite.spriteName = "text_tower_a";
					break;
				case COLOSSEUMGROUP.B:
					towerSprite.spriteName = "colosseum_B_00";
					groupSprite.spriteName = "text_tower_b";
					break;
				case COLOSSEUMGROUP.C:
					towerSprite.spriteName = "colosseum_C_00";
					groupSprite.spriteName = "text_tower_c";
					break;
				case COLOSSEUMGROUP.D:
					towerSprite.spriteName = "colosseum_D_00";
					groupSprite.spriteName = "text_tower_d";
					break;
				case COLOSSEUMGROUP.E:
					towerSprite.spriteName = "colosseum_E_00";
					groupSprite.spriteName = "text_tower_e";
					break;
				case COLOSSEUMGROUP.F:
					towerSprite.spriteName = "colosseum_F_00";
					groupSprite.spriteName = "text_tower_f";
					break;
				}
				
				groupLabel.text = _data.title;
			}
		}
	}
}
