/*
 * Shows ticket counts and a date, and lists the tickets three per row in a scroll view. Each row
 * is filled by OnInitializeItem from its real index.
 */
using UnityEngine;
using System.Collections.Generic;

public class TreasureDrawViewTicket : TreasureDrawView
{
	[SerializeField] private UILabel	numLabel;
	[SerializeField] private UILabel	maxLabel;
	[SerializeField] private UILabel	dateLabel;
	[SerializeField] private UIScrollContent	scrollContent;
	[SerializeField] private UIScrollView		scrollView;
	[SerializeField] private GameObject	listItem;

	private TreasureDrawData.TicketViewData viewData;
	
	public override void OnReceiveResponse(AssetBundleLoader loader, IDictionary<string, object> data)
	{
		// 受け取ったデータから表示情報を作る
		viewData = new TreasureDrawData.TicketViewData(data);
		numLabel.text  = viewData.numTicket;
		maxLabel.text  = viewData.maxTicket;
		dateLabel.text = viewData.dateText;
		
		// スクロールビューのオブジェクトを作る
		int count = Mathf.CeilToInt(viewData.tickets.Count / 3f);
		scrollContent.onInitializeItem = OnInitializeItem;
		scrollContent.minIndex = 0;
		scrollContent.maxIndex = count - 1;
		
		// At most 16 row objects are created here, whatever the row count.
		int initNum = System.Math.Min(count, 16);
		for(int i = 0; i < initNum; ++i) {
			var obj = NGUITools.AddChild(scrollContent.gameObject, listItem);
			OnInitializeItem(obj, 0, i);
		}
	}
	
	void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
	{
		var listItem = obj.GetComponent<TreasureDrawListItem>();
		if(listItem != null) {
			// realIndexから
			int indexOfHead = realIdx * 3;
			int length = 3;
			// The last row may be short: with seven tickets, row 2 starts at index 6 and gets
			// length 1.
			if(viewData.tickets.Count <= indexOfHead + length) {
				length= viewData.tickets.Count - indexOfHead;
			}
			listItem.Init(viewData.tickets.GetRange(indexOfHead, length));
		}
	}
	
	public override void OnLoadAsset(AssetBundleLoader loader)
	{
		scrollContent.SortBasedOnScrollMovement();
		scrollView.ResetPosition();
	}
}
