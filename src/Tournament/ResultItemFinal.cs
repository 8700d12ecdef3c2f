/*
 * A final-round result row: a star strip set from a result list, and a mask sprite that is
 * switched on or off.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Tournament
{
	public class ResultItemFinal : MonoBehaviour
	{
		[SerializeField]
		private ResultStar stars;
		[SerializeField]
		private UISprite maskSprite;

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
