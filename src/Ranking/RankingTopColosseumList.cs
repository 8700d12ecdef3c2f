/*
 * Fills the colosseum ranking panel from RankingData. The monthly slots and the weekly, daily,
 * maniac and rookie top rows all share one icon asset built on the given loader. Each call
 * activates the panel and then fills the rows unless inited is set.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Ranking
{
	public class RankingTopColosseumList : MonoBehaviour
	{
		[SerializeField] List<RankingRankerUserPrefab> monthlyRankerList = new List<RankingRankerUserPrefab> ();
		[SerializeField] RankingRankerUserPrefab weeklyTopRanker; 
		[SerializeField] RankingRankerUserPrefab dailyTopRanker; 
		[SerializeField] RankingTopItem maniacTopRanker;
		[SerializeField] RankingRankerUserPrefab rookieTopRanker;

		private bool inited = false;

		public void Init( AssetBundleLoader loader, RankingData data ) {
			gameObject.SetActive( true );
			if (inited) {
				return;
			}

			CharacterIconAsset asset = new CharacterIconAsset(loader);
			// Slots beyond the number of monthly entries are left untouched. For example, with 10
			// slots and 7 entries, slots 0–6 are filled and slots 7–9 keep their previous content.
			for (int i=0; i<monthlyRankerList.Count; ++i) { //各キャラのアイコン
				if ( i < data.monthlyRankerList.Count ) {
					monthlyRankerList[i].asset = asset;
					monthlyRankerList[i].data = data.monthlyRankerList [i];
				}
			}
			// Each asset is assigned before data, because the data setters use it for the icon.
			weeklyTopRanker.asset = asset;
			weeklyTopRanker.data = data.weeklyTopRanker;
			dailyTopRanker.asset = asset;
			dailyTopRanker.data = data.dailyTopRanker;
			maniacTopRanker.Init(data.maniacTopRanker, asset);
			rookieTopRanker.asset = asset;
			rookieTopRanker.data = data.rookieTopRanker;
		}
	}
}
