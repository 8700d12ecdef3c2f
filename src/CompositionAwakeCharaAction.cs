/*
 * Plays the awakening animation for a character. AddAsset queues the base character's bundle, the
 * icons of materials with a non-zero mid and the sound effects. Show fades out BGM and spawns the
 * shared WakeUpMixedEffect direction under container. It passes in the before and after awakening
 * counts, the ability evolution count and hidden icons for the base character and each material.
 * When the animation ends the touch sprite appears. OnClick then fades BGM back in, destroys the
 * direction and calls OnFinish.
 */
using System.Collections.Generic;
using UnityEngine;

public class CompositionAwakeCharaAction : CompositionContents
{
	public GameObject container;
	public GameObject directPrefab;
	public GameObject iconPrefab;
	public GameObject touchSprite;
	private CharacterIconAsset iconAsset;
	private GameObject directObject;

	private static List<int> seids = new List<int> {
		524,
		525,
		526,
		527,
		528,
		529,
	};

	public override void Init(Composition comp)
	{
		base.Init(comp);
	}
	public override void AddAsset(AssetBundleLoader loader)
	{
		// The bundle key is "char/" plus the base mid, e.g. mid 1234 gives "char/1234".
		loader.Add(new List<string> { "char/" + this.exeData.baseChara.mid });
		if (this.iconAsset == null)
		{
			this.iconAsset = new CharacterIconAsset(loader);
		}
		foreach (var mat in confirmData.materials)
		{
			if (mat.mid != 0)
				iconAsset.AddLoadMasterId(mat.mid);
		}

		this.AddSE(loader, seids);
	}
	public override void Show(AssetBundleLoader loader, OnFinishCallback callback)
	{
		this.touchSprite.SetActive(false);
		base.Show(loader, callback);

		SoundManager soundMgr = MonoSingleton<SoundManager>.instance;
		soundMgr.FadeOutBGM(0f, 1f);
		LoadSE(loader);

		this.directObject = NGUITools.AddChild(this.container, this.directPrefab);
		var direct = this.directObject.GetComponent<WakeUpMixedEffect>();
		direct.onFinish = this.OnAnimationFinished;
		direct.onPlaySE = OnPlaySE;
		direct.onPlayBGM = OnPlayBGM;

		// The direction prefab is shared with the accessory flow, and this value selects its
		// character handling.
		direct._materialType = WakeUpMixedEffect.MaterialType.Character;
		direct._fromWakeUpCount = exeData.before_awake;
		direct._toWakeUpCount = exeData.after_awake;
		direct._abilityEvolutionCount = this.exeData.ability_evo_cnt;

		// Icons are parented to this object rather than container, so the DestroyChildren in
		// OnFinishAction doesn't remove them.
		var baseIcon = NGUITools.AddChild(base.gameObject, this.iconPrefab).GetComponent<PlainCharacterIcon>();
		baseIcon.Init(this.exeData.baseChara, this.iconAsset);
		baseIcon.enableCollider = false;
		baseIcon.gameObject.SetActive(false);
		direct._basecharacter = baseIcon.gameObject;

		// Cleared first so the list holds only this run's materials.
		direct._materials.Clear();
		foreach (var card in confirmData.materials) //materials
		{
			var icon = NGUITools.AddChild(base.gameObject, this.iconPrefab).GetComponent<PlainCharacterIcon>();
			icon.Init(card, this.iconAsset);
			icon.enableCollider = false;
			icon.gameObject.SetActive(false);
			direct._materials.Add(icon.gameObject);
		}
	}
	private void OnAnimationFinished()
	{
		this.touchSprite.SetActive(true);
	}
	private void OnClick()
	{
		// Invoke and CancelInvoke use the method name string, so renaming OnFinishAction breaks
		// this call.
		base.CancelInvoke("OnFinishAction");
		this.OnFinishAction();
	}
	private void OnPlaySE(int soundID)
	{
		this.PlaySE(soundID);
	}
	private void OnPlayBGM(int soundID)
	{
	}
	private void OnFinishAction()
	{
		SoundManager soundMgr = MonoSingleton<SoundManager>.instance;
		soundMgr.FadeInBGM(0f, 1f);

		NGUITools.DestroyChildren(this.container.transform);
		OnFinish();
	}
}
