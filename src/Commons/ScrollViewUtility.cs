using System;
using System.Collections.Generic;
using UnityEngine;

namespace Commons {
	/// <summary>
	/// Fills a scroll view that carries a UIScrollContent with rows for a list.
	/// </summary>
	public static class ScrollViewUtility {

		/// <summary>
		/// Clears the old rows, then makes at most showMax rows from prefab under the scroll view; the
		/// scroll content reuses them for the whole list, calling onInitializeItem with the list
		/// index (0 .. list.Count - 1) of the item each row shows. The view starts at the top.
		/// </summary>
		public static void SetScrollView<T>(UIScrollView scrollView, GameObject prefab, List<T> list, UIScrollContent.OnInitializeItem onInitializeItem, int showMax) {
			UIScrollContent content = scrollView.GetComponent<UIScrollContent>();
			content.ResetAll();
			content.onInitializeItem = onInitializeItem;
			content.minIndex = 0;
			content.maxIndex = list.Count - 1;

			int count = Math.Min(list.Count, showMax);
			for (int i = 0; i < count; i++) {
				NGUITools.AddChild(scrollView.gameObject, prefab);
			}
			// Lays the rows out from the first item and initializes each one.
			content.SortBasedOnScrollMovement();
			scrollView.ResetPosition();
		}
	}
}
