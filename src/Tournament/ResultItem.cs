/*
 * Displays one day of tournament results. Write-only properties set the day label, the win and
 * loss counts, the total games and the tag colour, and two flags grey out parts of the row. Each
 * setter touches only its own widgets, so they can be set in any order.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Tournament
{
	public class ResultItem : MonoBehaviour
	{
		[SerializeField]
		private UISprite daySprite;
		[SerializeField]
		private UILabel dayLabel;
		[SerializeField]
		private UILabel winLabel;
		[SerializeField]
		private UILabel loseLabel;
		[SerializeField]
		private UILabel countLabel;
		[SerializeField]
		private List<UIWidget> widgets = new List<UIWidget>();

		public int day
		{
			set
			{
				dayLabel.text = Localization.Format("CMN_DAYS_FORMAT", value);
			}
		}

		public int win
		{
			set
			{
				winLabel.text = value.ToString();
			}
		}

		public int lose
		{
			set
			{
				loseLabel.text = value.ToString();
			}
		}

		public int count
		{
			set
			{
				countLabel.text = Localization.Format("TNMT_LOSE_TOTAL_GAME_FORMAT", value);
			}
		}

		public int type
		{
			set
			{
				// Type 1 picks the red tag, 2 the blue, and any other value the green.
				// MakePixelPerfect then resizes the sprite to the new image.
				switch (value)
				{
				case 1:
					daySprite.spriteName = "tournament_tag_data_red";
					break;
				case 2:
					daySprite.spriteName = "tournament_tag_data_blue";
					break;
				default:
					daySprite.spriteName = "tournament_tag_data_green";
					break;
				}
				daySprite.MakePixelPerfect();
			}
		}

		public bool active
		{
			set
			{
				// An inactive row greys the day tag and label and drops the gradient on both
				// counts.
				if (value)
				{
					daySprite.color = Color.white;
					dayLabel.color = Color.white;
					winLabel.applyGradient = true;
					loseLabel.applyGradient = true;
				}
				else
				{
					daySprite.color = Color.gray;
					dayLabel.color = Color.gray;
					winLabel.applyGradient = false;
					loseLabel.applyGradient = false;
				}
			}
		}

		public bool isEnable
		{
			set
			{
				// Tints every widget in the inspector list, white when enabled and grey otherwise.
				if (value)
				{
					foreach (UIWidget widget in widgets)
					{
						widget.color = Color.white;
					}
					return;
				}
				foreach (UIWidget widget2 in widgets)
				{
					widget2.color = Color.gray;
				}
			}
		}
	}
}
