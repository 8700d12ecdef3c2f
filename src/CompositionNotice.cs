/*
 * Shows the value with a plus sign in the label, then activates the object.
 */
using UnityEngine;

public class CompositionNotice : MonoBehaviour
{
	public void Show(int value)
	{
		this.valueLabel.text = "+" + value.ToString();
		base.gameObject.SetActive(true);
	}

	[SerializeField]
	private UILabel valueLabel;
}
