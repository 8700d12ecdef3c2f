/*
 * Turns a ranking response dictionary into lists and single top-ranker entries. Every key is
 * optional, so a missing key leaves that field at its default: an empty list, a null entry or a
 * false flag. A null dictionary returns at once with all of these defaults.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Ranking
{
	public class RankingData {

		public List<RankingUserData> monthlyRankerList = new List<RankingUserData>();
		public RankingUserData weeklyTopRanker; 
		public RankingUserData dailyTopRanker; 
		/// <summary>
		/// This entry is held as a WinnerData, not a RankingUserData; RankingTop reads its player
		/// through rankdata.
		/// </summary>
		public WinnerData maniacTopRanker;
		public RankingUserData rookieTopRanker;
		
		public List<EventTypeListData> eventList = new List<EventTypeListData>();
		public List<EventTypeListData> eventGuildList = new List<EventTypeListData>();

		public bool flgShowSkill;
		public bool flgShowAbility;

		public RankingData(IDictionary<string, object> data) {
			if (data == null) {
				return;
			}

			object tmp;
			if (data.TryGetValue("mcplist", out tmp)) {
				// List keys expect an object[] whose elements are dictionaries, and each element
				// is wrapped by the matching data constructor.
				this.monthlyRankerList = (tmp as object[]).Select(p => new RankingUserData(p as IDictionary<string, object>)).ToList();
			}
			
			if (data.TryGetValue("wcpuser", out tmp)) {
				this.weeklyTopRanker = new RankingUserData(tmp as IDictionary<string, object>);
			}
			
			if (data.TryGetValue("dcpuser", out tmp)) {
				this.dailyTopRanker = new RankingUserData(tmp as IDictionary<string, object>);
			}
			
			if (data.TryGetValue("mtopuser", out tmp)) {
				this.maniacTopRanker = new WinnerData(tmp as IDictionary<string, object>);
			}
			
			if (data.TryGetValue("ruser", out tmp)) {
				this.rookieTopRanker = new RankingUserData(tmp as IDictionary<string, object>);
			}

			if (data.TryGetValue("elist", out tmp)) {
				this.eventList = (tmp as object[]).Select(p => new EventTypeListData(p as IDictionary<string, object>)).ToList();
			}

			if (data.TryGetValue("eglist", out tmp)) {
				this.eventGuildList = (tmp as object[]).Select(p => new EventTypeListData(p as IDictionary<string, object>)).ToList();
			}

			if (data.TryGetValue("flg_sk", out tmp)) {
				// The flag is true only when the value's text parses to 1, so 0 or 2 give false;
				// non-numeric text makes int.Parse throw.
				this.flgShowSkill = int.Parse(tmp.ToString()) == 1;
			}

			if (data.TryGetValue("flg_av", out tmp)) {
				this.flgShowAbility = int.Parse(tmp.ToString()) == 1;
			}
		}
	}
}
