/*
 * Plays a floating text effect: the label rises 200 units over one second from a random horizontal
 * offset and fades out over one second after a half-second delay. Awake caches the label and its
 * two tweens, which Play reconfigures and restarts on each call.
 */
using UnityEngine;


public class FadeOutLabel : MonoBehaviour
{
	[SerializeField]
	GameObject	labelObject;

	private	UILabel				label;
	private	TweenAlpha			alpha;
	private	TweenPosition		position;
	private	Color				defaultColor;

	void Awake() {
		this.label = this.labelObject.GetComponent<UILabel>();
		this.alpha = this.labelObject.GetComponent<TweenAlpha>();
		this.position = this.labelObject.GetComponent<TweenPosition>();
		// The starting colour is kept because the alpha tween leaves the label transparent.
		this.defaultColor = this.label.color;
	}

	public void Play(string text, float offset = 0) {
		gameObject.SetActive(true);

		this.label.color = this.defaultColor;
		this.label.text = text;

		// With integer arguments, Random.Range excludes the upper bound, so x is a whole number
		// from -10 to 9.
		float x = UnityEngine.Random.Range(-10, 10);
		this.position.from     = new Vector3(x, offset, 0);
		this.position.to       = new Vector3(x, 200.0f + offset, 0);
		this.position.duration = 1.0f;
		this.position.delay    = 0.0f;
		this.position.ResetToBeginning();

		this.alpha.from     = 1.0f;
		this.alpha.to       = 0.0f;
		this.alpha.duration = 1.0f;
		this.alpha.delay    = 0.5f;
		this.alpha.ResetToBeginning();

		this.position.PlayForward();
		this.alpha.PlayForward();
	}

	/// <summary>
	/// Hides the effect object; Play makes it active again.
	/// </summary>
	public void OnFadeOut() {
		gameObject.SetActive(false);
	}
}
