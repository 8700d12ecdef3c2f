using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fills a fixed set of rate rows from drop-rate data; rows beyond the data are blanked rather than
/// hidden.
/// </summary>
public class GachaRateItem : MonoBehaviour
{
	[Serializable]
	public class Rate
	{
		public UILabel label;

		public UISprite upMark;
	}

	[SerializeField]
	private UILabel textLabel;

	[SerializeField]
	private List<Rate> rates = new List<Rate>();

	private static Color normalColor = new Color32(69, 37, 16, 255);

	private static Color upColor = new Color32(235, 0, 0, 255);

	public void SetText(string txt)
	{
		textLabel.text = txt;
	}

	public void SetRatingTable(List<GachaData.RateData> data)
	{
		for (int i = 0; i < rates.Count; i++)
		{
			Rate rate = rates[i];
			bool isUp = false;
			// Extra rows get empty text, and since isUp stays false they also revert to the normal
			// colour with no up mark.
			if (i < data.Count)
			{
				rate.label.text = data[i].rate;
				isUp = data[i].up;
			}
			else
			{
				rate.label.text = string.Empty;
			}
			rate.label.color = ((!isUp) ? normalColor : upColor);
			rate.upMark.gameObject.SetActive(isUp);
		}
	}
}
