/*
 * Runs the skill roulette shown before an ability fires. StartSlot stores the skill list and
 * target, lays out the items and plays wipe lights at the character; their finish leads to a
 * wipe-in and OnFadeIn, which enables Update. Update advances through timestamp phases: spin until
 * every item settles, let hookCallback pause the flow (ResumeHook continues it), reveal the target
 * at expldTime, and after endTime wipe out. OnFadeOut then calls the stored delegate and EndSlot.
 * Item angles are shared state written by Update and RepositionItem and read by UpdateItem.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleSlot : MonoBehaviour {
	public delegate void	SlotDelegate();

	/// <summary>
	/// スロット開始時に呼ばれるHookのコールバック
	/// </summary>
	/// <param name="slot"></param>
	/// <param name="anim"></param>
	/// <returns>
	/// 返り値をtrueにすると、アニメーションを中断できる。
	/// その場合は、1.ターゲットにカーソルを合わせる、2.スキルを発動する演出を行う。
	/// 上記の処理はボス演出で定義してある。
	/// HookFinish()を実行するとスロットを再開する
	/// </returns>
	public delegate bool	HookCallback(BattleSlot slot, BattleAnimation anim);


	public GameObject	slotPanel;

	public GameObject	leftSide;
	public GameObject	rightSide;
	public UISprite		leftSprite;
	public UISprite		rightSprite;

	public UIWidget		lights;
	public SpineUtility	revolver;
	public ParticleSystem	explosion;
	public ParticleSystem	spark;
	public UIAnimation		wipeAnim;
	public UISprite			wipeLights;

	public AnimationCurve	positionCurve;
	public AnimationCurve	angleCurve;

	/// <summary>
	/// target indexes this list; its order fixes each item's phase on the wheel.
	/// </summary>
	public List<SlotItem>	items = new List<SlotItem>();

	/// <summary>
	/// A copy of a skill's name, attribute and rarity; a null entry in the list marks a slot with
	/// no ability.
	/// </summary>
	public class	SkillData {
		public string	name;
		public int		attr;
		public int		rare;

		public SkillData(MasterData.Skill skill)
		{
			name = skill.name;
			attr = skill.attr;
			rare = skill.rare;
		}
	}

	private BattleAnimation	battle;
	private List<SkillData>	skilldata;
	/// <summary>
	/// Gates Update; while false, no phase advances.
	/// </summary>
	private bool			update;
	private int				target;
	/// <summary>
	/// startTime, expldTime and endTime use 0 for "not set"; Update checks endTime, then expldTime,
	/// then spinning.
	/// </summary>
	private float			startTime;
	private float			expldTime;
	private float			endTime;
	/// <summary>
	/// The first full turn above the spin angle at the moment stopping begins; computed once per
	/// run.
	/// </summary>
	private float			stopAngle;
	private bool			stopRotate;
	private Vector3			targetPos;

	/// <summary>
	/// The same items re-sorted by scale each frame for draw depth, leaving items in order.
	/// </summary>
	private List<SlotItem>	sortitems = new List<SlotItem>();

	public HookCallback		hookCallback;

	private event SlotDelegate	onFinished;

	public void StartSlot(BattleAnimation battle, SlotDelegate sd, List<SkillData> data, int n, BattleCharacter ch)
	{
		gameObject.SetActive(true);

		this.battle	= battle;
		this.onFinished = sd;
		this.skilldata = data;
		this.target	= n;
		// Character centre in this object's local space; the wipes start from and return to it.
		this.targetPos = transform.InverseTransformPoint(ch.center);

		// An out-of-range target, e.g. -1 or items.Count, becomes 0.
		if (target < 0 || target >= items.Count) {
			target = 0;
		}
		update = false;
		InitAction();

		lights.gameObject.SetActive(false);
		revolver.gameObject.SetActive(false);

		wipeLights.gameObject.SetActive(true);
		wipeLights.transform.localPosition = targetPos;
		leftSprite.alpha	= ALPHA_START;
		rightSprite.alpha	= ALPHA_START;
		foreach (UITweener tween in wipeLights.GetComponents<UITweener>()) {
			tween.ResetToBeginning();
			tween.PlayForward();
		}

		battle.PlaySE(BattleAnimation.SEID.ABILITY_START);
	}

	public void OnWipeLightsFinished()
	{
		wipeLights.gameObject.SetActive(false);


		// Grows from scale 0 at the character to scale 4 at the centre over 0.2 s, alpha 1 to 0.6,
		// then calls OnFadeIn.
		Wipe(0.2f, targetPos, new Vector3(0f, 0f, 0f),
			 Vector3.zero, new Vector3(4f, 4f, 1f), 1.0f, 0.6f, OnFadeIn);
	}

	public void EndSlot()
	{
		gameObject.SetActive(false);
		update 		= false;
		// Cleared so a later OnFadeOut cannot call a previous run's delegate.
		onFinished	= null;
	}

	static float	PI2 = Mathf.PI*2f;
	/// <summary>
	/// Three turns per second: the spin angle is 6π times the elapsed seconds, about 15.08 radians
	/// at 0.8 s.
	/// </summary>
	static float	ROUNDRATE = PI2*3f;
	static float	ALPHA_START = 0.4f;
	static float	ALPHA_END = 1f;

	private void OnFadeIn()
	{
		wipeAnim.gameObject.SetActive(false);

		slotPanel.gameObject.SetActive(true);
		update		= true;
		// Spinning begins 0.2 s after fade-in; zeroing the other times puts Update back into the
		// spin phase.
		startTime	= Time.time + 0.2f;
		expldTime	= 0f;
		endTime		= 0f;
		stopAngle	= 0f;
		stopRotate	= false;
	}

	private void Resume()
	{
		revolver.gameObject.SetActive(false);
		slotPanel.gameObject.SetActive(false);
		update = false;

		// Reverse of the opening wipe, ending at the character with alpha 1, then OnFadeOut.
		Wipe(0.2f, Vector3.zero, new Vector3(4f, 4f, 1f),
			 targetPos, new Vector3(0f, 0f, 0f), 0.6f, 1.0f, OnFadeOut);
	}

	private void OnFadeOut()
	{
		wipeAnim.gameObject.SetActive(false);

		if (onFinished != null) {
			onFinished();
		}
		EndSlot();
	}

	private void InitAction()
	{
		slotPanel.gameObject.SetActive(false);
		sortitems.Clear();

		for (int i = 0; i < items.Count; i++) {
			SlotItem	item = items[i];
			sortitems.Add(item);

			lights.gameObject.SetActive(false);

			// Three looks: an index with a skill, an index within the list whose entry is null
			// (no_ability2), and an index past the list (no_ability1).
			if (i < skilldata.Count) {
				item.color = new Color(0.7f, 1f, 0.7f, 1f);

				if (skilldata[i] != null) {
					item.noability.gameObject.SetActive(false);
					item.type.gameObject.SetActive(true);
					item.type.spriteName = "type_" + CommonAtlasSprite.ConvertAttr(skilldata[i].attr).ToString();
					item.rare.spriteName = CommonAtlasSprite.SkillRareSpriteName(skilldata[i].rare, true);
					item.name.text = skilldata[i].name;
				
					item.capsule.gameObject.SetActive(true);
					item.capsule.spriteName = "ability_item2";

					item.deco.gameObject.SetActive(true);
					item.fix.gameObject.SetActive(false);
				} else {
					item.noability.gameObject.SetActive(true);
					item.noability.spriteName = "no_ability2";

					item.type.gameObject.SetActive(false);
				
					item.capsule.gameObject.SetActive(true);
					item.capsule.spriteName = "ability_item3";

					item.deco.gameObject.SetActive(false);
					item.fix.gameObject.SetActive(false);
				}
			} else {
				item.color = Color.white;
				item.noability.gameObject.SetActive(true);
				item.noability.spriteName = "no_ability1";

				item.type.gameObject.SetActive(false);
				
				item.capsule.gameObject.SetActive(true);
				item.capsule.spriteName = "ability_item1";

				item.deco.gameObject.SetActive(false);
				item.fix.gameObject.SetActive(false);
			}
		}

		InitItem();

	}

	void	Update()
	{
		if (!update) {
			return;
		}

		if (endTime != 0f) {
			if (Time.time > endTime) {
				update = false;
				Resume();
			}
		} else
		if (expldTime != 0f) {
			if (Time.time > expldTime) {
				SlotItem	item = items[target];
				item.capsule.gameObject.SetActive(false);

				// Only slots holding a skill have the type icon active, so only they get the light
				// burst and "revo_2-B"; others play "revo_2-A".
				if (item.type.gameObject.activeSelf) {
					lights.gameObject.SetActive(true);

					TweenRotation	tween = lights.GetComponent<TweenRotation>();
					if (tween != null) {
						// Random start angle, then a 135-degree turn backwards.
						float	angle = Random.Range(0, 360);
						tween.from = new Vector3(0f, 0f, angle) ;
						tween.to = new Vector3(0f, 0f, angle - 135f);
					}
					foreach (UITweener tween2 in lights.GetComponents<UITweener>()) {
						tween2.ResetToBeginning();
						tween2.PlayForward();
					}
				}

				revolver.gameObject.SetActive(true);
				revolver.defaultMix = 0f;
				if (item.type.gameObject.activeSelf) {
					revolver.SetAnimation("revo_2-B", false);
				} else {
					revolver.SetAnimation("revo_2-A", false);
				}

				item.fix.gameObject.SetActive(true);
				foreach (UITweener tween in item.fix.GetComponents<UITweener>()) {
					tween.ResetToBeginning();
					tween.PlayForward();
				}

				battle.PlaySE(BattleAnimation.SEID.SLOT_FIX);

				// The wipe-out starts 0.5 s after the reveal.
				endTime = Time.time + 0.5f;

			}
		} else 
		if (Time.time > startTime) {
			float	angle = Time.time - startTime;
			float	hangle = ROUNDRATE*angle;

			for (int i = 0; i < items.Count; i++) {
				SlotItem	item = items[i];
				// Item i lags by i·2π/Count, e.g. 8 items are π/4 apart.
				item.angle = hangle - i*PI2/items.Count;
			}

			if (angle > 0.8f && stopRotate == false) {
				// The item one past the one opposite the target, e.g. 8 items with target 2 gives
				// n = 7.
				int	n = (target + items.Count/2 + 1)%items.Count;

				SlotItem	item = items[n];

				if (stopAngle == 0f) {
					// Rounds up to the next full turn: at 15.08, (15.08 + 6.28)/6.28 truncates to
					// 3, so 3·2π ≈ 18.85; rotation stops once item n passes it.
					stopAngle = ((int)((hangle + PI2)/PI2))*PI2;
				}

				if (item.angle > stopAngle) {
					stopRotate = true;

					RepositionItem();					

				}
			}

			// True once every item has stopped; the target is then highlighted and the hook may
			// pause the flow.
			if (UpdateItem(hangle)) {
				leftSprite.alpha	= ALPHA_START;
				rightSprite.alpha	= ALPHA_START;

				revolver.gameObject.SetActive(false);

				SlotItem	item = items[target];

				item.tween.ResetToBeginning();
				item.tween.PlayForward();
				// UpdateItem is not called in later phases, so this depth is kept.
				item.depth = 30;

				// ターラインの掴みチェック
				if (hookCallback != null && hookCallback(this, battle) == true)
				{
					// Pauses here; ResumeHook later sets expldTime and re-enables Update.
					update = false;
					return;
				}


				expldTime = Time.time + 0.2f;
			} else if (revolver.gameObject.activeSelf == false) {
				revolver.gameObject.SetActive(true);
				revolver.defaultMix = 0f;
				revolver.SetAnimation("revo_1", true);

				battle.PlaySE(BattleAnimation.SEID.SLOT_START);
			}
		}
	}

	public void ResumeHook()
	{
		// Skips straight to the reveal phase 0.2 s from now.
		expldTime = Time.time + 0.2f;
		update = true;
	}

	private void InitItem()
	{
		float	scale = 1f;

		for (int i = 0; i < items.Count; i++) {
			SlotItem	item = items[i];
			// Spreads items evenly from -180 to 180, e.g. 5 items give -180, -90, 0, 90, 180.
			float		rate = (float)i/(float)(items.Count - 1);

			item.angle = 0.0f;
			item.end = 0f;
			item.stop = false;

			item.pos = Mathf.Lerp(-180f, 180f, rate);
			item.scale = scale;
			item.transform.localPosition = new Vector3(0f, item.pos);
			item.transform.localScale = new Vector3(scale, scale);
		}


		leftSide.transform.localRotation = Quaternion.Euler(0f, 70f, 0f);
		rightSide.transform.localRotation = Quaternion.Euler(0f, -70f, 0f);
	}

	private void RepositionItem()
	{
		for (int i = 0; i < items.Count; i++) {
			// Walks from item n, so i = 0 is n; for 8 items the target lands at i = 3.
			int	n = (target + items.Count/2 + 1 + i)%items.Count;
			SlotItem	item = items[n];

			float		rate = (float)i/(float)(items.Count - 1);

			item.pos = Mathf.Lerp(-180f, 180f, positionCurve.Evaluate(rate));
			// The cosine term equals sin(π·rate), so scale runs 0.8 at both ends to 1.0 in the
			// middle; at rate 3/7 it is about 0.995.
			item.scale = 0.8f + Mathf.Lerp(0f, 0.2f, Mathf.Cos(Mathf.PI*rate - Mathf.PI/2f));
			// Records the angle where the blend toward the final layout begins.
			item.end = item.angle;
		}
	}

	public void	OnTweenFinished(SlotItem item)
	{
	}

	private bool	UpdateItem(float angle)
	{
		bool	finished = true;
		SlotItem	last = null;

		for (int i = 0; i < items.Count; i++) {
			SlotItem	item = items[i];

			// Circle of radius 100; at angle 0 the scale is 1.0, and at π it is 0.5.
			float		value = Mathf.Sin(item.angle + Mathf.PI);
			float		mul = Mathf.Cos(item.angle + Mathf.PI);
			float		pos = value*100;
			float		scale = 0.75f + ((mul > 0) ? -Mathf.Lerp(0f, 0.25f, mul) : Mathf.Lerp(0f, 0.25f, -mul));

			// During the first half-turn, items blend from the initial column into the circle.
			if (item.angle < Mathf.PI) {
				float	rate = item.angle/Mathf.PI;

				pos = Mathf.Lerp(item.pos, pos, rate);
				scale = Mathf.Lerp(item.scale, scale, rate);
			}
			else if (item.end > 0f && item.angle > item.end) {
				if (last == null || item.end > last.end) {
					last = item;
				}
				float	rate = (item.angle - item.end)/Mathf.PI;

				// 接続後のアニメーション
				pos		= Mathf.Lerp(pos, item.pos, angleCurve.Evaluate(rate));
				scale	= Mathf.Lerp(scale, item.scale, angleCurve.Evaluate(rate));

				if (rate >= 1f) {
					item.stop = true;
				}
			} 

			item.transform.localPosition = new Vector3(0f, pos);
			item.transform.localScale = new Vector3(scale, scale, 1f);

			if (item.stop == false) {
				finished = false;
			}
		}

		// Side alpha rises over the first π of spin and falls as the last item settles, mapped to
		// 0.4 to 1, e.g. angle π/2 gives 0.7.
		float	alpha = 0f;
		if (angle < Mathf.PI)
		{
			alpha = angle/Mathf.PI;
		} else if (last != null)
		{
			alpha = 1f - (last.angle - last.end)/Mathf.PI;
		} else
		{
			alpha = 1f;
		}
		alpha = Mathf.Lerp(ALPHA_START, ALPHA_END, Mathf.Clamp01(alpha));

		leftSprite.alpha	= alpha;
		rightSprite.alpha	= alpha;

		// Side panels turn one degree per degree of spin, in opposite directions.
		leftSide.transform.localRotation = Quaternion.Euler(0f, 70f, 360f*angle/PI2);
		rightSide.transform.localRotation = Quaternion.Euler(0f, -70f, -360f*angle/PI2);

		// Ascending by scale, so larger items get higher depths starting at 10; the difference is
		// scaled by 100 and truncated, so items within 0.01 compare equal.
		sortitems.Sort(delegate (SlotItem a, SlotItem b) { 
			return (int)((a.transform.localScale.x - b.transform.localScale.x)*100f);
		});
		for (int i = 0; i < sortitems.Count; i++) {
			sortitems[i].depth = i + 10;
		}

		return finished;
	}



	private void	Wipe(float duration, Vector3 fromPos, Vector3 fromScale, Vector3 toPos, Vector3 toScale, float fromAlpha, float toAlpha, EventDelegate.Callback callback)
	{
		wipeAnim.gameObject.SetActive(true);

		string	name = "wipe";

		// Reuses the "wipe" clip if present, clears its curves and rebuilds them from two keys
		// each; legacy is required for the Animation component.
		AnimationClip	clip = wipeAnim.anim.GetClip(name);
		if (clip == null) {
			clip = new AnimationClip();
		}
		clip.legacy = true;
		clip.ClearCurves();

		AnimationCurve	curvex = new AnimationCurve();
		AnimationCurve	curvey = new AnimationCurve();
		AnimationCurve	scalex = new AnimationCurve();
		AnimationCurve	scaley = new AnimationCurve();
		AnimationCurve	curveAlpha = new AnimationCurve();

		curvex.AddKey(0f, fromPos.x);
		curvex.AddKey(duration, toPos.x);

		scalex.AddKey(0f, fromScale.x);
		scalex.AddKey(duration, toScale.x);

		curvey.AddKey(0f, fromPos.y);
		curvey.AddKey(duration, toPos.y);

		scaley.AddKey(0f, fromScale.y);
		scaley.AddKey(duration, toScale.y);

		curveAlpha.AddKey(0f, fromAlpha);
		curveAlpha.AddKey(duration, toAlpha);


		clip.SetCurve(string.Empty, typeof(Transform), "localPosition.x", curvex);
		clip.SetCurve(string.Empty, typeof(Transform), "localPosition.y", curvey);
		clip.SetCurve(string.Empty, typeof(Transform), "localScale.x", scalex);
		clip.SetCurve(string.Empty, typeof(Transform), "localScale.y", scaley);
		// Drives the alpha of the root UISprite through its mColor field.
		clip.SetCurve(string.Empty, typeof(UISprite), "mColor.a", curveAlpha);

		wipeAnim.anim.AddClip(clip, name);

		// Cleared first so only this call's callback runs when the wipe ends.
		wipeAnim.onFinished.Clear();
		EventDelegate.Add(wipeAnim.onFinished, callback);
		wipeAnim.Play(name);
	}


}
