/*
 * Shows one event banner: Init loads its image through the given loader and writes the remaining
 * time, and a click reports the banner's evid through onSelectEvent.
 */
using System;
using UnityEngine;
using ShopData;

///////////////////////////////////////////
//イベントショップバナー
///////////////////////////////////////////
public class ShopEventBannerPrefab : MonoBehaviour
{
	public delegate void OnSelectEvent(int evid);
    public OnSelectEvent onSelectEvent;

	//バナー
	[SerializeField]
	UITexture texture;

	//残り期間表示
	[SerializeField]
	UILabel endTimeLabel;

	//終了日時
	DateTime endDate;

	//データ
	ImageLoader loader;
	ShopEventData.EventBanner data;

	public void Init( ImageLoader loader , ShopEventData.EventBanner data )
	{
		this.loader = loader;
		this.data = data;

		// A null loader skips the image but the time label is still set; an endtime of 0 leaves
		// the label untouched.
		if( loader != null )
		{
			loader.LoadTexture( texture , data.url , true);
		}

		//終了日時セット
		if (data.endtime != 0)
		{
			//終了日時
			this.endDate = UnixTime.FromUnixTime(data.endtime);
			DateTime now = DateTime.Now;
            if (this.endDate < now)
            {
                this.endTimeLabel.text = Localization.Get("CMN_FINISHED");
            }
            else
            {
                var span = this.endDate - now;
                // Whole days show when at least one remains, else whole hours, else minutes with a
                // floor of 1: 1 day 5 hours shows 1 day, 40 seconds shows 1 minute.
                if (span.Days > 0)
                {
                    this.endTimeLabel.text = Localization.Format("CMN_REMAIN_DAYS_FORMAT", span.Days);
                }
                else if (span.Hours > 0)
                {
                    this.endTimeLabel.text = Localization.Format("CMN_REMAIN_HOURS_FORMAT", span.Hours);
                }
                else
                {
                    this.endTimeLabel.text = Localization.Format("CMN_REMAIN_MINUTES_FORMAT", span.Minutes > 0 ? span.Minutes : 1);
                }
            }
		}
	}

	public void OnClickEventBanner()
	{
        // Nothing happens without a subscriber; ShopEvent sets it to open the trade list for this
        // evid.
        if ( onSelectEvent != null ){
            onSelectEvent( this.data.evid);
        }
	}
}
