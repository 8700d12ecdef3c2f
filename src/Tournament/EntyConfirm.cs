using UnityEngine;

namespace Tournament
{
	public class EntyConfirm : TournamentPopup
	{
		[SerializeField]
		private UILabel message;

		/// <summary>
		/// An empty message keeps the label's existing text.
		/// </summary>
		public override void Show(TournamentData data, UIPopup.Callback callback)
		{
			if(!string.IsNullOrEmpty(data.confirmMessage))
			{
				message.text = data.confirmMessage;
			}

			base.Show(data, callback);
		}

		public void OnPressYes()
		{
			Close("yes");
		}
	}
}
