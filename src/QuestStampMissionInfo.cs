/*
 * Fills one stamp mission row. It builds the title from a localized format chosen by the stamp
 * type, then colors the title and sets the star and clear-mark sprites by the clear state.
 */
using UnityEngine;

public class QuestStampMissionInfo : MonoBehaviour
{
	[SerializeField]
	private UILabel titleLabel;

	[SerializeField]
	private UISprite clearMark;

	[SerializeField]
	private UISprite starMark;

	public void Init(QuestData.Stamp data, int clear_num = 0)
	{
		Color color = default(Color);
		titleLabel.text = StampMissionTitle(data, clear_num);
		if (data.clear)
		{
			// A cleared mission shows the clear mark with its Animation turned off.
			Animation markAnimation = clearMark.gameObject.GetComponent<Animation>();
			if (markAnimation != null)
			{
				markAnimation.enabled = false;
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

	/// <summary>
	/// Shows the clear mark without changing the title color or the star.
	/// </summary>
	public void SetMark()
	{
		clearMark.gameObject.SetActive(true);
	}

	/// <summary>
	/// The format key is the prefix plus the enum name of data.type. A rarity condition missing
	/// from RarityString leaves the title empty. An attribute with no localized name falls back to
	/// "????".
	/// </summary>
	private string StampMissionTitle(QuestData.Stamp data, int clear_num)
	{
		string title = string.Empty;
		string subject = "????";
		string format = Localization.Get("QSTAMP_TITLE_FMT_" + data.type);
		switch (data.type)
		{
		case QuestData.Stamp.TYPE.MONSTER:
			subject = data.name;
			title = string.Format(format, subject);
			break;
		case QuestData.Stamp.TYPE.ALLRARITY:
			if (MasterData.Character.RarityString.ContainsKey(data.cond))
			{
				subject = MasterData.Character.RarityString[data.cond];
				title = string.Format(format, subject);
			}
			break;
		case QuestData.Stamp.TYPE.ALLATTR:
		{
			string attrName = Localization.Get("ATTR" + data.cond);
			if (!string.IsNullOrEmpty(attrName))
			{
				subject = attrName;
			}
			title = string.Format(format, subject);
			break;
		}
		case QuestData.Stamp.TYPE.NUMCLEAR:
			// The progress count is capped at the target. With cond 3 and clear_num 5, both
			// arguments are 3.
			title = string.Format(format, data.cond, (clear_num > data.cond) ? data.cond : clear_num);
			break;
		default:
			title = string.Format(format, data.cond);
			break;
		}
		return title;
	}
}
