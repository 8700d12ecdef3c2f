namespace Consts
{
	/// <summary>
	/// Holder of the Consts namespace that Commons/Common.cs imports; nothing in it is used yet.
	/// </summary>
	public static class Const
	{
	}
}
