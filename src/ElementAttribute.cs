/// <summary>
/// Element attribute numbers of the master data's "attr".
/// </summary>
public static class ElementAttribute
{
	/// <summary>No element (attribute 0).</summary>
	public const int Non = 0;
}
