/*
 * Error popup that shows a given message; the Show without a message is an obsolete error, so
 * callers must use the overload that takes the text.
 */
using UnityEngine;

namespace Tournament
{
	public class Error : TournamentPopup
	{
		[SerializeField]
		private UILabel msgLabel;

		[System.Obsolete("cannot use this function.", true)]
		public override void Show(TournamentData data, UIPopup.Callback callback)
		{
		}

		public virtual void Show(string msg, TournamentData data, UIPopup.Callback callback)
		{
			msgLabel.text = msg;
			base.Show(data, callback);
		}
	}
}
