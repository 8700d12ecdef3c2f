/*
 * Confirms buying a larger friend limit. Show fills in the description and the coin balance before
 * and after paying parent.ExpandPrice, and OnExtention requests the increase. On response, status
 * 0 updates the parent's limit, 1 shows a limit-reached alert and 2 opens the shop popup. The
 * popup hides in every case.
 */
using UnityEngine;
using System;

public class FriendExtentionPopup : FriendPopup
{
	public Friend parent;

	[SerializeField]
	private UILabel descLabel;
	[SerializeField]
	private UILabel beforeStoneNum;
	[SerializeField]
	private UILabel afterStoneNum;

	public override void Show()
	{
		base.Show ();

		descLabel.text = Localization.Format ("FRND_EXTEND_CONFIRM_FORMAT",parent.ExpandPrice, parent.ExpandNum,Environment.NewLine);

		int num = DataManager.instance.playerData.coin;
		beforeStoneNum.text = num.ToString("#,0");
		// With 1200 coins and a price of 300, the labels read 1,200 and 900; the after value is
		// not clamped and can go negative.
		afterStoneNum.text = (num-parent.ExpandPrice).ToString("#,0");
	}

	public void OnExtention()
	{
		ProtocolService.DefaultService service = new ProtocolService.DefaultService ();
		service.url = "friend/maxplus/";
		service.onRecieveResponse += OnReceiveExtention;
		ProtocolManager.Request (service);
	}

	public void OnReceiveExtention(ProtocolService.ProtocolServiceBase service)
	{
		var resParam = service.responseObject.param;
		object val;
		int status = 0;
		if( resParam.TryGetValue("status",out val) ){
			status = int.Parse( val.ToString() );
		}

		switch (status) {
		case 0:
			if (resParam.TryGetValue ("friendmax", out val)) {
				parent.FriendMax = int.Parse (val.ToString());
			}
			break;
		case 1:
			Alert.cautionDesc = Localization.Format ("FRND_EXTEND_MAX_FORMAT", Environment.NewLine);
			SceneManager.instance.AddScene (SceneId.Alert,null);
			break;
		case 2:
			ApplicationManager.instance.gotoShopPopup.Show (string.Empty);
			break;
		}

		Hide ();
	}
}
