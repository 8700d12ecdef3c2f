/*
 * Runs a closed-tournament entry panel: OnActive shows an entry view with the event image, title
 * and info, and OnEnterCode swaps to a keypad view with an empty code. Digit buttons build the
 * number string, which is shown one character per label, and OK opens a confirmation popup. A
 * "yes" sends the code to tournament/closed/. The reply clears the input and stores the returned
 * tid in closedID, and on success it offers a popup that moves to the Tournament scene with that
 * ID.
 */
using UnityEngine;
using System.Collections.Generic;
using Commons;

namespace FreeBattle
{
	public class FreeBattleClosed : BattlePanel
    {
		#region SerializeField
		[SerializeField] private AssetBundleLoader	loader			= null;

		[SerializeField] private GameObject		entryPanel		= null;
		[SerializeField] private GameObject		codePanel		= null;
		[SerializeField] private UITexture		eventTexture	= null;
		[SerializeField] private UILabel		titleLable		= null;
		[SerializeField] private UILabel		infoLable		= null;
		[SerializeField] private LongTap		okButton		= null;
		
		[SerializeField] private UIPopup		findConfirmPopup= null;
		[SerializeField] private ErrorPopup		messagePopup	= null;

		//Popup
		[SerializeField] private UILabel		titleLabel		= null;
		[SerializeField] private UILabel		roomNoLabel		= null;
		#endregion

		#region Private & Protected
		/// <summary>
		/// One label per code digit; the list's Count sets how many digits a code needs.
		/// </summary>
		[SerializeField] List<UILabel> numbers = new List<UILabel> ();
		string      number          = string.Empty;
		string      closedID		= string.Empty;
		#endregion
		
		public override bool IsReady()
		{
			return true;
		}

		public override void OnActive()
		{
			entryPanel.gameObject.SetActive (true);
			codePanel.gameObject.SetActive (false);
			eventTexture.mainTexture = parent.closedTexture;
			eventTexture.MakePixelPerfect ();
			titleLable.text = battleData.closedTitle;
			infoLable.text 	= battleData.closedInfo;
		}

		public void OnEnterCode()
		{
			entryPanel.gameObject.SetActive (false);
			codePanel.gameObject.SetActive (true);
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
			// OK is enabled only when every label is filled, e.g. with four labels "123" leaves it
			// off and "1234" turns it on.
			okButton.isEnabled = number.Length >= numbers.Count;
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
			titleLabel.text   = Localization.Get("FREE_BTL_SEND_CODE");
			roomNoLabel.text  = number;
			findConfirmPopup.Show(OnConfirmClosed);
		}

		void OnConfirmClosed(object obj)
		{
			// closedID is reset first so a tid kept from an earlier reply cannot pass the success
			// check.
			if (obj != null && obj.ToString() == "yes") {
				closedID = string.Empty;
				var service = new ProtocolService.DefaultService {
					url = "tournament/closed/",
					onRecieveResponse = OnReceiveProtocol,
				};
				// long.Parse drops leading zeros, so a typed "0042" is sent as "42".
				service.request.param.Add ("id", long.Parse (number).ToString());
				service.isLoading = false;
				ProtocolManager.Request(service);
				// The connect indicator stays up until OnReceiveProtocol hides it.
				SceneManager.instance.ShowLoading (true, Loading.TYPE.CONNECT);
			}
		}

		public void OnReceiveProtocol(ProtocolService.ProtocolServiceBase service)
		{
			SceneManager.instance.HideLoading(0, false);

			//clear
			if (number.Length > 0) {
				number = string.Empty;
				UpdateNumber ();
			}

			object s;
			// Success needs status "1" and a non-empty tid; anything else falls through to the
			// failure popup, which prefers the server's msg over the localized default.
			if (service.responseObject.param.TryGetValue ("status", out s) && s.ToString () == "1") {
				if (service.responseObject.param.TryGetValue ("tid", out s)) {
					closedID = s.ToString ();
				}
				if (!string.IsNullOrEmpty (closedID)) {
					messagePopup.Show (Localization.Get ("FREE_BTL_DONE_ENTRY"), OnTournament);
					return;
				}
			}
			string msg = Localization.Get ("FREE_BTL_CANT_ENTRY");
			if (service.responseObject.param.TryGetValue ("msg", out s)) {
				msg = s.ToString ();
			}
			messagePopup.Show (msg, null);
		}

		private void OnTournament(object param)
		{
			SceneManager.instance.ChangeScene (SceneId.Tournament, closedID);
		}
	}
}
