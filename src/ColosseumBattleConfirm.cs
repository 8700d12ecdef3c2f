using UnityEngine;

/// <summary>
/// Asks before a colosseum battle starts: shows the tickets (and energy) held and the server's
/// message; its yes button closes it with "yes".
/// </summary>
public class ColosseumBattleConfirm : UIPopup
{
	[SerializeField]
	private UILabel ticketLabel;

	[SerializeField]
	private GameObject energyPanel;

	[SerializeField]
	private UILabel energyLabel;

	[SerializeField]
	private UILabel messageLabel;

	/// <summary>
	/// How many tickets the battle uses.
	/// </summary>
	[HideInInspector]
	public int useTotal = 1;

	/// <summary>
	/// Ticket-paid battle. An empty message keeps the label's text.
	/// </summary>
	public void Show(bool multi, int useTotal, int ticket, string message, Callback callback)
	{
		energyPanel.SetActive(false);
		Open(multi, useTotal, ticket, message, callback);
	}

	/// <summary>
	/// Energy-paid battle: the energy held is shown beside the tickets.
	/// </summary>
	public void Show(bool multi, int useTotal, int energy, int ticket, string message, Callback callback)
	{
		energyPanel.SetActive(true);
		energyLabel.text = string.Format("{0}/100", energy);
		Open(multi, useTotal, ticket, message, callback);
	}

	private void Open(bool multi, int useTotal, int ticket, string message, Callback callback)
	{
		this.useTotal = useTotal;
		ticketLabel.text = ticket.ToString();
		if (!string.IsNullOrEmpty(message))
		{
			messageLabel.text = message;
		}
		base.Show(callback);
	}

	public void OnPressYes()
	{
		Close("yes");
	}
}
