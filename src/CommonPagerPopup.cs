/*
 * Shows a scrolling picker of strings in a popup and passes the centred label's text to Close when
 * hidden. Show stores the list and starts a coroutine that builds the panel and item objects,
 * which OnInitializeItem labels. Lists of three or more wrap endlessly; shorter lists get fixed
 * items with wrapping disabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Commons;

public class CommonPagerPopup : UIPopup {
	
	[SerializeField]
	GameObject container;
	
	[SerializeField]
	GameObject panelPrefab;
	
	[SerializeField]
	GameObject itemPrefab;
	
	WrapContentPanel panel;

	List<string> items = new List<string>();
	
	/// <summary>
	/// Marked as an error, so only the list overload can be called.
	/// </summary>
	[System.Obsolete("cannot use this function.", true)]
	public override void Show(UIPopup.Callback callback)
	{
	}
	
	public virtual void Show(List<string> items, Callback callback)
	{
		base.Show(callback);
		this.items = items;
		StartCoroutine(InitContents(callback));
	}
	
	IEnumerator InitContents(UIPopup.Callback callback)
	{
		panel = NGUITools.AddChild(container, panelPrefab).GetComponent<WrapContentPanel>();
		panel.gameObject.SetActive(true);
		panel.wrapContent.onInitializeItem = OnInitializeItem;
		panel.wrapContent.minIndex = 0;
		panel.wrapContent.maxIndex = 0;
		
		// At most eight item objects are created; for longer lists wrapping relabels them as they
		// scroll.
		var count = Mathf.Min(items.Count, 8);
		
		if (items.Count < 3)
		{
			// 2개 이하인 경우 무한 스크롤 안됨.
			Transform first = null;
			for (var i = 0; i < count; i++)
			{
				var child = NGUITools.AddChild(panel.grid.gameObject, itemPrefab);
				child.gameObject.SetActive(true);

				if (first == null)
					first = child.transform;
				
				OnInitializeItem(child, 0, i);
			}
			
			panel.scrollView.ResetPosition();
			
			// 이벤트를 꺼주고 센터에 데려다 놔야함.
			panel.wrapContent.enabled = false;
			
			yield return null;
			
			if (first != null)
				panel.centerOnChild.CenterOn(first);
		}
		else
		{
			for (var i = 0; i < count; i++)
			{
				var child = NGUITools.AddChild(panel.grid.gameObject, itemPrefab);
				child.gameObject.SetActive(true);
			}
			
			panel.scrollView.ResetPosition();
			panel.wrapContent.SortBasedOnScrollMovement();
			
			yield return null;
			
			if (items.Count > 0)
			{
				// Centres on the first child whose label equals the first item, so with duplicate
				// strings the earliest match in childrens wins.
				var centerOnName = items[0].ToString();
				foreach(var child in panel.wrapContent.childrens)
				{
					if (child.GetComponent<UILabel>().text == centerOnName)
					{
						panel.centerOnChild.CenterOn(child);
						break;
					}
				}
			}
		}
	}
	
	public void OnInitializeItem(GameObject obj, int wrapIndex, int realIndex)
	{
		var itemCount = items.Count;
		if (itemCount == 0)
			return;

		int actualIndex;
		// Positive indexes walk the list backwards: with 5 items, realIndex 1 gives (0+1)*5-1 = 4
		// and 7 gives 10-7 = 3. Non-positive ones walk forwards, so -2 gives 2.
		if (realIndex > 0)
		{
			actualIndex = (realIndex / itemCount + 1) * itemCount - realIndex;
			actualIndex %= itemCount;
		}
		else
		{
			actualIndex = -realIndex % itemCount;
		}
		
		obj.GetComponent<UILabel>().text = items[actualIndex];
	}
	
	public virtual void Hide(GameObject go)
	{
		var seq = string.Empty;
		
		if (panel != null)
		{
			// Only the button named "ok" reads a selection; any other leaves seq as it was set.
			if (go.name == "ok" && panel.centerOnChild.centeredObject != null)
			{
				seq = panel.centerOnChild.centeredObject.GetComponent<UILabel>().text;
			}
		
			DestroyImmediate(panel.gameObject);
			panel = null;
		}
		
		Close(seq);
	}
}
