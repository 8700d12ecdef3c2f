using UnityEngine;

/// <summary>
/// Profile tab of the accessory detail: its name and byword from the master.
/// </summary>
public class AcceDetailViewProf : MonoBehaviour
{
	[SerializeField] UILabel nameLabel;
	[SerializeField] UILabel bywordLabel;

	public void Init(AssetBundleLoader loader, AcceDetailData.Detail data)
	{
		if (data.master != null) {
			nameLabel.text = data.master.name;
			bywordLabel.text = data.master.byword;
		}
		else {
			nameLabel.text = string.Empty;
			bywordLabel.text = string.Empty;
		}
	}
}
