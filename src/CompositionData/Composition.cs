/*
 * Builds composition data from a string-keyed dictionary: lists of characters, accessories and
 * skill books, plus counts, limits and flags. While building those lists it registers each entry's
 * master id with the character or accessory icon asset, and picks the base character and base
 * accessory by matching ids. The sort methods reorder the lists from a SortMenu.Result by
 * replacing each list with a newly built one. GetMaterial indexes the current character order, so
 * an index taken before a sort can point to a different entry afterwards.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace CompositionData
{
	public class Composition
	{
		/// <summary>
		/// These three lists are filled in input order by the constructor. The sort methods assign
		/// new List instances to them, so a reference to the old list kept elsewhere does not see
		/// the new order.
		/// </summary>
		public List<Char> materials = new List<Char>();
		public List<Accessory> accessories = new List<Accessory>();
		public List<SkillBook> books = new List<SkillBook>();
		/// <summary>
		/// Set only when an entry's id string equals the requested base id. It stays null when
		/// there is no match, and if several entries match, the last one wins.
		/// </summary>
		public CharacterIcon.Data baseCharaData;
		public AccessoryIcon.Data baseAccsData;

		/// <summary>
		/// Each count stays 0 when its key is missing. When the key is present, the value goes
		/// through int.Parse, which throws on non-integer text.
		/// </summary>
		public int gran;
		public int coin;
		public int userMaxCards;
		public int userMaxAcces;
		public int maxbooks;
		
		public Char baseChar;
		public Accessory baseAccs;
		public bool skillsetflg;
		public bool noAwakeTips;
		/// <summary>
		/// This is the only field that defaults to true; only an "enable_reset" key whose text is
		/// not exactly "1" turns it off.
		/// </summary>
		public bool enableReset = true;
		public string rate_info;

		/// <summary>
		/// Reads optional keys from data. Array keys are cast with "as object[]", and each element
		/// with "as IDictionary", so the values are expected to have those shapes.
		/// </summary>
		public Composition(IDictionary<string, object> data, CharacterIconAsset charaAsset, AccessoryIconAsset accsAsset)
		{
			object val;
			// Ids are compared as strings, so "0" is the base id used when no key is given.
			string cid = "0";
			string eid = "0";
			string favcid = "0";

			if(data.TryGetValue("base_cid", out val))
				cid = val.ToString();
			if(data.TryGetValue("base_eid", out val))
				eid = val.ToString();
			if(data.TryGetValue("favcid", out val))
				favcid = val.ToString();
			
			if(data.TryGetValue("chars", out val))
			{
				// Each element becomes a Char. Its master id is queued on charaAsset before the
				// Char is added, so icon loading covers every material.
				foreach(object obj in val as object[])
				{
					var ch = new Char(obj as IDictionary<string, object>);
					charaAsset.AddLoadMasterId(ch.mid);
					materials.Add(ch);
					// String equality means "7" matches only "7", not "07". The base character
					// also stays in materials.
					if(cid == ch.cid)
						baseCharaData = ch;
				}
			}

			if(data.TryGetValue("equips", out val))
			{
				foreach(object obj in val as object[])
				{
					var eq = new Accessory(obj as IDictionary<string, object>);
					// Accessories register their master ids on the accessory asset, while
					// characters and skill books use the character asset.
					accsAsset.AddLoadMasterId(eq.mid);
					accessories.Add(eq);
					if(eid == eq.eid)
						baseAccsData = eq;
				}
			}

			// Skill books have no base selection; they are only registered and collected.
			if(data.TryGetValue("skillbooks", out val))
			{
				foreach(object obj in val as object[])
				{
					var book = new SkillBook(obj as IDictionary<string, object>);
					// Book master ids go to charaAsset, the same asset the characters use.
					charaAsset.AddLoadMasterId(book.mid);
					books.Add(book);
				}
			}

			// Parsing goes through ToString, so both boxed ints and numeric strings are accepted.
			if(data.TryGetValue("gran", out val))
				this.gran = int.Parse(val.ToString());
			if(data.TryGetValue("coin", out val))
				this.coin = int.Parse(val.ToString());
			if(data.TryGetValue("maxcards", out val))
				this.userMaxCards = int.Parse(val.ToString());
			if(data.TryGetValue("maxequips", out val))
				this.userMaxAcces = int.Parse(val.ToString());
			if(data.TryGetValue("maxskills", out val))
				this.maxbooks = int.Parse(val.ToString());
			// Parsed numerically, so "01" gives true. By contrast, enable_reset below compares
			// text, so "01" there gives false.
			if(data.TryGetValue("skillsetflg", out val))
				this.skillsetflg = (int.Parse(val.ToString()) == 1);
			if(data.TryGetValue("noawaketips", out val))
				this.noAwakeTips = (int.Parse(val.ToString()) == 1);
			if(data.TryGetValue("enable_reset", out val))
				this.enableReset = val.ToString() == "1";
			if(data.TryGetValue("rate_info", out val))
				this.rate_info = val.ToString();
		}

		/// <summary>
		/// A fixed cap of 999, independent of userMaxCards read from the data.
		/// </summary>
		public int maxchars
		{
			get
			{
				return 999;
			}
		}

		/// <summary>
		/// Returns null instead of throwing for any index outside 0..Count-1, negative indexes
		/// included, because the list indexer's exception is caught.
		/// </summary>
		public Char GetMaterial(int idx)
		{
			try
			{
				return materials[idx];
			}
			catch(Exception)
			{
				return null;
			}
		}

		public void SortCharacter(SortMenu.Result result)
		{
			// Ordered by the master record's type from DataManager, highest first. The query is
			// deferred, so the lookups run only when a case below calls ToList. An unmatched
			// sortType triggers no lookups and leaves materials unchanged.
			var sorted_materials_first = from c in materials
										 orderby MonoSingleton<DataManager>.instance.GetCharacter(c.mid).type descending
										 select c;
			// Each case starts a new orderby on the type-ordered query. That makes the chosen key
			// the primary sort, not a ThenBy. Because LINQ's OrderBy is stable, the type order
			// survives only as the last tie-breaker.
			switch (result.sortType)
			{
				case SortMenu.TYPE.RARE:
				{
					if (result.orderType == SortMenu.ORDER.ASC)
					{
							// Example: rares 3 and 5 with ASC give 3 then 5. Equal rares go by mid
							// descending (20 before 10), then level and id descending, and then
							// type.
							materials = (from c in sorted_materials_first
												  orderby c.rare ascending,
												  c.mid descending,
												  c.level descending,
												  c.id descending
												  select c).ToList<Char>();
					}
					else
					{
							materials = (from c in sorted_materials_first
												  orderby c.rare descending,
												  c.mid descending,
												  c.level descending,
												  c.id descending
												  select c).ToList<Char>();
					}
					break;
				}
				// Level is already the primary key here, so the tie-breakers skip it and go
				// straight to mid and id.
				case SortMenu.TYPE.LEVEL:
				{
					if (result.orderType == SortMenu.ORDER.ASC)
					{
						materials = (from c in sorted_materials_first
												orderby c.level ascending,
												c.mid descending,
												c.id descending
												select c).ToList<Char>();
					}
					else
					{
						materials = (from c in sorted_materials_first
												orderby c.level descending,
												c.mid descending,
												c.id descending
												select c).ToList<Char>();
					}
					break;
				}
				case SortMenu.TYPE.HP:
				{
					if (result.orderType == SortMenu.ORDER.ASC)
					{
						materials = (from c in sorted_materials_first
												orderby c.hp ascending,
												c.mid descending,
												c.level descending,
												c.id descending
												select c).ToList<Char>();
					}
					else
					{
						materials = (from c in sorted_materials_first
												orderby c.hp descending,
												c.mid descending,
												c.level descending,
												c.id descending
												select c).ToList<Char>();
					}
					break;
				}
				case SortMenu.TYPE.OFFENSE:
				{
						if (result.orderType == SortMenu.ORDER.ASC)
						{
							materials = (from c in sorted_materials_first
												   orderby c.offense ascending,
												   c.mid descending,
												   c.level descending,
												   c.id descending
												   select c).ToList<Char>();
						}
						else
						{
							materials = (from c in sorted_materials_first
												   orderby c.offense descending,
												   c.mid descending,
												   c.level descending,
												   c.id descending
												   select c).ToList<Char>();
						}
					break;
				}
				case SortMenu.TYPE.DEFENSE:
				{
						if (result.orderType == SortMenu.ORDER.ASC)
						{
							materials = (from c in sorted_materials_first
												   orderby c.defense ascending,
												   c.mid descending,
												   c.level descending,
												   c.id descending
												   select c).ToList<Char>();
						}
						else
						{
							materials = (from c in sorted_materials_first
												   orderby c.defense descending,
												   c.mid descending,
												   c.level descending,
												   c.id descending
												   select c).ToList<Char>();
						}
					break;
				}
				case SortMenu.TYPE.AGILITY:
				{
						if (result.orderType == SortMenu.ORDER.ASC)
						{
							materials = (from c in sorted_materials_first
													orderby c.agility ascending,
													c.mid descending,
													c.level descending,
													c.id descending
													select c).ToList<Char>();
						}
						else
						{
							materials = (from c in sorted_materials_first
													orderby c.agility descending,
													c.mid descending,
													c.level descending,
													c.id descending
													select c).ToList<Char>();
						}
					break;
				}
				case SortMenu.TYPE.AWAKE:
				{
					if (result.orderType == SortMenu.ORDER.ASC)
					{
						materials = (from c in sorted_materials_first
												orderby c.awake ascending,
												c.mid descending,
												c.level descending,
												c.id descending
												select c).ToList<Char>();
					}
					else
					{
						materials = (from c in sorted_materials_first
												orderby c.awake descending,
												c.mid descending,
												c.level descending,
												c.id descending
												select c).ToList<Char>();
					}
					break;
				}
				case SortMenu.TYPE.CREATED:
				{
					if (result.orderType == SortMenu.ORDER.ASC)
					{
						materials = (from c in sorted_materials_first
												orderby c.created ascending,
												c.mid descending,
												c.level descending,
												c.id descending
												select c).ToList<Char>();
					}
					else
					{
						materials = (from c in sorted_materials_first
												orderby c.created descending,
												c.mid descending,
												c.level descending,
												c.id descending
												select c).ToList<Char>();
					}
					break;
				}
				// Names compare with the default string comparer, which is culture-sensitive, so
				// the order can vary by locale.
				case SortMenu.TYPE.NAME:
				{
					if (result.orderType == SortMenu.ORDER.ASC)
					{
						materials = (from c in sorted_materials_first
												orderby c.name ascending,
												c.mid descending,
												c.level descending,
												c.id descending
												select c).ToList<Char>();
					}
					else
					{
						materials = (from c in sorted_materials_first
												orderby c.name descending,
												c.mid descending,
												c.level descending,
												c.id descending
												select c).ToList<Char>();
					}
					break;
				}
			}
		}

		/// <summary>
		/// Mirrors SortCharacter, but reads type directly from each Accessory, with no DataManager
		/// lookup.
		/// </summary>
		public void SortAccessory(SortMenu.Result result)
		{
			// As with characters, this type order becomes the last tie-breaker once a case's own
			// orderby runs.
			var sorted_materials_first = from c in accessories
										 orderby c.type descending
										 select c;
			switch (result.sortType)
			{
				case SortMenu.TYPE.RARE:
					{
						if (result.orderType == SortMenu.ORDER.ASC)
						{
							accessories = (from c in sorted_materials_first
										   orderby c.rare ascending,
										   c.mid descending,
										   c.level descending,
										   c.id descending
										   select c).ToList<Accessory>();
						}
						else
						{
							accessories = (from c in sorted_materials_first
										   orderby c.rare descending,
										   c.mid descending,
										   c.level descending,
										   c.id descending
										   select c).ToList<Accessory>();
						}
						break;
					}
				// As with characters, level is the primary key here, so the tie-breakers omit it.
				case SortMenu.TYPE.LEVEL:
					{
						if (result.orderType == SortMenu.ORDER.ASC)
						{
							accessories = (from c in sorted_materials_first
										   orderby c.level ascending,
										   c.mid descending,
										   c.id descending
										   select c).ToList<Accessory>();
						}
						else
						{
							accessories = (from c in sorted_materials_first
										   orderby c.level descending,
										   c.mid descending,
										   c.id descending
										   select c).ToList<Accessory>();
						}
						break;
					}
				case SortMenu.TYPE.HP:
					{
						if (result.orderType == SortMenu.ORDER.ASC)
						{
							accessories = (from c in sorted_materials_first
										   orderby c.hp ascending,
										   c.mid descending,
										   c.level descending,
										   c.id descending
										   select c).ToList<Accessory>();
						}
						else
						{
							accessories = (from c in sorted_materials_first
										   orderby c.hp descending,
										   c.mid descending,
										   c.level descending,
										   c.id descending
										   select c).ToList<Accessory>();
						}
						break;
					}
				case SortMenu.TYPE.OFFENSE:
					{
						if (result.orderType == SortMenu.ORDER.ASC)
						{
							accessories = (from c in sorted_materials_first
										   orderby c.offense ascending,
										   c.mid descending,
										   c.level descending,
										   c.id descending
										   select c).ToList<Accessory>();
						}
						else
						{
							accessories = (from c in sorted_materials_first
										   orderby c.offense descending,
										   c.mid descending,
										   c.level descending,
										   c.id descending
										   select c).ToList<Accessory>();
						}
						break;
					}
				case SortMenu.TYPE.DEFENSE:
					{
						if (result.orderType == SortMenu.ORDER.ASC)
						{
							accessories = (from c in sorted_materials_first
										   orderby c.defense ascending,
										   c.mid descending,
										   c.level descending,
										   c.id descending
										   select c).ToList<Accessory>();
						}
						else
						{
							accessories = (from c in sorted_materials_first
										   orderby c.defense descending,
										   c.mid descending,
										   c.level descending,
										   c.id descending
										   select c).ToList<Accessory>();
						}
						break;
					}
				case SortMenu.TYPE.AGILITY:
					{
						if (result.orderType == SortMenu.ORDER.ASC)
						{
							accessories = (from c in sorted_materials_first
										   orderby c.agility ascending,
										   c.mid descending,
										   c.level descending,
										   c.id descending
										   select c).ToList<Accessory>();
						}
						else
						{
							accessories = (from c in sorted_materials_first
										   orderby c.agility descending,
										   c.mid descending,
										   c.level descending,
										   c.id descending
										   select c).ToList<Accessory>();
						}
						break;
					}
				case SortMenu.TYPE.AWAKE:
					{
						if (result.orderType == SortMenu.ORDER.ASC)
						{
							accessories = (from c in sorted_materials_first
										   orderby c.awake ascending,
										   c.mid descending,
										   c.level descending,
										   c.id descending
										   select c).ToList<Accessory>();
						}
						else
						{
							accessories = (from c in sorted_materials_first
										   orderby c.awake descending,
										   c.mid descending,
										   c.level descending,
										   c.id descending
										   select c).ToList<Accessory>();
						}
						break;
					}
				case SortMenu.TYPE.CREATED:
					{
						if (result.orderType == SortMenu.ORDER.ASC)
						{
							accessories = (from c in sorted_materials_first
										   orderby c.created ascending,
										   c.mid descending,
										   c.level descending,
										   c.id descending
										   select c).ToList<Accessory>();
						}
						else
						{
							accessories = (from c in sorted_materials_first
										   orderby c.created descending,
										   c.mid descending,
										   c.level descending,
										   c.id descending
										   select c).ToList<Accessory>();
						}
						break;
					}
				case SortMenu.TYPE.NAME:
					{
						if (result.orderType == SortMenu.ORDER.ASC)
						{
							accessories = (from c in sorted_materials_first
										   orderby c.name ascending,
										   c.mid descending,
										   c.level descending,
										   c.id descending
										   select c).ToList<Accessory>();
						}
						else
						{
							accessories = (from c in sorted_materials_first
										   orderby c.name descending,
										   c.mid descending,
										   c.level descending,
										   c.id descending
										   select c).ToList<Accessory>();
						}
						break;
					}
			}
		}

		/// <summary>
		/// Unlike the other sorts, every bookType value leads to a reorder, because anything other
		/// than SKILL falls to the rarity case.
		/// </summary>
		public void SortBook(SortMenu.Result result)
		{
			switch (result.bookType)
			{
				case SortMenu.BOO_KTYPE.SKILL:
				{
					if (result.orderType == SortMenu.ORDER.ASC)
					{
						// Ties on skillid go by mid descending. Books equal on both keep their
						// previous relative order, since the sort is stable.
						books = (from b in books
							orderby b.skillid ascending,
							b.mid descending
							select b).ToList<SkillBook>();
					}
					else
					{
						books = (from b in books
							orderby b.skillid descending,
							b.mid descending
							select b).ToList<SkillBook>();
					}
					break;
				}
				// Any bookType other than SKILL sorts by rarity, with mid descending as the
				// tie-breaker.
				default:
				{
					if (result.orderType == SortMenu.ORDER.ASC)
					{
						books = (from b in books
							orderby b.rare ascending,
							b.mid descending
							select b).ToList<SkillBook>();
					}
					else
					{
						books = (from b in books
							orderby b.rare descending,
							b.mid descending
							select b).ToList<SkillBook>();
					}
					break;
				}
			}
		}
	}
}
