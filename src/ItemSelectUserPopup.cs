/*
 * Lets the player pick a recipient for an item and send it. Show asks the server which users can
 * receive the item. The response builds the user list sorted by last play, queues their character
 * icons and waits for the asset loader. OnLoadAsset then fills a recycled scroll list. Tapping a
 * row opens the shared message popup in confirm mode. A "yes" answer posts the send request, and
 * the response reopens that popup in result mode. Its answer is forwarded to onSendDone. The
 * loading overlay stays up from each request until the matching response or asset load.
 */
using ProtocolService;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ItemSelectUserPopup : MonoBehaviour
{
	public delegate void OnSendDone(object obj);

	public ItemSelectUserPopup.OnSendDone onSendDone;

	[SerializeField]
	private AssetBundleLoader loader;

	[SerializeField]
	private UIScrollView scrollView;

	[SerializeField]
	private UISlider slider;

	[SerializeField]
	private GameObject itemPrefab;

	[SerializeField]
	private ItemMessagePopup messagePopup;

	[SerializeField]
	private UILabel countLabel;

	private CharacterIconAsset iconAsset;

	private ItemListData.Item itemData;

	private int itemCount;

	private ItemListData.SendUser selectUser;

	private List<ItemListData.SendUser> items = new List<ItemListData.SendUser>();

	public void Show(ItemListData.Item item, int count)
	{
		// Created once on first Show and reused, so it stays bound to the same loader across
		// repeated openings.
		if (this.iconAsset == null)
		{
			this.iconAsset = new CharacterIconAsset(this.loader);
		}
		this.itemData = item;
		this.itemCount = count;
		DefaultService defaultService = new DefaultService();
		defaultService.url = "item/sendlist/";
		defaultService.onRecieveResponse += new ProtocolServiceBase.OnRecieveResponse(this.OnReceiveUserListResponse);
		defaultService.request.param.Add("mid", this.itemData.mid.ToString());
		defaultService.request.param.Add("consume_num", this.itemCount.ToString());
		defaultService.isLoading = false;
		ProtocolManager.Request(defaultService);
		// The popup stays inactive here. OnLoadAsset activates it and hides this overlay once
		// icons finish loading.
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
	}

	public void OnReceiveUserListResponse(ProtocolServiceBase service)
	{
		// Cleared on each response so that a second Show does not keep users from the previous
		// list.
		this.items.Clear();
		IDictionary<string, object> param = service.responseObject.param;
		object obj;
		if (param.TryGetValue("send_users", out obj))
		{
			foreach (object current in (obj as object[]))
			{
				this.items.Add(new ItemListData.SendUser(current as IDictionary<string, object>));
			}
		}
		// Sorts in descending order of lastplay, so the most recently active users come first. A
		// user with lastplay 200 goes before one with 100 because Sign(100 - 200) is -1.
		this.items.Sort((ItemListData.SendUser a, ItemListData.SendUser b) => Math.Sign(b.lastplay - a.lastplay));
		// Clearing the loader drops icons queued for an earlier list before this list's ids are
		// added.
		this.loader.Clear();
		foreach (ItemListData.SendUser current2 in this.items)
		{
			// A mid of 0 is skipped, so users without a character master id queue no icon load.
			if (current2.mid != 0L)
			{
				this.iconAsset.AddLoadMasterId(current2.mid);
			}
		}
		// Set replaces any earlier onLoad handler, so each load completion calls OnLoadAsset only
		// once.
		EventDelegate.Set(this.loader.onLoad, this.OnLoadAsset);
		this.loader.Load(true);
	}

	public void OnLoadAsset()
	{
		MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
		base.gameObject.SetActive(true);
		this.countLabel.text = Localization.Format("ITEM_MEMBER_FORMAT", new object[]
		{
			this.items.Count
		});
		UIScrollContent component = this.scrollView.GetComponent<UIScrollContent>();
		component.ResetAll();
		component.onInitializeItem = new UIScrollContent.OnInitializeItem(this.OnInitializeItem);
		component.minIndex = 0;
		// With no users maxIndex becomes -1 and the loop below creates no rows.
		component.maxIndex = this.items.Count - 1;
		// At most 16 row objects are created. UIScrollContent recycles them through
		// OnInitializeItem for indices up to maxIndex, so 40 users still use 16 rows.
		int num = Math.Min(this.items.Count, 16);
		for (int i = 0; i < num; i++)
		{
			GameObject gameObject = NGUITools.AddChild(this.scrollView.gameObject, this.itemPrefab);
			ItemSendUser itemSendUser = gameObject.GetComponent<ItemSendUser>();
			itemSendUser.asset = this.iconAsset;
			itemSendUser.onTapUser = new ItemSendUser.OnTapUser(this.OnClickSendUser);
			// Each new row is bound to item i directly; later rebinding comes from the scroll
			// content's callback.
			this.OnInitializeItem(gameObject, 0, i);
		}
		component.SortBasedOnScrollMovement();
		this.scrollView.ResetPosition();
	}

	public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
	{
		ItemSendUser component = obj.GetComponent<ItemSendUser>();
		// realIdx must be within items; the scroll content bounds it by minIndex and maxIndex set
		// above.
		component.data = this.items[realIdx];
	}

	public void OnClickCancel()
	{
		base.gameObject.SetActive(false);
	}

	public void OnClickSendUser(ItemSendUser user)
	{
		this.selectUser = user.data;
		if (this.selectUser != null)
		{
			// The shared message popup's callback is swapped at each step. Here it points to
			// OnConfirm, and after the send it points to OnResult.
			this.messagePopup.onClickButton = new ItemMessagePopup.OnClick(this.OnConfirm);
			this.messagePopup.Show(ItemMessagePopup.TYPE.CONFIRM, this.itemData, this.selectUser, this.itemCount);
		}
	}

	private void OnConfirm(object obj)
	{
		// Only a button whose GameObject is named "yes" triggers the send. Any other name just
		// closes the popup.
		if (obj.ToString() == "yes" && this.selectUser != null)
		{
			DefaultService defaultService = new DefaultService();
			defaultService.url = "item/sendexe/";
			defaultService.onRecieveResponse += new ProtocolServiceBase.OnRecieveResponse(this.OnReceiveExecResponse);
			// send_uid is added as the user's uid value, while mid and consume_num are sent as
			// strings.
			defaultService.request.param.Add("send_uid", this.selectUser.uid);
			defaultService.request.param.Add("mid", this.itemData.mid.ToString());
			defaultService.request.param.Add("consume_num", this.itemCount.ToString());
			defaultService.isLoading = false;
			ProtocolManager.Request(defaultService);
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
		}
	}

	public void OnReceiveExecResponse(ProtocolServiceBase service)
	{
		MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
		// The result popup reuses the selected user and count cached when the confirm popup
		// opened.
		this.messagePopup.onClickButton = new ItemMessagePopup.OnClick(this.OnResult);
		this.messagePopup.Show(ItemMessagePopup.TYPE.RESULT, this.itemData, this.selectUser, this.itemCount);
	}

	private void OnResult(object obj)
	{
		if (this.onSendDone != null)
		{
			this.onSendDone(obj);
		}
	}
}
