/*
 * Builds a character and skill-book inventory from a dictionary of parsed data, then reorders it
 * for display. The constructor reads the "chars", "skillbooks", "maxcards" and "maxskills"
 * entries. It marks as favourite each character whose cid matches "favcid", and it passes every
 * character's and book's mid to iconAsset.AddLoadMasterId. SortCharacter and SortBook replace the
 * lists with newly built ordered lists, so a reference taken to the old list beforehand keeps the
 * old order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CompositionData;

namespace CompositionData
{
    public class CharList
    {
        /// <summary>
        /// Public and reassigned by SortCharacter, while ClearAll and Add change it in place.
        /// </summary>
        public List<CompositionData.Char> charList = new List<CompositionData.Char>();
        public List<CompositionData.SkillBook> books = new List<CompositionData.SkillBook>();
        /// <summary>
        /// Both limits stay 0 when their key is missing from the data.
        /// </summary>
        public int maxChar;
        public int maxBook;
        
        public CharList(IDictionary<string, object> data, CharacterIconAsset iconAsset)
        {
            object value, price;
            // With no "favcid" entry, only a character whose cid is the string "0" gets marked
            // favourite.
            string favCid = "0";
            if(data.TryGetValue("favcid", out value))
            {
                favCid = value.ToString();
            }
            if (data.TryGetValue("chars", out value))
            {
                // The hard cast throws InvalidCastException if "chars" holds anything other than
                // an object array.
                foreach(object o in (object[])value)
                {
                    var c = o as IDictionary<string, object>;
                    CompositionData.Char cData = new CompositionData.Char(c);
                    // Plain string equality, so the match is case-sensitive and exact.
                    cData.fav = cData.cid == favCid;
                    if (c.TryGetValue("price", out price))
                    {
                        // int.Parse throws FormatException on a non-numeric price; without a
                        // "price" key the value set by the Char constructor is kept.
                        cData.price = int.Parse(price.ToString());
                    }
                    // Registered for every entry as it is read, including repeated mids, and in
                    // the same order as the list.
                    iconAsset.AddLoadMasterId(cData.mid);
                    charList.Add(cData);
                }
            }
            if (data.TryGetValue("skillbooks", out value))
            {
                foreach(object bookData in ((object[])value))
                {
                    SkillBook book = new SkillBook(bookData as IDictionary<string, object>);
                    iconAsset.AddLoadMasterId(book.mid);
                    books.Add(book);
                }
            }
            // int.Parse throws if the stored value's text is not an integer.
            if (data.TryGetValue("maxcards", out value))
            {
                maxChar = int.Parse(value.ToString());
            }
            if (data.TryGetValue("maxskills", out value))
            {
                maxBook = int.Parse(value.ToString());
            }
        }

        /// <summary>
        /// Only the characters are cleared; books, maxChar and maxBook keep their values.
        /// </summary>
        public void ClearAll()
        {
            charList.Clear();
        }

        /// <summary>
        /// Unlike the constructor, this neither registers the mid with the icon asset nor sets fav
        /// or price.
        /// </summary>
        public void Add(CompositionData.Char data)
        {
            charList.Add(data);
        }
        
        /// <summary>
        /// Orders by the chosen key in the chosen direction, then breaks ties by mid, level and id,
        /// all descending. For example, two characters with rare 5 and mids 10 and 12, sorted by
        /// RARE ascending, come out with mid 12 first. A sortType not handled here leaves the list
        /// unchanged.
        /// </summary>
        public void SortCharacter(SortMenu.Result result)
        {
            switch(result.sortType)
            {
                case SortMenu.TYPE.RARE:
                    charList = ((result.orderType == SortMenu.ORDERTYPE.ASC)
                                ? charList.OrderBy(c => c.rare) : charList.OrderByDescending(c => c.rare))
                                    .ThenByDescending(c => c.mid)
                                    .ThenByDescending(c => c.level)
                                    .ThenByDescending(c => c.id)
                                    .ToList();
                    break;
                case SortMenu.TYPE.LEVEL:
                    // Level is already the primary key here, so the tie-break skips it and goes
                    // from mid straight to id.
                    charList = ((result.orderType == SortMenu.ORDERTYPE.ASC)
                                ? charList.OrderBy(c => c.level) : charList.OrderByDescending(c => c.level))
                                    .ThenByDescending(c => c.mid)
                                    .ThenByDescending(c => c.id)
                                    .ToList();
                    break;
                case SortMenu.TYPE.HP:
                    charList = ((result.orderType == SortMenu.ORDERTYPE.ASC)
                                ? charList.OrderBy(c => c.hp) : charList.OrderByDescending(c => c.hp))
                                    .ThenByDescending(c => c.mid)
                                    .ThenByDescending(c => c.level)
                                    .ThenByDescending(c => c.id)
                                    .ToList();
                    break;
                case SortMenu.TYPE.OFFENSE:
                    charList = ((result.orderType == SortMenu.ORDERTYPE.ASC)
                                ? charList.OrderBy(c => c.offense) : charList.OrderByDescending(c => c.offense))
                                    .ThenByDescending(c => c.mid)
                                    .ThenByDescending(c => c.level)
                                    .ThenByDescending(c => c.id)
                                    .ToList();
                    break;
                case SortMenu.TYPE.DEFENSE:
                    charList = ((result.orderType == SortMenu.ORDERTYPE.ASC)
                                ? charList.OrderBy(c => c.defense) : charList.OrderByDescending(c => c.defense))
                                    .ThenByDescending(c => c.mid)
                                    .ThenByDescending(c => c.level)
                                    .ThenByDescending(c => c.id)
                                    .ToList();
                    break;
                case SortMenu.TYPE.AGILITY:
                    charList = ((result.orderType == SortMenu.ORDERTYPE.ASC)
                                ? charList.OrderBy(c => c.agility) : charList.OrderByDescending(c => c.agility))
                                    .ThenByDescending(c => c.mid)
                                    .ThenByDescending(c => c.level)
                                    .ThenByDescending(c => c.id)
                                    .ToList();
                    break;
                case SortMenu.TYPE.AWAKE:
                    charList = ((result.orderType == SortMenu.ORDERTYPE.ASC)
                                ? charList.OrderBy(c => c.awake) : charList.OrderByDescending(c => c.awake))
                                    .ThenByDescending(c => c.mid)
                                    .ThenByDescending(c => c.level)
                                    .ThenByDescending(c => c.id)
                                    .ToList();
                    break;
                case SortMenu.TYPE.CREATED:
                    // Created values are compared with their type's default ordering.
                    charList = ((result.orderType == SortMenu.ORDERTYPE.ASC)
                                ? charList.OrderBy(c => c.created) : charList.OrderByDescending(c => c.created))
                                    .ThenByDescending(c => c.mid)
                                    .ThenByDescending(c => c.level)
                                    .ThenByDescending(c => c.id)
                                    .ToList();
                    break;
                case SortMenu.TYPE.NAME:
                    // Names use the default string comparer, which is culture-sensitive.
                    charList = ((result.orderType == SortMenu.ORDERTYPE.ASC)
                                ? charList.OrderBy(c => c.name) : charList.OrderByDescending(c => c.name))
                                    .ThenByDescending(c => c.mid)
                                    .ThenByDescending(c => c.level)
                                    .ThenByDescending(c => c.id)
                                    .ToList();
                    break;                       
            }
        }

        /// <summary>
        /// SKILL orders by skillid, and every other bookType orders by rare. Both then break ties
        /// by mid descending, and both follow the same orderType flag that the character sort uses.
        /// </summary>
        public void SortBook(SortMenu.Result result)
        {
            switch(result.bookType)
            {
                case SortMenu.BOO_KTYPE.SKILL:
                    books = ((result.orderType == SortMenu.ORDERTYPE.ASC)
                            ? books.OrderBy(b => b.skillid) : books.OrderByDescending(b => b.skillid))
                                .ThenByDescending(b => b.mid)
                                .ToList();

                    break;
                default:
                    // This default branch also catches any bookType added later, so such a type is
                    // sorted by rarity.
                    books = ((result.orderType == SortMenu.ORDERTYPE.ASC)
                            ? books.OrderBy(b => b.rare) : books.OrderByDescending(b => b.rare))
                                .ThenByDescending(b => b.mid)
                                .ToList();
                    break;
            }
        }
    }
}
