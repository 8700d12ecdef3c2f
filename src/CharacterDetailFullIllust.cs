using UnityEngine;

/// <summary>
/// The whole illustration of a character or accessory, laid over the detail screen; the screen sets
/// texture and calls Show, a tap closes it.
/// </summary>
public class CharacterDetailFullIllust : MonoBehaviour
{
	public UITexture texture;

	public void Show()
	{
		gameObject.SetActive(true);
	}

	// タップで閉じる
	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
