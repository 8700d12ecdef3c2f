using UnityEngine;

namespace FreeBattle
{
	/// <summary>
	/// Message popup of the free battle screens: shows one text and reports its close to the
	/// callback, if any.
	/// </summary>
	public class ErrorPopup : UIPopup
	{
		[SerializeField]
		private UILabel messageLabel;

		public void Show(string message, Callback callback = null)
		{
			messageLabel.text = message;
			base.Show(callback);
		}
	}
}
