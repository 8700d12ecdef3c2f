/*
 * Parses a guild's summary and its master's profile from nested server dictionaries. The outer
 * constructor reads the guild fields. If a 'master' entry exists, it hands that sub-dictionary and
 * the asset loader to GuildMaster. GuildMaster reads the profile fields, then reads stats from its
 * 'char' sub-dictionary, builds the icon data from it, and registers the character's master id
 * with a CharacterIconAsset made from the loader.
 */
using System.Collections.Generic;
namespace LinkField
{
	internal class LinkFieldGuildData
	{
		internal class GuildMaster
		{
			internal string uid
			{
				get;
				private set;
			}

			internal string name
			{
				get;
				private set;
			}

			internal int rank
			{
				get;
				private set;
			}

			internal int title1
			{
				get;
				private set;
			}

			internal int title2
			{
				get;
				private set;
			}

			internal int hp
			{
				get;
				private set;
			}

			internal int atk
			{
				get;
				private set;
			}

			internal int def
			{
				get;
				private set;
			}

			internal int agi
			{
				get;
				private set;
			}

			internal CharacterIconBase.Data charData;

			internal bool isFriend
			{
				get;
				private set;
			}

			/// <summary>
			/// Each key is optional and missing ones leave defaults; isFriend is true only when
			/// 'friend' equals 1.
			/// </summary>
			internal GuildMaster(AssetBundleLoader loader, IDictionary<string, object> data)
			{
				object value;
				if (data.TryGetValue("uid", out value))
				{
					uid = value.ToString();
				}
				if (data.TryGetValue("name", out value))
				{
					name = value.ToString();
				}
				if (data.TryGetValue("rank", out value))
				{
					rank = int.Parse(value.ToString());
				}
				if (data.TryGetValue("title1", out value))
				{
					title1 = int.Parse(value.ToString());
				}
				if (data.TryGetValue("title2", out value))
				{
					title2 = int.Parse(value.ToString());
				}
				// The same 'char' dictionary feeds both the icon data and the hp, atk, def and agi
				// stats. The shared value variable is overwritten by these inner lookups, and the
				// later 'friend' lookup assigns it again.
				if (data.TryGetValue("char", out value))
				{
					charData = new CharacterIconBase.Data(value as IDictionary<string, object>);
					IDictionary<string, object> dictionary = value as IDictionary<string, object>;
					if (dictionary.TryGetValue("hp", out value))
					{
						hp = int.Parse(value.ToString());
					}
					if (dictionary.TryGetValue("atk", out value))
					{
						atk = int.Parse(value.ToString());
					}
					if (dictionary.TryGetValue("def", out value))
					{
						def = int.Parse(value.ToString());
					}
					if (dictionary.TryGetValue("agi", out value))
					{
						agi = int.Parse(value.ToString());
					}
					// Depends on charData being set just above, since the master id comes from it;
					// the CharacterIconAsset instance is not kept in any field.
					CharacterIconAsset characterIconAsset = new CharacterIconAsset(loader);
					characterIconAsset.AddLoadMasterId(charData.mid);
				}
				if (data.TryGetValue("friend", out value))
				{
					isFriend = int.Parse(value.ToString()) == 1;
				}
			}
		}

		internal long gid
		{
			get;
			private set;
		}

		internal string name
		{
			get;
			private set;
		}

		internal int level
		{
			get;
			private set;
		}

		internal int memberNum
		{
			get;
			private set;
		}

		internal int rankAvg
		{
			get;
			private set;
		}

		internal GuildMaster master;

		internal LinkFieldGuildData(AssetBundleLoader loader, IDictionary<string, object> data)
		{
			object value;
			if (data.TryGetValue("gid", out value))
			{
				// gid is parsed as a long, unlike the guild's other numeric fields.
				gid = long.Parse(value.ToString());
			}
			if (data.TryGetValue("name", out value))
			{
				name = value.ToString();
			}
			if (data.TryGetValue("level", out value))
			{
				level = int.Parse(value.ToString());
			}
			if (data.TryGetValue("mbrnum", out value))
			{
				memberNum = int.Parse(value.ToString());
			}
			if (data.TryGetValue("rankavg", out value))
			{
				rankAvg = int.Parse(value.ToString());
			}
			if (data.TryGetValue("master", out value))
			{
				master = new GuildMaster(loader, value as IDictionary<string, object>);
			}
		}
	}
}
