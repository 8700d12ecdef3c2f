/*
 * Turns a list of colosseum Party records into the Commons.PartySelector.Data shape that the party
 * selector reads. Each party, and each of its characters, is copied field by field into a new
 * record, in input order. The character's display name is looked up from DataManager master data
 * by mid.
 */
using UnityEngine;
using System.Collections.Generic;
using ColosseumData;

namespace ColosseumData
{
	public class PartySelectorData
	{
		public PartySelectorData()
		{
		}

		/// <summary>
		/// Output parties keep the input order, so an index into the input list also picks the same
		/// party here.
		/// </summary>
		public static Commons.PartySelector.Data Create( List<Party> parties )
		{
			Commons.PartySelector.Data data = new Commons.PartySelector.Data();

			foreach( Party party in parties ) {
				data.parties.Add(ConvertParty(party));
			}

			return(data);
		}

		private static Commons.PartySelector.Data.Party ConvertParty( Party p )
		{
			Commons.PartySelector.Data.Party partyData = new Commons.PartySelector.Data.Party();

			partyData.pid = p.pid;
			partyData.name = p.name;
			partyData.bpt = p.bpt;

			partyData.chars.Clear();
			foreach( Char c in p.chars ) {
				Commons.PartySelector.Data.Char charData = new Commons.PartySelector.Data.Char();

				// A null master record leaves charData.name unset. The other fields are still
				// copied, so an unknown mid still yields an entry.
				MasterData.Character m = MonoSingleton<DataManager>.instance.GetCharacter(c.mid);

				charData.cid = c.cid;
				// c.mid is cast down to int here.
				charData.mid = (int)c.mid;
				if( m != null ) charData.name = m.name;
				charData.level = c.level;
				charData.attr = c.attr;
				charData.rarity = c.rare;
				charData.awake = c.awake;
				
				charData.hp  = c.hp;
				charData.atk = c.atk;
				charData.def = c.def;
				charData.agi = c.agi;
				
				charData.abilis = c.pskills;
				charData.skills = c.skills;

				charData.acce = c.acce;
				charData.acceAwake = c.acce_awake;
				partyData.chars.Add(charData);
			}

			return(partyData);
		}
	}
}
