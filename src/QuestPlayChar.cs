using UnityEngine;

/// <summary>
/// One member of the party on the quest field: its icon and the HP it has left. An empty slot
/// has no icon data.
/// </summary>
public class QuestPlayChar : MonoBehaviour
{
	public CharacterIcon icon;
	[SerializeField] private UISlider hpBar;

	private int maxHp;

	public void Init(CharacterIconAsset asset, QuestData.CharBase data)
	{
		icon.Init(data, asset);
		maxHp = data != null ? data.hp : 0;
		hpBar.value = maxHp > 0 ? 1f : 0f;
	}

	/// <summary>
	/// HP left after a battle, e.g. 300 of 1200 fills a quarter of the bar.
	/// </summary>
	public void UpdateHp(int hp)
	{
		hpBar.value = maxHp > 0 ? Mathf.Clamp01((float)hp / maxHp) : 0f;
	}
}
