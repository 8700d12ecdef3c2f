using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Shop scene that raises a holding limit with coins ("shop/expand/"): it lists the limits the
/// reply lets the player raise (or only the one the caller names), confirms the price, runs
/// "shop/expand/exec/" as PartyExpandLimit does and hands the new limits to the caller.
/// </summary>
public class ShopExpandLimit : MonoBehaviour
{
	/// <summary>
	/// Sent as "target" to shop/expand/exec/; numbered in the order ShopExpandLimitData lists the
	/// limits (card, accs, book, friend, party).
	/// </summary>
	public enum ExpandTarget
	{
		[LocalizeText("CMN_CHARACTER")]
		CARD = 1,
		[LocalizeText("CMN_ACCESSORY")]
		ACCS = 2,
		[LocalizeText("CMN_SKILL_BOOK")]
		BOOK = 3,
		[LocalizeText("CMN_FRIEND")]
		FRIEND = 4,
		[LocalizeText("CMN_PARTY")]
		PARTY = 5,
	}

	public class BootParam
	{
		public ExpandTarget targetOnly;
		public System.Action<ShopData.ShopExpandLimitData> onFinishExpand;
	}

	/// <summary>The limits to pick from: a row of targetPrefab per target, named after it.</summary>
	[SerializeField]
	private GameObject selectView;
	[SerializeField]
	private UIGrid targetGrid;
	[SerializeField]
	private GameObject targetPrefab;

	[SerializeField]
	private GameObject confirmView;
	[SerializeField]
	private UILabel confirmDesc;
	[SerializeField]
	private UILabel beforeStone;
	[SerializeField]
	private UILabel afterStone;

	[SerializeField]
	private GameObject resultView;
	[SerializeField]
	private UILabel resultDesc;
	[SerializeField]
	private UILabel beforeLimit;
	[SerializeField]
	private UILabel afterLimit;

	private BootParam bootParam;
	private ShopData.ShopExpandLimitData expandData;
	private List<ExpandTarget> targets;
	private ExpandTarget target;
	private int beforeLimitNum;
	private bool isDoneExpand;

	private void Awake()
	{
		this.Show(null);
	}

	public void OnStartScene(object param)
	{
		// The shop opens it without a parameter: every limit the reply enables is offered.
		this.bootParam = param as BootParam;
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "shop/expand/";
		service.onRecieveResponse += this.OnReceiveShopExpandLimit;
		service.isLoading = false;
		ProtocolManager.Request(service);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
	}

	public void OnReceiveShopExpandLimit(ProtocolService.ProtocolServiceBase service)
	{
		this.expandData = new ShopData.ShopExpandLimitData(service.responseObject.param);
		this.targets = this.bootParam != null ? new List<ExpandTarget> { this.bootParam.targetOnly }
			: Enum.GetValues(typeof(ExpandTarget)).Cast<ExpandTarget>().Where(this.IsEnable).ToList();
		foreach (ExpandTarget t in this.targets)
		{
			GameObject row = NGUITools.AddChild(this.targetGrid.gameObject, this.targetPrefab);
			row.name = t.ToString();
			row.GetComponentInChildren<UILabel>().text = string.Format("{0} {1}", t.ToText(), this.Limit(t).ToString("#,0"));
		}
		this.targetGrid.Reposition();
		MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
		if (this.targets.Count == 1)
		{
			this.Confirm(this.targets[0]);
		}
		else
		{
			this.Show(this.selectView);
		}
	}

	/// <summary>Shows that view alone (none while the price is fetched).</summary>
	private void Show(GameObject view)
	{
		this.selectView.SetActive(view == this.selectView);
		this.confirmView.SetActive(view == this.confirmView);
		this.resultView.SetActive(view == this.resultView);
	}

	/// <summary>A target's row: the row is named after its target.</summary>
	public void OnClickTarget(GameObject row)
	{
		this.Confirm((ExpandTarget)Enum.Parse(typeof(ExpandTarget), row.name));
	}

	private void Confirm(ExpandTarget target)
	{
		this.target = target;
		this.Show(this.confirmView);
		this.confirmDesc.text = Localization.Format("PARTY_LIMIT_EXPAND_CONFIRM_FORMAT", this.expandData.price, Environment.NewLine, target.ToText());
		int coin = MonoSingleton<DataManager>.instance.playerData.coin;
		this.beforeStone.text = coin.ToString("#,0");
		this.afterStone.text = (coin - this.expandData.price).ToString("#,0");
		Color color;
		if (ColorUtility.TryParseHtmlString((coin <= this.expandData.price) ? "#FF0000" : "#FFFF00", out color))
		{
			this.afterStone.color = color;
		}
	}

	public void ExecExpand()
	{
		this.beforeLimitNum = this.Limit(this.target);
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "shop/expand/exec/";
		service.request.param.Add("target", (int)this.target);
		service.onRecieveResponse += this.OnReceiveShopExpandExec;
		service.isLoading = false;
		ProtocolManager.Request(service);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
	}

	public void OnReceiveShopExpandExec(ProtocolService.ProtocolServiceBase service)
	{
		MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
		IDictionary<string, object> param = service.responseObject.param;
		this.expandData.UpdateData(param);
		// As PartyExpandLimit: without "success" the coins fell short, and the shop popup opens.
		if (param.ContainsKey("success"))
		{
			this.Show(this.resultView);
			this.resultDesc.text = Localization.Format("PARTY_LIMIT_EXPANDED_FORMAT", this.target.ToText(), Environment.NewLine);
			this.beforeLimit.text = this.beforeLimitNum.ToString("#,0");
			this.afterLimit.text = this.Limit(this.target).ToString("#,0");
			this.isDoneExpand = true;
		}
		else
		{
			MonoSingleton<ApplicationManager>.instance.gotoShopPopup.Show(string.Empty);
			MonoSingleton<ApplicationManager>.instance.gotoShopPopup.onFinish = () => this.Confirm(this.target);
			// After coins are reloaded the price is confirmed again against the new balance.
			MonoSingleton<ApplicationManager>.instance.gotoShopPopup.onReloadStone = () => this.Confirm(this.target);
		}
	}

	public void OnClickCancel()
	{
		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.ShopExpandLimit);
		if (this.isDoneExpand && this.bootParam != null && this.bootParam.onFinishExpand != null)
		{
			this.bootParam.onFinishExpand(this.expandData);
		}
	}

	private int Limit(ExpandTarget target)
	{
		switch (target)
		{
			case ExpandTarget.CARD: return this.expandData.card_limit;
			case ExpandTarget.ACCS: return this.expandData.accs_limit;
			case ExpandTarget.BOOK: return this.expandData.book_limit;
			case ExpandTarget.FRIEND: return this.expandData.friend_limit;
			default: return this.expandData.party_limit;
		}
	}

	private bool IsEnable(ExpandTarget target)
	{
		switch (target)
		{
			case ExpandTarget.CARD: return this.expandData.isEnableExpandCard;
			case ExpandTarget.ACCS: return this.expandData.isEnableExpandAccs;
			case ExpandTarget.BOOK: return this.expandData.isEnableExpandBook;
			case ExpandTarget.FRIEND: return this.expandData.isEnableExpandFriend;
			default: return this.expandData.isEnableExpandParty;
		}
	}
}
