using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Guides the player through a screen during the tutorial, and through a screen's first-time
/// guide afterwards. The screen runs the steps itself: NextStep gives the step number, and each
/// step either lets the navigation character speak (CharNavigate), points at UI parts the player
/// must use (UINavigate, continued by the screen's FinishedStep) or waits for a tap (TapWait).
/// Both the tutorial ("tutorial") and the first guide ("firstguide") come from the screen's reply
/// as { navi: navi character id, scenario: [ [ { text, voice }, ... ], ... ] }.
/// </summary>
public class TutorialGuide : MonoBehaviour
{
	/// <summary>Scenario numbers of the composition tutorial.</summary>
	public enum ScenCharType
	{
		COMP_ATTENTION_1 = 0,
		COMP_ATTENTION_2,
		COMP_ATTENTION_3,
		COMP_ATTENTION_4,
		COMP_ATTENTION_5,
		COMP_ATTENTION_6,
		COMP_ATTENTION_7,
		COMP_ATTENTION_8,
	}

	/// <summary>
	/// A UI part the player must use, with the one it is dragged onto if any. While guided both are
	/// lifted above the mask; ResetUI puts them back.
	/// </summary>
	public class UIParts
	{
		public GameObject target;
		public GameObject dragTarget;

		private Transform targetParent;
		private int targetIndex;
		private Transform dragParent;
		private int dragIndex;

		public UIParts(GameObject target, GameObject dragTarget = null)
		{
			this.target = target;
			this.dragTarget = dragTarget;
		}

		internal void Lift(Transform front)
		{
			targetParent = target.transform.parent;
			targetIndex = target.transform.GetSiblingIndex();
			target.transform.SetParent(front, true);
			if (dragTarget != null) {
				dragParent = dragTarget.transform.parent;
				dragIndex = dragTarget.transform.GetSiblingIndex();
				dragTarget.transform.SetParent(front, true);
			}
		}

		internal void Restore()
		{
			if (target != null) {
				target.transform.SetParent(targetParent, true);
				target.transform.SetSiblingIndex(targetIndex);
			}
			if (dragTarget != null) {
				dragTarget.transform.SetParent(dragParent, true);
				dragTarget.transform.SetSiblingIndex(dragIndex);
			}
		}
	}

	/// <summary>What the navigation character says in one go: lines with their voices.</summary>
	public class CharScenario
	{
		public List<string> texts = new List<string>();
		public List<string> voices = new List<string>();

		public CharScenario(object[] lines)
		{
			foreach (object line in lines) {
				IDictionary<string, object> data = line as IDictionary<string, object>;
				object val;
				texts.Add(data.TryGetValue("text", out val) ? val.ToString() : string.Empty);
				voices.Add(data.TryGetValue("voice", out val) ? val.ToString() : null);
			}
		}
	}

	[SerializeField]
	private UISprite mask;
	[SerializeField]
	private Transform front;
	[SerializeField]
	private GameObject pointer;
	[SerializeField]
	private GameObject naviChar;
	[SerializeField]
	private SpineUtility naviSpine;
	[SerializeField]
	private UILabel naviLabel;

	/// <summary>Continues the screen's steps when a step finishes without its own callback.</summary>
	public System.Action mainNaviHandler;

	private int step;
	private int naviId;
	private List<CharScenario> scenarios = new List<CharScenario>();
	private Dictionary<string, AudioClip> voiceClips = new Dictionary<string, AudioClip>();

	private List<UIParts> guidedParts = new List<UIParts>();
	private System.Action stepCallback;

	private CharScenario talking;
	private int talkLine;
	private System.Action talkCallback;

	private System.Action tapCallback;
	private float tapEnableTime;

	private bool _isFirstGuide;
	private System.Action firstGuideCallback;

	/// <summary>True while the screen has a first guide to show.</summary>
	public bool isFirstGuide { get { return _isFirstGuide; } }

	/// <summary>Reads the tutorial's navigation character and scenarios.</summary>
	public void LoadCharScenario(IDictionary<string, object> data)
	{
		scenarios.Clear();
		object val;
		if (data.TryGetValue("navi", out val)) {
			naviId = int.Parse(val.ToString());
		}
		if (data.TryGetValue("scenario", out val)) {
			foreach (object lines in val as object[]) {
				scenarios.Add(new CharScenario(lines as object[]));
			}
		}
	}

	/// <summary>Queues the navigation character and the voices of the scenarios.</summary>
	public void AddAssets(AssetBundleLoader loader)
	{
		loader.Add(NaviAssetName());
		foreach (CharScenario scenario in scenarios) {
			foreach (string voice in scenario.voices) {
				if (!string.IsNullOrEmpty(voice)) loader.Add("voice/" + voice);
			}
		}
	}

	/// <summary>Builds the navigation character from the loaded assets; it stays hidden until it speaks.</summary>
	public void OnLoadAssets(AssetBundleLoader loader)
	{
		naviSpine.Create(SpineUtility.Load(new SpineUtility.SpineAssetDirect(NaviAssetName(), "motion"), loader), string.Empty);
		naviSpine.defaultMix = 0.2f;
		foreach (CharScenario scenario in scenarios) {
			foreach (string voice in scenario.voices) {
				if (!string.IsNullOrEmpty(voice)) voiceClips[voice] = loader.LoadObject("voice/" + voice, voice) as AudioClip;
			}
		}
		naviChar.SetActive(false);
		pointer.SetActive(false);
	}

	/// <summary>The step to run now; each call moves on by one, starting at 0.</summary>
	public int NextStep()
	{
		return step++;
	}

	/// <summary>
	/// Called by the screen when the player has done what the step asked: the guided parts go
	/// back and the step's callback (or else mainNaviHandler) runs.
	/// </summary>
	public void FinishedStep()
	{
		ResetUI();
		System.Action callback = stepCallback ?? mainNaviHandler;
		stepCallback = null;
		if (callback != null) callback();
	}

	public CharScenario GetCharScenario(int index)
	{
		return index < scenarios.Count ? scenarios[index] : null;
	}

	/// <summary>
	/// The navigation character says the scenario line by line, a tap each; then callback. A
	/// scenario the reply did not hold has nothing to say, so callback runs at once.
	/// </summary>
	public void CharNavigate(CharScenario scenario, System.Action callback)
	{
		if (scenario == null || scenario.texts.Count == 0) {
			callback();
			return;
		}
		talking = scenario;
		talkLine = 0;
		talkCallback = callback;
		naviChar.SetActive(true);
		naviSpine.SetAnimation("001", true);
		ShowLine();
	}

	public void HideNaviChar()
	{
		MonoSingleton<SoundManager>.instance.StopVoice();
		naviChar.SetActive(false);
	}

	/// <summary>Lifts the parts above the mask and points at the first; FinishedStep goes on with callback.</summary>
	public void UINavigate(List<UIParts> parts, System.Action callback)
	{
		ResetUI();
		foreach (UIParts part in parts) {
			part.Lift(front);
			guidedParts.Add(part);
		}
		pointer.SetActive(true);
		pointer.transform.position = parts[0].target.transform.position;
		stepCallback = callback;
	}

	/// <summary>Puts guided parts back and hides the pointer.</summary>
	public void ResetUI()
	{
		foreach (UIParts part in guidedParts) {
			part.Restore();
		}
		guidedParts.Clear();
		pointer.SetActive(false);
	}

	/// <summary>The next tap on the guide, once delay seconds have passed, calls callback.</summary>
	public void TapWait(System.Action callback, float delay = 0f)
	{
		tapCallback = callback;
		tapEnableTime = Time.realtimeSinceStartup + delay;
	}

	/// <summary>The full-screen mask that keeps taps from the screen behind.</summary>
	public void SetMask(bool on)
	{
		mask.gameObject.SetActive(on);
	}

	/// <summary>Leaves the mask blocking taps but no longer darkening the screen.</summary>
	public void ClearMaskColor()
	{
		mask.color = Color.clear;
	}

	/// <summary>A tap on the guide (its mask or the navigation character's balloon).</summary>
	public void OnTap()
	{
		if (talking != null) {
			talkLine++;
			if (talkLine < talking.texts.Count) {
				ShowLine();
				return;
			}
			talking = null;
			System.Action callback = talkCallback;
			talkCallback = null;
			if (callback != null) callback();
			return;
		}
		if (tapCallback != null && Time.realtimeSinceStartup >= tapEnableTime) {
			System.Action callback = tapCallback;
			tapCallback = null;
			callback();
		}
	}

	/// <summary>Reads the first guide of the screen from its reply and queues its assets.</summary>
	public void ParseFirstGuide(AssetBundleLoader loader, IDictionary<string, object> param)
	{
		object val;
		_isFirstGuide = param.TryGetValue("firstguide", out val);
		if (_isFirstGuide) {
			LoadCharScenario(val as IDictionary<string, object>);
			AddAssets(loader);
		}
	}

	/// <summary>Builds the first guide once its assets are in; with useMask the guide covers the screen.</summary>
	public void OnLoadFirstGuide(AssetBundleLoader loader, bool useMask = true)
	{
		if (!_isFirstGuide) return;
		OnLoadAssets(loader);
		SetMask(useMask);
		gameObject.SetActive(true);
	}

	/// <summary>Plays the first guide's scenarios from index on, then closes the guide and calls callback.</summary>
	public void StartFirstGuide(int index = 0, bool useMask = true, System.Action callback = null)
	{
		firstGuideCallback = callback;
		SetMask(useMask);
		PlayFirstGuide(index);
	}

	private void PlayFirstGuide(int index)
	{
		if (index < scenarios.Count) {
			CharNavigate(scenarios[index], () => PlayFirstGuide(index + 1));
			return;
		}
		HideNaviChar();
		SetMask(false);
		_isFirstGuide = false;
		gameObject.SetActive(false);
		System.Action callback = firstGuideCallback;
		firstGuideCallback = null;
		if (callback != null) callback();
	}

	private void ShowLine()
	{
		naviLabel.text = talking.texts[talkLine];
		string voice = talking.voices[talkLine];
		AudioClip clip;
		if (!string.IsNullOrEmpty(voice) && voiceClips.TryGetValue(voice, out clip) && clip != null) {
			MonoSingleton<SoundManager>.instance.StopVoice();
			MonoSingleton<SoundManager>.instance.PlayVoice(clip);
		}
	}

	private string NaviAssetName()
	{
		return "quest/navi/navi_char_" + naviId;
	}
}
