/*
 * Lets the player type a room number on a keypad and join that free battle room. Digits build the
 * number string, which is shown one character per label. OK opens a confirmation popup, and a
 * "yes" posts the number to freebattle/room/in/, stores the reply as roomData and switches the
 * panel to the room content.
 */
using Commons;
using UnityEngine;

namespace FreeBattle
{
	public class FreeBattleFind : BattlePanel
    {
		#region SerializeField
		//Side Menu
		[SerializeField] private AssetBundleLoader				loader			= null;
		[SerializeField] private LongTap okButton				= null;
		
		[SerializeField] private UIPopup		findConfirmPopup= null;

		//Popup
		[SerializeField] private UILabel		titleLabel		= null;
		[SerializeField] private UILabel		roomNoLabel		= null;
		#endregion

		#region Private & Protected
		[SerializeField] System.Collections.Generic.List<UILabel> numbers = new System.Collections.Generic.List<UILabel> ();
		string      number          = string.Empty;
		#endregion
		
		public override bool IsReady()
		{
			return true;
		}

		public override void OnActive()
		{
			number = string.Empty;
			UpdateNumber ();
		}

		void UpdateNumber()
		{
			for (int i=0; i<numbers.Count; ++i) {
				if (i < number.Length) {
					numbers [i].text = number [i].ToString ();
				} else {
					numbers [i].text = string.Empty;
				}
			}
			// OK also needs a non-zero value, e.g. with four labels "0000" stays disabled while
			// "0007" enables it; int.Parse runs only after the length check passes.
			okButton.isEnabled = number.Length >= numbers.Count && int.Parse(number) > 0;
		}

		//ボタンイベント
		public void OnPressNumber( GameObject go )
		{
			switch( go.name )
			{
			case "0":
			case "1":
			case "2":
			case "3":
			case "4":
			case "5":
			case "6":
			case "7":
			case "8":
			case "9":
				if( number.Length < numbers.Count ){
					number += go.name;
					UpdateNumber();
				}
				break;
			case "bs":
				if( number.Length > 0 ){
					number = number.Substring( 0, number.Length - 1 );
					UpdateNumber();
				}
				break;
			case "clear":
				if( number.Length > 0 ){
					number = string.Empty;
					UpdateNumber();
				}
				break;
			}
		}

		public void OnPressOk()
		{
			titleLabel.text   = Localization.Get("FREE_BTL_ROOM_NO");
			roomNoLabel.text  = number;
			findConfirmPopup.Show(OnConfirmClosed);
		}

		void OnConfirmClosed(object obj)
		{
			if (obj != null && obj.ToString() == "yes") {
				var service = new ProtocolService.DefaultService {
					url = "freebattle/room/in/",
					onRecieveResponse = OnReceiveFindProtocol,
				};
				// int.Parse drops leading zeros, so a typed "0007" is sent as "7".
				service.request.param.Add ("no", int.Parse(number).ToString());
				service.isLoading = false;
				ProtocolManager.Request(service);
				SceneManager.instance.ShowLoading (true, Loading.TYPE.CONNECT);
			}
		}

		public void OnReceiveFindProtocol(ProtocolService.ProtocolServiceBase service)
		{
			// Closes the connect indicator shown when the request was sent.
			SceneManager.instance.HideLoading(0, false);
			roomData = new BattleRoomData (service.responseObject.param);
			SetContent (CONTENT.ROOM);
		}
	}
}
