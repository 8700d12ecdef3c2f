/*
 * Holds the accessories parsed from a server-style dictionary and reorders them for a sort menu.
 * The constructor reads the "equipments" array into Accessory objects, queues each one's master id
 * on the icon asset for loading, and reads the "maxequipments" cap. After that, ClearAll and Add
 * change the list, and Sort swaps in a newly ordered list based on the chosen key and direction.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using System.Collections;

namespace CompositionData{
	public class AccessoryList{
		/// <summary>
		/// Sort replaces this field with a new list from ToList, so any code holding the old list
		/// reference does not see the new order.
		/// </summary>
		public List<Accessory> acceList = new List<Accessory>();
		/// <summary>
		/// Stays 0 when the "maxequipments" key is absent.
		/// </summary>
		public int maxAccs;

		/// <summary>
		/// Values are read as text and then parsed with int.Parse, so numbers or numeric strings
		/// both work, and a non-numeric value throws FormatException.
		/// </summary>
		public AccessoryList(IDictionary<string, object> data, AccessoryIconAsset iconAsset){
			object tmpobj;
			if (data.TryGetValue("equipments",out tmpobj))
			{
				// The foreach expression is evaluated once, so reusing tmpobj inside the loop for
				// the price lookup does not disturb the iteration.
				foreach (object obj in tmpobj as object[])
				{
					var dic = obj as IDictionary<string, object>;
					Accessory acce = new Accessory(dic);
					// Price is set only when the entry has a "price" key; otherwise it keeps
					// whatever the Accessory constructor left.
					if(dic.TryGetValue("price",out tmpobj))
						acce.price = int.Parse(tmpobj.ToString());
					// Each master id is registered with the icon asset as the item is parsed, so
					// icons can load for every accessory in the list.
					iconAsset.AddLoadMasterId(acce.mid);
					acceList.Add(acce);
				}
			}
			if (data.TryGetValue("maxequipments",out tmpobj))
			{
				maxAccs = int.Parse(tmpobj.ToString());
			}
		}
		public void ClearAll(){
			acceList.Clear();
		}
		public void Add(Accessory data){
			acceList.Add(data);
		}
		/// <summary>
		/// The primary key and direction come from the sort menu. Ties are always broken by mid,
		/// then level, then id, all descending, whichever direction was chosen. For example, with
		/// ascending rarity, two rarity-3 items with mid 10 and 12 sort as 12 then 10. A sort type
		/// with no case leaves the list unchanged.
		/// </summary>
		public void Sort(SortMenu.Result result){
			switch (result.sortType) {
			case SortMenu.TYPE.RARE:
				acceList = result.orderType == SortMenu.ORDER.ASCEND ?
					acceList.OrderBy(c => c.rare).ThenByDescending(c=>c.mid).ThenByDescending(c => c.level).ThenByDescending(c => c.id).ToList() :
					acceList.OrderByDescending(c => c.rare).ThenByDescending(c=>c.mid).ThenByDescending(c => c.level).ThenByDescending(c => c.id).ToList();
				break;
			// Level is already the primary key here, so the tie-breakers skip it and use only mid
			// and id.
			case SortMenu.TYPE.LEVEL:
				acceList = result.orderType == SortMenu.ORDER.ASCEND ?
					acceList.OrderBy(c => c.level).ThenByDescending(c=>c.mid).ThenByDescending(c => c.id).ToList() :
					acceList.OrderByDescending(c => c.level).ThenByDescending(c=>c.mid).ThenByDescending(c => c.id).ToList();
				break;
			case SortMenu.TYPE.HP:
				acceList = result.orderType == SortMenu.ORDER.ASCEND ?
					acceList.OrderBy(c => c.hp).ThenByDescending(c=>c.mid).ThenByDescending(c => c.level).ThenByDescending(c => c.id).ToList() :
					acceList.OrderByDescending(c => c.hp).ThenByDescending(c=>c.mid).ThenByDescending(c => c.level).ThenByDescending(c => c.id).ToList();
				break;
			case SortMenu.TYPE.OFFENSE:
				acceList = result.orderType == SortMenu.ORDER.ASCEND ?
					acceList.OrderBy(c => c.offense).ThenByDescending(c=>c.mid).ThenByDescending(c => c.level).ThenByDescending(c => c.id).ToList() :
					acceList.OrderByDescending(c => c.offense).ThenByDescending(c=>c.mid).ThenByDescending(c => c.level).ThenByDescending(c => c.id).ToList();
				break;
			case SortMenu.TYPE.DEFENSE:
				acceList = result.orderType == SortMenu.ORDER.ASCEND ?
					acceList.OrderBy(c => c.defense).ThenByDescending(c=>c.mid).ThenByDescending(c => c.level).ThenByDescending(c => c.id).ToList() :
					acceList.OrderByDescending(c => c.defense).ThenByDescending(c=>c.mid).ThenByDescending(c => c.level).ThenByDescending(c => c.id).ToList();
				break;
			case SortMenu.TYPE.AGILITY:
				acceList = result.orderType == SortMenu.ORDER.ASCEND ?
					acceList.OrderBy(c => c.agility).ThenByDescending(c=>c.mid).ThenByDescending(c => c.level).ThenByDescending(c => c.id).ToList() :
					acceList.OrderByDescending(c => c.agility).ThenByDescending(c=>c.mid).ThenByDescending(c => c.level).ThenByDescending(c => c.id).ToList();
				break;
			case SortMenu.TYPE.AWAKE:
				acceList = result.orderType == SortMenu.ORDER.ASCEND ?
					acceList.OrderBy(c => c.awake).ThenByDescending(c=>c.mid).ThenByDescending(c => c.level).ThenByDescending(c => c.id).ToList() :
					acceList.OrderByDescending(c => c.awake).ThenByDescending(c=>c.mid).ThenByDescending(c => c.level).ThenByDescending(c => c.id).ToList();
				break;
			case SortMenu.TYPE.CREATED:
				acceList = result.orderType == SortMenu.ORDER.ASCEND ?
					acceList.OrderBy(c => c.created).ThenByDescending(c=>c.mid).ThenByDescending(c => c.level).ThenByDescending(c => c.id).ToList() :
					acceList.OrderByDescending(c => c.created).ThenByDescending(c=>c.mid).ThenByDescending(c => c.level).ThenByDescending(c => c.id).ToList();
				break;
			case SortMenu.TYPE.NAME:
				acceList = result.orderType == SortMenu.ORDER.ASCEND ?
					acceList.OrderBy(c => c.name).ThenByDescending(c=>c.mid).ThenByDescending(c => c.level).ThenByDescending(c => c.id).ToList() :
					acceList.OrderByDescending(c => c.name).ThenByDescending(c=>c.mid).ThenByDescending(c => c.level).ThenByDescending(c => c.id).ToList();
				break;
			}
		}
	}
}
