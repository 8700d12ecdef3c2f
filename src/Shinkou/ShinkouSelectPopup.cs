/*
 * Lists selectable characters in a scrolling popup. Show requests the list from the server and
 * shows a loading indicator. The response marks the entry whose mid matches the data's current mid
 * and queues every character icon. When the icons finish loading, the scroll content is reset, up
 * to sixteen items are created and filled, and the popup opens if it was hidden. Tapping an item
 * forwards its MikoInfo to onSelect.
 */
using UnityEngine;

namespace Shinkou
{
public class ShinkouSelectPopup : ShinkouPopup
{
	public delegate void OnSelectCallback (MikoInfo data);

	[SerializeField] private	AssetBundleLoader	loader;
	[SerializeField] private	UIScrollView		scrollView;
	[SerializeField] private	UISlider			slider;
	[SerializeField] private	GameObject			itemPrefab;

	public	OnSelectCallback	onSelect;

	private	UIPopup.Callback		callback;
	private	CharacterIconAsset		iconAsset;
	private	ShinkouSelectData		selectData;

	public override void
	Show (UIPopup.Callback callback)
	{
		this.callback = callback;
		iconAsset = new CharacterIconAsset(loader);

		var	service = new ProtocolService.DefaultService();
		service.url = "shinkou/";
		service.onRecieveResponse += this.OnReceiveProtocol;
		service.request.param.Add("unsort", '1');
		service.isLoading = false;
		ProtocolManager.Request(service);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}

	public void
	OnReceiveProtocol (ProtocolService.ProtocolServiceBase service)
	{
		UpdateData(new ShinkouSelectData(service.responseObject.param));
	}

	private void
	UpdateData (ShinkouSelectData data)
	{
		selectData = data;

		foreach (var item in selectData.mikolist)
		{
			iconAsset.AddLoadMasterId(item.mid);

			// Only the entry whose mid equals the response's current mid is flagged, and every
			// other entry is set to false.
			item.selected = item.mid == data.mid;
		}

		EventDelegate.Set(loader.onLoad, OnLoadAsset);
		loader.Load(true);
	}

	public void
	OnLoadAsset ()
	{
		MonoSingleton<SceneManager>.instance.HideLoading();

		// Visibility is captured before activating, so base.Show runs only on the first open and
		// not when data reloads while the popup is already showing.
		var	wasActive = gameObject.activeSelf;
		gameObject.SetActive(true);

		var	contentScroll = scrollView.GetComponent<UIScrollContent>();
		contentScroll.ResetAll();
		scrollView.restrictWithinPanel = true;
		contentScroll.onInitializeItem = this.OnInitializeItem;
		contentScroll.minIndex = 0;
		// The index range covers the whole list: 30 characters give 0 to 29, even though fewer
		// item objects are created below.
		contentScroll.maxIndex = selectData.mikolist.Count - 1;

		// At most 4 * 4 = 16 item objects are created: 5 characters give 5 items and 30 give 16.
		var	initNum = System.Math.Min(selectData.mikolist.Count, 4 * 4);
		for (var i = 0;  i < initNum;  i++)
		{
			var	item = NGUITools.AddChild(scrollView.gameObject, itemPrefab);
			var	item2 = item.GetComponent<ShinkouSelectItem>();

			// The tap is bound by method name with the item as its argument, so renaming OnSelect
			// breaks the binding.
			var	eventDel = new EventDelegate();
			eventDel.target     = this;
			eventDel.methodName = "OnSelect";
			eventDel.parameters[0].obj = item2;

			EventDelegate.Set(item2.button.onTap, eventDel);

			OnInitializeItem(item, 0, i);
		}

		contentScroll.SortBasedOnScrollMovement();

		scrollView.ResetPosition();
		slider.value = 0;

		if (!wasActive)
			base.Show(callback);
	}

	public void
	OnSelect (ShinkouSelectItem item)
	{
		if (onSelect != null)
			onSelect(item.data);
	}

	public void
	OnInitializeItem (GameObject obj, int wrapIdx, int realIdx)
	{
		var	item = obj.GetComponent<ShinkouSelectItem>();

		item.Init(iconAsset, selectData.mikolist[realIdx]);
	}

	public void
	OnPressClose ()
	{
		// Passes the loaded list data to Close.
		Close(selectData);
	}
}

}
