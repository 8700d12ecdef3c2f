/*
 * Subtype list item whose sub_type is a character master id. The setter looks the character up in
 * DataManager and shows its icon, name and byword, or an empty icon and blank labels when no
 * character is found.
 */
using UnityEngine;

namespace Ranking
{
	public class RankingMikoItem : RankingSubtypeItem {
		[SerializeField] PlainCharacterIcon icon;
		[SerializeField] UILabel nameLabel;
		[SerializeField] UILabel descLabel;
		public override SubTypeListData data {
			get {
				return _data;
			}
			set {
				_data = value;
				// Non-numeric sub_type throws here, before any lookup.
				int mid = int.Parse (_data.sub_type);
				var param = MonoSingleton<DataManager>.instance.GetCharacter (mid);
				if (param != null) {
					CharacterIconBase.Data d = new CharacterIconBase.Data () {
						mid = mid,
						attr = param.attr,
						rare = param.rare,
					};
					icon.Init (d, iconAsset);
					nameLabel.text = param.name;
					descLabel.text = param.byword;
				} else {
					icon.Init (null, iconAsset);
					nameLabel.text = string.Empty;
					descLabel.text = string.Empty;
				}
			}
		}
	}
}
