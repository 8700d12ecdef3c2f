using UnityEngine;

/// <summary>
/// The campaign mark on an area or quest (e.g. "EXP x2"), in the campaign's colour. No campaign
/// hides it.
/// </summary>
public class QuestAreaBonusPrefab : MonoBehaviour
{
	[SerializeField] private UILabel label;

	public void Init(QuestData.Campaign campaign)
	{
		if (campaign == null || campaign.type == QuestData.Campaign.TYPE.NONE)
		{
			gameObject.SetActive(false);
			return;
		}
		label.text = campaign.format;
		Color color;
		if (!string.IsNullOrEmpty(campaign.colorcode) && ColorUtility.TryParseHtmlString(campaign.colorcode, out color))
		{
			label.color = color;
		}
		gameObject.SetActive(true);
	}
}
