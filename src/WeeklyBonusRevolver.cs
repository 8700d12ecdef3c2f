/*
 * Runs a weekly bonus slot presentation: loads sound clips and result assets, optionally downloads
 * a banner, wipes in, spins the items as a revolving drum until the target item stops, reveals it,
 * and wipes out to a result popup. Show starts loading; OnLoadAsset and OnLoadImage lay out the
 * items; OnFadeIn leaves the slot idle; OnTouch starts the spin or cuts it short. Update runs
 * three timed phases keyed on startTime, expldTime and endTime, then Resume hands over to the
 * popup and finally onFinished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class WeeklyBonusRevolver : MonoBehaviour {
	private static float PI2 = Mathf.PI * 2f;
	/// <summary>
	/// Spin speed in radians per second: three full turns per second.
	/// </summary>
	private static float ROUNDRATE = PI2 * 3;
	private static float ALPHA_START = 0.4f;
	private static float ALPHA_END = 1f;

	public delegate void SlotDelegate();
	private event SlotDelegate onFinished;
	public AssetBundleLoader loader;
	public WeeklyBonusResult bonusPopup;
	public GameObject slotPanel;
	public GameObject leftSide;
	public GameObject rightSide;
	public UISprite leftSprite;
	public UISprite rightSprite;
	public UIWidget lights;
	public SpineUtility revolver;
	public UIAnimation wipeAnim;
	public UISprite wipeLights;

	public AnimationCurve positionCurve;
	public AnimationCurve angleCurve;

    public List<SlotItem> items = new List<SlotItem>();
	private List<SlotItem> sortitems = new List<SlotItem>();

	public GameObject mainPanel;
	public UILabel msgLabel;

	private WeeklyBonus.WeeklyBonusData bonusData;
	public class SlotData {
		public string name;
		public SlotData(string name) {
			this.name = name;
		}
	}
	private List<SlotData> slotdata;
	/// <summary>
	/// Gates Update; only StartSlot and ResumeHook switch it on.
	/// </summary>
	private bool update = false;
	private int target;
	/// <summary>
	/// Time.time stamps of the phases: spinning from startTime, reveal at expldTime, wipe-out at
	/// endTime.
	/// </summary>
	private float startTime;
	private float expldTime;
	private float endTime;
	private float stopAngle;
	private bool stopRotate;
	private Vector3 targetPos;
	private BonusData.Loaders loaders;

	//--------------------------------------------------
	private float stopTime = 60f;
	private enum STATE {
		NONE,
		IDLE,
		ROTATE,
		STOP,
	}
	private STATE slotState;

	//--------------------------------------------------
	public enum SEID {
		REVOLVER_START = 124,
		SLOT_START = 10001,
		SLOT_FIX = 10002,
	}

	/// <summary>
	/// Show inserts null placeholders per SEID so OnLoadImage knows which clips to pull from the
	/// loader; PlaySE skips any still null.
	/// </summary>
	private Dictionary<int, AudioClip> seList = new Dictionary<int, AudioClip>();

	//==========================================================================//
	
	public void Show(SlotDelegate sd, WeeklyBonus.WeeklyBonusData bdata) {
		onFinished = sd;
		bonusData = bdata;
		slotState = STATE.NONE;
		msgLabel.text = string.Empty;
		slotdata = new List<SlotData>();
		// At most five slot names are taken; InitAction draws the remaining items as blanks.
		for (int i = 0; i < 5; i++) {
			if (i < bonusData.slots.Count) {
				slotdata.Add(new SlotData(bonusData.slots[i]));
			}
		}
		target = bonusData.index;
		loader.Clear();
		bonusPopup.AddAssets(loader, bonusData.result);
		seList.Clear();
		foreach (SEID id in System.Enum.GetValues(typeof(SEID))) {
			seList[(int)id] = null;
			loader.Add("se/" + (int)id);
		}
		// 音声読み込みのついでにコネクト演出の読み込みに
		SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);
		// Set replaces earlier onLoad handlers, so a repeated Show calls OnLoadAsset once per
		// load.
		EventDelegate.Set(loader.onLoad, OnLoadAsset);
		loader.Load(true);
	}

	public void OnLoadAsset() {
		gameObject.SetActive(true); // 半分くらいまだ表示できてないのでビミョー
		mainPanel.gameObject.SetActive(false);
		if (!string.IsNullOrEmpty(bonusData.banner_url)) {
			StartCoroutine(DownloadImage(bonusData, OnLoadImage));
		} else {
			OnLoadImage();
		}
    }

	void OnLoadImage() {
		SceneManager.instance.HideLoading(0f, false);
		mainPanel.gameObject.SetActive(true);
		// The keys are copied first because assigning into the dictionary while enumerating its
		// Keys can invalidate the enumerator.
		foreach (int id in seList.Keys.ToArray()) {
			seList[id] = loader.LoadObject("se/" + id, "" + id) as AudioClip;
		}
		if (bonusData != null) {
			bonusPopup.OnLoadAssets(loader);
		}
		targetPos = Vector3.zero;
		// An out-of-range index in bonusData falls back to the first item instead of failing in
		// Update.
		if (target < 0 || target >= items.Count) {
			target = 0;
		}
		update = false;
		InitAction();
		lights.gameObject.SetActive(false);
		revolver.gameObject.SetActive(false);
		wipeLights.gameObject.SetActive(true);
		wipeLights.transform.localPosition = targetPos;
		leftSprite.alpha = ALPHA_START;
		rightSprite.alpha = ALPHA_START;
		UITweener[] lAnims = wipeLights.GetComponents<UITweener>();
		foreach (UITweener tw in lAnims) {
			tw.ResetToBeginning();
			tw.PlayForward();
		}
		PlaySE(SEID.REVOLVER_START);
	}

	private IEnumerator DownloadImage(WeeklyBonus.WeeklyBonusData bdata, EventDelegate.Callback callback) {
		bdata.result.tex = null;
		string url = CommonURL.Filter(bdata.banner_url);
		using (WWW www = new WWW(string.Format("{0}{1}", MonoSingleton<ProtocolManager>.instance.GetDomain(), url))) {
			// Polls each frame until done or errored; the callback runs even on failure, leaving
			// result.tex null.
			while (!www.isDone && www.error == null) {
				yield return 0;
			}
			if (string.IsNullOrEmpty(www.error)) {
				bdata.result.tex = www.texture;
			} else {
				Debug.LogError("www Error:" + www.error);
			}
		}
		if (callback != null) {
			callback();
		}
		yield break;
	}

	public void OnWipeLightsFinished() {
		wipeLights.gameObject.SetActive(false);
		// Grows the wipe from the light position to four times scale while alpha drops from 1 to
		// 0.6, then OnFadeIn opens the slot panel.
		Wipe(0.2f, 
			targetPos, 
			new Vector3(0, 0, 0), 
			Vector3.zero, new Vector3(4, 4, 1), 
			1f, 0.6f, 
			OnFadeIn);
	}

	public void EndSlot() {
		gameObject.SetActive(false);
		update = false;
    }

	void OnFadeIn() {
		wipeAnim.gameObject.SetActive(false);
		slotPanel.gameObject.SetActive(true);
		msgLabel.text = Localization.Get("MYPG_WEEKLY_TOUCH_START");
		slotState = STATE.IDLE;
	}
	void StartSlot() {
		update = true;
		// The spin begins 0.2 seconds after the touch; zeroed expldTime and endTime put Update
		// back in the spinning phase.
		startTime = Time.time + 0.2f;
		expldTime = 0;
		endTime = 0;
		stopAngle = 0;
		stopRotate = false;
	}

	void Resume() {
		revolver.gameObject.SetActive(false);
		slotPanel.gameObject.SetActive(false);
		update = false;
		// Reverse of the opening wipe, ending in OnFadeOut and the popup.
		Wipe(0.2f, 
			Vector3.zero, new Vector3(4, 4, 1), 
			targetPos, new Vector3(0, 0, 0), 
			0.6f, 1f, 
			OnFadeOut);
	}
	void OnFadeOut() {
		wipeAnim.gameObject.SetActive(false);
		if (bonusData != null) {
			bonusPopup.Show(OnCloseBonusPopup);
		} else {
			OnCloseBonusPopup();
		}
	}
	private void OnCloseBonusPopup() {
		EndSlot();
		if (onFinished != null) {
			onFinished();
		}
	}

	public void OnTouch() {
		if (slotState == STATE.IDLE) {
			// 回転中にのみスキップ可能
			msgLabel.text = Localization.Get("MYPG_WEEKLY_TOUCH_STOP");
			slotState = STATE.ROTATE;
			StartSlot();
		} else if (slotState == STATE.ROTATE) {
			// 回転状態になったら自動タッチで演出スキップ対応
			slotState = STATE.STOP;
			// The next Update then starts the stop sequence; touches in other states do nothing.
			stopTime = 0f;
		}
    }

	void InitAction() {
		slotPanel.gameObject.SetActive(false);
		sortitems.Clear();
		// Items with an entry in slotdata get a tint and a name, or a no-ability look if the entry
		// is null; items past slotdata are blanks.
		for (int i = 0; i < items.Count; i++) {
			SlotItem item = items[i];
			sortitems.Add(item);
			lights.gameObject.SetActive(false);
			if (i < slotdata.Count) {
				item.color = new Color(0.7f, 1f, 0.7f, 1f);
				if (slotdata[i] != null) {
					item.noability.gameObject.SetActive(false);
					item.type.gameObject.SetActive(true);
					item.type.spriteName = "type_6";
					item.name.text = slotdata[i].name;
					item.capsule.gameObject.SetActive(true);
					item.capsule.spriteName = "ability_item2";
					item.fix.gameObject.SetActive(false);
				} else {
					item.noability.gameObject.SetActive(true);
					item.noability.spriteName = "no_ability2";
					item.type.gameObject.SetActive(false);
					item.capsule.gameObject.SetActive(true);
					item.capsule.spriteName = "ability_item3";
					item.fix.gameObject.SetActive(false);
				}
			} else {
				item.color = Color.white;
				item.noability.gameObject.SetActive(true);
				item.noability.spriteName = "no_ability1";
				item.type.gameObject.SetActive(false);
				item.capsule.gameObject.SetActive(true);
				item.capsule.spriteName = "ability_item1";
				item.fix.gameObject.SetActive(false);
			}
		}
		InitItem();
	}

	void Update () {
		if (!update) {
			return;
		}
		// Latest phase first: once endTime is set, reveal and spin code stop running.
		if (endTime != 0) {
			if (Time.time > endTime) {
				update = false;
				Resume();
			}
		} else if (expldTime != 0) {
			if (Time.time > expldTime) {
				SlotItem item = items[target];
				item.capsule.gameObject.SetActive(false);
				if (item.type.gameObject.activeSelf) {
					lights.gameObject.SetActive(true);
					TweenRotation rotation = lights.GetComponent<TweenRotation>();
					if (rotation != null) {
						// A whole-degree angle from 0 to 359; the light sweeps 135 degrees back
						// from it.
						float ang = Random.Range(0, 360);
						rotation.from = new Vector3(0, 0, ang);
						rotation.to = new Vector3(0, 0, ang - 135);
					}
					UITweener[] lAnims = lights.GetComponents<UITweener>();
					foreach (UITweener tween in lAnims) {
						tween.ResetToBeginning();
						tween.PlayForward();
					}
				}
				
				revolver.gameObject.SetActive(true);
				revolver.defaultMix = 0f;
				// An active type sprite marks a filled slot and picks the B animation and the
				// light burst.
				if (item.type.gameObject.activeSelf) {
					revolver.SetAnimation("revo_2-B", false);
				} else {
					revolver.SetAnimation("revo_2-A", false);
				}
				item.fix.gameObject.SetActive(true);
				UITweener[] anims = item.fix.GetComponents<UITweener>();
				foreach (UITweener tween in anims) {
					tween.ResetToBeginning();
					tween.PlayForward();
				}
				PlaySE(SEID.SLOT_FIX);
				// One second after the reveal Update calls Resume.
				endTime = Time.time + 1f;
			}
		} else if (Time.time > startTime) {
			float time = Time.time - startTime;
			// Each item trails the previous by PI2/count; with 8 items, item 2 is π/2 behind item
			// 0.
			float angle = ROUNDRATE * time;
			for (int i = 0; i < items.Count; i++) {
				SlotItem item = items[i];
				item.angle = angle - (i * PI2 / (float)items.Count);
			}
			if (time > stopTime && stopRotate == false) {
				// The first item RepositionItem lays out; with 8 items and target 3, idx is
				// (3+4+1)%8 = 0.
				int idx = (target + items.Count / 2 + 1) % items.Count;
				SlotItem item = items[idx];
				if (stopAngle == 0) {
					// Rounds up to the next whole turn above angle: at angle 20, (20+2π)/2π
					// truncates to 4, so stopAngle is 8π, about 25.1. The result is never 0, so
					// the check runs once.
					stopAngle = (int)((angle + PI2) / PI2) * PI2;
				}
				if (item.angle > stopAngle) {
					stopRotate = true;
					RepositionItem();
				}
			}
			// True only once every item has eased into its repositioned place.
			if (UpdateItem(angle)) {
				// stop
				leftSprite.alpha = ALPHA_START;
				rightSprite.alpha = ALPHA_START;
				revolver.gameObject.SetActive(false);
				SlotItem item = items[target];
				item.tween.ResetToBeginning();
				item.tween.PlayForward();
				// Lifts the winner above the depths from 20 upward that UpdateItem assigns, for up
				// to 20 items.
				item.depth = 40;
				expldTime = Time.time + 0.2f;
			} else {
				if (revolver.gameObject.activeSelf == false) {
					revolver.gameObject.SetActive(true);
					revolver.defaultMix = 0f;
					revolver.SetAnimation("revo_1", true);
					PlaySE(SEID.SLOT_START);
				}
			}
		}
	}

	/// <summary>
	/// Jumps to the reveal phase 0.2 seconds from now; it runs only while endTime is 0.
	/// </summary>
	public void ResumeHook() {
		expldTime = Time.time + 0.2f;
		update = true;
	}

	void InitItem() {
		// レイを変形して、オブジェクトを正円配置できると理想だが、
		// 計算が楽なので円錐の外側にアイテムを配置する。
		float scale = 1.0f;
		for (int i = 0; i < items.Count; i++) {
			SlotItem item = items[i];
			// Spreads items evenly over y from -180 to 180; five items sit at -180, -90, 0, 90 and
			// 180.
			float pos = (float)i / (float)(items.Count - 1);
			item.angle = 0;
			item.end = 0;
			item.stop = false;
			item.pos = Mathf.Lerp(-180f, 180f, pos);
			item.scale = scale;
			item.transform.localPosition = new Vector3(0, item.pos, 0);
			item.transform.localScale = new Vector3(scale, scale, 0);
		}
		leftSide.transform.localRotation = Quaternion.Euler(0, 70f, 0);
		rightSide.transform.localRotation = Quaternion.Euler(0, -70f, 0);
	}

	void RepositionItem() {
		for (int i = 0; i < items.Count; i++) {
			// Starting half a turn after the target puts the target at i = count - count/2 - 1:
			// the middle for 5 items, i = 3 of 0..7 for 8.
			int idx = (target + items.Count / 2 + 1 + i) % items.Count;
			SlotItem item = items[idx];
			float pos = (float)i / (float)(items.Count - 1);
			item.pos = Mathf.Lerp(-180f, 180f, positionCurve.Evaluate(pos));
			// cos(π·pos − π/2) equals sin(π·pos), so scale is 1.0 mid-list and 0.8 at the ends.
			item.scale = 0.8f + Mathf.Lerp(0f, 0.2f, Mathf.Cos(Mathf.PI * pos - 0.5f * Mathf.PI));
			// Recording the current angle lets UpdateItem ease the item from the drum onto this
			// layout over the next half turn.
			item.end = item.angle;
		}
	}

	public void OnTweenFinished(SlotItem item) {
	}

	// アイテムを回転してアニメーション
	bool UpdateItem(float angle) {
		bool stop = true;
		SlotItem nitem = null; //一番後ろのアイテム
		for (int i = 0; i < items.Count; i++) {
			SlotItem item = items[i];
			// Height is sin(angle+π)·100; scale runs from 1.0 at angle 0 to 0.5 at half a turn.
			float y = Mathf.Sin(item.angle + Mathf.PI);
			float z = Mathf.Cos(item.angle + Mathf.PI);
			float p = y * 100f;
			float s = 0.75f + (z > 0f ? -Mathf.Lerp(0f, 0.25f, z) : Mathf.Lerp(0f, 0.25f, -z));
			// During the first half turn items blend from the InitItem layout onto the drum;
			// negative angles clamp to the layout.
			if (item.angle < Mathf.PI) {
				float pos = (item.angle / Mathf.PI);
				p = Mathf.Lerp(item.pos, p, pos);
				s = Mathf.Lerp(item.scale, s, pos);
			} else if (item.end > 0f && item.angle > item.end) {
				if (nitem == null || item.end > nitem.end) {
					nitem = item;
				}
				float pos = (item.angle - item.end) / (Mathf.PI);
				p = Mathf.Lerp(p, item.pos, angleCurve.Evaluate(pos));
				s = Mathf.Lerp(s, item.scale, angleCurve.Evaluate(pos));
				// stop stays true once set; the spin ends only when every item has it.
				if (pos >= 1f) {
					item.stop = true;
				}
			}
			// アニメーション
			item.transform.localPosition = new Vector3(0, p, 0f);
			item.transform.localScale = new Vector3(s, s, 1f);
			if (item.stop == false) {
				stop = false;
			}
		}
		float alpha = 0f;
		// At angle π/2 alpha is 0.4 + 0.6·0.5 = 0.7; it dims again as items settle.
		if (angle < Mathf.PI) {
			alpha = angle / Mathf.PI;
		} else if (nitem != null) {
			alpha = 1f - (nitem.angle - nitem.end) / Mathf.PI;
		} else {
			alpha = 1f;
		}
		alpha = Mathf.Lerp(ALPHA_START, ALPHA_END, Mathf.Clamp01(alpha));
		leftSprite.alpha = alpha;
		rightSprite.alpha = alpha;
		
		leftSide.transform.localRotation = Quaternion.Euler(0, 70f, 360f * angle / PI2);
		rightSide.transform.localRotation = Quaternion.Euler(0, -70f, -360f * angle / PI2);
		// Larger items get higher depth and draw on top; scale differences under 0.01 compare
		// equal.
		sortitems.Sort(delegate(SlotItem a, SlotItem b) {
			return (int)((a.transform.localScale.x - b.transform.localScale.x) * 100f);
		}
		);
		for (int i = 0; i < sortitems.Count; i++) {
			sortitems[i].depth = i + 20;
		}
		return stop;
	}

	void Wipe(float duration, 
				Vector3 fromPos, Vector3 fromScale, 
				Vector3 toPos, Vector3 toScale,
				float fromAlpha, float toAlpha,
				EventDelegate.Callback callback) {
		wipeAnim.gameObject.SetActive(true);
		string animName = "wipe";
		// The clip is rebuilt on each call from two-key curves under the same name.
		AnimationClip clip =  wipeAnim.anim.GetClip(animName); 
        if ( clip == null ){
			clip = new AnimationClip();
		}
		clip.legacy = true;
		clip.ClearCurves();
		AnimationCurve cX = new AnimationCurve();
		AnimationCurve cY = new AnimationCurve();
		AnimationCurve sX = new AnimationCurve();
		AnimationCurve sY = new AnimationCurve();
		AnimationCurve crv = new AnimationCurve();
		cX.AddKey(0f, fromPos.x);
		cX.AddKey(duration, toPos.x);
		sX.AddKey(0, fromScale.x);
		sX.AddKey(duration, toScale.x);
		cY.AddKey(0f, fromPos.y);
		cY.AddKey(duration, toPos.y);
		sY.AddKey(0, fromScale.y);
		sY.AddKey(duration, toScale.y);
		crv.AddKey(0, fromAlpha);
		crv.AddKey(duration, toAlpha);
		clip.SetCurve("", typeof(Transform), "localPosition.x", cX);
		clip.SetCurve("", typeof(Transform), "localPosition.y", cY);
		clip.SetCurve("", typeof(Transform), "localScale.x", sX);
		clip.SetCurve("", typeof(Transform), "localScale.y", sY);
		clip.SetCurve("", typeof(UISprite), "mColor.a", crv);
		wipeAnim.anim.AddClip(clip, animName);
		// Clearing first makes the given callback the wipe's only finish handler, so each wipe
		// leads to one next step.
		wipeAnim.onFinished.Clear();
		EventDelegate.Add(wipeAnim.onFinished, callback);
		wipeAnim.Play(animName, true, false);
	}

	public void PlaySE(SEID id) {
		AudioClip se;
		if (seList.TryGetValue((int)id, out se)) {
			if (se != null) {
				MonoSingleton<SoundManager>.instance.PlaySE(se);
			}
		}
	}
}
