using UnityEngine;

public class QuestStampMissionInfo : MonoBehaviour
{
	[SerializeField]
	private UILabel titleLabel;

	[SerializeField]
	private UISprite clearMark;

	[SerializeField]
	private UISprite starMark;

	/// <summary>
	/// Fills one mission line; clear_num is the current count for NUMCLEAR missions.
	/// </summary>
	public void Init(QuestData.Stamp data, int clear_num = 0)
	{
		Color color = default(Color);
		titleLabel.text = StampMissionTitle(data, clear_num);
		if (data.clear)
		{
			// For a cleared mission the mark's animation is turned off so it appears as already
			// set.
			Animation component = clearMark.gameObject.GetComponent<Animation>();
			if (component != null)
			{
				component.enabled = false;
			}
			if (ColorUtility.TryParseHtmlString("#0091A6", out color))
			{
				titleLabel.color = color;
			}
			clearMark.gameObject.SetActive(true);
			starMark.spriteName = "quest_star_icon_on";
		}
		else
		{
			if (ColorUtility.TryParseHtmlString("#45312C", out color))
			{
				titleLabel.color = color;
			}
			clearMark.gameObject.SetActive(false);
			starMark.spriteName = "quest_star_icon_off";
		}
	}

	public void SetMark()
	{
		clearMark.gameObject.SetActive(true);
	}

	private string StampMissionTitle(QuestData.Stamp data, int clear_num)
	{
		string empty = string.Empty;
		// Used when a rarity or attribute name is missing; an unknown rarity leaves the title
		// empty.
		string text = "????";
		string text2 = Localization.Get("QSTAMP_TITLE_FMT_" + data.type);
		switch (data.type)
		{
		case QuestData.Stamp.TYPE.MONSTER:
			text = data.name;
			empty = string.Format(text2, text);
			break;
		case QuestData.Stamp.TYPE.ALLRARITY:
			if (MasterData.Character.RarityString.ContainsKey(data.cond))
			{
				text = MasterData.Character.RarityString[data.cond];
				empty = string.Format(text2, text);
			}
			break;
		case QuestData.Stamp.TYPE.ALLATTR:
		{
			string text3 = Localization.Get("ATTR" + data.cond);
			if (!string.IsNullOrEmpty(text3))
			{
				text = text3;
			}
			empty = string.Format(text2, text);
			break;
		}
		case QuestData.Stamp.TYPE.NUMCLEAR:
			// The progress count is capped at the target, e.g. 7 clears of a 5-clear mission reads
			// as 5.
			empty = string.Format(text2, data.cond, (clear_num > data.cond) ? data.cond : clear_num);
			break;
		default:
			empty = string.Format(text2, data.cond);
			break;
		}
		return empty;
	}
}
