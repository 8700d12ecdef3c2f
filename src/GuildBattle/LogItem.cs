/*
 * Shows one log entry's time and message. CalcHeight measures a string's rendered height by
 * putting it in the message label, reading the height, then clearing the label.
 */
using UnityEngine;

namespace GuildBattle
{
	public class LogItem : MonoBehaviour
	{
		public string time {
			set { this.timeLabel.text = value; }
		}
		
		public string text {
			set { this.msgLabel.text = value; }
		}
		
		[SerializeField]
		private UILabel timeLabel;
		
		[SerializeField]
		private UILabel msgLabel;
		
		public int CalcHeight(string s)
		{
			msgLabel.text = s;
			int height = msgLabel.height;
			msgLabel.text = null;
			return height;
		}
	}
}
