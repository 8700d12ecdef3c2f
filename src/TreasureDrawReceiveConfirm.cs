/*
 * Runs the prize confirmation popup. Show requests the confirmation data; the response fills the
 * total, the unit and one prize block per category, with a border between blocks. OnTapDone
 * requests the prize receipt, or closes the popup when the data says the prizes were already
 * received. The receipt response swaps the confirm panel for a second panel listing the received
 * prize texts, one per line.
 */
using UnityEngine;

public class TreasureDrawReceiveConfirm : MonoBehaviour
{
	[SerializeField] private GameObject main;
	[SerializeField] private UIScrollView scrollView;
	[SerializeField] private UITable prizeTable;
	[SerializeField] private GameObject prizeItem;
	[SerializeField] private GameObject borderItem;
	[SerializeField] private UITable labelTable;
	[SerializeField] private UILabel totalLabel;
	[SerializeField] private UILabel unitLabel;
	[SerializeField] private Commons.LongTap receiveBtn;

	[SerializeField] private GameObject prizePop;
	[SerializeField] private UIScrollView prizeScrollView;
	[SerializeField] private UILabel prizeLabel;

	private TreasureDrawData.ConfirmData confirmData;

	public void Show()
	{
		// Both panels stay hidden until the response arrives.
		main.SetActive(false);
		prizePop.SetActive(false);

		var request = new ProtocolService.DefaultService();
		request.url = "colosseum/treasure/confirm/";
		request.onRecieveResponse += OnReceiveResponse;
		request.isLoading = false;
		ProtocolManager.Request(request);
		SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0.0f);
	}

	private void OnReceiveResponse(ProtocolService.ProtocolServiceBase service)
	{
		var res = service.responseObject.param;
		confirmData = new TreasureDrawData.ConfirmData(res);
		totalLabel.text = confirmData.total;
		unitLabel.text = confirmData.unit;
		// Old prize blocks are removed so that a repeated Show does not stack them.
		NGUITools.DestroyChildren(prizeTable.transform);
		SceneManager.instance.HideLoading(0.0f);
		main.SetActive(true);
		labelTable.Reposition();

		for (var i = 0; i < confirmData.prizeTickets.Count; ++i)
		{
			var prizeTicket = confirmData.prizeTickets[i];
			var inst = NGUITools.AddChild(prizeTable.gameObject, prizeItem);
			var item = inst.GetComponent<TreasureDrawPrizeItem>();
			item.Init(prizeTicket);
			// Example: three categories give item, border, item, border, item, with no border
			// after the last one.
			if (i + 1 < confirmData.prizeTickets.Count)
			{
				NGUITools.AddChild(prizeTable.gameObject, borderItem);
			}
		}
		prizeTable.Reposition();
		scrollView.ResetPosition();
	}

	public void OnTapDone()
	{
		// confirmData is set by the confirm response, so this tap relies on that response having
		// arrived.
		if (!confirmData.isReceived)
		{
			var request = new ProtocolService.DefaultService();
			request.url = "colosseum/treasure/recieve/";
			request.onRecieveResponse += OnReceivePrizeResponse;
			request.isLoading = false;
			ProtocolManager.Request(request);
			SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0.0f);
		}
		else
		{
			this.main.SetActive(false);
			prizePop.SetActive(false);
		}
	}

	private void OnReceivePrizeResponse(ProtocolService.ProtocolServiceBase service)
	{
		var res = service.responseObject.param;
		var receiveData = new TreasureDrawData.ReceivedPrizeData(res);
		prizeLabel.text = string.Join("\n", receiveData.texts.ToArray());
		SceneManager.instance.HideLoading(0.0f);
		main.SetActive(false);
		prizePop.SetActive(true);
		// The collider and scroll position are reset after the text changes so that scrolling fits
		// the new text.
		prizeLabel.ResizeCollider();
		prizeScrollView.ResetPosition();
	}

	public void OnTapPrizeDone()
	{
		main.SetActive(false);
		prizePop.SetActive(false);
	}
}
