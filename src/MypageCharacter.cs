/*
 * Drives one tappable home screen character through Spine: an idle loop broken by weighted random
 * animations, a reaction to a tap, and a menu on a long press. Timing runs through
 * MonoBehaviour.Invoke by method name, so CancelInvoke on a tap drops any pending random start or
 * finish. Each finish returns to idle with the default facing and schedules the next random pick,
 * which keeps the cycle going. The data setter must run before Init, because Init loads the asset
 * the setter names.
 */
using System;
using Spine;
using UnityEngine;

public class MypageCharacter : MonoBehaviour
{
	public SpineUtility creator;

	public SpineWidget widget;

	public BoxCollider collider;

	public MyPage mypage;

	public MypageMenu menu;

	public MypageData.Char _data;

	public float duration = 1f;

	private bool pressed;

	private float lastTime;

	private bool defaultFlip;

	public MypageData.Char data
	{
		get
		{
			return _data;
		}
		set
		{
			_data = value;
			// Points the Spine creator at this character's motion asset; Init then loads it.
			creator.SetAsset("char", _data.mid, "motion");
		}
	}

	public void Init(AssetBundleLoader loader, int index, bool flip)
	{
		creator.LoadAsset(loader);
		creator.Create(string.Empty);
		creator.FlipX = flip;
		defaultFlip = flip;
		Spine.TrackEntry trackEntry = creator.SetAnimation(CHRANIM.IDLE, true);
		if (trackEntry != null)
		{
			// Starting idle at a random point keeps several characters from moving in step.
			trackEntry.Time = UnityEngine.Random.Range(0f, trackEntry.EndTime);
		}
		RandomAnimation(UnityEngine.Random.Range(0f, 2f));
	}

	private void OnPress(bool isDown)
	{
		// pressed is set before the selection check, so a refused selection still lets a long hold
		// open the menu.
		pressed = isDown;
		if (isDown)
		{
			lastTime = Time.time;
			if (!mypage.SelectCharacter(this))
			{
				return;
			}
			CancelInvoke();
			Spine.TrackEntry trackEntry;
			// Even odds between the two tap motions.
			if (UnityEngine.Random.Range(0f, 1f) > 0.5f)
			{
				trackEntry = creator.SetAnimation(CHRANIM.ARIA, false);
			}
			else
			{
				trackEntry = creator.SetAnimation(CHRANIM.ATTACK, false);
			}
			trackEntry.Complete += OnCompleteTapAction;
		}
	}

	/// <summary>
	/// Restores facing and idle after a tap, then waits 1 to 2 seconds before the next random
	/// animation. The tap had cancelled the earlier schedule.
	/// </summary>
	private void OnCompleteTapAction(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		creator.FlipX = defaultFlip;
		creator.SetAnimation(CHRANIM.IDLE, true);
		RandomAnimation(UnityEngine.Random.Range(1f, 2f));
	}

	private void Update()
	{
		// Fires once per hold, because clearing pressed stops the menu from opening again until
		// the next press.
		if (pressed && Time.time - lastTime > duration)
		{
			pressed = false;
			ShowMenu();
		}
	}

	private void ShowMenu()
	{
		if (menu != null)
		{
			Vector3 localPosition = base.transform.localPosition;
			// The menu appears 200 local units above the character.
			menu.Show(new Vector3(localPosition.x, localPosition.y + 200f, localPosition.z));
		}
	}

	public void RandomAnimation(float startDelay)
	{
		Invoke("StartRandomAnimation", startDelay);
	}

	private void StartRandomAnimation()
	{
		MypageData.CharAnimation charAnimation = SelectRandomAnimation();
		if (charAnimation == null)
		{
			OnFinishedAnimation();
			return;
		}
		// Flip applies only to an animation that has clips, and it mirrors the default facing.
		if (0 < charAnimation.anims.Count && charAnimation.flip)
		{
			creator.FlipX = !defaultFlip;
		}
		// With a loop time, the clips are chained and the last one loops. The sequence ends on a
		// timer of loopTime plus up to 2 seconds rather than on a Spine event. Example: loopTime 3
		// ends after 3 to 5 seconds.
		if (0f < charAnimation.loopTime)
		{
			for (int i = 0; i < charAnimation.anims.Count; i++)
			{
				bool loop = charAnimation.anims.Count <= i + 1;
				if (i == 0)
				{
					creator.SetAnimation(charAnimation.anims[i], loop);
				}
				else
				{
					creator.AddAnimation(charAnimation.anims[i], loop, 0f);
				}
			}
			Invoke("OnFinishedAnimation", charAnimation.loopTime + UnityEngine.Random.Range(0f, 2f));
			return;
		}
		// Without a loop time, each clip plays once and the last entry's Complete event ends the
		// sequence. An empty clip list finishes at once.
		Spine.TrackEntry trackEntry = null;
		for (int j = 0; j < charAnimation.anims.Count; j++)
		{
			if (j == 0)
			{
				trackEntry = creator.SetAnimation(charAnimation.anims[j], false);
			}
			else
			{
				trackEntry = creator.AddAnimation(charAnimation.anims[j], false, 0f);
			}
		}
		if (trackEntry != null)
		{
			trackEntry.Complete += OnCompleteSpine;
		}
		else
		{
			OnFinishedAnimation();
		}
	}

	private void OnCompleteSpine(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		OnFinishedAnimation();
	}

	private void OnFinishedAnimation()
	{
		// Idle is only restarted when another animation is playing, so an idle loop already
		// running is not reset.
		if (creator.skeletonAnimation.AnimationName != "idle")
		{
			creator.FlipX = defaultFlip;
			creator.SetAnimation(CHRANIM.IDLE, true);
		}
		RandomAnimation(UnityEngine.Random.Range(0f, 2f));
	}

	private MypageData.CharAnimation SelectRandomAnimation()
	{
		if (data.randomAnims.Count == 0)
		{
			return null;
		}
		MypageData.CharAnimation result = null;
		// Weighted pick. Unity's integer Random.Range excludes its upper bound, so the roll runs
		// from 1 to the total. Example: with rates 30, 50 and 20, a roll of 65 passes 30, then
		// reaches 80, which chooses the second entry.
		int roll = UnityEngine.Random.Range(1, data.randomTotalRate + 1);
		int rateSum = 0;
		for (int i = 0; i < data.randomAnims.Count; i++)
		{
			MypageData.CharAnimation charAnimation = data.randomAnims[i];
			rateSum += charAnimation.rate;
			if (roll <= rateSum)
			{
				result = charAnimation;
				break;
			}
		}
		// When no running sum reaches the roll, the last animation is used.
		if (result == null)
		{
			result = data.randomAnims[data.randomAnims.Count - 1];
		}
		return result;
	}
}
