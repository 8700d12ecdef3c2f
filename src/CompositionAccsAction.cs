/*
 * Plays the accessory enhancement effect. AddAsset queues the base accessory illustration, the
 * icons of the material accessories and the sound effects. Show builds the effect prefab, feeds it
 * the before and after level and exp rate, and hands it hidden material icons. When the effect
 * reports it has finished, the touch sprite appears, and a click then restores the BGM, clears the
 * container and ends the step.
 */
using UnityEngine;
using System.Collections.Generic;

public class CompositionAccsAction : CompositionContents {

	public GameObject container;
	public GameObject directPrefab;
	public GameObject iconPrefab;
	public GameObject touchSprite;

	AccessoryIconAsset iconAsset;

	GameObject directObject;

	static List<int> seids = new List<int> {
		501,
		502,
		503,
		504,
		505,
		506,
		507,
		508,
		509
	};



	public override void Init (Composition comp)
	{
		base.Init (comp);
	}

	public override void AddAsset (AssetBundleLoader loader)
	{
		loader.Add (new List<string>{
			"accs_illust/" + accExeData.baseAccs.mid,
		});

		// The icon asset is made once and reused on later AddAsset calls.
		if (iconAsset == null) {
			iconAsset = new AccessoryIconAsset (loader);
		}

		// 強化に使用するアクセサリアイコンをアセットに登録
		foreach(var data in accsConfirmData.accessories){
			// Entries with master id 0 get no icon load.
			if(data.mid != 0){
				iconAsset.AddLoadMasterId(data.mid);
			}
		}

		AddSE (loader, seids);
	}

	public override void Show (AssetBundleLoader loader, CompositionContents.OnFinishCallback callback)
	{
		touchSprite.SetActive (false);

		base.Show (loader, callback);

		// The BGM fades out for the effect, and OnFinishAction fades it back in.
		MonoSingleton<SoundManager> .instance.FadeOutBGM (0.0f, 1.0f);

		LoadSE (loader);

		directObject = NGUITools.AddChild (container, directPrefab);
		var straenth = directObject.GetComponent<StrengthAccesory> ();
		straenth.onFinish = OnAnimationFinished;
		straenth.onPlaySE = OnPlaySE;
		straenth.onPlayBGM = OnPlayBGM;

		// 元となるアクセサリのレベル、経験値を演出の値に設定
		straenth._fromLevel = accExeData.up_info.before_lv;
		straenth._toLevel = accExeData.up_info.after_lv;
		straenth._fromExpPercent = accExeData.up_info.before_exp_rate;
		straenth._toExpPercent = accExeData.up_info.after_exp_rate;

		// 土台アクセサリの設定
		straenth._baseCardTexture.mainTexture = loader.LoadObject ("accs_illust/" + accExeData.baseAccs.mid.ToString(), "Plate.png") as Texture2D;

		// 素材アクセサリの設定
		straenth._materials.Clear ();

		foreach (var data in accsConfirmData.accessories) {
			var icon = NGUITools.AddChild (base.gameObject, iconPrefab).GetComponent<AccessoryIconBase> ();
			icon.Init (data, iconAsset);
			icon.enableCollider = false;

			// アイコンは非表示にしておく
			icon.gameObject.SetActive (false);

			straenth._materials.Add (icon.gameObject);
		}
	}

	void OnAnimationFinished ()
	{
		touchSprite.SetActive (true);
	}

	void OnClick ()
	{
		// Cancels any scheduled OnFinishAction so it is not run a second time after this click.
		CancelInvoke ("OnFinishAction");
		OnFinishAction ();
	}

	void OnPlaySE (int soundID)
	{
		PlaySE (soundID);
	}

	void OnPlayBGM (int soundID)
	{
	}

	void OnFinishAction ()
	{
		MonoSingleton<SoundManager>.instance.FadeInBGM (0.0f, 1.0f);

		NGUITools.DestroyChildren (container.transform);

		OnFinish (null);
	}
}
