/*
 * Scene that spends coins to raise the party limit. OnStartScene asks shop/expand/ for the current
 * data, and the reply builds expandData and shows the confirm view. ExecExpand saves the current
 * limit and posts shop/expand/exec/ with the target. That reply updates expandData and shows the
 * result view when a "success" key is present, or else opens the go-to-shop popup. Cancel removes
 * the scene and calls onExpandFinish only after a successful expansion in this session. Both
 * requests turn off the service's own loading indicator and show and hide one manually around the
 * request.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PartyExpandLimit : MonoBehaviour
{
	public delegate void OnExpandFinish();

	public class BootParam
	{
		public PartyExpandLimit.OnExpandFinish onFinish;
	}

	private class BaseView
	{
		[SerializeField]
		private GameObject baseObject;

		/// <summary>
		/// Virtual so that the views can offer their own Show overloads that call this one first.
		/// </summary>
		public virtual void Show()
		{
			this.baseObject.SetActive(true);
		}

		public void Hide()
		{
			this.baseObject.SetActive(false);
		}
	}

	[Serializable]
	private class ConfirmView : PartyExpandLimit.BaseView
	{
		[SerializeField]
		private UILabel confirmDesc;

		[SerializeField]
		private UILabel beforeStone;

		[SerializeField]
		private UILabel afterStone;

		public void Show(ShopData.ShopExpandLimitData expandData, ShopExpandLimit.ExpandTarget target)
		{
			base.Show();
			this.confirmDesc.text = Localization.Format("PARTY_LIMIT_EXPAND_CONFIRM_FORMAT", new object[]
			{
				expandData.price,
				Environment.NewLine,
				EnumExtention.ToText(target, 0)
			});
			// The after value is coin minus price, for example coin 100 and price 30 shows 100 and
			// 70. It turns red when coin is at or below the price, so coin 30 and price 30 is red
			// even though the result is 0. Otherwise it is yellow.
			int coin = MonoSingleton<DataManager>.instance.playerData.coin;
			this.beforeStone.text = coin.ToString("#,0");
			this.afterStone.text = (coin - expandData.price).ToString("#,0");
			Color color;
			if (ColorUtility.TryParseHtmlString((coin <= expandData.price) ? "#FF0000" : "#FFFF00", out color))
			{
				this.afterStone.color = color;
			}
		}
	}

	[Serializable]
	private class SuccessResultView : PartyExpandLimit.BaseView
	{
		[SerializeField]
		private UILabel successResultDesc;

		[SerializeField]
		private UILabel beforeLimit;

		[SerializeField]
		private UILabel afterLimit;

		[SerializeField]
		private GameObject enableExpand;

		[SerializeField]
		private GameObject disableExpand;

		public void Show(ShopData.ShopExpandLimitData expandData, ShopExpandLimit.ExpandTarget target, int beforeLimitNum)
		{
			base.Show();
			// Only one of these two objects is active, depending on whether the party can be
			// expanded further.
			this.enableExpand.SetActive(expandData.isEnableExpandParty);
			this.disableExpand.SetActive(!expandData.isEnableExpandParty);
			this.successResultDesc.text = Localization.Format("PARTY_LIMIT_EXPANDED_FORMAT", new object[]
			{
				EnumExtention.ToText(target, 0),
				Environment.NewLine
			});
			this.beforeLimit.text = beforeLimitNum.ToString("#,0");
			this.afterLimit.text = expandData.party_limit.ToString("#,0");
		}
	}

	public PartyExpandLimit.OnExpandFinish onExpandFinish;

	[SerializeField]
	private GameObject popupBase;

	[SerializeField]
	private PartyExpandLimit.ConfirmView confirmView;

	[SerializeField]
	private PartyExpandLimit.SuccessResultView successResultView;

	private ShopExpandLimit.ExpandTarget target;

	private ShopData.ShopExpandLimitData expandData;

	private bool isDoneExpand;

	private int beforeLimitNum;

	private void Awake()
	{
		this.popupBase.SetActive(false);
		// The target is always the party limit here, and its int value is what gets sent as
		// "target".
		this.target = ShopExpandLimit.ExpandTarget.PARTY;
	}

	public void OnStartScene(object param)
	{
		PartyExpandLimit.BootParam bootParam = param as PartyExpandLimit.BootParam;
		// The finish callback comes from the boot parameter passed when the scene is added.
		this.onExpandFinish = bootParam.onFinish;
		ProtocolService.DefaultService defaultService = new ProtocolService.DefaultService();
		defaultService.url = "shop/expand/";
		defaultService.onRecieveResponse += new ProtocolService.ProtocolServiceBase.OnRecieveResponse(this.OnReceiveShopExpandLimit);
		defaultService.isLoading = false;
		ProtocolManager.Request(defaultService);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
	}

	public void OnReceiveShopExpandLimit(ProtocolService.ProtocolServiceBase service)
	{
		IDictionary<string, object> param = service.responseObject.param;
		this.expandData = new ShopData.ShopExpandLimitData(param);
		this.popupBase.SetActive(true);
		// The popup and object only appear once the shop data has arrived.
		base.gameObject.SetActive(true);
		MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
		this.Init();
	}

	public void Init()
	{
		this.confirmView.Show(this.expandData, this.target);
		this.successResultView.Hide();
	}

	public void ReturnInitialUI()
	{
		this.Init();
	}

	public void ExecExpand()
	{
		// Saved before the request because UpdateData in the reply overwrites party_limit, which
		// the result view shows as the new limit.
		this.beforeLimitNum = this.expandData.party_limit;
		ProtocolService.DefaultService defaultService = new ProtocolService.DefaultService();
		defaultService.url = "shop/expand/exec/";
		defaultService.request.param.Add("target", (int)this.target);
		defaultService.onRecieveResponse += new ProtocolService.ProtocolServiceBase.OnRecieveResponse(this.OnReceiveShopExpandExec);
		defaultService.isLoading = false;
		ProtocolManager.Request(defaultService);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
	}

	public void OnReceiveShopExpandExec(ProtocolService.ProtocolServiceBase service)
	{
		MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
		IDictionary<string, object> param = service.responseObject.param;
		this.expandData.UpdateData(param);
		this.confirmView.Hide();
		object obj;
		// Only the presence of the "success" key counts, not its value.
		if (param.TryGetValue("success", out obj))
		{
			this.successResultView.Show(this.expandData, this.target, this.beforeLimitNum);
			this.isDoneExpand = true;
		}
		else
		{
			// The confirm view was hidden above, so both popup callbacks bring it back. onFinish
			// resets to the initial UI, and onReloadStone redraws the confirm view with the
			// current coin total.
			MonoSingleton<ApplicationManager>.instance.gotoShopPopup.Show(string.Empty);
			MonoSingleton<ApplicationManager>.instance.gotoShopPopup.onFinish = new GotoShopConfirmPopup.OnFinish(this.ReturnInitialUI);
			MonoSingleton<ApplicationManager>.instance.gotoShopPopup.onReloadStone = delegate
			{
				this.confirmView.Show(this.expandData, this.target);
			};
		}
	}

	public void OnClickCancel()
	{
		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.PartyExpandLimit);
		// The finish callback runs only if an expansion succeeded before cancel.
		if (this.isDoneExpand && this.onExpandFinish != null)
		{
			this.onExpandFinish();
		}
	}
}
