/*
 * Rebuilds a grid of star sprites, one per result, replacing any stars left from an earlier call.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Tournament
{
	[RequireComponent(typeof(UIGrid))]
	public class ResultStar : MonoBehaviour
	{
		public enum TYPE
		{
			NONE,
			LOSE,
			WIN,
			EXCELENT,
			ENTRY
		}

		[SerializeField]
		private GameObject starPrefab;
		[SerializeField]
		private int depth;
		private UIGrid grid;

		/// <summary>
		/// Set relies on this cached grid, so it must not run before Awake.
		/// </summary>
		private void Awake()
		{
			grid = GetComponent<UIGrid>();
		}

		public void Set(List<TYPE> stars)
		{
			NGUITools.DestroyChildren(grid.transform);
			for (int i = 0; i < stars.Count; i++)
			{
				GameObject gameObject = NGUITools.AddChild(grid.gameObject, starPrefab);
				UISprite component = gameObject.GetComponent<UISprite>();
				// WIN and EXCELENT share the win star. NONE, ENTRY and any other value use the
				// empty star.
				switch (stars[i])
				{
				default:
					component.spriteName = "tournament_icon_star_none";
					break;
				case TYPE.LOSE:
					component.spriteName = "tournament_icon_star_lose";
					break;
				case TYPE.WIN:
				case TYPE.EXCELENT:
					component.spriteName = "tournament_icon_star_win";
					break;
				}
				// Every star gets the inspector depth, so all of them draw at the same layer.
				component.depth = depth;
			}
			grid.Reposition();
		}
	}
}
