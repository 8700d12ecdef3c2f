/*
 * Fills a rank-up popup with the user's before and after level and three before/after caps, plus
 * the exp to the next level. It shows the popup over a mask and reports a click through
 * onFinished. Show must be given filled result info; Hide reverses only the mask and the popup.
 */
using UnityEngine;

public class QuestResultRankup : MonoBehaviour
{
	public delegate void OnFinishedCallback();

	public OnFinishedCallback           onFinished;

	[SerializeField] private UISprite popupMask;
	public UILabel					    prevLevel;
	public UILabel						nextLevel;
	public UILabel						prevQptMax;
	public UILabel						nextQptMax;
	public UILabel						prevFriendMax;
	public UILabel						nextFriendMax;
	public UILabel						prevCharMax;
	public UILabel						nextCharMax;
	public UILabel						nextExp;

	public void Show(QuestData.UserResultInfo info)
	{
		this.prevLevel.text	  = info.prev_level.ToString();
		this.nextLevel.text   = info.next_level.ToString();
		this.prevQptMax.text  = info.before_qptmax.ToString();
		this.nextQptMax.text  = info.after_qptmax.ToString();
		this.prevFriendMax.text = info.before_friendmax.ToString();
		this.nextFriendMax.text = info.after_friendmax.ToString();
		this.prevCharMax.text = info.before_charamax.ToString();
		this.nextCharMax.text = info.after_charamax.ToString();
		this.nextExp.text     = info.next_exp.ToString();

		this.popupMask.gameObject.SetActive(true);
		this.gameObject.SetActive(true);
	}

	public void Hide()
	{
		this.popupMask.gameObject.SetActive(false);
		this.gameObject.SetActive(false);
	}

	/// <summary>
	/// Private, so it is reached through NGUI's click message on this object. A click does not hide
	/// the popup.
	/// </summary>
	private void OnClick()
	{
        if (this.onFinished != null) this.onFinished();
	}
}
