/*
 * A preliminary-round result row with round and day labels, a star strip and a mask overlay.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Tournament
{
	public class ResultItemNormal : MonoBehaviour
	{
		[SerializeField]
		private ResultStar stars;
		[SerializeField]
		private UILabel roundLabel;
		[SerializeField]
		private UILabel dayLabel;
		[SerializeField]
		private UISprite maskSprite;

		public int round
		{
			set
			{
				// Rounds 1 to 3 are days 1 to 3 of the first preliminary round, and rounds 4 and 5
				// map to days 1 and 2 of the second, so round 5 gives day 2. Any other value
				// leaves both labels unchanged.
				switch (value)
				{
				case 1:
				case 2:
				case 3:
					roundLabel.text = Localization.Get("TNMT_FIRST_PRE_ROUND");
					dayLabel.text = Localization.Format("CMN_DAYS_FORMAT", value);
					break;
				case 4:
				case 5:
					roundLabel.text = Localization.Get("TNMT_SECOND_PRE_ROUND");
					dayLabel.text = Localization.Format("CMN_DAYS_FORMAT", value - 3);
					break;
				}
			}
		}

		public bool mask
		{
			set
			{
				maskSprite.gameObject.SetActive(value);
			}
		}

		public List<ResultStar.TYPE> results
		{
			set
			{
				stars.Set(value);
			}
		}
	}
}
