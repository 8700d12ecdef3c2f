/*
 * Shows one line of story dialogue in a speech box. Typewrite fills in the name and text and
 * restarts the typewriter effect, while Log shows text without typing. SetMoveAnimation drops the
 * box in, pushes it down or hides it. OnFinishedTypewrite and OnFinishedMove react to the end of
 * typing and of a move: the first shows the next cursor and fires onFinishedTypewrite once, and
 * the second deactivates the board after a hide.
 */
using UnityEngine;

public class StoryTextBoard : MonoBehaviour {
	
	public delegate void OnFinishedCallback();
	public OnFinishedCallback onFinishedTypewrite = null;

	/// <summary>
	/// Move modes passed to SetMoveAnimation; OnFinishedMove checks for HIDE.
	/// </summary>
	public enum MOVE {
		NEW = 1,
		NEXT = 2,
		HIDE = 3,
	}

	[SerializeField]
	private UIWidget uiWidget = null;
	[SerializeField]
	private UISprite boxSprite = null;
	[SerializeField]
	private UISprite maskSprite = null;
	[SerializeField]
	private UILabel charName = null;
	[SerializeField]
	private UILabel charText = null;
	[SerializeField]
	private TypewriterEffectEx twText = null;
	[SerializeField]
	private UISprite nextCursor = null;
	[SerializeField]
	private UISprite voiceMark = null;
	[SerializeField]
	private BoxCollider collider = null;

	[SerializeField]
	private TweenPosition tweenPosition = null;

	private static Color shadowColor = new Color (0.6f, 0.6f, 0.6f, 1.0f);
	private static Vector3 smallScale = new Vector3 (0.8f, 0.8f, 1.0f);

	private bool waitTextFinished = false;
	private MOVE currentMoveMode;

	private int defaultCharsParSecond = 20;
	private int defaultFontSize = 26;

	public void Typewrite(string name, string text, StoryData.Command cmd, StoryData.BOXTYPE type) {
		this.SetTextBox (type);
		this.nextCursor.gameObject.SetActive (false);
		this.gameObject.SetActive (true);

		this.charName.text = name;
		this.voiceMark.gameObject.SetActive (!string.IsNullOrEmpty (cmd.voice));

		this.charText.gameObject.SetActive (false);
		this.charText.text = text;
		this.charText.gameObject.SetActive (true);

		// The cps and size arguments override the defaults of 20 characters per second and font
		// size 26. Both must be whole numbers, since they go through int.Parse.
		this.twText.charsPerSecond = cmd.args.ContainsKey("cps") ? int.Parse (cmd.args ["cps"]) : this.defaultCharsParSecond;
		this.charText.fontSize = cmd.args.ContainsKey ("size") ? int.Parse(cmd.args ["size"]) : this.defaultFontSize;

		this.twText.ResetToBeginning ();
		// This flag is set only here, so OnFinishedTypewrite acts once per Typewrite call and
		// ignores later calls.
		this.waitTextFinished = true;
	}

	public void Log(string name, string text, string voice, StoryData.BOXTYPE type) {
		this.collider.enabled = true;
		this.SetTextBox (type);
		this.charName.text = name;
		this.voiceMark.gameObject.SetActive (!string.IsNullOrEmpty (voice));

		// With the typewriter disabled, the full text appears at once.
		this.twText.enabled = false;
		this.charText.text = text;
	}

	private void SetTextBox(StoryData.BOXTYPE type) {
		switch(type) {
		case StoryData.BOXTYPE.LEFT:
			// Each box type has its own sprite, and any unlisted type falls back to the left box.
			this.boxSprite.spriteName = "adv_fkidasi_l";
			break;
		case StoryData.BOXTYPE.RIGHT:
			this.boxSprite.spriteName = "adv_fkidasi_r";
			break;
		case StoryData.BOXTYPE.SQUARE:
			this.boxSprite.spriteName = "adv_fkidasi_square";
			break;
		default:
			this.boxSprite.spriteName = "adv_fkidasi_l";
			break;
		}
		// The mask uses the same sprite as the box, so it has the same shape.
		this.maskSprite.spriteName = this.boxSprite.spriteName;
	}

	/// <summary>
	/// NEW drops the box in from 20 units above at full scale. NEXT shows the mask, moves the box
	/// down 230 and plays the attached scale tween. HIDE moves it from -215 to -500. Every mode
	/// runs for 0.1 s.
	/// </summary>
	public void SetMoveAnimation(MOVE moveMode) {
		this.currentMoveMode = moveMode;

		this.nextCursor.gameObject.SetActive (false);
		switch (this.currentMoveMode) {
		case MOVE.NEW:
			this.gameObject.transform.localScale = Vector3.one;
			this.maskSprite.gameObject.SetActive (false);
			this.tweenPosition.from = new Vector3 (0.0f, 20.0f, 0.0f);
			this.tweenPosition.to = Vector3.zero;
			this.tweenPosition.duration = 0.1f;
			break;
		case MOVE.NEXT:
			this.maskSprite.gameObject.SetActive (true);
			this.tweenPosition.from = Vector3.zero;
			this.tweenPosition.to = new Vector3 (0f, -230.0f, 0.0f);
			this.tweenPosition.duration = 0.1f;
			// A TweenScale is needed on the same object as tweenPosition; otherwise GetComponent
			// returns null here.
			var tweenScale = this.tweenPosition.gameObject.GetComponent<TweenScale> ();
			tweenScale.ResetToBeginning ();
			tweenScale.PlayForward ();
			break;
		case MOVE.HIDE:
			this.tweenPosition.from = new Vector3 (0.0f, -215.0f, 0.0f);
			this.tweenPosition.to = new Vector3 (0f, -500.0f, 0.0f);
			this.tweenPosition.duration = 0.1f;
			break;
		}

		this.tweenPosition.ResetToBeginning ();
		this.tweenPosition.PlayForward ();
	}

	public void Finish() {
		this.twText.Finish ();
	}

	/// <summary>
	/// The callback is cleared after it runs so it fires only once. A callback assigned from inside
	/// that handler is cleared as well.
	/// </summary>
	public void OnFinishedTypewrite() {
		if (this.waitTextFinished) {
			this.nextCursor.gameObject.SetActive (true);
			this.waitTextFinished = false;
			if (this.onFinishedTypewrite != null) {
				this.onFinishedTypewrite ();
				this.onFinishedTypewrite = null;
			}
		}
	}

	/// <summary>
	/// Only the HIDE mode deactivates the board when the move ends.
	/// </summary>
	public void OnFinishedMove() {
		if (this.currentMoveMode == MOVE.HIDE) {
			this.gameObject.SetActive (false);
		}
	}
}
