namespace Boostrap
{
	/// <summary>
	/// Where a banner tap leads ("type" of a banner), kept as the number the server sends; no
	/// screen here names a value.
	/// </summary>
	public enum TRANSITIONID
	{
	}
}
