/*
 * Drives one story character on stage. Init loads its Spine skeleton and sets its sort order, then
 * HandleCommand routes each scenario command to the show, hide, move, animation or effect handler.
 * Fades, effect playback and their finish callbacks share the isProgress flag, which IsProgress
 * reports so a caller can wait for the current step. StepForward and StepBack switch between a lit
 * front order and the stored default depth with a grey tint.
 */
using UnityEngine;
using Spine;
using System.Collections.Generic;

public class StoryChar : MonoBehaviour {

	[SerializeField]
	SpineUtility charSpine;

	[SerializeField]
	SpineUtility effectSpine;

	[SerializeField]
	TweenSpineAlpha tweenAlpha;

	[SerializeField]
	TweenPosition tweenPosition;

	/// <summary>
	/// Sort order that StepBack restores; it starts at index + 10, so index 2 gives 12, and a later
	/// show's depth argument replaces it.
	/// </summary>
	int defaultDepth;
	static Color shadowColor = new Color( 0.4f, 0.4f, 0.4f, 1f );

	string defaultAnim;

	bool posInitialized;

	bool isProgress;

	StoryData.BOXTYPE textBoxType;

	StoryData.Scenario scenario;

	public void Init( AssetBundleLoader loader, StoryData.Scenario sc, StoryData.Char data, int index ) {

		scenario = sc;

		SpineUtility.SpineAssetDirect spineAsset = new SpineUtility.SpineAssetDirect( data.assetName, data.objName );
		charSpine.Create( SpineUtility.Load( spineAsset, loader ), string.Empty, null );
		charSpine.defaultMix = 0.2f;
		charSpine.renderer.sortingLayerName = "Stage";
		charSpine.sortingOrder = index + 10;
		defaultDepth = charSpine.sortingOrder;

		name += ":" + data.assetName;
	}

	public bool HandleCommand( string name, StoryData.Command cmd ) {
		
		switch( name ) {
		case "show": Show( cmd ); return true;
		case "hide": Hide( cmd ); return true;
		case "move": Move( cmd ); return true;
		case "anim": SetAnimation( cmd.anims ); return true;
		case "effect": Effect( cmd ); return true;
		}
		// Any other command name returns false and is left unhandled here.
		return false;
	}

	void Show( StoryData.Command cmd ) {
		// The first show always places the character, even at (0, 0); later shows move it only for
		// a nonzero position, so leaving out xpos and ypos keeps the current spot.
		if( posInitialized == false ) {
			transform.localPosition = new Vector3( cmd.pos.x, cmd.pos.y, 0 );
			posInitialized = true;
		}
		else {
			if( cmd.pos.x != 0f || cmd.pos.y != 0f ) {
				transform.localPosition = new Vector3( cmd.pos.x, cmd.pos.y, 0 );
			}
		}

		// Command scale defaults to 1, so a show without a scale resets the scale to 1; only an
		// explicit 0 leaves it unchanged.
		if( cmd.scale != 0 ) {
			transform.localScale = new Vector3( cmd.scale, cmd.scale, 1f );
		}

		if( cmd.args.ContainsKey( "depth" ) ) {
			// int.Parse throws on a non-numeric depth value.
			charSpine.sortingOrder = int.Parse( cmd.args[ "depth" ] );
			defaultDepth = charSpine.sortingOrder;
		}

		if( cmd.args.ContainsKey( "boxtype" ) ) {
			textBoxType = (StoryData.BOXTYPE)int.Parse( cmd.args[ "boxtype" ] );
		}

		if( gameObject.activeSelf == false ) {
			gameObject.SetActive( true );
		}

		// The first listed animation becomes the one SetDefaultAnimation returns to; a show
		// without anims keeps the previous default.
		if( 0 < cmd.anims.Count ) {
			defaultAnim = SetAnimation( cmd.anims );
		}

		// A zero time on an idle fade skips the tween and leaves isProgress as it was.
		if( ( tweenAlpha.enabled == false ) && ( cmd.time == 0f ) ) {
			// ignore
			return;
		}
		tweenAlpha.duration = cmd.time;
		isProgress = true;
		// Added as one-shot, so OnFinishedShow runs once for this fade.
		EventDelegate.Add( tweenAlpha.onFinished, OnFinishedShow, true );
		// The fade starts from the current alpha, not the tween's stored start value.
		tweenAlpha.SetStartToCurrentValue();
		tweenAlpha.PlayForward();
	}

	public void OnFinishedShow() {
		isProgress = false;
	}

	void Hide( StoryData.Command cmd ) {
		// A zero time hides at once, with no tween and no change to isProgress.
		if( cmd.time == 0 ) {
			gameObject.SetActive( false );
		}
		else {
			
			tweenAlpha.duration = cmd.time;
			isProgress = true;
			// The current alpha becomes the end value, so the reverse play fades from here down to
			// the start value.
			tweenAlpha.SetEndToCurrentValue();
			EventDelegate.Add( tweenAlpha.onFinished, OnFinishedHide, true );
			tweenAlpha.PlayReverse();
		}
	}

	public void OnFinishedHide() {
		gameObject.SetActive( false );
		isProgress = false;
	}


	void Move( StoryData.Command cmd ) {
		
		if( cmd.time == 0 ) {
			gameObject.transform.localPosition = new Vector3( cmd.pos.x, cmd.pos.y, 0 );
		}
		else {
			tweenPosition.from = transform.localPosition;
			tweenPosition.to = new Vector3( cmd.pos.x, cmd.pos.y, 0 );
			tweenPosition.duration = cmd.time;
			tweenPosition.ResetToBeginning();
			tweenPosition.PlayForward();
		}
	}

	void Effect( StoryData.Command cmd ) {
		var eff = scenario.GetSpine( cmd.target );
		if( eff != null ) {
			effectSpine.Create( eff.spineAsset, string.Empty, null );
			
			effectSpine.FlipX = cmd.args.ContainsKey( "flip" ) && cmd.args[ "flip" ] == "1";

			effectSpine.renderer.sortingLayerName = "Stage";
			effectSpine.sortingOrder = 100;
			effectSpine.gameObject.transform.localPosition = new Vector3( cmd.pos.x, cmd.pos.y, 0 );

			effectSpine.gameObject.SetActive( true );
			bool loop = cmd.args.ContainsKey( "loop" ) && cmd.args[ "loop" ] == "1";
			TrackEntry te = null;
			// Only the last animation can loop. For anims [a, b] with loop=1, a plays once and b
			// is queued after it and loops; with a single anim, that anim gets the loop flag.
			for( int i = 0; i < cmd.anims.Count; i++ ) {
				var anim = cmd.anims[ i ];
				if( i == 0 ) {
					te = effectSpine.SetAnimation( anim, i + 1 < cmd.anims.Count ? false : loop );
				}
				else {
					if( i + 1 < cmd.anims.Count ) {
						te = effectSpine.AddAnimation( anim, false, 0f );
					}
					else {
						te = effectSpine.AddAnimation( anim, loop, 0f );
					}
				}
			}

			// A looping chain never completes, so only a non-looping one sets progress and hides
			// the effect when its last entry completes.
			if( ( te != null ) && ( loop == false ) ) {
				isProgress = true;
				te.Complete += OnFinishedEffect;
			}
		}
	}
	public void OnFinishedEffect( Spine.AnimationState state, int trackIndex, int loopCount ) {
		effectSpine.gameObject.SetActive( false );
		isProgress = false;
	}

	public bool IsProgress() {
		return isProgress;
	}

	public string SetAnimation( List<string> names ) {

		string defName = null;
		// The first name plays at once and the rest are queued; only the last one loops. For
		// [idle, talk], idle plays once, then talk loops, and "idle" is returned. An empty list
		// returns null and changes nothing.
		for( int i = 0; i < names.Count; i++ ) {
			bool loop = ( i + 1 < names.Count ) ? false : true;
			if( defName == null ) {
				defName = names[ i ];
				charSpine.SetAnimation( names[ i ], loop );
			}
			else {
				charSpine.AddAnimation( names[ i ], loop, 0 );
			}
		}
		return defName;
	}

	public void SetAnimation( string name ) {
		charSpine.SetAnimation( name, true );
	}

	public void SetDefaultAnimation() {
		charSpine.SetAnimation( defaultAnim, true );
	}

	public void StepForward() {
		// Order 50 puts the character in front at full colour, below effects at 100.
		charSpine.sortingOrder = 50;
		charSpine.color = Color.white;
	}

	public void StepBack() {
		charSpine.sortingOrder = defaultDepth;
		charSpine.color = shadowColor;
		 
	}

	public StoryData.BOXTYPE GetBoxType() {
		return textBoxType;
	}

	void OnClick() {
	}
}
