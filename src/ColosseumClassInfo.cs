using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's tower class on the colosseum top: tower and group, the class reached in it, wins
/// and the points toward the next class.
/// </summary>
public class ColosseumClassInfo : MonoBehaviour
{
	[SerializeField]
	private UISprite towerSprite;

	[SerializeField]
	private UILabel groupLabel;

	[SerializeField]
	private UILabel classLabel;

	[SerializeField]
	private UILabel winLabel;

	[SerializeField]
	private UILabel pointLabel;

	/// <summary>
	/// One floor per class of a group (5); the floors up to the current class are lit.
	/// </summary>
	[SerializeField]
	private List<UISprite> floors = new List<UISprite>();

	public void Init(ColosseumData.MyData data)
	{
		towerSprite.spriteName = ColosseumData.TowerNamePlate.SpriteName(data.group_name);
		groupLabel.text = Localization.Format("CMN_GROUP_NO_FORMAT", data.group_name);
		classLabel.text = data.class_name;
		winLabel.text = Localization.Format("CLSM_VICTORY_FORMAT", data.win);
		pointLabel.text = string.Format("{0}/{1}", data.now_pt, data.need_pt);
		// Class ids run 1 to 5 within a group, e.g. class 8 is the third floor.
		int current = (data.class_id - 1) % 5;
		for (int i = 0; i < floors.Count; i++)
		{
			floors[i].gameObject.SetActive(i <= current);
		}
	}
}
