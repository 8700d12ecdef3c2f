/*
 * Popup base that records the tournament data before delegating display to UIPopup.
 */
using UnityEngine;

namespace Tournament
{
	public class TournamentPopup : UIPopup
	{
		protected TournamentData		tdata;

		/// <summary>
		/// The error flag makes any call to the data-less Show fail to compile.
		/// </summary>
		[System.Obsolete("cannot use this function.", true)]
		public override void Show(Callback callback)
		{
		}

		public virtual void Show(TournamentData data, Callback callback)
		{
			tdata				= data;
			base.Show(callback);
		}
	}
}
