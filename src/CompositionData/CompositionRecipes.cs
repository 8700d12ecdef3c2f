namespace CompositionData
{
	/// <summary>
	/// Fusion recipes. The fusion screens only name CompositionRecipes.Recipe in a using alias; nothing
	/// reads a member of it.
	/// </summary>
	public class CompositionRecipes
	{
		public class Recipe
		{
		}
	}
}
