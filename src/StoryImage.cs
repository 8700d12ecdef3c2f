/*
 * Controls one still image on the story stage. Init takes the texture from the asset loader and
 * sizes the UITexture to it, then HandleCommand routes show, hide and move commands. Fades set
 * isProgress and the tween's finish callbacks clear it, so IsProgress reports whether a show or
 * hide is still running.
 */
using UnityEngine;
using StoryData;

public class StoryImage : MonoBehaviour {
	[SerializeField]
	UITexture uiTexture;
	UIWidget  uiWidget;
	TweenAlpha tweenAlpha;
	TweenPosition tweenPosition;
	bool posInitialized;
	bool isProgress;

	public void Init( AssetBundleLoader loader, Image data, int index ) {
		uiWidget = GetComponent<UIWidget>();
		tweenAlpha = GetComponent<TweenAlpha>();
		tweenPosition = GetComponent<TweenPosition>();
		Texture2D texture = loader.LoadObject( data.assetName, data.objName ) as Texture2D;
		uiTexture.mainTexture = texture;
		uiTexture.width = texture.width;
		uiTexture.height = texture.height;
		// Depth starts at the image's index, and a show's depth argument overrides it.
		uiTexture.depth = index;
	}

	public bool HandleCommand( string name, StoryData.Command cmd ) {
		
		switch( name ) {
		case "show": Show( cmd );	 return true;
		case "hide": Hide( cmd ); return true;
		case "move": Move( cmd ); return true;
		}
		return false;
	}

	void Show( StoryData.Command cmd ) {
		// The first show always places the image; later shows move it only for a nonzero position.
		if( posInitialized == false ) {
			transform.localPosition = new Vector3( cmd.pos.x, cmd.pos.y, 0 );
			posInitialized = true;
		}
		else {
			if( cmd.pos.x != 0f || cmd.pos.y != 0f ) {
				transform.localPosition = new Vector3( cmd.pos.x, cmd.pos.y, 0 );
			}
		}

		if( cmd.scale != 0 ) {
			transform.localScale = new Vector3( cmd.scale, cmd.scale, 1f );
		}

		if( cmd.args.ContainsKey( "depth" ) ) {
			uiTexture.depth = int.Parse( cmd.args[ "depth" ] );
		}

		if( gameObject.activeSelf == false ) {
			gameObject.SetActive( true );
		}

		// A zero time keeps the duration the tween already has, and the fade still plays.
		if( cmd.time != 0 ) {
			tweenAlpha.duration = cmd.time;
		}				
		isProgress = true;
		EventDelegate.Add( tweenAlpha.onFinished, OnFinishedShow, true );
		tweenAlpha.PlayForward();
	}

	public void OnFinishedShow() {
		isProgress = false;
	}

	void Hide( StoryData.Command cmd ) {
		// The image is deactivated only in OnFinishedHide, after the reverse fade.
		if( cmd.time != 0 ) {
			tweenAlpha.duration = cmd.time;
		}
		isProgress = true;
		EventDelegate.Add( tweenAlpha.onFinished, OnFinishedHide, true );
		tweenAlpha.PlayReverse();
	}

	public void OnFinishedHide() {
		gameObject.SetActive( false );
		isProgress = false;
	}

	void Move( StoryData.Command cmd ) {
		
		// A zero time jumps at once; otherwise the tween runs from the current position.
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

	public bool IsProgress() {
		return isProgress;
	}

	void OnClick() {
	}
}
