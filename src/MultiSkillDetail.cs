using UnityEngine;

/// <summary>
/// A multi battle skill's detail (SceneId.MultiSkillDetail), opened from a reward icon with the
/// skill's master id: its name and info from the master, as the multi battle shows them.
/// </summary>
public class MultiSkillDetail : MonoBehaviour
{
	[SerializeField]
	private UILabel nameLabel;
	[SerializeField]
	private UILabel infoLabel;

	public void OnStartScene(object param)
	{
		MasterData.MultiSkill master = MonoSingleton<DataManager>.instance.GetMultiMaster((long)param);
		this.nameLabel.text = master.name;
		this.infoLabel.text = master.info;
	}

	public void OnClickClose()
	{
		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.MultiSkillDetail);
	}
}
