/*
 * Popup for picking a number from 1 to max on a looping scroll wheel. Show displays the popup and
 * starts a coroutine that builds a fresh panel and fills items with 1..max. With fewer than 3
 * values, it lays the items out statically and turns wrapping off. Otherwise it creates up to 8
 * pooled labels and lets UIWrapContent fill them through OnInitializeItem. After one frame it
 * centers on the item showing "1". Hide closes with the centered label's text when the button is
 * "ok", and with "0" otherwise.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PartyPagerPopup : UIPopup
{
	[SerializeField]
	private GameObject container;

	[SerializeField]
	private GameObject panelPrefab;

	[SerializeField]
	private GameObject itemPrefab;

	private Commons.WrapContentPanel panel;

	private List<int> items = new List<int>();

	[ObsoleteAttribute("cannot use this function.", true)]
	public override void Show(UIPopup.Callback callback)
	{
	}

	public virtual void Show(int max, UIPopup.Callback callback)
	{
		base.Show(callback);
		base.StartCoroutine(this.InitContents(max, callback));
	}

	private IEnumerator InitContents(int max, UIPopup.Callback callback)
	{
		this.panel = NGUITools.AddChild(this.container, this.panelPrefab).GetComponent<Commons.WrapContentPanel>();
		this.panel.gameObject.SetActive(true);
		this.items.Clear();
		for (int i = 0; i < max; i++)
		{
			this.items.Add(i + 1);
		}
		this.panel.wrapContent.onInitializeItem = new UIWrapContent.OnInitializeItem(this.OnInitializeItem);
		// In NGUI's UIWrapContent, equal min and max indices leave the wrap unbounded, so the
		// values repeat endlessly.
		this.panel.wrapContent.minIndex = 0;
		this.panel.wrapContent.maxIndex = 0;
		// At most 8 label objects exist, however large max is, and they are reused as the wheel
		// scrolls.
		int count = Math.Min(this.items.Count, 8);
		if (this.items.Count < 3)
		{
			Transform firstItem = null;
			for (int j = 0; j < count; j++)
			{
				GameObject item = NGUITools.AddChild(this.panel.grid.gameObject, this.itemPrefab);
				if (firstItem == null)
				{
					firstItem = item.transform;
				}
				this.OnInitializeItem(item, 0, j);
			}
			this.panel.scrollView.ResetPosition();
			this.panel.wrapContent.enabled = false;
			// One frame passes before centering so the new items are laid out first.
			yield return null;
			if (firstItem != null)
			{
				this.panel.centerOnChild.CenterOn(firstItem);
			}
			yield break;
		}
		for (int k = 0; k < count; k++)
		{
			NGUITools.AddChild(this.panel.grid.gameObject, this.itemPrefab);
		}
		this.panel.scrollView.ResetPosition();
		this.panel.wrapContent.SortBasedOnScrollMovement();
		yield return null;
		if (this.items.Count > 0)
		{
			string firstText = this.items[0].ToString();
			foreach (Transform child in this.panel.wrapContent.childrens)
			{
				if (child.GetComponent<UILabel>().text == firstText)
				{
					this.panel.centerOnChild.CenterOn(child);
					break;
				}
			}
		}
	}

	public void OnInitializeItem(GameObject obj, int wrapIndex, int realIndex)
	{
		int count = this.items.Count;
		// With no values, the label keeps its prefab text.
		if (count == 0)
		{
			return;
		}
		int index;
		if (realIndex > 0)
		{
			// Positive real indices count down from 1. With count 5, realIndex 1 gives (0+1)*5-1 =
			// 4, which shows 5. realIndex 5 gives 10 % 5 = 0, which shows 1. Zero and negative
			// indices count up, so realIndex -2 gives 2, which shows 3.
			index = (realIndex / count + 1) * count - realIndex;
			index %= count;
		}
		else
		{
			index = -realIndex % count;
		}
		UILabel component = obj.GetComponent<UILabel>();
		component.text = this.items[index].ToString();
	}

	public virtual void Hide(GameObject go)
	{
		string empty = "0";
		if (this.panel != null)
		{
			// Only the button named "ok" returns the centered value.
			if (go.name == "ok" && this.panel.centerOnChild.centeredObject != null)
			{
				empty = this.panel.centerOnChild.centeredObject.GetComponent<UILabel>().text;
			}
			// The panel is destroyed so the next Show builds a new one.
			UnityEngine.Object.DestroyImmediate(this.panel.gameObject);
			this.panel = null;
		}
		base.Close(empty);
	}
}
