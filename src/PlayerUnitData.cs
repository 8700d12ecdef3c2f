/// <summary>
/// A player as a guild profile shows them: name, level, and the icon, frame and title they wear.
/// </summary>
public class PlayerUnitData
{
	public string player_name = string.Empty;
	public int player_level;
	public int player_icon_no;
	public int frameId;
	public int player_title;
}
