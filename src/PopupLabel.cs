using UnityEngine;

/// <summary>
/// A label that pops up after delay seconds (for example "Lv UP!!"), plays its tweens and goes
/// away when they call OnHide.
/// </summary>
public class PopupLabel : MonoBehaviour
{
	public UILabel label;
	public float delay;

	void Start()
	{
		label.gameObject.SetActive(false);
		if (delay > 0f)
			Invoke("Execute", delay);
		else
			Execute();
	}

	void Execute()
	{
		label.gameObject.SetActive(true);
		foreach (UITweener tween in label.GetComponents<UITweener>())
		{
			tween.ResetToBeginning();
			tween.PlayForward();
		}
	}

	public void OnHide()
	{
		gameObject.SetActive(false);
		Destroy(gameObject);
	}
}
