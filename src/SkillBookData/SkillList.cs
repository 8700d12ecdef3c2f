using System.Collections.Generic;
using System.Linq;

namespace SkillBookData
{
	/// <summary>
	/// The skills of the skill book, sorted and filtered by attribute for the list.
	/// </summary>
	public class SkillList
	{
		private List<MasterData.Skill> skills = new List<MasterData.Skill>();

		public int NumAllSkills {
			get { return skills.Count; }
		}

		public void Add(MasterData.Skill skill)
		{
			skills.Add(skill);
		}

		/// <summary>
		/// A new list of the skills whose attribute is in result.attrFilterList (all of them when
		/// it is empty), ordered by rarity, name or id as result.sortType says, in result.orderType
		/// direction; ties fall back to id, ascending.
		/// </summary>
		public List<MasterData.Skill> Sort(SortMenu.Result result)
		{
			IEnumerable<MasterData.Skill> list = skills;
			if (result.attrFilterList.Count > 0) {
				list = list.Where(s => result.attrFilterList.Contains((SortMenu.ATTR)s.attr));
			}

			bool asc = (result.orderType == SortMenu.ORDER_TYPE.ASC);
			IOrderedEnumerable<MasterData.Skill> sorted;
			switch (result.sortType) {
				case SortMenu.TYPE.RARE:
					sorted = asc ? list.OrderBy(s => s.rare) : list.OrderByDescending(s => s.rare);
					break;
				case SortMenu.TYPE.NAME:
					sorted = asc ? list.OrderBy(s => s.name) : list.OrderByDescending(s => s.name);
					break;
				default:
					sorted = asc ? list.OrderBy(s => s.id) : list.OrderByDescending(s => s.id);
					break;
			}
			return sorted.ThenBy(s => s.id).ToList();
		}
	}
}
