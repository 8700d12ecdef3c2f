using UnityEngine;

/// <summary>
/// The whole illustration of a character or accessory, laid over the detail screen; the screen sets
/// texture and calls Show.
/// </summary>
public class CharacterDetailFullIllust : MonoBehaviour
{
	public UITexture texture;

	public void Show()
	{
		gameObject.SetActive(true);
	}
}
