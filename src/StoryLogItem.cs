/*
 * Fills a backlog row's name and text labels and shows the voice mark only when voice is
 * non-empty.
 */
using UnityEngine;

public class StoryLogItem : MonoBehaviour
{
	public UILabel name;
	public UILabel text;

	public GameObject voiceMark;

	public void Init( string name, string text, string voice )
	{
		this.name.text = name;
		this.text.text = text;
		voiceMark.SetActive( string.IsNullOrEmpty( voice ) == false );

	}
}
