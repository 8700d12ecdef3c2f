/*
 * Plays the awakening animation for an accessory. AddAsset queues icons for the base accessory and
 * each non-zero-mid material, plus the sound effects. Show fades out BGM and spawns the shared
 * WakeUpMixedEffect direction under container. It passes in the before and after awakening counts,
 * the ability evolution count and hidden icon objects for the base and each material. When the
 * animation ends the touch sprite appears. OnClick then fades BGM back in, destroys the direction
 * and calls OnFinish.
 */
using System.Collections.Generic;
using UnityEngine;

public class CompositionAwakeAccsAction : CompositionContents
{
	public GameObject container;
	public GameObject directPrefab;
	public GameObject iconPrefab;
	public GameObject touchSprite;
	private AccessoryIconAsset iconAsset;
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
		if (this.iconAsset == null)
		{
			this.iconAsset = new AccessoryIconAsset(loader);
		}
		// The base accessory is added here along with the materials because Show builds an icon
		// for it too.
		this.iconAsset.AddLoadMasterId(this.accExeData.baseAccs.mid);

		foreach (var card in this.accsConfirmData.accessories)
		{
			if (card.mid != 0)
				this.iconAsset.AddLoadMasterId(card.mid);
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

		// The direction prefab is shared with the character flow, and this value selects its
		// accessory handling.
		direct._materialType = WakeUpMixedEffect.MaterialType.Accessory;
		direct._fromWakeUpCount = accExeData.before_awake;
		direct._toWakeUpCount = accExeData.after_awake;
		direct._abilityEvolutionCount = this.accExeData.ability_evo_cnt;
		
		// Icons are parented to this object rather than container, so the direction only holds
		// references. They start hidden and without colliders.
		var baseIcon = NGUITools.AddChild(base.gameObject, this.iconPrefab).GetComponent<AccessoryIconBase>();
		baseIcon.Init(this.accExeData.baseAccs, this.iconAsset);
		baseIcon.enableCollider = false;
		baseIcon.gameObject.SetActive(false);
		direct._basecharacter = baseIcon.gameObject;

		// Cleared first so the list holds only this run's materials.
		direct._materials.Clear();
		foreach (var card in this.accsConfirmData.accessories)	//accessories
		{
			var icon = NGUITools.AddChild(base.gameObject, this.iconPrefab).GetComponent<AccessoryIconBase>();
			icon.Init(card, this.iconAsset);
			icon.enableCollider = false;
			icon.gameObject.SetActive(false);
			direct._materials.Add(icon.gameObject);
		}
	}
	private void OnAnimationFinished()
	{
		// Nothing is scheduled here, so the scene waits for a touch to finish.
		this.touchSprite.SetActive(true);
	}
	private void OnClick()
	{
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
