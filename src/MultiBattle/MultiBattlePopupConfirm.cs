using UnityEngine;

namespace MultiBattle
{
	/// <summary>
	/// Notice of the tickets the matching uses, from the held count to what remains; it closes by
	/// itself after the given seconds with "yes".
	/// </summary>
	public class MultiBattlePopupConfirm : MultiBattlePopupBase
	{
		/// <summary>The popup list of MultiBattlePopup finds this popup by its type.</summary>
		public MultiBattlePopupConfirm()
		{
			popupType = POPUPTYPE.CONFIRM;
		}

		[SerializeField] private UILabel	msgLabel;
		[SerializeField] private UILabel	fromLabel;
		[SerializeField] private UILabel	toLabel;

		public class Param
		{
			public int		totalTicket;
			public int		useTicket;
			public float	time;

			public Param(int total, int use, float time)
			{
				this.totalTicket	= total;
				this.useTicket		= use;
				this.time			= time;
			}
		}

		//-----------------------------------------------------------------
		public override void Show(object param, UIPopup.Callback callback)
		{
			onClose = callback;

			var bootParam = param as MultiBattlePopupConfirm.Param;
			if (bootParam == null) {
				Close(string.Empty);
				return;
			}

			fromLabel.text	= bootParam.totalTicket.ToString();
			toLabel.text	= (bootParam.totalTicket - bootParam.useTicket).ToString();
			msgLabel.text	= string.Format(Localization.Get("MULTI_BTL_TICKET_MSG_FORMAT"), bootParam.useTicket.ToString());

			Show(onClose);
			Invoke("OnTimeUp", bootParam.time);
		}

		private void OnTimeUp()
		{
			Close("yes");
		}

		public override void OnRemovePopup()
		{
			CancelInvoke("OnTimeUp");
		}
	}
}
