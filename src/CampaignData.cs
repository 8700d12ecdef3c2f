/// <summary>
/// A pending campaign gift: its campaign id and code, claimed once by CampaignPresent.
/// </summary>
public class CampaignData
{
	public string cid;
	public string code;
}
