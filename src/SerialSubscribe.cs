/*
 * Keypad screen for entering a fixed-length number, one digit per label in numbers. Digit,
 * backspace and clear presses edit the number string, and UpdateNumber redraws the labels and
 * enables OK only when every label is filled. OK shows a confirmation with the number; on "yes"
 * the number is sent to the server. When the response arrives, the input is cleared and any "msg"
 * is shown in the message popup. Closing reactivates the GameObject passed at scene start and
 * removes the scene.
 */
using UnityEngine;
using System.Collections.Generic;

public class SerialSubscribe : MonoBehaviour
{
	[SerializeField]
	private AssetBundleLoader loader;
	[SerializeField]
	private List<UILabel> numbers = new List<UILabel>();
	[SerializeField]
	private Commons.LongTap okButton;
	[SerializeField]
	private UIPopup findConfirmPopup;
	[SerializeField]
	private FreeBattle.ErrorPopup messagePopup;
	[SerializeField]
	private UILabel titleLabel;
	[SerializeField]
	private UILabel roomNoLabel;

	string number = string.Empty;

	GameObject mainmenu = null;


	void OnStartScene(object param)
	{
		mainmenu = param as GameObject;
	}


	public void OnActive()
	{
		number = string.Empty;
		UpdateNumber();
	}


	private void UpdateNumber()
	{
		// With 4 labels and "12" entered, the labels show "1", "2", "" and "".
		for (int i=0; i<numbers.Count; i++) { if (i < number.Length) numbers[i].text = number[i].ToString(); else numbers[i].text = string.Empty; }
		okButton.isEnabled = (number.Length >= numbers.Count);
	}

	public void OnPressNumber(GameObject go)
	{
		switch(go.name)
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
					// Digits beyond the number of labels are ignored.
					if (number.Length < numbers.Count) 
					{
						number += go.name;
						UpdateNumber();
					}
					break;
			
			case "bs":
					if (number.Length > 0)
					{
						number = number.Substring(0, number.Length - 1);
						UpdateNumber();
					}
					break;
			
			case "clear":
					if (number.Length > 0)
					{
						number = string.Empty;
						UpdateNumber();
					}
					break;
		}
	}


	public void OnPressOk()
	{
		titleLabel.text = Localization.Get("FREE_BTL_ROOM_SEND_NO");
		roomNoLabel.text = number;

		findConfirmPopup.Show(OnConfirmClosed);
	}


	private void OnConfirmClosed(object obj)
	{
		// Any answer other than "yes", including null, sends nothing and keeps the entered number.
		if (obj != null && obj.ToString() == "yes")
		{
			ProtocolService.DefaultService service = new ProtocolService.DefaultService();
			service.url = "present/subscribe/";
			service.onRecieveResponse += OnReceiveProtocol;
			// Parsing as a long drops leading zeros, so "0012" is sent as "12".
			service.request.param.Add("id", long.Parse(number).ToString());
			service.isLoading = false;
			ProtocolManager.Request(service);
			MonoSingleton<SceneManager>.instance.ShowLoading();
		}
	}


	public void OnReceiveProtocol(ProtocolService.ProtocolServiceBase service)
	{
		MonoSingleton<SceneManager>.instance.HideLoading();

		// The input is cleared whatever the server answered, ready for a new entry.
		if (number.Length > 0)
		{
			number = string.Empty;
			UpdateNumber();
		}
		
		object msg;
		if (service.responseObject.param.TryGetValue("msg", out msg))
		{
			messagePopup.Show(msg.ToString());
		}
	}


	public void OnCloseDialog()
	{
		// mainmenu is null if the start param was not a GameObject, and this line then throws.
		mainmenu.SetActive(true);
		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.Serial);
	}
}
