/*
 * Shows the owned ticket count and turns the label's gradient on at 99999 or more.
 */
using UnityEngine;

public class ColosseumTicketInfo : MonoBehaviour
{
	/// <summary>
	/// 所持数
	/// </summary>
	public UILabel _ticket_count;
	
	public void Init(int count)
	{
		_ticket_count.text = count.ToString();
		_ticket_count.applyGradient = (count >= 99999) ? true : false;
	}
}
