/// <summary>
/// Fixed texts of the profile parts.
/// </summary>
public static class TextConst
{
	// プロフィールのレベル表記（{0}: レベル）
	public const string プロフ_レベル = "Lv.{0}";
}
