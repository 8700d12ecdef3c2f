/*
 * One quest row that activates itself and shows the quest name.
 */
using UnityEngine;

public class ShareEventEnemyDetailQuestItem : MonoBehaviour
{
	[SerializeField]
	private UILabel label;
	
	public void Init(string name)
	{
		this.gameObject.SetActive(true);
		label.text = name;
	}
}
