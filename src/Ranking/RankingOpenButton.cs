/*
 * Button that opens the common ranking scene with its configured show parameter. On Awake it
 * replaces any tap handlers on the same object's LongTap with OpenRanking.
 */
using UnityEngine;

namespace Ranking
{
	public class RankingOpenButton : MonoBehaviour {
		[SerializeField] AddSceneParam show;
		
		private void Awake () {
			Commons.LongTap longt = base.gameObject.GetComponent<Commons.LongTap> () as Commons.LongTap;
			if (longt != null) {
				longt.onTap.Clear ();
				longt.onTap.Add (new EventDelegate (OpenRanking));
			}
		}
		
		public void OpenRanking () {
			SceneManager.instance.AddScene (SceneId.RankingCommon, new CommonRanking.Param (show));
		}
	}
}
