/*
 * Builds battalions from a response dictionary and keeps their main flags and icon assets up to
 * date. The constructor reads the "bnparties" array and turns each entry into a PartyBattalion.
 * Each battalion holds its pgid, name and main flag, plus a party group built from the same entry
 * and limited to MAX_PN_PARTY_NUM parties. After building its parties, each battalion works out
 * whether any character slot is filled. UpdateMainParty resets the main flag on every battalion by
 * pgid, and RecreateCharacterIconAsset hands a new icon asset to every battalion's parties.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class PartyBnData
{
	[Serializable]
	public class PartyBattalion
	{
		public string pgid;

		public string name;

		public bool is_main;

		public bool updated;

		public bool is_empty = true;

		public PartyData.Parties party = new PartyData.Parties();

		public PartyBattalion(AssetBundleLoader loader, IDictionary<string, object> data, CharacterIconAsset asset)
		{
			if (data == null)
			{
				return;
			}
			object obj;
			if (data.TryGetValue("pgid", out obj))
			{
				this.pgid = obj.ToString();
			}
			if (data.TryGetValue("name", out obj))
			{
				this.name = obj.ToString();
			}
			if (data.TryGetValue("main", out obj))
			{
				// The value is parsed as an integer and any nonzero value means main, so "1" and
				// "2" both set the flag.
				this.is_main = (int.Parse(obj.ToString()) != 0);
			}
			// The whole battalion entry goes to the party group, so the party fields sit beside
			// pgid, name and main in the same dictionary.
			this.party.Init(loader, data, PartyBnData.MAX_PN_PARTY_NUM, asset);
			this.UpdateEmpty();
		}

		public void UpdateEmpty()
		{
			// Starts as empty and stays empty unless a character has a cid that is neither null,
			// "" nor "0". For example, cids "0", "" and "17" make the battalion non-empty.
			this.is_empty = true;
			foreach (PartyData.Party current in this.party.parties)
			{
				using (List<PartyData.Char>.Enumerator enumerator2 = current.chars.GetEnumerator())
				{
					while (enumerator2.MoveNext())
					{
						PartyData.Char current2 = enumerator2.Current;
						if (!string.IsNullOrEmpty(current2.cid) && current2.cid != "0")
						{
							this.is_empty = false;
						}
					}
				}
			}
		}
	}

	public static int MAX_BT_PARTY_NUM = 3;

	public static int MAX_PN_PARTY_NUM = 3;

	public static int MAX_PN_PARTYMEMBER_NUM = 5;

	public List<PartyBnData.PartyBattalion> bnParties = new List<PartyBnData.PartyBattalion>();

	public PartyBnData(AssetBundleLoader loader, IDictionary<string, object> data, CharacterIconAsset asset)
	{
		if (data == null)
		{
			return;
		}
		object obj;
		if (data.TryGetValue("bnparties", out obj))
		{
			object[] array = obj as object[];
			object[] array2 = array;
			for (int i = 0; i < array2.Length; i++)
			{
				object value = array2[i];
				// An entry that is not a dictionary reaches the constructor as null, which leaves
				// a battalion with no pgid and is_empty still true.
				this.bnParties.Add(new PartyBnData.PartyBattalion(loader, value as IDictionary<string, object>, asset));
			}
		}
	}

	public void UpdateMainParty(string pgid)
	{
		using (List<PartyBnData.PartyBattalion>.Enumerator enumerator = this.bnParties.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				PartyBnData.PartyBattalion current = enumerator.Current;
				// Compares pgids by string, so every battalion with a matching pgid becomes main,
				// and none does if nothing matches.
				current.is_main = (current.pgid == pgid);
			}
		}
	}

	public PartyBnData.PartyBattalion Get(int idx)
	{
		PartyBnData.PartyBattalion result;
		try
		{
			result = this.bnParties[idx];
		}
		catch (Exception)
		{
			result = null;
		}
		return result;
	}

	public void RecreateCharacterIconAsset(CharacterIconAsset asset)
	{
		if (asset == null)
		{
			return;
		}
		using (List<PartyBnData.PartyBattalion>.Enumerator enumerator = this.bnParties.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				PartyBnData.PartyBattalion current = enumerator.Current;
				current.party.RecreateCharaIconAsset(asset);
			}
		}
	}
}
