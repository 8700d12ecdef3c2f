using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// UIWrapContent that lets its users see the children it arranges (in their sorted order).
/// </summary>
public class UIWrapContentEx : UIWrapContent {

	/// <summary>The children as last sorted by SortBasedOnScrollMovement / SortAlphabetically.</summary>
	public List<Transform> childrens {
		get { return mChildren; }
	}
}
