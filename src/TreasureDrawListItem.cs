/*
 * Fills a fixed set of ticket slots from a ticket list: slot i shows ticket i's number, slots
 * beyond the list are hidden, and tickets past the slot count are not shown.
 */
using UnityEngine;
using System.Collections.Generic;

public class TreasureDrawListItem : MonoBehaviour
{
	[System.Serializable]
	public class TicketUI
	{
		public GameObject obj;
		public UILabel label;
	}
	[SerializeField] private List<TicketUI> ticketUI = new List<TicketUI>();

	public void Init(List<TreasureDrawData.Ticket> tickets)
	{
		for (var i = 0; i < ticketUI.Count; ++i)
		{
			var ui = ticketUI[i];
			if (i < tickets.Count)
			{
				ui.obj.SetActive(true);
				ui.label.text = tickets[i].number;
			}
			else
			{
				ui.obj.SetActive(false);
			}
		}
	}
}
