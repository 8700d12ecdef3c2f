using UnityEngine;

namespace Ranking
{
	/// <summary>
	/// How a ranking category is drawn: its title sprite ("ranking_text_"), ribbon sprite
	/// ("ranking_title_ribbon_") and the gradient colour of its labels.
	/// </summary>
	public class CategoryInfo
	{
		public string titleName;
		public string flagName;
		public Color bottomColor;

		public CategoryInfo(string titleName, string flagName, Color bottomColor)
		{
			this.titleName = titleName;
			this.flagName = flagName;
			this.bottomColor = bottomColor;
		}
	}
}
