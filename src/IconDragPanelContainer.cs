/*
 * Pages a fixed-size grid of icons over a data list by alternating between two panels made from
 * one prefab. Setup creates the pair, Init wires their callbacks and fills the first page, and
 * Prev, Next or SetPage refill the idle panel, animate both panels and swap the two references.
 * Each visible slot is filled through onInit with its global data index. currentPage counts from
 * zero, but SetPage takes a page number that counts from one.
 */
using UnityEngine;

public class IconDragPanelContainer : MonoBehaviour
{
	/************************************************************************/
	/* signals                                                            	*/
	/************************************************************************/
    public delegate void OnInitEvent(int index, IconInterface icon);
    public OnInitEvent onInit;
    
    public delegate void OnPageEvent();
    public OnPageEvent onPage;

    public delegate void OnPanelEvent(IconInterface icon);
    public OnPanelEvent onDrag;

	public int currentPage
	{
		get;
		private set;
	}
	
	public int maxPage
	{
		get;
		private set;
	}

	[SerializeField][Range(0f, 1.5f)] public float animRate = 0.05f;

	[SerializeField] private bool scaleAnim;
	[SerializeField] private bool positionAnim;

    // main panel
    private IconDragPanel currentPanel;

    // next panel
    private IconDragPanel nextPanel;

    // icon count
    private int iconCount;

    // data count
    private int dataCount;
	
	// panel array
    private IconDragPanel panel1;
    private IconDragPanel panel2;

	/// <summary>
	/// A panel is created only when its reference is null, so repeated calls keep the existing
	/// pair. The animation settings are copied only when a panel is created.
	/// </summary>
	public void Setup(GameObject prefab)
	{
		if(panel1 == null)
		{
			panel1 = NGUITools.AddChild(gameObject, prefab).GetComponent<IconDragPanel>();
			panel1.scaleAnim = scaleAnim;
			panel1.positionAnim = positionAnim;
			panel1.animRate = animRate;
		}

		if(panel2 == null)
		{
			panel2 = NGUITools.AddChild(gameObject, prefab).GetComponent<IconDragPanel>();
			panel2.scaleAnim = scaleAnim;
			panel2.positionAnim = positionAnim;
			panel2.animRate = animRate;
		}
	}

	/// <summary>
	/// Destroys both panels at once and nulls the references, so the next Setup builds a fresh
	/// pair.
	/// </summary>
	public void Clear()
	{
		if(panel1 != null)
		{
			DestroyImmediate(panel1.gameObject);
			panel1 = null;	
		}

		if(panel2 != null)
		{
			DestroyImmediate(panel2.gameObject);
			panel2 = null;	
		}
	}

    /// <summary>
    /// Does nothing unless Setup has created both panels. Both panels start inactive, and
    /// UpdatePanel reactivates only the current one; the other stays hidden until the first page
    /// turn fills it.
    /// </summary>
    public void Init(int count)
    {
		if(panel1 == null || panel2 == null)
			return;

        currentPanel = panel1;
        nextPanel = panel2;

        currentPanel.gameObject.SetActive(false);
        nextPanel.gameObject.SetActive(false);

        currentPanel.onDrag = OnDragPanel;
        currentPanel.onPrev = OnPrevPanel;
        currentPanel.onNext = OnNextPanel;

        nextPanel.onDrag = OnDragPanel;
        nextPanel.onPrev = OnPrevPanel;
        nextPanel.onNext = OnNextPanel;

        iconCount = currentPanel.icons.Count;

        dataCount = count;

		// This is ceiling division with the prefab's slot count as the page size: 25 items with 12
		// slots give 2 + 1 = 3 pages, and 24 items give exactly 2.
		maxPage = (dataCount / iconCount) + ((dataCount % iconCount > 0) ? 1 : 0);

		// An empty list still has one page, which shows with every slot hidden.
		if(maxPage == 0)
			maxPage = 1;

        currentPage = 0;

        currentPanel.transform.localPosition = Vector3.zero;

        UpdatePanel(currentPanel);

		if(onPage != null)
			onPage ();

    }

	/// <summary>
	/// index is a slot on the current panel, not a data index. Out-of-range slots return null.
	/// </summary>
	public IconInterface GetIcon(int index)
	{
		if(index >= 0 && index < currentPanel.icons.Count)
			return currentPanel.icons[index].GetComponent<IconInterface>();

		return null;
	}

	public void Redraw()
	{
		foreach(var i in currentPanel.icons)
		{
			var icon = i.GetComponent<IconInterface>();
			if(icon != null)
				icon.Redraw();
		}

	}

    /// <summary>
    /// Events from the panel that was just swapped out are dropped, here and in the two handlers
    /// below, so only the displayed page reacts.
    /// </summary>
    void OnDragPanel(IconDragPanel panel, IconInterface icon)
    {
        if(panel != currentPanel)
            return;
		
		if(onDrag != null)
			onDrag(icon);
    }

    void OnPrevPanel(IconDragPanel panel, IconInterface icon)
    {
        if(panel != currentPanel)
            return;

        Prev();
    }

    void OnNextPanel(IconDragPanel panel, IconInterface icon)
    {
        if(panel != currentPanel)
            return;

        Next();
    }

	public void SetPage(int page)
	{
		// Converts the page number to currentPage's zero-based form. SetPage(3) targets index 2
		// and is ignored unless maxPage is at least 3 and index 2 is not already shown.
		page--;

		if(page >= 0 && page < maxPage && currentPage != page) 
		{
			int old = currentPage;

			currentPage = page;

			// currentPage is set first because UpdatePanel computes the data indexes from it.
			UpdatePanel(nextPanel);

			if (page > old) 
			{
				currentPanel.Left (false);
				nextPanel.Left (true);
			} 
			else 
			{
				currentPanel.Right (false);
				nextPanel.Right (true);
			}
			
			// After the swap, currentPanel is the freshly filled page and the old panel becomes
			// the spare for the next turn. onPage fires only after this swap.
			var temp = nextPanel;
			nextPanel = currentPanel;
			currentPanel = temp;

			if(onPage != null)
				onPage ();
		}
	}

    public void Prev()
    {
        if(currentPage > 0)
        {
            currentPage--;
            
            UpdatePanel(nextPanel);
            
            currentPanel.Right(false);
            nextPanel.Right(true);
            
            var temp = nextPanel;
            nextPanel = currentPanel;
            currentPanel = temp;

			if(onPage != null)
				onPage ();
        }
    }

    public void Next()
    {
        if(currentPage < maxPage - 1)
        {
            currentPage++;
            
            UpdatePanel(nextPanel);
            
            currentPanel.Left(false);
            nextPanel.Left(true);
            
            var temp = nextPanel;
            nextPanel = currentPanel;
            currentPanel = temp;

			if(onPage != null)
				onPage ();
        }
    }

    void UpdatePanel(IconDragPanel panel)
    {
        panel.gameObject.SetActive(true);

        // Slot i shows item currentPage * iconCount + i. On page 2 with 12 slots and 25 items,
        // slot 0 shows item 24 and slots 1 to 11 are hidden.
        for(int i = 0; i < iconCount; i++)
        {
            IconInterface icon = panel.icons[i].GetComponent<IconInterface>();

            int index = currentPage * iconCount + i;

            if(index < dataCount)
            {
                icon.gameObject.SetActive(true);
                icon.transform.localScale = Vector3.one;
                
                if(onInit != null)
                    onInit(index, icon);
            }
            else
            {
                icon.gameObject.SetActive(false);
            }
        }
    }
}
