/*
 * Scrollable number picker for the pager. Setup fills a recycling scroll content with at most five
 * labels showing 1-based pages. Show moves the scroll bar to the current page. Centering sets
 * selectedPage by parsing the centred label's text, and OnTapDone returns that page through
 * onSelect.
 */
using UnityEngine;
using System;

public class PagerPopup : MonoBehaviour {
	public delegate void OnSelectCallback(int page);
	public OnSelectCallback onSelect;

	[SerializeField]
	UIScrollContent scrollContent;
	[SerializeField]
	UIScrollView scrollView;
	[SerializeField]
	UIScrollBar scrollBar;
	[SerializeField]
	UICenterOnChild centerOnChild;
	[SerializeField]
	GameObject pageNumberPrefab;

	int numCacheItem = 5;

	int selectedPage;
	GameObject centerObject;

	void Awake()
	{
		centerOnChild.onCenter = OnCenter;
		centerOnChild.onFinished = OnFinished;
	}

	public void Setup(int pageNum, int pageMax)
	{
		while(scrollContent.gameObject.transform.childCount != 0)
		{
			Transform c = scrollContent.gameObject.transform.GetChild(0);
			GameObject.DestroyImmediate(c.gameObject);
		}

		scrollContent.onInitializeItem = OnInitializeItem;
		scrollContent.minIndex = 0;
		scrollContent.maxIndex = pageMax - 1;

		int num = Math.Min(pageMax, numCacheItem);
		for(int i = 0; i < num; i++)
		{
			GameObject obj = NGUITools.AddChild(scrollContent.gameObject, pageNumberPrefab);
			// The first items get realIdx 0 to num-1; scrollContent relabels recycled items
			// through onInitializeItem.
			OnInitializeItem(obj, 0, i);
		}
	}

	public void Show(int pageNum, int pageMax)
	{
		gameObject.SetActive(true);

		selectedPage = pageNum;
		scrollContent.SortBasedOnScrollMovement();
		scrollView.ResetPosition();
		// Pages are 1-based here, so page 3 of 5 gives 1/4 * 2 = 0.5.
		scrollBar.value = 1.0f / (pageMax - 1) * (pageNum - 1);
		scrollView.UpdatePosition();
		centerOnChild.Recenter();
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void OnTapDone()
	{
		if(onSelect != null)
		{
			onSelect(selectedPage);
		}
	}

	void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
	{
		UILabel label = obj.GetComponent<UILabel>();
		if(label != null)
		{
			label.text = (realIdx + 1).ToString();
		}
	}

	void OnCenter(GameObject obj)
	{
		centerObject = obj;
		OnFinished();
	}

	void OnFinished()
	{
		if(centerObject != null)
		{
			UILabel label = centerObject.GetComponent<UILabel>();
			if(label != null)
			{
				selectedPage = int.Parse(label.text);
			}
		}
	}
}
