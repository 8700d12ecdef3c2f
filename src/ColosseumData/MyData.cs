using System.Collections.Generic;
using UnityEngine;

namespace ColosseumData
{
	/// <summary>
	/// The player's colosseum state from colosseum/top/: class, points, tickets, energy, the navi
	/// and its voices.
	/// </summary>
	public class MyData
	{
		/// <summary>
		/// The page listing the class-up bonuses, opened in the browser or in the web view.
		/// </summary>
		public class BonusListInfo
		{
			public string url = string.Empty;
			public bool browser;

			public BonusListInfo(IDictionary<string, object> data)
			{
				object obj;
				if (data.TryGetValue("url", out obj)) {
					url = obj.ToString();
				}
				if (data.TryGetValue("browser", out obj)) {
					browser = (obj.ToString() == "1");
				}
			}
		}

		public int group_id;
		public string group_name = string.Empty;
		public int class_id;
		public string class_name = string.Empty;
		public int win;
		public string win_rate = string.Empty;
		public int now_pt;
		public int need_pt;
		public int random_pt;
		public int select_pt;
		public int swins;
		public int ticket_num;
		public int ticket_price;
		public bool energy_flg;
		public int energy;
		public int navi_id;
		public string navi_pos = string.Empty;
		public List<NaviAction> naviActions = new List<NaviAction>();
		public BonusData.Item rankup_bonus;
		public BonusListInfo bonusListInfo;
		public string treasureBannerUrl = string.Empty;
		/// <summary>
		/// Voices by the button they belong to ("ranking", "record").
		/// </summary>
		public Dictionary<string, VoiceData> voice = new Dictionary<string, VoiceData>();

		protected MyData()
		{
		}

		/// <summary>
		/// Queues the class-up bonus icon and the voice bundles on the loaders; LoadVoiceData reads
		/// the clips once they have loaded.
		/// </summary>
		public MyData(BonusData.Loaders loaders, IDictionary<string, object> data)
		{
			object obj;

			if (data.TryGetValue("group_id", out obj)) {
				group_id = int.Parse(obj.ToString());
			}

			if (data.TryGetValue("group_name", out obj)) {
				group_name = obj.ToString();
			}

			if (data.TryGetValue("class_id", out obj)) {
				class_id = int.Parse(obj.ToString());
			}

			if (data.TryGetValue("class_name", out obj)) {
				class_name = obj.ToString();
			}

			if (data.TryGetValue("win", out obj)) {
				win = int.Parse(obj.ToString());
			}

			if (data.TryGetValue("win_rate", out obj)) {
				win_rate = obj.ToString();
			}

			if (data.TryGetValue("now_pt", out obj)) {
				now_pt = int.Parse(obj.ToString());
			}

			if (data.TryGetValue("need_pt", out obj)) {
				need_pt = int.Parse(obj.ToString());
			}

			if (data.TryGetValue("random_pt", out obj)) {
				random_pt = int.Parse(obj.ToString());
			}

			if (data.TryGetValue("select_pt", out obj)) {
				select_pt = int.Parse(obj.ToString());
			}

			if (data.TryGetValue("swins", out obj)) {
				swins = int.Parse(obj.ToString());
			}

			if (data.TryGetValue("ticket_num", out obj)) {
				ticket_num = int.Parse(obj.ToString());
			}

			if (data.TryGetValue("ticket_price", out obj)) {
				ticket_price = int.Parse(obj.ToString());
			}

			if (data.TryGetValue("energy_flg", out obj)) {
				energy_flg = (obj.ToString() == "1");
			}

			if (data.TryGetValue("energy", out obj)) {
				energy = int.Parse(obj.ToString());
			}

			if (data.TryGetValue("navi_id", out obj)) {
				navi_id = int.Parse(obj.ToString());
			}

			if (data.TryGetValue("navi_pos", out obj)) {
				navi_pos = obj.ToString();
			}

			if (data.TryGetValue("naviact", out obj)) {
				foreach (object o in obj as object[]) {
					naviActions.Add(new NaviAction(o as IDictionary<string, object>));
				}
			}

			// A missing or null bonus means no class-up reward is left.
			if (data.TryGetValue("rankup_bonus", out obj) && obj != null) {
				rankup_bonus = new BonusData.Item(loaders, obj as IDictionary<string, object>);
			}

			if (data.TryGetValue("bonus_list", out obj) && obj != null) {
				bonusListInfo = new BonusListInfo(obj as IDictionary<string, object>);
			}

			if (data.TryGetValue("treasure_banner", out obj)) {
				treasureBannerUrl = obj.ToString();
			}

			if (data.TryGetValue("voice", out obj)) {
				foreach (var pair in obj as IDictionary<string, object>) {
					var name = pair.Value.ToString();
					voice[pair.Key] = new VoiceData(name);
					loaders.loader.Add("voice/" + name);
				}
			}
		}

		/// <summary>
		/// Takes each voice clip from its loaded bundle; a voice whose bundle did not load keeps a
		/// null clip.
		/// </summary>
		public void LoadVoiceData(AssetBundleLoader loader)
		{
			foreach (var v in voice.Values) {
				v.clip = loader.LoadObject("voice/" + v.name, v.name) as AudioClip;
			}
		}
	}
}
