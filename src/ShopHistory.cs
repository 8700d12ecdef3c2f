using System.Collections.Generic;
using ShopData;
using UnityEngine;

/// <summary>
/// A shop's purchase or trade history (SceneId.ShopHistory), opened from the shop's history button
/// with a HistoryBootParam: "shop/history/" for that shop type (and the event shop's evid) read
/// into a HistoryData, a row of itemPrefab per HistoryItem.
/// </summary>
public class ShopHistory : MonoBehaviour
{
	[SerializeField]
	private UILabel titleLabel;
	[SerializeField]
	private UILabel paidLabel;
	[SerializeField]
	private UILabel freeLabel;
	[SerializeField]
	private UIGrid grid;
	[SerializeField]
	private GameObject itemPrefab;

	private HistoryData data = new HistoryData();

	public void OnStartScene(object param)
	{
		HistoryBootParam bootParam = param as HistoryBootParam;
		// As the shop's history button says it: purchases for the purchase types, trades for the rest.
		this.titleLabel.text = Localization.Format("SHOP_HISTORY_FORMAT", Localization.Get(Utility.isPurchaseType(bootParam.type) ? "SHOP_BUY" : "SHOP_EXCHANGE"));
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "shop/history/";
		service.request.param.Add("shop_type", (int)bootParam.type);
		service.request.param.Add("evid", bootParam.evid);
		service.onRecieveResponse += this.OnReceive;
		service.isLoading = false;
		ProtocolManager.Request(service);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}

	private void OnReceive(ProtocolService.ProtocolServiceBase service)
	{
		IDictionary<string, object> param = service.responseObject.param;
		object obj;
		if (param.TryGetValue("num_paid", out obj))
		{
			this.data.numPaid = int.Parse(obj.ToString());
		}
		if (param.TryGetValue("num_free", out obj))
		{
			this.data.numFree = int.Parse(obj.ToString());
		}
		if (param.TryGetValue("histories", out obj))
		{
			object[] rows = obj as object[];
			for (int i = 0; i < rows.Length; i++)
			{
				// Rows show as text: no icon is loaded for them.
				this.data.histories.Add(new HistoryItem(i, null, rows[i] as IDictionary<string, object>, null));
			}
		}
		this.paidLabel.text = this.data.numPaid.ToString("#,0");
		this.freeLabel.text = this.data.numFree.ToString("#,0");
		foreach (HistoryItem item in this.data.histories)
		{
			GameObject row = NGUITools.AddChild(this.grid.gameObject, this.itemPrefab);
			row.GetComponent<UILabel>().text = string.Format("{0} {1}", item.date, item.info);
		}
		this.grid.Reposition();
		MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
	}

	public void OnClickClose()
	{
		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.ShopHistory);
	}
}
