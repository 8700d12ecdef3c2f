/*
 * Category tile that shows a type name and a featured top ranker. Init takes the ranker from the
 * data itself, or, when any subtype has a ranked user, from one of those subtypes at random. The
 * button forwards taps through onTap.
 */
using UnityEngine;
using System.Linq;

namespace Ranking
{
	public class RankingSubCategoryPrefab : MonoBehaviour {
		public delegate void OnTapButton (RankingSubCategoryPrefab item);
		
		public OnTapButton onTap;
		
		[SerializeField] public Commons.LongTap button;
		[SerializeField] private UILabel typeName;
		[SerializeField] private UILabel subtypename;
		[SerializeField] private CharacterIconBase charIcon;
		[SerializeField] private UILabel userName;
		[SerializeField] private UILabel point;
		
		public TypeListData data {
			get {
				return _data;
			}
		}
		private System.Type _type;
		public TypeListData _data;
		
		/// <summary>
		/// type is the enum type used to turn data.type into text. If data or type is null, nothing
		/// is drawn.
		/// </summary>
		public void Init ( CharacterIconAsset iconAsset, TypeListData data, System.Type type, RANKCATEGORY category ) {
			_data = data;
			_type = type;
			
			if (_data != null && _type != null) {
				
				typeName.text = RankingUtil.ToEnumString (_type, _data.type);
				typeName.gradientBottom = RankingUtil.GetBottomColor(category);
				
				var topRanker = _data.top_ranker;
				// The icon starts untappable, and only a ranker with a nonzero uid turns tapping
				// back on.
				charIcon.profile = CharacterIconBase.PROFILE.NONE;
				charIcon.enbableCollider = false;
				
				subtypename.text = string.Empty;
				
				if (_data.sub_type_list.Count > 0) {
					// Only subtypes that have a top ranker with a nonzero uid qualify. For
					// example, with three subtypes of which one has uid 0, one of the other two is
					// picked with equal chance, so the tile can differ between Init calls.
					var subTypeList = _data.sub_type_list.Where(a => a.top_ranker != null && a.top_ranker.uid != 0).ToList();
					
					if (subTypeList.Count > 0) {
						var subTypeData = subTypeList[UnityEngine.Random.Range (0, subTypeList.Count)];
						
						subtypename.gradientBottom = RankingUtil.GetBottomColor(category);
						subtypename.text = subTypeData.title;
						
						topRanker = subTypeData.top_ranker;
					}
				}
				
				
				
				// An empty uname shows the localized no-aggregate text in place of a name.
				if (topRanker != null) {
					// An mid of 0 skips icon initialisation, so the icon keeps its previous state.
					if (topRanker.favorite.mid != 0) {
						charIcon.Init (topRanker.favorite, iconAsset);
					}
					
					if (topRanker.uid != 0) {
						charIcon.profile = CharacterIconBase.PROFILE.TAP;
						charIcon.userID = topRanker.uid.ToString ();
						charIcon.enbableCollider = true;
						
					}
					
					//Localize
					userName.text = string.IsNullOrEmpty (topRanker.uname) ? Localization.Get ("RKG_RANKING_NO_AGGREGATE") : topRanker.uname;
					point.text = topRanker.score;
				} else {
					// With no ranker the icon is initialised empty, while the name and point
					// labels keep their earlier text.
					charIcon.Init (null, iconAsset);
				}
			}
		}
		
		public void OnPressButton () {
			if (onTap != null) {
				onTap (this);
			}
		}
	}
}
