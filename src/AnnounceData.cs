/// <summary>
/// Announcement link data. A gacha's announce block carries its type ("type") beside the notice id
/// and url; no screen branches on it, so no type values are named.
/// </summary>
public class AnnounceData
{
	public enum TYPE
	{
	}
}
