using UnityEngine;

/// <summary>
/// The guild menu, opened in place of the home top: it leads to disbanding the guild.
/// </summary>
public class GuildHomeMenu : MonoBehaviour
{
	[SerializeField]
	private GuildHomeBreakup breakup;

	public void ShowAndInit(BonusData.Loaders loaders, GuildData.GuildHomeData homeData)
	{
		gameObject.SetActive(true);
	}

	public void OnClickBreakup()
	{
		breakup.Show();
	}
}
