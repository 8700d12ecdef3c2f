/*
 * Shows a damage label after an optional delay by restarting every tweener on it; OnHide destroys
 * the effect.
 */
using UnityEngine;

public class BattleDamage: MonoBehaviour
{
	public UILabel label;
	public float delay;
	
	void Start ()
	{
		// The label stays hidden until Execute so nothing appears during the delay.
		label.gameObject.SetActive(false);
		if (delay > 0f)
			Invoke("Execute", delay);
		else
			Execute();
	}
	
	void Execute ()
	{
		label.gameObject.SetActive(true);
		// All tweeners on the label are restarted together.
		UITweener[] list = label.GetComponents<UITweener>();
		foreach (UITweener tween in list)
		{
			tween.ResetToBeginning();
			tween.PlayForward();
		}
	}
	
	public void OnHide ()
	{
		this.gameObject.SetActive(false);
		Destroy(this.gameObject);
	}
}
