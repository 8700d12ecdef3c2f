/*
 * Builds a list of alchemy skill books from a parsed key/value dictionary and reorders it for
 * display. AlchemyData's constructor creates one AlchemyBookData per entry under "skillbooks" and
 * queues nonzero mids on an optional icon asset. SortBook then orders the list by a chosen key and
 * moves selected books to the front.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using XUPorterJSON;
using Master;

public class AlchemyBookData : CompositionData.SkillBook
{
    public long tid;
    public int beforeSelectedCount;
    public string table_name = string.Empty;
    public Color color = Color.white;

    public AlchemyBookData(IDictionary<string, object> data) : base(data)
    {
        // With null data, tid stays 0 and table_name stays empty.
        if (data == null) return;

        object ret = null;

        if (data.TryGetValue("tid", out ret))
        {
            // Parsed from the value's string form, so a numeric value and a numeric string both
            // work; text that is not an integer makes long.Parse throw.
            tid = long.Parse(ret.ToString());
        }

        if (data.TryGetValue("table_name", out ret))
        {
            table_name = ret.ToString();
        }
    }

}

public class AlchemyData
{
    /// <summary>
    /// Filled in the order of the "skillbooks" array and replaced by a new list on each SortBook
    /// call.
    /// </summary>
    public List<AlchemyBookData> bookList = new List<AlchemyBookData>();

    public int maxBook;

    public AlchemyData(IDictionary<string, object> data, CharacterIconAsset iconAsset = null)
    {
        // Null data leaves bookList empty and maxBook at 0.
        if (data == null) return;

        object ret;

        if (data.TryGetValue("skillbooks", out ret))
        {
            foreach (object item in ret as object[])
            {
                var skillBookData = new AlchemyBookData(item as IDictionary<string, object>);

                // A mid of 0, or a missing iconAsset, skips icon loading, but the book is still
                // added.
                if (0 != skillBookData.mid && null != iconAsset)
                {
                    iconAsset.AddLoadMasterId(skillBookData.mid);
                }

                bookList.Add(skillBookData);
            }
        }

        if (data.TryGetValue("maxskills", out ret))
        {
            maxBook = int.Parse(ret.ToString());
        }
    }

    public void SortBook(SortMenu.Result result)
    {
        // The query is deferred, so each Where below re-runs the ordering over the current
        // bookList.
        var query = from b in bookList
                    select b;

        switch (result.bookType)
        {
            // Each branch sorts by one key in the requested direction and always breaks ties by
            // mid descending; e.g. ascending skillid over (skillid 2, mid 5), (1, 7), (1, 9) gives
            // mids 9, 7, 5.
            case SortMenu.BOO_KTYPE.SKILL:
                query = (result.orderType == SortMenu.ORDER_TYPE.ASC ? query.OrderBy(b => b.skillid)
                                                                     : query.OrderByDescending(b => b.skillid))
                                                                            .ThenByDescending(b => b.mid);
                break;

            case SortMenu.BOO_KTYPE.NUM:
                query = (result.orderType == SortMenu.ORDER_TYPE.ASC ? query.OrderBy(b => b.num)
                                                                     : query.OrderByDescending(b => b.num))
                                                                            .ThenByDescending(b => b.mid);
                break;

            default:
                query = (result.orderType == SortMenu.ORDER_TYPE.ASC ? query.OrderBy(b => b.rare)
                                                                     : query.OrderByDescending(b => b.rare))
                                                                            .ThenByDescending(b => b.mid);
                break;
        }

        // Selected books (select > 0) come first, then unselected books with beforeSelectedCount >
        // 0, then the rest; Where keeps the sorted order inside each group.
        var select = new List<AlchemyBookData>();
        select.AddRange(query.Where(b => b.select > 0));
        select.AddRange(query.Where(b => (b.select < 1) && (b.beforeSelectedCount > 0)));
        select.AddRange(query.Where(b => (b.select < 1) && (b.beforeSelectedCount < 1)));
        // This is a new list instance, so code holding the old bookList reference does not see the
        // new order.
        bookList = select;
    }


}
