/// <summary>
/// Kinds of local notification; the value is the config entry's "type" and the notification id.
/// </summary>
public enum PUSHTYPE
{
	NOTICE = 1,
}
