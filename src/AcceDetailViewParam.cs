using UnityEngine;

/// <summary>
/// Parameter tab of the accessory detail: level and stats of the accessory, or the master's stats
/// at its level cap for a master entry.
/// </summary>
public class AcceDetailViewParam : MonoBehaviour
{
	[SerializeField] UILabel levelLabel;
	[SerializeField] UILabel hpLabel;
	[SerializeField] UILabel atkLabel;
	[SerializeField] UILabel defLabel;
	[SerializeField] UILabel agiLabel;
	[SerializeField] UITable parameterTable;

	public void Init(AssetBundleLoader loader, AcceDetailData.Detail data)
	{
		if (data.isMaster) {
			MasterData.Equipment master = data.master;
			levelLabel.text = string.Format("{0}/{0}", data.maxlevel);
			hpLabel.text = (master != null ? master.hp : 0).ToString();
			atkLabel.text = (master != null ? master.atk : 0).ToString();
			defLabel.text = (master != null ? master.def : 0).ToString();
			agiLabel.text = (master != null ? master.agi : 0).ToString();
		}
		else {
			levelLabel.text = string.Format("{0}/{1}", data.level, data.maxlevel);
			hpLabel.text = data.hp.ToString();
			atkLabel.text = data.offense.ToString();
			defLabel.text = data.defense.ToString();
			agiLabel.text = data.agility.ToString();
		}
		parameterTable.Reposition();
	}
}
