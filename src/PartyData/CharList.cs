/*
 * Keeps a list of ListChar entries and reorders it by one key taken from a SortMenu.Result. The
 * instance Sort replaces the field with the new list that the static Sort builds, so any earlier
 * reference to the old list keeps the old order. Each key case orders by the chosen field in the
 * requested direction. It then breaks ties by mid, level and id, always descending, whichever
 * direction was asked for.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PartyData
{
    public class CharList
    {
        /// <summary>
        /// Public and reassigned by Sort, so read it again after sorting instead of holding on to
        /// the list object.
        /// </summary>
        public List<ListChar> charList = new List<ListChar>();

        /// <summary>
        /// クリア
        /// </summary>
        public void ClearAll()
        {
            // Empties the current list object in place, so unlike Sort this change is seen through
            // any reference already taken to it.
            charList.Clear();
        }

        /// <summary>
        /// キャラクター一覧へキャラを追加する
        /// </summary>
        public void Add(ListChar data)
        {
            charList.Add(data);
        }

        /// <summary>
        /// キャラクターのリストをソートする。
        /// 降順の場合、一つ目の条件を降順にして、以下は同じとする。
        /// </summary>
        public void Sort(SortMenu.Result result)
        {
            // The static overload returns a new list for every handled key, and that list replaces
            // the field here.
            charList = Sort(result, charList);
        }

        /// <summary>
        /// キャラクターのリストをソートする。
        /// 降順の場合、一つ目の条件を降順にして、以下は同じとする。
        /// </summary>
        public static List<ListChar> Sort(SortMenu.Result result, List<ListChar> charList)
        {
            // A sortType that matches no case leaves the switch without sorting, and the same
            // input list object is returned unchanged.
            switch (result.sortType) {
                case SortMenu.TYPE.RARE:
                    IOrderedEnumerable<ListChar> a_result;
                    if (result.orderType == SortMenu.ORDER.ASC) {
                        // OrderBy and ThenBy are stable, so entries equal on every key keep the
                        // order they had in the input list.
                        a_result = charList.OrderBy(c => c.rare);
                    } else {
                        a_result = charList.OrderByDescending(c => c.rare);
                    }
                    // Only the first key follows orderType. Example: two entries with rare 5 and
                    // mid 100 and 200 put mid 200 first in both ASC and DESC order.
                    charList = a_result.ThenByDescending(c => c.mid).ThenByDescending(c => c.level).ThenByDescending(c => c.id).ToList();
                    break;
                case SortMenu.TYPE.LEVEL:
                    IOrderedEnumerable<ListChar> a_level;
                    if (result.orderType == SortMenu.ORDER.ASC) {
                        a_level = charList.OrderBy(c => c.level);
                    } else {
                      a_level = charList.OrderByDescending(c => c.level);
                    }
                    // Level is already the first key here, so ties go straight to mid and then id.
                    charList = a_level.ThenByDescending(c => c.mid)
                        .ThenByDescending(c => c.id).ToList();
                    break;
                case SortMenu.TYPE.HP:
                    IOrderedEnumerable<ListChar> a_hp;
                    if (result.orderType == SortMenu.ORDER.ASC) {
                        a_hp = charList.OrderBy(c => c.hp);
                    } else {
                        a_hp = charList.OrderByDescending(c => c.hp);
                    }
                    charList = a_hp.ThenByDescending(c => c.mid).ThenByDescending(c => c.level).ThenByDescending(c => c.id)
                        .ToList();
                    break;
                case SortMenu.TYPE.OFFENSE:
                    IOrderedEnumerable<ListChar> a_offense;
                    if (result.orderType == SortMenu.ORDER.ASC) {
                        a_offense = charList.OrderBy(c => c.offense);
                    } else {
                        a_offense = charList.OrderByDescending(c => c.offense);
                    }
                    charList = a_offense.ThenByDescending(c => c.mid).ThenByDescending(c => c.level).ThenByDescending(c => c.id)
                        .ToList();
                    break;
                case SortMenu.TYPE.DEFENSE:
                    IOrderedEnumerable<ListChar> a_defense;
                    if (result.orderType == SortMenu.ORDER.ASC) {
                        a_defense = charList.OrderBy(c => c.defense);
                    } else {
                        a_defense = charList.OrderByDescending(c => c.defense);
                    }
                    charList = a_defense.ThenByDescending(c => c.mid).ThenByDescending(c => c.level).ThenByDescending(c => c.id)
                        .ToList();
                    break;
                case SortMenu.TYPE.AGILITY:
                    IOrderedEnumerable<ListChar> a_agility;
                    if (result.orderType == SortMenu.ORDER.ASC) {
                        a_agility = charList.OrderBy(c => c.agility);
                    } else {
                        a_agility = charList.OrderByDescending(c => c.agility);
                    }
                    charList = a_agility.ThenByDescending(c => c.mid).ThenByDescending(c => c.level).ThenByDescending(c => c.id)
                        .ToList();
                    break;
                case SortMenu.TYPE.AWAKE:
                    IOrderedEnumerable<ListChar> a_awake;
                    if (result.orderType == SortMenu.ORDER.ASC) {
                        a_awake = charList.OrderBy(c => c.awake);
                    }
                    else {
                        a_awake = charList.OrderByDescending(c => c.awake);
                    }
                    charList = a_awake.ThenByDescending(c => c.mid).ThenByDescending(c => c.level).ThenByDescending(c => c.id)
                        .ToList();
                    break;
                case SortMenu.TYPE.CREATED:
                    IOrderedEnumerable<ListChar> a_created;
                    if (result.orderType == SortMenu.ORDER.ASC) {
                        a_created = charList.OrderBy(c => c.created);
                    } else {
                        a_created = charList.OrderByDescending(c => c.created);
                    }
                    charList = a_created.ThenByDescending(c => c.mid)
                        .ThenByDescending(c => c.level).ThenByDescending(c => c.id).ToList();
                    break;
                case SortMenu.TYPE.NAME:
                    IOrderedEnumerable<ListChar> a_name;
                    if (result.orderType == SortMenu.ORDER.ASC) {
                        // Names compare with the default string comparer, which is
                        // culture-sensitive rather than ordinal.
                        a_name = charList.OrderBy(c => c.name);
                    } else {
                        a_name = charList.OrderByDescending(c => c.name);
                    }
                    charList = a_name.ThenByDescending(c => c.mid).ThenByDescending(c => c.level)
                        .ThenByDescending(c => c.id).ToList();
                    break;
            }
            return charList;
        }

        /// <summary>
        /// Orders two select values naturally when both are nonzero, but reverses the result when
        /// exactly one is zero, so the zero sorts after. Example: (2,5) gives -1, (0,3) gives 1
        /// instead of -1, and (0,0) gives 0.
        /// </summary>
        private int SortComparePartyTop(int a_select, int b_select)
        {
            int result = a_select.CompareTo(b_select);
            if (result != 0)
            {
                if (a_select != 0 && b_select != 0)
                {
                    return result;
                }
                else
                {
                    return -result;
                }
            }
            else
            {
                return result;
            }
        }

    }
}
