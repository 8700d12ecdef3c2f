/*
 * Plays the character strengthening animation. AddAsset queues the base character's bundle, the
 * icons of materials with a non-zero mid and the sound effects on the loader. Show relies on the
 * iconAsset that AddAsset creates. Show fades out BGM, spawns the direction prefab under container
 * and fills its counters and hidden material icons from exeData and confirmData. It also builds a
 * Spine model of the base character. The direction calls back: onStart reveals the model, and
 * onFinish shows the touch sprite. OnClick and OnFinishAction then restore BGM, clear container
 * and call OnFinish.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CompositionAction : CompositionContents
{
	public GameObject container;
	public GameObject directPrefab;
	public GameObject iconPrefab;
	public GameObject touchSprite;
	private CharacterIconAsset iconAsset;
	private GameObject directObject;
	private SpineUtility spine;

	/// <summary>
	/// Sound effect ids queued by AddSE and loaded in Show, so OnPlaySE can play them during the
	/// animation.
	/// </summary>
	private static List<int> seids = new List<int> {
		501,
		502,
		503,
		504,
		505,
		506,
		507,
		508,
		509,
	};
	
	public override void Init(Composition comp)
	{
		base.Init(comp);
	}
	public override void AddAsset(AssetBundleLoader loader)
	{
		// The bundle key is "char/" plus the base mid, e.g. mid 1234 gives "char/1234".
		loader.Add(new List<string> { "char/"+this.exeData.baseChara.mid});
		
		// Created only once, so a repeated AddAsset adds ids to the same asset set.
		if (this.iconAsset == null)
		{
			this.iconAsset = new CharacterIconAsset(loader);
		}
		foreach (var mat in confirmData.materials)
		{
			if (mat.mid != 0)
				iconAsset.AddLoadMasterId(mat.mid);
		}

		AddSE(loader, seids);
	}
	public override void Show(AssetBundleLoader loader, OnFinishCallback callback)
	{
		// Kept hidden until OnAnimationFinished, so a touch can't end the scene early.
		this.touchSprite.SetActive(false);
		base.Show(loader,callback);
		
		SoundManager soundMgr = MonoSingleton<SoundManager>.instance;
		soundMgr.FadeOutBGM(0f, 1f);
		LoadSE(loader);
		
		
		// Parenting to container lets OnFinishAction's DestroyChildren remove the direction.
		this.directObject = NGUITools.AddChild(this.container, this.directPrefab);
		var direct = this.directObject.GetComponent<StrengthMixed>();
		
		direct.onStart = this.OnAnimationStart;
		direct.onFinish = this.OnAnimationFinished;
		direct.onPlaySE = OnPlaySE;
		direct.onPlayBGM = OnPlayBGM;

		// Counters are reset before counting because they sit on the prefab instance. For example,
		// ability types [1,1,2] give evolution 2 and inheritance 1, and other types are ignored.
		direct._dummycharacter.gameObject.SetActive(false);
		direct._abilityInheritanceCount = 0;
		direct._abilityEvolutionCount = 0;
		direct._skillInheritanceCount = 0;
		direct._skillEvolutionCount = 0;
		direct._ultimateSkillFlag = false;
		foreach (var skill_and_new in exeData.abilities)
		{
			switch (skill_and_new.type)
			{
				case 1:
					direct._abilityEvolutionCount++;
					break;
				case 2:
					direct._abilityInheritanceCount++;
					break;
			}
		}
		foreach (var skill_and_new in exeData.skills)
		{
			switch (skill_and_new.type)
			{
				case 1:
					direct._skillEvolutionCount++;
					break;
				case 2:
					direct._skillInheritanceCount++;
					break;
				// Any number of type-4 skills just sets the flag to true.
				case 4:
					direct._ultimateSkillFlag = true;
					break;
			}
		}
		direct._shingiFlag = exeData.god_flg;
		direct._fromLevel = exeData.up_info.before_lv;
		direct._toLevel = exeData.up_info.after_lv;
		direct._fromExpPercent = exeData.up_info.before_exp_rate;
		direct._toExpPercent = exeData.up_info.after_exp_rate;
		
		direct._material_cards.Clear();
		List<CharacterIcon.Data> materials;
		// Book materials come from confirmData.books, and the count below uses the list built
		// here.
		if (matType == Composition.MATTYPE.BOOK)
			materials = confirmData.books.Cast<CharacterIcon.Data>().ToList();
		else
			materials = confirmData.materials.Cast<CharacterIcon.Data>().ToList();	// CompositionData.Char

		foreach (var card in materials)
		{
			// Icons go under this object, not container, so DestroyChildren in OnFinishAction
			// leaves them. They start hidden with the collider off, and the direction decides when
			// to show them.
			var icon = NGUITools.AddChild(base.gameObject, this.iconPrefab).GetComponent<PlainCharacterIcon>();
			icon.Init(card, this.iconAsset);
			icon.gameObject.SetActive(false);
			icon.enableCollider = false;
			direct._material_cards.Add(icon.gameObject);
		}
		direct._materialCount = materials.Count;

		
		// The model stays hidden until OnAnimationStart activates it in a looping idle.
		this.spine = direct._spinecharacter.AddComponent<SpineUtility>();
		this.spine.gameObject.SetActive(false);
		this.spine.SetAsset(new SpineUtility.SpineAsset("char", (int)exeData.baseChara.mid, "motion"));
		this.spine.LoadAsset(loader);
		this.spine.Create(null);
		this.spine.sortingOrder = 1;
	}
	private void OnAnimationStart()
	{
		this.spine.gameObject.SetActive(true);
		this.spine.SetAnimation(CHRANIM.IDLE, true);
	}
	private void OnAnimationFinished()
	{
		this.touchSprite.SetActive(true);
		// Only the tutorial finishes by itself after 0.5 s. Otherwise the scene waits for OnClick.
		if (MonoSingleton<ProtocolManager>.instance.isTutorial)
		{
			base.Invoke("OnFinishAction", 0.5f);
		}
	}
	private void OnClick()
	{
		// Cancels the pending tutorial Invoke so OnFinishAction doesn't run twice. Invoke works by
		// method name, so renaming OnFinishAction breaks both calls.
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
