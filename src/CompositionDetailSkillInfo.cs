/*
 * Passes the skill master to the nested skill view and shows both rates as percentages, so 30
 * becomes "30%".
 */
using UnityEngine;

public class CompositionDetailSkillInfo : MonoBehaviour {
	public CompositionCharSkillInfo _skillinfo;
	public UILabel _gran_rate;
	public UILabel _coin_rate;

	public void Init(MasterData.Skill master, int gran_rate, int coin_rate)
	{
		_skillinfo.Init(master);
		_gran_rate.text = gran_rate + "%";
		_coin_rate.text = coin_rate + "%";
	}
}
