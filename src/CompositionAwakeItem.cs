/*
 * Row of the awakening list: text reads and writes its label, and enableLine shows or hides its
 * separator sprite.
 */
using UnityEngine;

public class CompositionAwakeItem : MonoBehaviour
{
	[SerializeField]
	private UILabel label;
	[SerializeField]
	private UISprite separator;

	public string text
	{
		get { return label.text; }
		set { label.text = value; }
	}
	public bool enableLine
	{
		get { return separator.gameObject.activeSelf; }
		set { separator.gameObject.SetActive(value); }
	}
}
