using UnityEngine;

/// <summary>
/// Popup shown on the result screen when a skill set was left unfinished: it shows the character
/// whose skills are still to be set, and closing it goes on to the skill choice.
/// </summary>
public class CompositionContinueConfirm : MonoBehaviour
{
	public delegate void OnClosePopup();

	[SerializeField]
	private CharacterIconBase charIcon;
	[SerializeField]
	private UILabel nameLabel;

	private OnClosePopup onClose;

	public void Show(CompositionData.Char chara, CharacterIconAsset asset, OnClosePopup callback)
	{
		onClose = callback;
		charIcon.Init(chara, asset);
		MasterData.Character master = chara != null ? MonoSingleton<DataManager>.instance.GetCharacter(chara.mid) : null;
		nameLabel.text = master != null ? master.name : string.Empty;
		gameObject.SetActive(true);
	}

	public void OnClickOK()
	{
		gameObject.SetActive(false);
		if (onClose != null)
		{
			onClose();
		}
	}
}
