/*
 * Popup that shows a character icon with its level and level cap. Show fills the icon and labels,
 * activates the object and replays the alpha tween from its start. OnClickDone calls onDone only
 * when one is set.
 */
using UnityEngine;

public class CompositionAwake : MonoBehaviour
{
	public delegate void OnDoneCallback();

	public class Data
	{
		public CharacterIconBase.Data iconData;
		public int level;
		public int levelMax;
		public CharacterIconAsset iconAsset;
	}
	[SerializeField]
	private TweenAlpha tweenAlpha;
	[SerializeField]
	private CharacterIconBase charIcon;
	[SerializeField]
	private UILabel lv;
	[SerializeField]
	private UILabel maxlv;

	public CompositionAwake.OnDoneCallback onDone;

	public void Show(CompositionAwake.Data data)
	{
		this.charIcon.Init(data.iconData, data.iconAsset);
		// The level ends in a slash so it reads with maxlv as a pair, e.g. "Lv.5/" next to "60".
		this.lv.text = string.Format("Lv.{0}/", data.level.ToString());
		this.maxlv.text = data.levelMax.ToString();
		base.gameObject.SetActive(true);
		this.tweenAlpha.ResetToBeginning();
		this.tweenAlpha.PlayForward();
	}
	public void Hide()
	{
		base.gameObject.SetActive(false);
	}
	public void OnClickDone()
	{
		if (this.onDone != null)
		{
			this.onDone();
		}
	}
}
