/*
 * Lists the evolution material accessories in a scroll list that reuses its item objects. Init
 * copies the mids, creates at most ten item objects and lets the scroll content refill them
 * through OnInitializeItem by real index. Tapping an item replaces the current AcceDetail scene
 * with a new one opened in master mode for that mid.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

public class AcceDetailAwakePanel : MonoBehaviour {
	[SerializeField]
	UIScrollView			scrollView;
	[SerializeField]
	UISlider				slider;
	[SerializeField]
	GameObject				accsPrefab;
	bool					isInit;
	List<long>				itemData	= new List<long>();
	private	AccessoryIconAsset	iconAsset;
	private	PopupParentInterface parent;
	// ボタンイベント用
	private	long				nextMid;

	//
	// 初期化
	//
	public void Init(List<long> materials, AccessoryIconAsset asset, PopupParentInterface p) {
		parent = p;
		iconAsset		= asset;

		// isInit is cleared just before it is checked, so every Init rebuilds the list.
		isInit			= false;
		itemData.Clear();
		foreach (long mid in materials) {
			itemData.Add(mid);
		}

		if(!isInit) {
			var content	= scrollView.GetComponentInChildren<UIScrollContent>();
			content.ResetAll();
			// create item
			content.onInitializeItem	= OnInitializeItem;
			content.minIndex			= 0;
			// An empty list still gets maxIndex 0.
			content.maxIndex			= itemData.Count > 0 ? itemData.Count - 1 : 0;

			// Items are created for min(count, 10): 3 materials give 3 objects, and 25 give 10
			// objects that are reused while scrolling.
			int min 					= Math.Min(itemData.Count, 10);
			for (int i = 0; i < min; i++) {
				GameObject object_		= NGUITools.AddChild(content.gameObject, accsPrefab);
				var item				= object_.GetComponent<AcceDetailAccsItem>();
				item.onPressButton		= OnPressButton;
				item.asset				= asset;
				OnInitializeItem(object_, 0, i);
			}
			content.SortBasedOnScrollMovement();

			scrollView.ResetPosition();
			slider.value				= 0f;
			isInit						= true;
		}
    }

	/// <summary>
	/// item生成時イベント
	/// </summary>
	/// <param name="obj">Obj.</param>
	/// <param name="wrapIndex">Wrap index.</param>
	/// <param name="realIndex">Real index.</param>
	public void OnInitializeItem(GameObject obj, int wrapIndex, int realIndex) {
		var item				= obj.GetComponent<AcceDetailAccsItem>();
		item.mid				= itemData[realIndex];
	}

	private void OnPressButton(long mid) {
		nextMid = mid;
		// NextAccessory runs one frame later through UniRx, and it removes the scene that holds
		// this panel.
		Observable.NextFrame().Subscribe(_ => NextAccessory());
	}

	private void NextAccessory() {
		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.AcceDetail);
		var	param	= new AcceDetail.BootParam();
		param.mid		= nextMid;
		param.parent	= parent;
		param.isMaster	= true;
		// The new scene gets the same parent, so the open, close and lock callbacks keep reaching
		// it.
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.AcceDetail, param);
	}
}
