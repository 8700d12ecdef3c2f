/*
 * One drop reward row in the enemy detail popup. It shows a badge for discoverer-only or
 * share-only rewards, hides the badge for any other type, and hands the item to the icon.
 */
using UnityEngine;

namespace ShareEvent
{
	internal class ShareEventEnemyDetailDropItem : MonoBehaviour
	{
		[SerializeField] private UISprite dropTypeSprite;
		[SerializeField] private MultiTypeIcon dropIcon;

		internal void Init (BonusData.Loaders loaders, EnemyRewardInfo data)
		{
			// 発見者限定アイテムは変わる
			switch(data.type) {
				// Covers COMMON and any out-of-range type value.
				default:

					dropTypeSprite.gameObject.SetActive(false);

					break;

				case EnemyRewardInfo.TYPE.DISCOVERER_ONLY:

					dropTypeSprite.gameObject.SetActive(true);
					dropTypeSprite.spriteName = "select_discovery";

					break;

				case EnemyRewardInfo.TYPE.SHARE_ONLY:

					dropTypeSprite.gameObject.SetActive(true);
					dropTypeSprite.spriteName = "select_shere";

					break;
			}

			dropIcon.Init(loaders, data.itemData, false);
			// Passes false, as the icon Init above does.
			dropIcon.AddOnTapToShowDetail (false);
		}
	}
}
