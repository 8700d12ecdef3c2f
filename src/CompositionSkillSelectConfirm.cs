using UnityEngine;

/// <summary>
/// Asks whether the chosen abilities and skills are final; the answer goes to onConfirm (true for
/// "yes").
/// </summary>
public class CompositionSkillSelectConfirm : MonoBehaviour
{
	public delegate void OnConfirmCallback(bool ok);

	public OnConfirmCallback onConfirm;

	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// The buttons are told apart by name: "yes" confirms, any other cancels.
	/// </summary>
	public void OnPressButton(GameObject go)
	{
		if (onConfirm != null)
		{
			onConfirm("yes" == go.name);
		}
	}
}
