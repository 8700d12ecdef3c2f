/*
 * Shows a ticket confirmation popup. It displays the ticket count before and after use. It picks
 * create wording and buttons when the remaining count is at or above zero, and confirm wording and
 * buttons with the shortfall when it is below zero.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MultiBattle
{
	public class MultiBattlePopupTicket : MultiBattlePopupBase
	{
		[SerializeField] private UILabel		titleLabel;
		[SerializeField] private UILabel		msgLabel;
		[SerializeField] private UILabel		fromLabel;
		[SerializeField] private UILabel		toLabel;
		[SerializeField] private UIGrid			grid;

		public class Param
		{
			public int		totalTicket;
			public int		useTicket;

			public Param(int total, int use)
			{
				this.totalTicket	= total;
				this.useTicket		= use;
			}
		}

		private		MultiBattlePopupTicket.Param		bootParam = null;
		[SerializeField] private List<GameObject>		createButtons = new List<GameObject>();
		[SerializeField] private List<GameObject>		confirmButtons = new List<GameObject>();

		//-----------------------------------------------------------------
		public override void Show(object param, UIPopup.Callback callback)
		{
			onClose = callback;

			bootParam = param as MultiBattlePopupTicket.Param;
			if (bootParam == null) {
				// A parameter of the wrong type closes the popup with an empty string.
				Close(string.Empty);
				return;
			}

			gameObject.SetActive(true);

			int		fromTicket	= bootParam.totalTicket;
			// For total 5 and use 5 the result is 0, so the create branch runs. For total 3 and
			// use 5 it is -2, so the confirm branch runs, reports 2 missing and colors the label
			// red.
			int		toTicket	= bootParam.totalTicket - bootParam.useTicket;
			fromLabel.text	= fromTicket.ToString();
			toLabel.text	= toTicket.ToString();

			if (toTicket >= 0) {
				titleLabel.text	= Localization.Get("MULTI_BTL_TICKET_TITLE_CREATE");
				msgLabel.text	= string.Format(Localization.Get("MULTI_BTL_TICKET_MSG_FORMAT"), bootParam.useTicket.ToString());
				toLabel.color	= Color.yellow;

				foreach (var button in createButtons) {
					button.SetActive(true);
				}
				foreach (var button in confirmButtons) {
					button.SetActive(false);
				}
			}
			else {
				titleLabel.text	= Localization.Get("MULTI_BTL_TICKET_TITLE_CONFIRM");
				msgLabel.text	= string.Format(Localization.Get("MULTI_BTL_TICKET_NOTICKET_FORMAT"), (-toTicket).ToString());
				toLabel.color	= Color.red;

				foreach (var button in createButtons) {
					button.SetActive(false);
				}
				foreach (var button in confirmButtons) {
					button.SetActive(true);
				}
			}
			// The grid is repositioned after the buttons are toggled, so the layout reflects the
			// new button set.
			grid.Reposition();

			Show(onClose);
		}
	}
}
