/*
 * A popup that shows a character icon with "Lv.x/" and the maximum level in a second label, and
 * fades in each time it is shown. The done button only forwards to onDone, and Hide only
 * deactivates the object.
 */
using UnityEngine;
using CompositionRecipe = CompositionData.CompositionRecipes.Recipe;

public class CompositionBreak : MonoBehaviour
{
	public delegate void OnDoneCallback ();

	public class Data
	{
		public CharacterIconBase.Data	iconData;
		public int						level;
		public int						levelMax;
		public CharacterIconAsset		iconAsset;
	}

    [SerializeField]
    private TweenAlpha tweenAlpha = null;
    [SerializeField]
    private CharacterIconBase charIcon = null;
    [SerializeField]
    private UILabel lv = null;
    [SerializeField]
    private UILabel maxlv = null;

    public OnDoneCallback	onDone		= null;

	public void Show (Data data)
	{
		charIcon.Init(data.iconData, data.iconAsset);
		lv.text		= string.Format("Lv.{0}/", data.level.ToString());
		maxlv.text	= data.levelMax.ToString();

		gameObject.SetActive(true);
		// The tween is reset before it plays, so every Show replays the fade from the start, even
		// if the last fade was cut short.
		tweenAlpha.ResetToBeginning();
		tweenAlpha.PlayForward();
	}

	public void Hide ()
	{
		gameObject.SetActive(false);
	}

	public void OnClickDone ()
	{
		if (onDone != null)
			onDone();
	}

}
