using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Types the text of the UILabel on its object out at charsPerSecond, starting whenever it is
/// enabled (or ResetToBeginning is called), and runs onFinished once the whole text shows. NGUI
/// colour tags ([ff0000] ... [-]) appear whole. Typing runs as a coroutine, so StopAllCoroutines
/// stops it where it is.
/// </summary>
[RequireComponent(typeof(UILabel))]
public class TypewriterEffectEx : MonoBehaviour {

	public int charsPerSecond = 20;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	private UILabel mLabel;
	private string mFullText = string.Empty;
	private string mShown = null;	// the text last put on the label while typing

	private UILabel label {
		get { return mLabel ?? (mLabel = GetComponent<UILabel>()); }
	}

	private void OnEnable() {
		ResetToBeginning();
	}

	/// <summary>Types the label's text again from the start.</summary>
	public void ResetToBeginning() {
		StopAllCoroutines();
		// While typing, the label holds part of the text; the whole text is taken back first.
		if (mShown != null && label.text == mShown) {
			label.text = mFullText;
		}
		mFullText = label.text;
		mShown = null;
		if (isActiveAndEnabled) {
			StartCoroutine(Typewrite());
		}
	}

	/// <summary>Shows the whole text at once and runs onFinished (if it is still typing).</summary>
	public void Finish() {
		if (mShown == null) {
			return;
		}
		StopAllCoroutines();
		Show(mFullText);
		Finished();
	}

	private IEnumerator Typewrite() {
		float start = Time.realtimeSinceStartup;
		int typed = 0;
		int offset = SkipSymbols(0);
		Show(string.Empty);
		while (offset < mFullText.Length) {
			yield return null;
			// Disabling the effect stops the typing where it is.
			if (!enabled) {
				yield break;
			}
			int target = charsPerSecond > 0 ? Mathf.FloorToInt((Time.realtimeSinceStartup - start) * charsPerSecond) : int.MaxValue;
			while (typed < target && offset < mFullText.Length) {
				offset = SkipSymbols(offset + 1);
				typed++;
			}
			Show(mFullText.Substring(0, offset));
		}
		Show(mFullText);
		Finished();
	}

	/// <summary>Past the colour tags that start at offset.</summary>
	private int SkipSymbols(int offset) {
		while (offset < mFullText.Length && mFullText[offset] == '[') {
			int close = mFullText.IndexOf(']', offset);
			if (close < 0 || 8 < close - offset) {
				break;
			}
			offset = close + 1;
		}
		return offset;
	}

	private void Show(string text) {
		mShown = text;
		label.text = text;
	}

	private void Finished() {
		mShown = null;
		EventDelegate.Execute(onFinished);
	}
}
