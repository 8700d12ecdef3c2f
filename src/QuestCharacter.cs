using UnityEngine;



/// <summary>
/// Quest character.
/// </summary>
public class QuestCharacter : MonoBehaviour
{
	public delegate void OnEndRunThroughCallback();
	public OnEndRunThroughCallback onEndRunThrough = null;

	/// <summary>
	/// The creator.
	/// </summary>
	public SpineUtility creator;

	/// <summary>
	/// The parent.
	/// </summary>
	public QuestPlay parent = null;

	/// <summary>
	/// The is running.
	/// </summary>
	[HideInInspector] public bool isRunning;

	/// <summary>
	/// Init the specified loader and mid.
	/// </summary>
	/// <param name="loader">Asset loader.</param>
	/// <param name="mid">Chara identifier.</param>
	public void Init( AssetBundleLoader loader, long mid )
	{
		// The asset must be set and loaded before Create builds the skeleton.
		creator.SetAsset ("char", mid, "motion");
		creator.LoadAsset (loader);
		creator.Create (string.Empty);
		creator.FlipX = false;
		// A 0.1 s blend smooths the switch between the run and wait animations.
		creator.defaultMix = 0.1f;
	}

	/// <summary>
	/// Runs the start.
	/// </summary>
	public void RunStart()
	{
		isRunning = true;
		creator.SetAnimation (CHRANIM.RUN, true);
	}

	/// <summary>
	/// Runs the end.
	/// </summary>
	public void RunEnd()
	{
		isRunning = false;
		creator.SetAnimation (CHRANIM.WAIT, true);
	}

	/// <summary>
	/// Runs the through.
	/// </summary>
	public void RunThrough()
	{
		// Requires a TweenPosition on the same object; OnEndRunThrough is expected to be hooked to
		// its end.
		TweenPosition component = GetComponent<TweenPosition>();
		component.PlayForward();
	}

	/// <summary>
	/// Raises the end run through event.
	/// </summary>
	public void OnEndRunThrough()
	{
		if ( onEndRunThrough != null ) {
			onEndRunThrough();
		}
	}

	public void OnClick()
	{
	}
}
