/*
 * Fills and opens the per-feature maintenance popup, showing the description under a start-end
 * period when the map gives times, and otherwise in noTimeLabel alone.
 */
using UnityEngine;
using System.Collections.Generic;

///////////////////////////////////////////
//機能単位のメンテナンス表示
///////////////////////////////////////////
public class SingleMaintenauncePopup : MonoBehaviour
{
	[SerializeField]
	private UILabel titleLabel;
	[SerializeField]
	private UILabel timeLabel;
	[SerializeField]
	private UILabel descLabel;
	[SerializeField]
	private UILabel noTimeLabel;

	/// <summary>
	/// Reads the maintenance map the way Alert reads the server's maintenance header.
	/// </summary>
	public void Show(IDictionary<string, object> mainte)
	{
		object obj;
		string desc = string.Empty;
		if (mainte != null)
		{
			if (mainte.TryGetValue("mainte_title", out obj))
			{
				// Without mainte_title the label keeps whatever text it already had.
				titleLabel.text = obj.ToString();
			}
			if (mainte.TryGetValue("mainte_desc", out obj))
			{
				desc = obj.ToString();
			}
		}

		// Times show only when the flag exists and parses to 0; a null map or any other flag value
		// takes the else branch.
		if (mainte != null && mainte.TryGetValue("mainte_notime_flg", out obj) && int.Parse(obj.ToString()) == 0)
		{
			string startTime = string.Empty, endTime = string.Empty;
			if (mainte.TryGetValue("mainte_start", out obj))
			{
				// Each time is an object array whose first five numbers are year, month, day, hour
				// and minute, padded to four and two digits.
				startTime = string.Format("{0:0000}/{1:00}/{2:00} {3:00}:{4:00}", (object[])obj);
			}
			if (mainte.TryGetValue("mainte_end", out obj))
			{
				endTime = string.Format("{0:0000}/{1:00}/{2:00} {3:00}:{4:00}", (object[])obj);
			}
			timeLabel.text = Localization.Format("CMN_PERIOD_FORMAT", startTime, endTime);
			descLabel.text = desc;
			timeLabel.gameObject.SetActive(true);
			noTimeLabel.gameObject.SetActive(false);
		}
		else
		{
			noTimeLabel.text = desc;
			timeLabel.gameObject.SetActive(false);
			noTimeLabel.gameObject.SetActive(true);
		}

		gameObject.SetActive(true);
	}
}
