/*
 * Fills one MVP card from MvpData. When data is present, it shows the icon, name, titles and a
 * value line, and the title sprite, caption and number format depend on the MVP type. Without data
 * it hides the details. The title sprite is shown only for isFirst.
 */
using UnityEngine;
using Commons;

namespace LinkField
{
	public class LinkFieldMVPPrefab : MonoBehaviour
	{
		[SerializeField] UISprite titleSprite;
		[SerializeField] GameObject dataShowGroup;
		[SerializeField] CharacterIconBase icon;
		[SerializeField] UILabel userNameLabel;
		[SerializeField] UserTitlePrefab titlePrefab;
		[SerializeField] UILabel descLabel;
		[SerializeField] UILabel valueLabel;

		internal void Init(CharacterIconAsset iconAsset, LinkFieldResultPopup.MvpMemberView.MvpData mvpData)
		{
			if (mvpData.hasData)
			{
				dataShowGroup.SetActive(true);

				//common
				icon.Init(mvpData.charData, iconAsset);
				icon.enbableCollider = false;
				userNameLabel.text = mvpData.name;
				titlePrefab.Init(mvpData.title1, mvpData.title2);

				//valueText
				switch (mvpData.mvpType)
				{
					case LinkFieldResultPopup.MvpMemberView.MVP_TYPE.BREAKER:
					default:
						titleSprite.spriteName = "obj_text_breaker";
						descLabel.text = Localization.Get("LF_SMASHED_COUNT");
						valueLabel.text = Localization.Format("CMN_TIMES_UNIT_FORMAT", mvpData.val);
						break;
					case LinkFieldResultPopup.MvpMemberView.MVP_TYPE.POINT_GETTER:
						titleSprite.spriteName = "obj_text_pointgetter";
						descLabel.text = Localization.Get("LF_GET_POINT");
						valueLabel.text = string.Format("{0}pt", mvpData.val);
						break;
					case LinkFieldResultPopup.MvpMemberView.MVP_TYPE.SPARKER:
						titleSprite.spriteName = "obj_text_sparker";
						descLabel.text = Localization.Get("LF_SPARK_COUNT");
						valueLabel.text = Localization.Format("CMN_TIMES_UNIT_FORMAT", mvpData.val);
						break;
				}
			}
			else
			{
				dataShowGroup.SetActive(false);
			}
			// Title visibility does not depend on hasData. MakePixelPerfect resizes the sprite to
			// match the sprite name that was just set.
			titleSprite.gameObject.SetActive(mvpData.isFirst);
			titleSprite.MakePixelPerfect();
		}
	}
}
