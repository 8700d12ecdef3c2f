/*
 * Shows one character's detail popup. It requests either the owned card's details or, for a
 * master-only view, its how-to-get data, and fills a shared detail record from the reply. It then
 * queues the needed asset bundles, and only after they load does it fill the labels,
 * illustrations, spine animations and the four sub-views. The control path is OnStartScene, then a
 * reply handler, then OnReceivedResponse, then OnLoadAsset. Leaving goes through ChangeScene,
 * which first saves a changed lock flag to the server when needed. It then either moves to another
 * scene or closes the popup and unloads the bundles it loaded itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class CharacterDetail : MonoBehaviour
{
	[SerializeField]
	AssetBundleLoader loader;

	[SerializeField]
	GameObject main;

	[SerializeField]
	CharacterDetailSpine charSpine;

	[SerializeField]
	SpineUtility backSpine;

	[SerializeField]
	UITexture illustTexture;

	[SerializeField]
	UITable iconTable;

	[SerializeField]
	CharacterIconBase charIcon;

	[SerializeField]
	CharacterDetailLockControl lockControl;

	[SerializeField]
	CharacterDetailFullIllust fullIllust;

	// キャラ名（上部）
	[SerializeField]
	UILabel charName;

	// キャラ名（下部）
	[SerializeField]
	UILabel charNamePrefix;

	[SerializeField]
	UITable switchTable;

	// レベル
	public UILabel charLevelLabel;

	public GameObject characterBoard;
	[SerializeField]
	List<GameObject> toggleButtons = new List<GameObject>();

	public CharacterDetailViewParam viewParam;
	public CharacterDetailViewSkill viewSkill;
	public CharacterDetailViewBase viewBase;
	public CharacterDetailViewProf viewProf;

	[SerializeField]
	OwnerDataView ownerDataView;

	// ロングタップボタン
	public Commons.LongTap conpositionBtn;

	private PopupParentInterface parent;

	private CharacterIconAsset iconAsset;
	private ItemIconAsset itemAsset;
	/// <summary>
	/// Set by a reply handler and read by nearly every later method, so those methods need a reply
	/// to have arrived first.
	/// </summary>
	private CharacterDetailData.Detail detailData;

	public CharacterDetailData.BootParam bootParam;

	/// <summary>
	/// The visible sub-view; ChangeView hides it before showing the next one.
	/// </summary>
	private GameObject currentView;

	private string illustTextureAssetName;

	// タップ位置調整用にマスターデータを退避しておく
	private MasterData.Character masterData;

	// 遷移時
	private SceneId changeSceneId;
	private object changeSceneParam;

	// 遷移メッセージ
	public GameObject message;
	public UILabel messageText;

	// 潜在スキル
	public CharacterDetailBaseSkillPlate uskillPlate;

	// スキルインフォ
	public CharacterDetailSkillInfo skillInfo;

	// 解放オープン
	public CharacterDetailUnlock unlockPopup;

	// フッターボタン
	[SerializeField]
	private UITable footerButtonTable;
	[SerializeField]
	private GameObject footerCloseButton;
	[SerializeField]
	private Commons.LongTap gotoAwakeSceneBtn;
	[SerializeField]
	private Commons.LongTap gotoCompositeSceneBtn;

	/// <summary>
	/// Asset names that CheckLoadedAndAdd reported as not yet loaded when queued; CloseDetail
	/// unloads these and clears the list, so bundles already loaded elsewhere stay loaded.
	/// </summary>
	private List<string> selfLoadAsset = new List<string>();

	/// <summary>
	/// Keeps the main panel hidden until OnLoadAsset finishes, and starts with the skill view as
	/// current so that the first ChangeView to another page hides it.
	/// </summary>
	void Awake()
	{
		main.gameObject.SetActive(false);
		skillInfo.onEvent = OnSkillDetailEvent;

		currentView = viewSkill.gameObject;

		lockControl.onStatusChange = OnLockStatusChange;

		iconAsset = new CharacterIconAsset (loader);
		itemAsset = new ItemIconAsset (loader);
	}

	/********************************************
	 * public
	 */
	// シーン開始
	public void OnStartScene(object param)
	{
		// A missing or wrong-typed parameter becomes a fresh default one whose cid is "0".
		bootParam = param as CharacterDetailData.BootParam;
		if (bootParam == null) {
			// パラメーター未設定ならIDオール０
			bootParam = new CharacterDetailData.BootParam ();
			bootParam.cid = "0";
		}

		// 呼び出し元を確保
		parent = bootParam.parent;

		// パラメーターデータチェック
		ProtocolService.DefaultService service = new ProtocolService.DefaultService ();
		// Master views ask by master id for how-to-get data, while owned cards ask by user and
		// card id; each branch registers its own reply handler, and both handlers end in
		// OnReceivedResponse.
		if (bootParam.isMaster) {
			service.url = "card/howtoget/";
			service.onRecieveResponse += OnReceiveHowtoGet;
			service.request.param.Add ("mid", bootParam.mid);
		} else {
			service.url = "card/carddetail/";
			service.onRecieveResponse += OnReceiveCharDetail;
			service.request.param.Add ("uid", bootParam.uid);
			service.request.param.Add ("cid", bootParam.cid);
		}
		service.isLoading = false;

		ProtocolManager.Request (service);

		// ローディングだけ出して待つ
		MonoSingleton<SceneManager>.instance.ShowLoading (true);
	}

	// シーン終了
	public void OnRemoveScene()
	{
		MonoSingleton<SoundManager>.instance.StopVoice ();
	}

	/********************************************
	 * private
	 */
	void OnReceiveCharDetail(ProtocolService.ProtocolServiceBase service)
	{
		IDictionary<string, object> param = service.responseObject.param;

		// データセット
		detailData = new CharacterDetailData.Detail (param);

		OnReceivedResponse ();
	}

	/// <summary>
	/// Builds the record from the master id alone, then copies each optional reply field only when
	/// present; flags arrive as integers where 1 means true, e.g. "isowned" of "1" sets isOwned and
	/// "0" clears it.
	/// </summary>
	void OnReceiveHowtoGet(ProtocolService.ProtocolServiceBase service)
	{
		detailData = new CharacterDetailData.Detail (bootParam.mid);

		IDictionary<string, object> param = service.responseObject.param;
		object data;

		// isowned存在判定
		if (param.TryGetValue ("isowned", out data)) {
			detailData.isOwned = (int.Parse (data.ToString()) == 1);
		}

		// svoice存在判定
		if (param.TryGetValue ("svoice", out data)) {
			object[] svoices = data as object[];
			foreach (object sound in svoices) {
				detailData.voiceIds.Add (sound.ToString ());
			}
		}
		// Provisional: OnLoadAsset recomputes this from the clips that actually load.
		detailData.enableVoice = (0 < detailData.voiceIds.Count);

		// rvoice存在判定
		if (param.TryGetValue ("rvoice", out data)) {
			object[] rvoices = data as object[];
			foreach (object sound in rvoices) {
				detailData.randVoiceIds.Add (sound.ToString ());
			}
		}

		// nospine存在判定
		if (param.TryGetValue ("nospine", out data)) {
			detailData.noSpine = (int.Parse (data.ToString()) == 1);
		}

		// hidetype存在判定
		if (param.TryGetValue ("hidetype", out data)) {
			// The integer is cast straight to HideType, so the server's values must match the
			// enum's numbering.
			detailData.hideType = (CharacterDetailData.Detail.HideType)(int.Parse (data.ToString()));
		}

		OnReceivedResponse ();
	}

	void OnReceivedResponse()
	{
		loader.Clear ();

		gotoCompositeSceneBtn.isEnabled = detailData.isEnableComposition;
		gotoAwakeSceneBtn.isEnabled = detailData.isEnableAwake;

		bool enableSkill = true;

		// Three layouts: with a favorite character the owner panel shows and all footer buttons
		// hide; a master view hides the skill tab and navigation but keeps the close button; an
		// owned card shows the navigation buttons.
		if (detailData.favorite != null && detailData.favorite.mid != 0) {
			gotoCompositeSceneBtn.gameObject.SetActive (false);
			gotoAwakeSceneBtn.gameObject.SetActive (false);

			footerCloseButton.SetActive(false);

			ownerDataView.AddAsset (detailData);
		} else {
			if (detailData.isMaster) {
				enableSkill = false;
				gotoCompositeSceneBtn.gameObject.SetActive (false);
				gotoAwakeSceneBtn.gameObject.SetActive (false);

				footerCloseButton.SetActive(true);

				ownerDataView.AddAsset (null);
			} else {
				gotoCompositeSceneBtn.gameObject.SetActive (true);
				gotoAwakeSceneBtn.gameObject.SetActive (true);

				footerCloseButton.SetActive(false);

				ownerDataView.AddAsset (null);
			}
		}

		foreach(GameObject button in toggleButtons) {
			if (button.name == "SwSkill") {
				button.SetActive(enableSkill);
			}
		}

		// Symbol-skill cards share one illustration per attribute; others use their master id,
		// e.g. mid 1001 gives "char_illust/1001".
		if (detailData.type == MasterDataDefine.CharaType.SYM_SKILL) {
			// シンボルスキル
			illustTextureAssetName = "char_illust/skill_" + CharacterIconBase.ResourceAttrName(detailData.attr);
		} else {
			illustTextureAssetName = "char_illust/" + detailData.mid.ToString();
		}

		// 背景
		loader.Add ("common/char_bg_effect_1");

		// キャラアイコン
		iconAsset.AddLoadMasterId(detailData.mid);

		// The character's spine bundle is skipped entirely when noSpine is set; every bundle
		// queued here that was not yet loaded is recorded for release in CloseDetail.
		if (!detailData.noSpine && !loader.CheckLoadedAndAdd("char/" + detailData.mid))
		{
			selfLoadAsset.Add("char/" + detailData.mid);
		}
		if (detailData.favorite != null && detailData.favorite.mid != 0 &&
		    !loader.CheckLoadedAndAdd("char/" + detailData.favorite.mid))
		{
			selfLoadAsset.Add("char/" + detailData.favorite.mid);
		}

		// イラスト
		if (!loader.CheckLoadedAndAdd(illustTextureAssetName)) {
			selfLoadAsset.Add(illustTextureAssetName);
		}

		// 個人会話
		foreach (string voiceId in detailData.voiceIds) {
			loader.Add ("voice/" + voiceId);
		}

		// ランダム会話
		foreach (string voiceId in detailData.randVoiceIds) {
			loader.Add ("voice/" + voiceId);
		}

		// ロード
		EventDelegate.Set (loader.onLoad, OnLoadAsset);
		loader.Load (true);
	}

	/// <summary>
	/// Runs once the loader finishes and does all UI setup, then hides the loading indicator and
	/// tells the parent the popup opened.
	/// </summary>
	public void OnLoadAsset()
	{
		// マスターデータ
		masterData = MonoSingleton<DataManager>.instance.GetCharacter (detailData.mid);
		if (masterData != null) {
			charName.text = masterData.name;
			charNamePrefix.text = masterData.byword;

			if (detailData.isMaster) {
				// マスターはMaxLv
				charLevelLabel.text = Localization.Format ("POP_CHARA_MAXLV_FORMAT", detailData.maxlevel);
			} else {
				charLevelLabel.text = Localization.Format ("POP_CHARA_LV_FORMAT", detailData.level, detailData.maxlevel);
			}
		} else {
			charName.text = string.Empty;
			charLevelLabel.text = string.Empty;
		}

		// 個人会話データ
		foreach (string voiceId in detailData.voiceIds) {
			// Voice ids are swapped for clips, and an id whose clip fails to load is dropped.
			// Voice playback is enabled only if at least one clip loaded, and the id lists are
			// cleared so the clips are the only source afterwards.
			AudioClip clip = loader.LoadObject ("voice/" + voiceId, voiceId) as AudioClip;
			if (clip != null) {
				detailData.voiceClips.Add (clip);
			}
		}
		detailData.enableVoice = (0 < detailData.voiceClips.Count);
		detailData.voiceIds.Clear ();

		// ランダム会話データ
		foreach (string voiceId in detailData.randVoiceIds) {
			AudioClip clip = loader.LoadObject ("voice/" + voiceId, voiceId) as AudioClip;
			if (clip != null) {
				detailData.randVoiceClips.Add (clip);
			}
		}
		detailData.enableRandomVoice = (0 < detailData.randVoiceClips.Count);
		detailData.randVoiceIds.Clear ();

		// 育成ボタン
		conpositionBtn.isEnabled = detailData.isCompositionBase;

		// ビュー切替
		string viewSwitch = bootParam.isMaster ? "SwParam" : "SwSkill";
		ChangeView(viewSwitch);

		// データセット
		main.gameObject.SetActive (true);

		// テーブル位置更新
		switchTable.Reposition ();
		iconTable.Reposition ();
		footerButtonTable.Reposition ();

		// 背景エフェクト
		SpineUtility.SpineAssetDirect sad = new SpineUtility.SpineAssetDirect ("common/char_bg_effect_1", "motion");
		backSpine.Create (SpineUtility.Load(sad, loader));

		// Only NORAML-type characters get a background animation name; for the rest it is null and
		// the background spine is hidden.
		string anim = BackEffectAnimationName();
		if (string.IsNullOrEmpty(anim)) {
			backSpine.gameObject.SetActive(false);
		} else {
			backSpine.SetAnimation (anim);
		}

		// キャラクターイラスト
		Texture2D illustTexture2 = loader.LoadObject (illustTextureAssetName, "N.png") as Texture2D;
		if (illustTexture2 != null) {
			illustTexture.mainTexture = illustTexture2;
			illustTexture.width = illustTexture2.width;
			illustTexture.height = illustTexture2.height;
		}

		// All絵
		Texture2D illust = loader.LoadObject (illustTextureAssetName, "L.png") as Texture2D;
		fullIllust.texture.mainTexture = illust;

		// キャラアイコン
		charIcon.Init (detailData, iconAsset, null);
		charIcon.LockMark(false);
		charIcon.enableAwakeMark = !bootParam.isMaster;
		charIcon.enbableCollider = false;

		// キャラSPINE
		charSpine.Init (loader, detailData);

		// 所有者情報セット
		ownerDataView.OnLoadAsset (detailData, iconAsset);

		// 各ページ
		viewParam.Init (loader, detailData);
		viewSkill.Init (loader, detailData, this);
		viewBase.Init (loader, detailData);
		viewProf.Init (loader, detailData);

		// ロックコントロール
		if (detailData.isMaster == false && detailData.isSelf == true) {
			lockControl.SetLock(detailData.flock != 0);
		} else {
			lockControl.gameObject.SetActive (false);
		}

		// 潜在スキル
		uskillPlate.Init ((detailData.latentSkill != null) ? (detailData.latentSkill.master) : (null));
		uskillPlate.onClickSkillDetail = OnClickLatentSkill;

		// loading終了
		MonoSingleton<SceneManager>.instance.HideLoading();

		// 呼び出し元のポップアップ操作
		if (parent != null) {
			parent.OnOpenPopup ();
		}

		// ゲーム経験値光エフェクト
		SetEffect ();
	}

	public void OnClickLatentSkill(MasterData.Skill skill)
	{
	}

	/// <summary>
	/// OPEN and CLOSE hide and restore the character spine only while the base view is active;
	/// TOBOOK opens the skill's detail; RELEASE opens the unlock popup.
	/// </summary>
	internal void OnSkillDetailEvent(CharacterDetailSkillInfo.EVENT ev, int skid, object obj = null)
	{
		switch (ev) {
		case CharacterDetailSkillInfo.EVENT.OPEN:
			if (viewBase.gameObject.activeSelf) {
				charSpine.SetActive(false);
			}
			// 開いたらキャラを隠す
			break;
		case CharacterDetailSkillInfo.EVENT.CLOSE:
			// 閉じたらキャラを戻す
			if (viewBase.gameObject.activeSelf) {
				charSpine.SetActive(true);
			}
			break;
		case CharacterDetailSkillInfo.EVENT.TOBOOK:
			// スキル匣表示
			if (bootParam.onTapSkillDetail != null) {
				// A caller-supplied handler takes over; otherwise the skill detail scene is added,
				// the parent is told the popup closed, and this scene is removed.
				bootParam.onTapSkillDetail.Invoke(skid);
			} else {
				// デフォルト設定
				SkillDetail.BootParam param = new SkillDetail.BootParam(); 
				param.skillId = skid;
				MonoSingleton<SceneManager>.instance.AddScene (
					SceneId.SkillDetail,
					param);

				// 呼び出し元のポップアップ操作
				if (parent != null) {
					parent.OnClosePopup ();
				}

				MonoSingleton<SceneManager>.instance.RemoveScene (SceneId.CharacterDetail);
			}

			break;
		case CharacterDetailSkillInfo.EVENT.RELEASE:
			// 枠解放、UIの更新
			unlockPopup.Show(detailData, OnUnloclDone);
			break;
		}
	}

	void OnUnloclDone(bool success)
	{
		if (success) {
			detailData.latentSkill.is_lock = false;
			detailData.latentSkill.use_flg = true;
		}
		viewBase.ReleaseLatentSkill();
		viewSkill.ReleaseLatentSkill();
	}

	/// <summary>
	/// Yields e.g. "detail_{attr}_{form}" from the attribute name and a rarity name; the second
	/// argument to CharRarityName tells whether the card's rarity differs from the master's base
	/// rarity.
	/// </summary>
	string BackEffectAnimationName()
	{
		string anim = null;
		if (masterData != null && masterData.type == MasterDataDefine.CharaType.NORAML) {
			string attr = CommonAtlasSprite.AttrName (detailData.attr);
			string form = CommonAtlasSprite.CharRarityName (detailData.rare, (detailData.rare != masterData.rare));
			anim = string.Format ("detail_{0}_{1}", attr, form);
		}
		return anim;
	}

	void SetEffect ()
	{
	}

	public void OnLockStatusChange(bool lockStatus)
	{
	}

	// 育成ボタン
	public void OnPressMenu(GameObject obj)
	{
		// Dispatches on the pressed object's name; each branch silently refuses when its flag is
		// off, otherwise it goes through ChangeScene so that a changed lock is saved first.
		switch (obj.name) {

		// 育成
		case "Composition":
			if (!detailData.isEnableComposition) {
				return;
			}

			ChangeScene (SceneId.Party, new Party.StartupInfo (Party.MODE.COMPOSITION, bootParam.cid));
			break;

		// 覚醒
		case "Awake":
			if (!detailData.isEnableAwake) {
				return;
			}

			ChangeScene (SceneId.Party, new Party.StartupInfo (Party.MODE.CHARA_AWAKE, bootParam.cid));
			break;
		}
	}

	public void OnChangeView(GameObject obj)
	{
		ChangeView (obj.name);
	}

	/// <summary>
	/// Maps a toggle name to a sub-view, and the parameter and base pages also show the character
	/// board. Voice stops only when the view really changes, and the matching toggle is switched on
	/// so code-driven switches keep the tabs in step.
	/// </summary>
	private void ChangeView(string name)
	{
		bool dispBoard = false;
		GameObject nextView = null;
		switch (name) {

		case "SwParam":
			dispBoard = true;
			nextView = viewParam.gameObject;
			break;
		
		case "SwSkill":
			nextView = viewSkill.gameObject;
			break;

		case "SwBase":
			dispBoard = true;
			nextView = viewBase.gameObject;
			break;

		case "SwProf":
			nextView = viewProf.gameObject;
			break;

		}

		characterBoard.SetActive (dispBoard);

		if (nextView != currentView) {
			//画面表示復帰
			MonoSingleton<SoundManager>.instance.StopVoice ();
			currentView.SetActive (false);
			nextView.SetActive (true);
			currentView = nextView;
		}

		// 切り替えボタンON
		GameObject toggleButton = toggleButtons.FirstOrDefault (b => b.name == name);
		if (toggleButton != null) {
			toggleButton.GetComponent<UIToggle> ().value = true;
		}
	}

	public void OnClickCharacterIllust()
	{
		if (detailData.isOwned) {
			fullIllust.Show();
		}
	}

	/// <summary>
	/// Stores the target, then compares the saved lock (flock == 1) with the toggle. On a
	/// difference it sends the toggle's value and continues in OnReceiveSaveLockStatus; otherwise
	/// it goes straight to OnPreChangeScene. Example: flock 0 with the toggle locked sends flock 1.
	/// </summary>
	private void ChangeScene(SceneId sceneId = SceneId.None, object bootParamater = null)
	{
		// パラメータを待避
		changeSceneId = sceneId;
		changeSceneParam = bootParamater;

		bool oldLock = (detailData.flock == 1);
		bool newLock = lockControl.GetLock();

		// ロック状態更新チェック
		if (oldLock != newLock ) {
			ProtocolService.DefaultService service = new ProtocolService.DefaultService ();
			service.url = "card/cardlock/";
			service.onRecieveResponse += OnReceiveSaveLockStatus;
			service.request.param.Add ("cid", detailData.cid);
			service.request.param.Add ("flock", (lockControl.GetLock() ? 1 : 0));
			service.isLoading = false;

			ProtocolManager.Request (service);

			// ローディングだけ出して待つ
			MonoSingleton<SceneManager>.instance.ShowLoading (true);

		} else {

			// 更新なしで遷移開始
			OnPreChangeScene ();
		}
	}

	public void OnReceiveSaveLockStatus(ProtocolService.ProtocolServiceBase service)
	{
		// A missing "flock" counts as 0, unlocked; the parent is told the server's returned value,
		// not the toggle's.
		IDictionary<string, object> param = service.responseObject.param;
		int latestFlock = 0;

		object retData;
		if (param.TryGetValue ("flock", out retData)) {
			latestFlock = int.Parse (retData.ToString());
		}

		// ロック変更通知
		if (parent != null) {
			bool check = (latestFlock == 1);
			parent.OnChangeLockState (detailData.cid, check);
		}

		MonoSingleton<SceneManager>.instance.HideLoading();

		// 遷移開始
		OnPreChangeScene ();
	}

	private void OnPreChangeScene()
	{
		// SceneId.None, passed by OnClickCancel, closes the popup instead of changing scene.
		if (changeSceneId == SceneId.None) {
			CloseDetail ();
		} else {
			MonoSingleton<SceneManager>.instance.ChangeScene (changeSceneId, changeSceneParam);
		}
	}

	public void OnClickCancel()
	{
		ChangeScene (SceneId.None, null);
	}

	public void ShowMessage(string text)
	{
		messageText.text = text;
		message.SetActive (true);
	}

	public void OnCloseMessage()
	{
		message.SetActive (false);
	}

	/// <summary>
	/// Hides the panel, notifies the parent, unloads only the bundles this popup loaded itself,
	/// then removes the scene named by its SceneRoot.
	/// </summary>
	public void CloseDetail()
	{
		main.gameObject.SetActive (false);

		if (parent != null) {
			parent.OnClosePopup ();
		}

		foreach (string name in selfLoadAsset) {
			loader.Unload(name);
		}
		selfLoadAsset.Clear ();

		SceneId sceneId = GetComponent<SceneRoot>().sceneId;
		MonoSingleton<SceneManager>.instance.RemoveScene (sceneId);
	}

	public void OnClickReturn()
	{
		OnClickCancel ();
	}

	// 個人会話
	public void OnPlayVoice()
	{
		if (detailData.enableVoice) {

			// 通知　適当に選択
			MonoSingleton<SoundManager>.instance.StopVoice ();
			// Random.Range with ints excludes the upper bound, so with 3 clips the index is 0, 1
			// or 2; enableVoice is true only when the list is non-empty.
			AudioClip clip = detailData.voiceClips [Random.Range (0, detailData.voiceClips.Count)];
			MonoSingleton<SoundManager>.instance.PlayVoice (clip);
		}
	}

	// ランダム会話
	public void OnPlayRandomVoice()
	{
		if (detailData.enableRandomVoice) {

			// ランダムだから適当に再生
			MonoSingleton<SoundManager>.instance.StopVoice ();
			// Same pick as OnPlayVoice over the random clips, guarded by its own flag.
			AudioClip clip = detailData.randVoiceClips [Random.Range (0, detailData.randVoiceClips.Count)];
			MonoSingleton<SoundManager>.instance.PlayVoice (clip);
		}
	}

	/// <summary>
	/// Jumps to the character list at this card without the lock check that ChangeScene performs.
	/// </summary>
	public void OnMoveScene()
	{
		Party.StartupInfo info = new Party.StartupInfo (Party.MODE.CHARLIST, detailData.cid);
		MonoSingleton<SceneManager>.instance.ChangeScene (SceneId.Party, info);
	}
		
	[System.Serializable]
	class OwnerDataView
	{
		[SerializeField]
		GameObject baseObject;

		[SerializeField]
		CharacterIconBase favoriteIcon;	// お気に入りキャラクター所有時
		[SerializeField]
		UILabel userNameLabel;	// ユーザー名（所有時）
		[SerializeField]
		UILabel userRankLabel; // ユーザーランク(所有時)
		[SerializeField]
		Commons.UserTitlePrefab titlePrefab; //所持称号
		[SerializeField]
		UISprite heartSprite;	// ハートマーク（所有時）
		[SerializeField]
		UILabel guildLabel;	// ギルド名（所有時）

		internal void AddAsset(CharacterDetailData.Detail detailData = null)
		{
			if (detailData != null) {
				baseObject.SetActive(true);
				titlePrefab.Init (detailData.title1, detailData.title2);
				userNameLabel.text = detailData.uname;
				userRankLabel.text = detailData.ulevel.ToString();
				guildLabel.text = detailData.gname;
				// friend values 1 and 2 pick two heart sprites; any other value clears the sprite.
				switch(detailData.friend) {
				default:
					heartSprite.spriteName = null;
					break;
				case 1:
					heartSprite.spriteName = "user_data_friend_on_light";
					break;
				case 2:
					heartSprite.spriteName = "user_data_friend_on";
					break;
				}
			} else {
				baseObject.SetActive(false);
			}
		}

		internal void OnLoadAsset(CharacterDetailData.Detail detailData, CharacterIconAsset iconAsset)
		{
			if (detailData != null && iconAsset != null && baseObject.activeSelf) {
				if (detailData.favorite != null && detailData.favorite.mid != 0) {
					favoriteIcon.Init (detailData.favorite, iconAsset, null);
				}
			}
		}
	}
}
