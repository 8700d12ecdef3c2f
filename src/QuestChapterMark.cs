using UnityEngine;

/// <summary>
/// Quest chapter mark.
/// </summary>
public class QuestChapterMark : MonoBehaviour {
	public delegate void OnFinishedCallback();
	public OnFinishedCallback onFinished = null;

	/// <summary>
	/// The spine.
	/// </summary>
	[SerializeField] SpineUtility spine = null;

	/// <summary>
	/// The data.
	/// </summary>
	[HideInInspector] public QuestData.ChapterSummary data = null;

	/// <summary>
	/// The scale minimum.
	/// </summary>
	public float scaleMin = 0.3f;

	/// <summary>
	/// The scale max.
	/// </summary>
	public float scaleMax = 0.4f;

	/// <summary>
	/// The enable animation.
	/// </summary>
	private bool enableAnimation = true;
	
	/// <summary>
	/// Init the specified spineAsset and zoomOut.
	/// </summary>
	/// <param name="spineAsset">Spine asset.</param>
	/// <param name="zoomOut">If set to <c>true</c> zoom out.</param>
	public void Init( SpineUtility.SpineAsset spineAsset, bool zoomOut )
	{
		spine.Create (spineAsset, string.Empty, null, -1 );
		if ( zoomOut ) {
			spine.SetAnimation( "quest_cursor_pinchout", true );
		} else {
			spine.SetAnimation( "quest_cursor_loop", true );
		}
	}

	/// <summary>
	/// Raises the change scale event.
	/// </summary>
	/// <param name="scaleRate">Scale rate.</param>
	public void OnChangeScale( float scaleRate )
	{
		// Linear between scaleMin and scaleMax; with the defaults a rate of 0.5 gives 0.35.
		float scale = this.scaleMin + ( this.scaleMax - this.scaleMin ) * scaleRate;
		gameObject.transform.localScale = new Vector3( scale, scale, 1.0f );

		// Only an exact rate of 1.0 restores the loop animation; any other value switches to
		// pinchout.
		SetAnimation( scaleRate == 1.0f );
	}

	/// <summary>
	/// Sets the animation.
	/// </summary>
	/// <param name="on">If set to <c>true</c> on.</param>
	public void SetAnimation(bool on){

		// The animation is restarted only on an actual state change, so repeated scale events do
		// not reset it.
		if (this.enableAnimation != on) {
			this.enableAnimation = on;

			if (this.enableAnimation){
				spine.SetAnimation( "quest_cursor_loop", true );
			} else {
				spine.SetAnimation( "quest_cursor_pinchout", true );
			}
		}
	}

	/// <summary>
	/// Raises the click event.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public void OnClick( OnFinishedCallback callback )
	{
		// The callback is fired once, on completion of the non-looping out animation.
		this.onFinished = callback;
		Spine.TrackEntry entry = spine.SetAnimation( "quest_cursor_out", false );
		entry.Complete += new Spine.AnimationState.CompleteDelegate( this.OnComplete );
	}

	/// <summary>
	/// Called when the click animation completes; invokes the finished callback once.
	/// </summary>
	/// <param name="state">State.</param>
	/// <param name="trackIndex">Track index.</param>
	/// <param name="loopCount">Loop count.</param>
	private void OnComplete( Spine.AnimationState state, int trackIndex, int loopCount )
	{
		if ( this.onFinished != null){
			// Cleared before invoking so that a further Complete event cannot call it twice.
			OnFinishedCallback callback = this.onFinished;
			this.onFinished = null;
			callback();
		}
	}
}
