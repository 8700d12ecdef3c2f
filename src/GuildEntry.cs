using UnityEngine;

/// <summary>
/// The guild entry screen (for a player without a guild). Its popups load through the shared
/// loader and build their rows from guildPrefab; the scout count badge shows how many guilds have
/// scouted the player.
/// </summary>
public class GuildEntry : MonoBehaviour
{
	public AssetBundleLoader loader;

	/// <summary>
	/// Row prefab of the guild lists (a GuildSearchList with a LongTap).
	/// </summary>
	public GameObject guildPrefab;

	[SerializeField]
	private GameObject popup;

	[SerializeField]
	private NoticeNumPrefab scoutNum;

	public BonusData.Loaders loaders;

	private void Awake()
	{
		loaders = new BonusData.Loaders(loader);
	}

	public void ClosePopup()
	{
		popup.SetActive(false);
	}

	public void UpdateScoutCount(int count)
	{
		scoutNum.Init(count);
	}
}
