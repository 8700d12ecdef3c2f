/*
 * Shows one event area's banner, end countdown, release countdown and lock mask, all measured
 * against the server time sent with the area. Init converts the Unix timestamps, loads the banner
 * images and calls SetLockStatus. UnlockUpdate takes fresh timestamps from the temporary unlock
 * response and recomputes the state. Each tap handler forwards to its listener only when the
 * area's lock flag fits.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EventQuestItem : MonoBehaviour {
	
	public delegate void OnTapEventQuestItem(EventQuestItem item);

	public OnTapEventQuestItem onTap;
	public OnTapEventQuestItem onTapUnlock;
	public OnTapEventQuestItem onUpLock;
	public OnTapEventQuestItem onDownLock;

	public EventQuestBannerPrefab banner;
	public UILabel endDateLabel;
	public GameObject endDateLabelBg;
	public UILabel releaseDateLabel;

	public GameObject lockMask;//window小さいので名前を短く
	public EventQuestBannerPrefab lockMaskImage;//オリジナル画像！
	public QuestAreaBonusPrefab areaBonus;//ボーナス適用中かどうか

	[HideInInspector]
	public QuestData.EventArea area;

	AssetBundleLoader loader;

	System.DateTime serverDate;
	System.DateTime endDate;
	System.DateTime releaseDate;

	//更新用データ
	bool isReleased = false;
	float timeElapsed = 0;

	public void Init(AssetBundleLoader loader, QuestData.EventArea _area)
	{
		if (loader != null) {
			this.loader = loader;
		}

		//date関係、使うかも知れないので
		this.area = _area;

		// A zero timestamp means the value is absent, so the matching DateTime keeps its default.
		if (area.serverdate != 0) {
			serverDate = UnixTime.FromUnixTime (area.serverdate);
		}

		if (area.enddate != 0) {
			endDate = UnixTime.FromUnixTime (area.enddate);
		} else {
			endDateLabel.text = string.Empty;
		}

		isReleased = area.releasedate != 0 ? true : false;
		if (isReleased) {
			releaseDate = UnixTime.FromUnixTime (area.releasedate);
		} 

		// This is only the first mask state. SetLockStatus below recomputes it from the dates.
		lockMask.SetActive (area.isLock || isReleased);
		endDateLabelBg.gameObject.SetActive (!isReleased && area.enddate != 0);
		areaBonus.Init (area.campaignData);

		// Cleared so that SetLockStatus compares the release date with server time instead of
		// skipping that branch.
		isReleased = false;
		timeElapsed = 100f;

		if (loader != null) {
			banner.Show (loader, area.chapterId, area.id);
			lockMaskImage.Show (loader, area.chapterId, area.id);
		}

		SetLockStatus ();
	}

	void SetLockStatus()
	{
		if (area.enddate != 0) {
			// An end date before server time means the area has ended, so it is masked and
			// labelled finished.
			if (endDate < serverDate) {
				lockMask.SetActive (true);
				endDateLabelBg.gameObject.SetActive(! lockMask.activeSelf );
				releaseDateLabel.text = Localization.Get ("EQUEST_FINISHED");
			} else {
				System.TimeSpan span = endDate - serverDate;

				// Only the largest nonzero unit is shown. For example, 1 h 30 m left gives Days 0
				// and Hours 1, so the hours format gets 1. Under a minute still shows 1.
				if (span.Days > 0) {
					endDateLabel.text = Localization.Format("CMN_REMAIN_DAYS_FORMAT", span.Days);
				} else if (span.Hours > 0) {
					endDateLabel.text = Localization.Format("CMN_REMAIN_HOURS_FORMAT", span.Hours);
				} else {
					endDateLabel.text = Localization.Format("CMN_REMAIN_MINUTES_FORMAT", span.Minutes > 0 ? span.Minutes : 1);
				}
			}
		}

		// Once released, the mask is lifted unless the area has ended or area.isLock forces it back on below.
		if (! isReleased && area.releasedate != 0 ) {
			// Release has arrived, so isReleased becomes true and this branch is skipped on later
			// recomputes.
			if (releaseDate <= serverDate) {
				lockMask.SetActive (area.enddate != 0 && endDate < serverDate);
				endDateLabelBg.gameObject.SetActive(! lockMask.activeSelf );
				isReleased = true;
				releaseDateLabel.text = (area.enddate != 0 && endDate < serverDate) ? Localization.Get ("EQUEST_FINISHED") : string.Empty;
			} else {
				System.TimeSpan span = releaseDate - serverDate;
				
				if (span.Days > 0) {
					releaseDateLabel.text = Localization.Format("EQUEST_OPEN_DAYS_FORMAT", span.Days);
				} else if (span.Hours > 0) {
					releaseDateLabel.text = Localization.Format("EQUEST_OPEN_HOURS_FORMAT", span.Hours);
				} else {
					releaseDateLabel.text = Localization.Format("EQUEST_OPEN_MINUTES_FORMAT", span.Minutes > 0 ? span.Minutes : 1);
				}
			}
		} else {
			releaseDateLabel.text = (area.enddate != 0 && endDate < serverDate) ? Localization.Get ("EQUEST_FINISHED") : string.Empty;
		}

		// The isLock flag overrides every mask decision above.
		if (area.isLock) {
			lockMask.SetActive (true);
		}

		// A masked item takes no taps on its own collider.
		GetComponent<BoxCollider> ().enabled = ! lockMask.activeSelf;
	}

	public void OnTap()
	{
		if (onTap != null) {
			onTap(this);
		}
	}

	public void OnTapLock()
	{
		// Unlock is offered only for areas not flagged isLock. Flagged areas show their lock
		// reasons while pressed, through OnDownLock and OnUpLock.
		if (!area.isLock && onTapUnlock != null) {
			onTapUnlock(this);
		}
	}

	public void OnDownLock()
	{
		if (area.isLock && onDownLock != null) {
			onDownLock(this);
		}
	}

	public void OnUpLock()
	{
		if (area.isLock && onUpLock != null) {
			onUpLock(this);
		}
	}

	public void UnlockUpdate(IDictionary<string, object> data)
	{
		object obj;
		// Only keys present in the response overwrite the area's values, and each is parsed with
		// long.Parse.
		if (data.TryGetValue ("serverdate", out obj)) {
			area.serverdate = long.Parse (obj.ToString ());
		}
		
		if (data.TryGetValue ("enddate", out obj)) {
			area.enddate = long.Parse (obj.ToString ());
		}
		
		if (data.TryGetValue ("releasedate", out obj)) {
			area.releasedate = long.Parse (obj.ToString ());
		}

		if (area.serverdate != 0) {
			serverDate = UnixTime.FromUnixTime (area.serverdate);
		}

		if (area.releasedate != 0) {
			releaseDate = UnixTime.FromUnixTime (area.releasedate);
		}

		if (area.enddate != 0) {
			endDate = UnixTime.FromUnixTime (area.enddate);
		}

		// isReleased keeps its value here, so an area already seen as released skips the release
		// branch.
		SetLockStatus ();
	}
}
