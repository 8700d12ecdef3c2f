/*
 * Fills one result row with both guilds' points as text with their unit, a split bar, and a win or
 * lose label. A tap on the row is passed to the MVP callback along with the row's data.
 */
using System;
using UnityEngine;

namespace LinkField {
	public class LinkFieldResultPrefab : MonoBehaviour {

		const int pointBarFullWidth = 486;

		[SerializeField]
		UILabel vsGuildNameLabel;

		[SerializeField]
		UISprite myGuildPtBar;

		[SerializeField]
		UISprite vsGuildPtBar;

		[SerializeField]
		UILabel myGuildPtLabel;

		[SerializeField]
		UILabel vsGuildPtLabel;

		[SerializeField]
		UISprite resultSprite;


		LinkFieldResult data;

		Action<LinkFieldResult> show;


		internal void Init (LinkFieldResult data, Action<LinkFieldResult> show) {
			this.data = data;
			this.show = show;

			vsGuildNameLabel.text = data.vsGuildName;

			myGuildPtLabel.text = string.Format ("{0}{1}", data.myGuildPoint, data.pointUnit);
			vsGuildPtLabel.text = string.Format ("{0}{1}", data.vsGuildPoint, data.pointUnit);

			var totalPoint = data.myGuildPoint + data.vsGuildPoint;
			// With no points on either side the bar splits evenly. Otherwise the own share sets
			// the width: 300 to 100 gives 0.75, which is 364 of 486, leaving 122 for the other
			// side.
			float ratio = totalPoint == 0 ? 0.5f : (float)data.myGuildPoint / totalPoint;

			myGuildPtBar.width = (int)(pointBarFullWidth * ratio);
			vsGuildPtBar.width = pointBarFullWidth - myGuildPtBar.width;

			resultSprite.gameObject.SetActive (data.type != LinkFieldResult.RESULT_TYPE.NONE);
			resultSprite.spriteName = string.Format ("tournament_text_{0}", data.type == LinkFieldResult.RESULT_TYPE.WIN ? "win" : "lose");
		}


		public void OnTapToShowMVP () {
			if (show != null) {
				show (data);
			}
		}
	}
}
