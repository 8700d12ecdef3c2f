/*
 * Connects a list of variable-height items to a scrolling container. Awake wires the container's
 * callbacks, Init hands over the item list, and the container then asks for each row's size,
 * position and contents by real index. Rows are pooled: the first Init after creation or Reset
 * replaces all children with min copies of the prefab. Later Init calls keep the rows and only
 * pass each one to onReset.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class VariableList : MonoBehaviour {

    public delegate void OnReset(GameObject go);

    public OnReset onReset;

    [SerializeField]
    UIScrollVariableContent container;

    [SerializeField]
    UIScrollView scrollView;

    [SerializeField]
    UIScrollBar scrollBar;

    List<IVariableListItem> items;

	void Awake () {
        container.onInitializeItem = OnInitializeItem;
        container.onItemSize = OnItemSize;
        container.onRealIndex = OnRealIndex;
        container.onRealItemPos = OnRealItemPos;
	}
	

    /// <summary>
    /// While this is false, the next Init rebuilds the row pool.
    /// </summary>
    bool init = false;
    public void Reset()
    {
        this.init = false;
    }
    
    public void Init(List<IVariableListItem> items, GameObject prefab, int min = 8)
    {
        this.items = items;
        this.container.maxIndex = items.Count;
        if (!this.init)
        {
            foreach (var child in container.childrens)
            {
                // DestroyImmediate removes the old rows at once, so they are gone before the new
                // ones are added and sorted in the same call.
                DestroyImmediate(child.gameObject);
            }
            
            for (int i = 0; i < min; i++)
            {
                NGUITools.AddChild(container.gameObject, prefab);
            }
            this.init = true;
        } else
        {
            if (this.onReset != null)
            {
                foreach(var child in container.childrens)
                {
                    this.onReset(child.gameObject);
                }
            }
        }
		
        // Re-sorts the rows and refreshes the scroll position so the visible rows match the new
        // list.
        container.SortBasedOnScrollMovement(); scrollView.UpdatePosition();
    }

    void OnInitializeItem(GameObject go, int wrapIndex, int realIndex)
    {
        // Rows whose index is out of range are left as they are.
        if (realIndex >= 0 && realIndex < this.items.Count)
        {
            this.items[realIndex].Init(go);
        }
    }

    int OnItemSize(int realIndex)
    {
        if (realIndex >= 0 && realIndex < this.items.Count)
        {
            return this.items[realIndex].size;
        }
        return 0;
    }

    int OnRealIndex(float pos)
    {
        // A search runs only when pos is at or beyond the last item's pos minus its size, and 0 is
        // returned otherwise. With positions 0, -100, -250 and sizes 100, 150, 80, the bound is
        // -330, and pos -120 gives index 1, the last item whose pos is at least -120.
        if (this.items.Count > 0)
        {
            var last = this.items.Last().pos - this.items.Last().size;
            if (pos >= last)
            {
                var item = this.items.Select((m, i) => new { m, i }).LastOrDefault(m => m.m.pos >= pos);
                if (item != null)
                {
                    return item.i;
                }
            }
        }
        return 0;
    }

    float OnRealItemPos(int realIndex)
    {
        if (realIndex >= 0 && realIndex < this.items.Count)
        {
            return this.items[realIndex].pos;
        }
        return 0;
    }


}
