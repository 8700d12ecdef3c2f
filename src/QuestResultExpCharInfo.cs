/*
 * Manages one character slot in the experience result. Init loads and builds the character spine
 * from the "char" asset for the given master id with a random playback speed, and switches the
 * gauge to a max-level look when fmax is set. SetAnimation later starts the looping idle
 * animation.
 */
using UnityEngine;

public class QuestResultExpCharInfo : MonoBehaviour
{
	[SerializeField]
	private SpineUtility charSpine;
	[SerializeField]
	private AwakeMark awakeMark;
	[SerializeField]
	private AttrMark attrMark;
	[SerializeField]
	private UILabel nameLabel;
	[SerializeField]
	private UILabel lvLabel;
	[SerializeField]
	private UILabel maxLvLabel;
	[SerializeField]
	private UISlider beforeGaugeSlider;
	[SerializeField]
	private UISlider afterGaugeSlider;
	[SerializeField]
	private UISprite gaugeSprite;
	[SerializeField]
	private UILabel plusValue;
	[SerializeField]
	private GameObject bonusMark;

	public void Init(AssetBundleLoader loader, QuestData.CharExpInfo data)
	{
		this.charSpine.SetAsset("char", (long)data.mid, "motion");
		this.charSpine.LoadAsset(loader);
		this.charSpine.Create(string.Empty);
		// A speed between 0.9 and 1.1 per slot means neighbouring characters do not animate in
		// lockstep.
		this.charSpine.timeScale = Random.RandomRange(0.9f, 1.1f);

		// Only fmax changes the visuals here; the other fields of data are not applied by this
		// method.
		if (data.fmax)
		{
			this.gaugeSprite.spriteName = "common_gauge_03_h40";
			this.plusValue.text = "MAX";
			this.plusValue.gameObject.SetActive(true);

		}
	}

	public void SetAnimation()
	{
		this.charSpine.SetAnimation(CHRANIM.IDLE, true);
	}
}
