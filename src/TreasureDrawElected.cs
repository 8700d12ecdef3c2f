/*
 * Shows one winner with character icon, titles, name and ticket number, and passes a click on the
 * icon to onClick along with the stored winner. Long tap on the icon is turned off.
 */
using UnityEngine;

public class TreasureDrawElected : MonoBehaviour
{
	public delegate void OnClickCallback(TreasureDrawData.ElectedUser user);
	public OnClickCallback onClick;

	[SerializeField] CharacterIconBase charIcon;
	[SerializeField] private Commons.UserTitlePrefab titlePrefab;
	[SerializeField] private UILabel nameLabel;
	[SerializeField] private UILabel numberLabel;

	private TreasureDrawData.ElectedUser userData;

	public void Init(CharacterIconAsset iconAsset, TreasureDrawData.ElectedUser data)
	{
		userData = data;
		charIcon.Init(data, iconAsset);
		charIcon.onClickCallback = OnClickCharacter;
		charIcon.DisableLongTap(true);
		titlePrefab.Init(data.title1, data.title2);
		nameLabel.text = data.name;
		numberLabel.text = data.number;
	}

	private void OnClickCharacter(CharacterIconBase icon)
	{
		if (onClick != null)
		{
			onClick(userData);
		}
	}
}
