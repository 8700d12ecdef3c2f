using UnityEngine;

/// <summary>
/// The guild menu, opened in place of the home top: it leads to the applicants and to disbanding
/// the guild.
/// </summary>
public class GuildHomeMenu : MonoBehaviour
{
	[SerializeField]
	private GuildHomeBreakup breakup;

	/// <summary>
	/// The home's member list, which shows the applicants as its type 1.
	/// </summary>
	[SerializeField]
	private GuildHomeMemberList memberList;

	private BonusData.Loaders loaders;

	private GuildData.GuildHomeData homeData;

	public void ShowAndInit(BonusData.Loaders loaders, GuildData.GuildHomeData homeData)
	{
		this.loaders = loaders;
		this.homeData = homeData;
		gameObject.SetActive(true);
	}

	public void OnClickBreakup()
	{
		breakup.Show();
	}

	/// <summary>
	/// Asks guild/member/ for the applicants (type 1; the home asks type 0 for the members) and lists
	/// them; a tap on one opens the approval popup.
	/// </summary>
	public void OnClickApplicant()
	{
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "guild/member/";
		service.request.param.Add("type", 1);
		service.onRecieveResponse += delegate(ProtocolService.ProtocolServiceBase response)
		{
			loaders.loader.Clear();
			homeData.SetGuildMemberInfo(loaders, response.responseObject.param);
			EventDelegate.Set(loaders.loader.onLoad, delegate
			{
				gameObject.SetActive(false);
				memberList.Init(loaders, homeData, 1);
			});
			loaders.loader.Load(true);
		};
		ProtocolManager.Request(service);
	}
}
