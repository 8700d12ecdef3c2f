/*
 * Builds a character and accessory inventory from a parsed key/value payload, then lets a sort
 * menu reorder either list in place. The constructor fills both lists and, for each item,
 * registers its mid with the matching icon asset so icons can be loaded for exactly what was
 * received. SortCharacter and SortAccessory each replace their list with a newly ordered copy, so
 * callers should re-read the fields after sorting rather than keep an old list reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace ChangeRarityData
{
	public class CardList
	{
		/// <summary>
		/// Stays 0 when the payload has no "maxcards" key.
		/// </summary>
		public int userMaxCards;
		/// <summary>
		/// Stays 0 when the payload has no "maxequipments" key.
		/// </summary>
		public int userMaxAcces;

		/// <summary>
		/// Reassigned to a new list by SortCharacter, so a reference taken before sorting keeps the
		/// old order.
		/// </summary>
		public List<Char> chars = new List<Char>();
		public List<Accessory> acces = new List<Accessory>();
		/// <summary>
		/// Defaults to true and stays true when the payload omits "help".
		/// </summary>
		public bool enableHelp = true;
		
	
		/// <summary>
		/// Each key is optional and is read independently of the others. "chars" and "equipments"
		/// must hold an object array whose elements are string-keyed dictionaries.
		/// </summary>
		public CardList(System.Collections.Generic.IDictionary<string, object> data, CharacterIconAsset charaAsset, AccessoryIconAsset accsAsset)
		{
	            
			object _obj;
			string favcid = "0";
			if (data.TryGetValue("favcid", out _obj))
				favcid = _obj.ToString();
			if (data.TryGetValue("chars", out _obj)) {
				foreach (object _dict in (_obj as object[])) {
					Char chara = new Char(_dict as System.Collections.Generic.IDictionary<string, object>);
					// Every received character mid is queued on the character icon asset before
					// the character is added, so the asset's load list matches the list contents.
					charaAsset.AddLoadMasterId(chara.mid);
					chars.Add(chara);
				}
			}
			// Mirrors the character loop for accessories, queuing each mid on the accessory icon
			// asset.
			if (data.TryGetValue("equipments", out _obj)) {
				foreach (object _dict in (_obj as object[])) {
					Accessory acc = new Accessory(_dict as System.Collections.Generic.IDictionary<string, object>);
					accsAsset.AddLoadMasterId(acc.mid);
					acces.Add(acc);
				}
			}
			// The value is converted through its string form, so a boxed number or a numeric
			// string both parse; a non-numeric value throws FormatException.
			if (data.TryGetValue("maxcards", out _obj))
				userMaxCards = int.Parse(_obj.ToString());
			if (data.TryGetValue("maxequipments", out _obj))
				userMaxAcces = int.Parse(_obj.ToString());
			// Only the exact value 1 enables help, so 0 or 2 both give false.
			if (data.TryGetValue("help", out _obj))
				enableHelp = int.Parse(_obj.ToString())==1;
		}

		/// <summary>
		/// A fixed cap of 999 that does not read userMaxCards.
		/// </summary>
		public int maxchars{
			get{
				return 999;
			}
		}


		/// <summary>
		/// Out-of-range or negative indexes return null instead of throwing, so callers must
		/// null-check the result.
		/// </summary>
		public Char GetMaterial(int idx)
		{
			try {
				return this.chars[idx];
			} catch (System.Exception) {
				return (Char)null;
			}
		}

		/// <summary>
		/// Valid characters always come first, then the chosen key in the chosen direction, then
		/// ties fall to mid, level and id, all descending. For example, with valid characters of
		/// rare 3 and 5 and an invalid one of rare 5, ascending RARE gives 3, 5, then the invalid
		/// one.
		/// </summary>
		public void SortCharacter(SortMenu.Result result)
		{
			// This primary isValid ordering is the base that every case extends with ThenBy, so
			// validity outranks the selected sort key.
			var charas = from chara in this.chars
				orderby  chara.isValid descending
				select chara;
			// A sort type not listed here leaves chars unchanged and not reordered.
			switch (result.sortType) {
			case SortMenu.TYPE.RARE:
				// Any order type other than ASC sorts the key descending; only the selected key
				// flips direction, while the tie-breakers stay descending.
				this.chars = result.orderType != SortMenu.ORDER.ASC ? charas.ThenByDescending(c => c.rare).ThenByDescending(c => c.mid).ThenByDescending(c => c.level).ThenByDescending(c => c.id).ToList() 
					:charas.ThenBy(c => c.rare).ThenByDescending(c => c.mid).ThenByDescending(c => c.level).ThenByDescending(c => c.id).ToList();
				break;
			// Level is the primary key here, so the tie-breakers skip level and use only mid and
			// id.
			case SortMenu.TYPE.LEVEL:
				this.chars = result.orderType != SortMenu.ORDER.ASC ? charas.ThenByDescending(c => c.level).ThenByDescending(c => c.mid).ThenByDescending(c => c.id).ToList()
					: charas.ThenBy(c => c.level).ThenByDescending(c => c.mid).ThenByDescending(c => c.id).ToList();
				break;
			case SortMenu.TYPE.HP:
				chars = result.orderType != SortMenu.ORDER.ASC ? charas.ThenByDescending(c => c.hp).ThenByDescending(c => c.mid).ThenByDescending(c => c.level).ThenByDescending(c => c.id).ToList()
					: charas.ThenBy(c => c.hp).ThenByDescending(c => c.mid).ThenByDescending(c => c.level).ThenByDescending(c => c.id).ToList();
				break;
			case SortMenu.TYPE.OFFENSE:
				this.chars = result.orderType != SortMenu.ORDER.ASC ? charas.ThenByDescending(c => c.offense).ThenByDescending(c => c.mid).ThenByDescending(c => c.level).ThenByDescending(c => c.id).ToList()
					: charas.ThenBy(c => c.offense).ThenByDescending(c => c.mid).ThenByDescending(c => c.level).ThenByDescending(c => c.id).ToList();
				break;
			case SortMenu.TYPE.DEFENSE:
				this.chars = result.orderType != SortMenu.ORDER.ASC ? charas.ThenByDescending(c => c.defense).ThenByDescending(c => c.mid).ThenByDescending(c => c.level).ThenByDescending(c => c.id).ToList()
					: charas.ThenBy(c => c.defense).ThenByDescending(c => c.mid).ThenByDescending(c => c.level).ThenByDescending(c => c.id).ToList();
				break;
			case SortMenu.TYPE.AGILITY:
				this.chars = result.orderType != SortMenu.ORDER.ASC ? charas.ThenByDescending(c => c.agility).ThenByDescending(c => c.mid).ThenByDescending(c => c.level).ThenByDescending(c => c.id).ToList()
					: charas.ThenBy(c => c.agility).ThenByDescending(c => c.mid).ThenByDescending(c => c.level).ThenByDescending(c => c.id).ToList();
				break;
			case SortMenu.TYPE.AWAKE:
				this.chars = result.orderType != SortMenu.ORDER.ASC ? charas.ThenByDescending(c => c.awake).ThenByDescending(c => c.mid).ThenByDescending(c => c.level).ThenByDescending(c => c.id).ToList()
					: charas.ThenBy(c => c.awake).ThenByDescending(c => c.mid).ThenByDescending(c => c.level).ThenByDescending(c => c.id).ToList();
				break;
			case SortMenu.TYPE.CREATED:
				chars = result.orderType != SortMenu.ORDER.ASC ? charas.ThenByDescending(c => c.created).ThenByDescending(c => c.mid).ThenByDescending(c => c.level).ThenByDescending(c => c.id).ToList()
					: charas.ThenBy(c => c.created).ThenByDescending(c => c.mid).ThenByDescending(c => c.level).ThenByDescending(c => c.id).ToList();
				break;
			case SortMenu.TYPE.NAME:
				chars = result.orderType != SortMenu.ORDER.ASC ? charas.ThenByDescending(c => c.name).ThenByDescending(c => c.mid).ThenByDescending(c => c.level).ThenByDescending(c => c.id).ToList()
					: charas.ThenBy(c => c.name).ThenByDescending(c => c.mid).ThenByDescending(c => c.level).ThenByDescending(c => c.id).ToList();
				break;
			}	
		}
	
		/// <summary>
		/// Applies the same ordering rules as SortCharacter to the accessory list and replaces
		/// acces with the result.
		/// </summary>
		public void SortAccessory(SortMenu.Result result)
		{
			// Accessories that are valid sort ahead of the rest before the selected key is
			// applied.
			var acc = from ac in this.acces
				orderby  ac.isValid descending
				select ac;
			switch (result.sortType) {
			case SortMenu.TYPE.RARE:
				this.acces = result.orderType != SortMenu.ORDER.ASC ? acc.ThenByDescending(c => c.rare).ThenByDescending(c => c.mid).ThenByDescending(c => c.level).ThenByDescending(c => c.id).ToList() 
					:acc.ThenBy(c => c.rare).ThenByDescending(c => c.mid).ThenByDescending(c => c.level).ThenByDescending(c => c.id).ToList();
				break;
			case SortMenu.TYPE.LEVEL:
				// As with characters, the LEVEL case drops level from the tie-breakers.
				this.acces = result.orderType != SortMenu.ORDER.ASC ? acc.ThenByDescending(c => c.level).ThenByDescending(c => c.mid).ThenByDescending(c => c.id).ToList()
					: acc.ThenBy(c => c.level).ThenByDescending(c => c.mid).ThenByDescending(c => c.id).ToList();
				break;
			case SortMenu.TYPE.HP:
				this.acces = result.orderType != SortMenu.ORDER.ASC ? acc.ThenByDescending(c => c.hp).ThenByDescending(c => c.mid).ThenByDescending(c => c.level).ThenByDescending(c => c.id).ToList()
					: acc.ThenBy(c => c.hp).ThenByDescending(c => c.mid).ThenByDescending(c => c.level).ThenByDescending(c => c.id).ToList();
				break;
			case SortMenu.TYPE.OFFENSE:
				this.acces = result.orderType != SortMenu.ORDER.ASC ? acc.ThenByDescending(c => c.offense).ThenByDescending(c => c.mid).ThenByDescending(c => c.level).ThenByDescending(c => c.id).ToList()
					: acc.ThenBy(c => c.offense).ThenByDescending(c => c.mid).ThenByDescending(c => c.level).ThenByDescending(c => c.id).ToList();
				break;
			case SortMenu.TYPE.DEFENSE:
				this.acces = result.orderType != SortMenu.ORDER.ASC ? acc.ThenByDescending(c => c.defense).ThenByDescending(c => c.mid).ThenByDescending(c => c.level).ThenByDescending(c => c.id).ToList()
					: acc.ThenBy(c => c.defense).ThenByDescending(c => c.mid).ThenByDescending(c => c.level).ThenByDescending(c => c.id).ToList();
				break;
			case SortMenu.TYPE.AGILITY:
				this.acces = result.orderType != SortMenu.ORDER.ASC ? acc.ThenByDescending(c => c.agility).ThenByDescending(c => c.mid).ThenByDescending(c => c.level).ThenByDescending(c => c.id).ToList()
					: acc.ThenBy(c => c.agility).ThenByDescending(c => c.mid).ThenByDescending(c => c.level).ThenByDescending(c => c.id).ToList();
				break;
			case SortMenu.TYPE.AWAKE:
				this.acces = result.orderType != SortMenu.ORDER.ASC ? acc.ThenByDescending(c => c.awake).ThenByDescending(c => c.mid).ThenByDescending(c => c.level).ThenByDescending(c => c.id).ToList()
					: acc.ThenBy(c => c.awake).ThenByDescending(c => c.mid).ThenByDescending(c => c.level).ThenByDescending(c => c.id).ToList();
				break;
			case SortMenu.TYPE.CREATED:
				this.acces = result.orderType != SortMenu.ORDER.ASC ? acc.ThenByDescending(c => c.created).ThenByDescending(c => c.mid).ThenByDescending(c => c.level).ThenByDescending(c => c.id).ToList()
					: acc.ThenBy(c => c.created).ThenByDescending(c => c.mid).ThenByDescending(c => c.level).ThenByDescending(c => c.id).ToList();
				break;
			case SortMenu.TYPE.NAME:
				this.acces = result.orderType != SortMenu.ORDER.ASC ? acc.ThenByDescending(c => c.name).ThenByDescending(c => c.mid).ThenByDescending(c => c.level).ThenByDescending(c => c.id).ToList()
					: acc.ThenBy(c => c.name).ThenByDescending(c => c.mid).ThenByDescending(c => c.level).ThenByDescending(c => c.id).ToList();
				break;
			}		
		}
	}
}
