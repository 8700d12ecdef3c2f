/*
 * One row of the record popup, setting its title and value labels together.
 */
using UnityEngine;

public class ColosseumShinouRecordItem : MonoBehaviour
{
	[SerializeField]
	private UILabel titleLabel;
	
	[SerializeField]
	private UILabel textLabel;

	public void SetItem(string title, string text)
	{
		titleLabel.text = title;
		textLabel.text = text;
	}
}
