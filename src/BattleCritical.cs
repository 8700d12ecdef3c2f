/*
 * Plays a critical-hit animation after an optional delay and destroys the whole effect when
 * hidden.
 */
using UnityEngine;

public class BattleCritical : MonoBehaviour
{
	public UIAnimation anim;
	public GameObject words;
	public float delay;
	public bool flip {
		set {
			// True keeps normal scale, while false negates the x scale to mirror the words
			// horizontally.
			words.transform.localScale = (value) ? Vector3.one : new Vector3(-1f, 1f, 1f);
		}
	}
	
	void Start ()
	{
		anim.gameObject.SetActive(false);
		// A delay of zero or less plays at once instead of scheduling.
		if (delay > 0f)
			Invoke ("Execute", delay);
		else
			Execute();
	}
	
	void Execute ()
	{
		anim.gameObject.SetActive(true);
		anim.Play(true);
	}
	
	public void OnHide ()
	{
		this.gameObject.SetActive(false);
		Destroy(this.gameObject);
	}
}
