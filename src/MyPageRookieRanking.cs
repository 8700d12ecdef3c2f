/*
 * Shows the rookie ranking summary (days left, rank and points) and routes taps to the ranking,
 * help or colosseum screens. A non-empty lock_info both shows the button mask and turns the
 * colosseum tap into an alert carrying that text.
 */
using System.Collections.Generic;
using UnityEngine;

public class MyPageRookieRanking : MonoBehaviour
{
	[SerializeField]
	private UILabel remainDays;

	[SerializeField]
	private UILabel userRank;

	[SerializeField]
	private UILabel pointLabel;

	[SerializeField]
	private GameObject buttonMask;

	private bool _inited;

	/// <summary>
	/// Kept between Init calls, so a later Init without the key keeps an earlier lock message.
	/// </summary>
	private string lock_info = string.Empty;

	public bool inited => _inited;

	public void Init(IDictionary<string, object> data)
	{
		object value;
		if (data.TryGetValue("remain", out value))
		{
			remainDays.text = value.ToString();
		}
		if (data.TryGetValue("rank", out value))
		{
			int num = int.Parse(value.ToString());
			// Rank 0 means no participation. Any other rank, for example 5, is formatted through
			// the rank unit text.
			userRank.text = ((num == 0) ? Localization.Get("CMN_NOT_PARTICIPATION") : Localization.Format("CMN_RANK_UNIT_FORMAT", num));
		}
		if (data.TryGetValue("point", out value))
		{
			// Parsing before printing means a point value that is not an integer throws instead of
			// being shown.
			pointLabel.text = int.Parse(value.ToString()).ToString();
		}
		if (data.TryGetValue("lock_info", out value))
		{
			lock_info = value.ToString();
		}
		buttonMask.SetActive(!string.IsNullOrEmpty(lock_info));
		_inited = true;
	}

	public void OnClickRanking()
	{
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.RankingCommon, new Ranking.CommonRanking.Param(Ranking.AddSceneParam.ROOKIE_REALTIME));
	}

	public void OnClickHelp()
	{
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.Tips, new Tips.BootParam(Tips.CONTENT.ROOKIE_RANKING, null, false));
	}

	public void OnClickColosseum()
	{
		if (string.IsNullOrEmpty(lock_info))
		{
			MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.Colosseum, null);
			return;
		}
		// The alert scene reads its text from this static field, so it is set before AddScene.
		Alert.cautionDesc = lock_info;
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert, null);
	}
}
