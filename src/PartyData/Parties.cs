/*
 * Holds the player's parties. Init builds the list from data and pads it with blank placeholders
 * up to a minimum count. Init has to run first, because parties is null until then. Get falls back
 * to one shared empty party for bad indexes, while Set throws.
 */
using System.Collections.Generic;

namespace PartyData
{
	public class Parties
	{
        /// <summary>
        /// Static and returned by Get on failure, so any change made to it shows up for every
        /// caller and every instance.
        /// </summary>
        private static Party empty = new Party(0);
		
		public List<Party> parties;
        public bool isEnableExpandParty;

        public void Init(AssetBundleLoader loader, IDictionary<string, object> data, int minimum, CharacterIconAsset asset = null)
		{
			this.parties = new List<Party>();
			object obj;
			if (data.TryGetValue("parties", out obj))
			{
				foreach (var i in obj as object[])
				{
					this.parties.Add(new Party(loader, i as IDictionary<string, object>, asset));
				}
			}
			// Example: minimum 5 with 3 parsed parties gives 2, which adds pids 4 and 5. If there
			// are more parsed parties than the minimum, the value is negative and the loop adds
			// nothing.
			int num = minimum - this.parties.Count;
			for (int i = 0; i < num; i++)
			{
				this.parties.Add(new Party(this.parties.Count + 1));
			}

            if (data.TryGetValue("is_enable_expand_party", out obj))
            {
                // 拡張パーティの開放条件を満たしているか。
                isEnableExpandParty = int.Parse(obj.ToString()) == 1;
            }
		}

        public void Add(AssetBundleLoader loader, IDictionary<string, object> data, CharacterIconAsset asset = null)
        {
            this.parties.Add(new Party(loader, data, asset));
        }

		/// <summary>
		/// 指定のパーティを取得
		/// </summary>
		public Party Get(int idx)
		{
			// Any exception, including an index out of range, returns the empty party instead.
			try
			{
				return this.parties[idx];
			}
			catch (System.Exception)
			{
			}
			return empty;
		}
		
		/// <summary>
		/// 指定のパーティを更新
		/// </summary>
		public void Set(int idx, Party data)
		{
			this.parties[idx] = data;
		}
		
		/// <summary>
		/// メインパーティの更新
		/// </summary>
		public void UpdateMainParty(int pid)
		{
			foreach(var party in this.parties)
			{
				// Sets the flag on every party whose pid matches and clears it on the rest. An
				// unknown pid clears all of them.
				party.is_main = pid == party.pid;
			}
		}
        /// <summary>
        /// 防衛パーティの更新
        /// </summary>
        public void UpdateDefenseParty(int pid)
        {
            foreach (var party in this.parties)
            {
                party.is_defense = pid == party.pid;
            }
        }

        public void RecreateCharaIconAsset(CharacterIconAsset asset)
        {
            foreach (var party in this.parties)
            {
                foreach (var chara in party.GetCharMap())
                {
                    // GetCharMap already drops empty cids, and mid 0 entries are also skipped so
                    // that no icon is queued for them.
                    if (chara.Value.mid != 0)
                    {
                        asset.AddLoadMasterId(chara.Value.mid);
                    }
                }
            }
        }
	}
}
