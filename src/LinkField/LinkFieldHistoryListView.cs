/*
 * Runs a sliding panel that lists past fields as rows of five buttons. Reload builds one row per
 * start number 1, 6, 11 and so on. A tap on a button requests that field's grid from
 * "linkfield/grid/" and shows it in the main field without a tap callback. It then closes the
 * panel and reveals the reload group, whose button invokes the callback passed to Init.
 */
using System.Collections.Generic;
using System.Linq;
using Commons;
using ProtocolService;
using UnityEngine;

namespace LinkField
{
	public class LinkFieldHistoryListView : MonoBehaviour
	{
		[SerializeField] LinkFieldGridParent mainField;
		[SerializeField] TweenPosition posAnim;
		[SerializeField] UIScrollView scrollView;
		[SerializeField] GameObject prefab;
		[SerializeField] UIBackKeyBinding backKey;
		[SerializeField] GameObject reloadButtonGroup;

		bool _isOpened, isSlidingNow;
		internal bool isOpened
		{
			get
			{ 
				return _isOpened;
			}
			// Opening or closing the panel also enables or disables the back key binding.
			private set
			{
				_isOpened = backKey.enabled = value;
			}
		}

		internal bool isShownOldField
		{
			get
			{
				return reloadButtonGroup.activeSelf;
			}
		}

		int oldFieldMaxNo;
		System.Action onTapReloadButton;

		internal void Init(int oldFieldMaxNo, System.Action onTapReloadButton)
		{
			this.onTapReloadButton = onTapReloadButton;
			HideReloadButtonGroup();
			isOpened = false;
			Reload(oldFieldMaxNo);
		}

		internal void Reload(int oldFieldMaxNo)
		{
			// An unchanged maximum skips the rebuild. Because the field starts at 0, Init with 0
			// builds nothing.
			if (this.oldFieldMaxNo == oldFieldMaxNo)
			{
				return;
			}
			this.oldFieldMaxNo = oldFieldMaxNo;
			// For example, oldFieldMaxNo 12 gives [1, 6, 11]. The row for 11 then shows 11 and 12
			// and hides its later buttons.
			var dataList = Enumerable.Range(1, oldFieldMaxNo).Where(i => i % 5 == 1).ToList();
			ScrollViewUtility.SetScrollView(scrollView, prefab, dataList, OnInitializeItem, 10);
		}

		void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
		{
			// realIdx * 5 + 1 maps the row index back to that row's start number in dataList.
			obj.GetComponent<LinkFieldHistoryButtonsPrefab>().Init(realIdx * 5 + 1, oldFieldMaxNo, (historyFieldNo) =>
			{
				var protocol = new ProtocolService.DefaultService();
				protocol.url = "linkfield/grid/";
				// The start and end fields are equal, so only one field is requested, and only the
				// first entry of "fields" is used.
				protocol.request.param.Add("sfield", historyFieldNo);
				protocol.request.param.Add("efield", historyFieldNo);
				protocol.onRecieveResponse += (response) =>
				{
					var param = response.responseObject.param;
					object tmp;
					if (param.TryGetValue("fields", out tmp))
					{
						var received = new LinkFieldData.Status((tmp as object[])[0] as IDictionary<string, object>);
						// Passing a null callback leaves every cell of the historical grid
						// untappable.
						mainField.Reload(received.nowField, received, null);
					}
					if (isOpened)
					{
						OnTapSlideInOutButton();
					}
					reloadButtonGroup.SetActive(true);
				};
				ProtocolManager.Request(protocol);
			});
		}

		#region
		internal void HideReloadButtonGroup()
		{
			reloadButtonGroup.SetActive(false);
		}
		#endregion

		#region onTap
		public void OnTapReloadButton()
		{
			if (onTapReloadButton != null) onTapReloadButton();
		}

		public void OnTapSlideInOutButton()
		{
			// Taps are ignored while a slide is in progress. isSlidingNow is cleared only by
			// OnFinishSlideInOut.
			if (isSlidingNow)
			{
				return;
			}
			posAnim.enabled = true;
			if (isOpened)
			{
				posAnim.PlayReverse();
				isOpened = false;
			}else
			{
				posAnim.PlayForward();
				isOpened = true;
			}
			isSlidingNow = true;
		}

		public void OnFinishSlideInOut()
		{
			isSlidingNow = false;
		}
		#endregion
	}
}
