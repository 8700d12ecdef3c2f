namespace MultiBattle
{
	/// <summary>
	/// Result code of the multi battle replies ("rcode"). The panels check a good reply as OK or
	/// as SUCCESS; both are 0. REJECT keeps the player in the room, anything else leaves it.
	/// </summary>
	public enum RCODE
	{
		SUCCESS = 0,
		OK = SUCCESS,
		REJECT = 1,
		MAINTENANCE = 2,
	}
}
