using UnityEngine;

namespace MultiBattle
{
	/// <summary>
	/// Popup showing one message, such as a server's error text; it closes through Hide.
	/// </summary>
	public class MultiBattlePopupAlert : MultiBattlePopupBase
	{
		/// <summary>The popup list of MultiBattlePopup finds this popup by its type.</summary>
		public MultiBattlePopupAlert()
		{
			popupType = POPUPTYPE.ALERT;
		}

		[SerializeField] private UILabel	msgLabel;

		public class Param
		{
			public string	msg;

			public Param(string msg)
			{
				this.msg	= msg;
			}
		}

		//-----------------------------------------------------------------
		public override void Show(object param, UIPopup.Callback callback)
		{
			var bootParam = param as MultiBattlePopupAlert.Param;
			msgLabel.text = (bootParam != null) ? bootParam.msg : string.Empty;

			Show(callback);
		}
	}
}
