/*
 * Displays the result of a reached-floor special quest: the area name, the number of surviving
 * characters, total turns and event rank, each formatted from a localization key. AddAssets keeps
 * the loaders and data, OnLoadAssets fills the labels, Show makes the view visible, and Done
 * reports through onFinished.
 */
using UnityEngine;

/// <summary>
/// 到達階層クエストリザルトビュー
/// </summary>
public class QuestResultSpecialLastView : MonoBehaviour
{
	public delegate void OnFinishedCallback();
	public OnFinishedCallback onFinished;

	[SerializeField] private UILabel reachedAreaName;
	[SerializeField] private UILabel numOfAliveCharacter;
	[SerializeField] private UILabel numOfBattleTurn;
	[SerializeField] private UILabel eventRank;

	private QuestData.Loaders loaders;
	private QuestData.SpecialData.Rank data;

	public void AddAssets(QuestData.Loaders loaders, QuestData.SpecialData.Rank data)
	{
		// Null data is ignored, keeping any values stored earlier.
		if (data == null) return;
		this.loaders = loaders;
		this.data = data;
	}

	/// <summary>
	/// Fills the labels from the data passed in, not from the copy kept by AddAssets.
	/// </summary>
	public void OnLoadAssets(QuestData.Loaders loaders, QuestData.SpecialData.Rank data)
	{
		if (data == null) return;
		reachedAreaName.text = data.areaName;
		numOfAliveCharacter.text = Localization.Format ("QST_RESULT_CHARA_FORMAT", data.aliveNum);
		numOfBattleTurn.text = Localization.Format ("QST_RESULT_TOTAL_TURN_FORMAT", data.turnNum);
		eventRank.text = Localization.Format ("QST_RESULT_EVENT_RANK_FORMAT", data.rank);
		// The rank label is hidden when the rank is zero or below.
		eventRank.gameObject.SetActive (data.rank > 0);
	}

	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void OnClickDone()
	{
		if (onFinished != null) onFinished();
	}
}
