/*
 * Shows the current area's title, its schedule period and a schedule image. AddAsset must run
 * before Show, because it stores the loader and queues the image bundle that Show reads from.
 */
using UnityEngine;

namespace Tournament
{
	public class Schedule : TournamentPopup
	{
		[SerializeField]
		private UILabel titleLabel;
		[SerializeField]
		private UILabel dateLabel;
		[SerializeField]
		private UITexture scheduleTexture;
		private AssetBundleLoader loader;

		internal void AddAsset(AssetBundleLoader loader)
		{
			this.loader = loader;
			loader.Add("common/notice/tournament_schedule");
		}

		public override void Show(TournamentData data, UIPopup.Callback callback)
		{
			titleLabel.text = data.my_status.area.GetTitle();
			dateLabel.text = Localization.Format("CMN_PERIOD_FORMAT", data.schedule.start, data.schedule.end);
			// The texture is fetched only while none is set, so it is loaded once and kept across
			// Show calls.
			if (scheduleTexture != null && scheduleTexture.mainTexture == null)
			{
				scheduleTexture.mainTexture = loader.LoadObject("common/notice/tournament_schedule", "tournament_schedule.png") as Texture2D;
				scheduleTexture.MakePixelPerfect();
			}
			base.Show(data, callback);
		}
	}
}
