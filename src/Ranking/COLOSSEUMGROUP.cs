namespace Ranking
{
	/// <summary>
	/// Colosseum tower groups by group id, from F (101) up to S (107).
	/// </summary>
	public enum COLOSSEUMGROUP
	{
		F = 101,
		E,
		D,
		C,
		B,
		A,
		S,
	}
}
