/*
 * Drives the composition screen as a chain of CompositionContents screens held in one list, moving
 * between them with a request-then-load pattern. Each user step arrives in OnFinshContent, which
 * dispatches on the current screen to a method that either sends a ProtocolService request or
 * picks the next screen directly. Response handlers build the shared data objects (compData,
 * confirmData, exeData and the equipment variants), set nextContent and call
 * PrepareToShowNextContent. The loader's onLoad event then runs OnLoadAsset, which hides
 * currentContent, promotes nextContent and shows it with OnFinshContent as its finish callback.
 * cmpMode and awakeMode, set at scene start, choose URLs, request keys and target screens
 * throughout, and a tutorial guide is stepped alongside when the tutorial flag is on.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Commons;
using CompositionData;

public class Composition : MonoBehaviour
{
	/// <summary>
	/// Boot parameter accepted by OnStartScene; besides the id it carries the mode and awake
	/// setting, which a plain string boot parameter leaves unchanged.
	/// </summary>
	public class Param
	{
		public AWAKE awake;
		/// <summary>
		/// A null or empty id opens the list screen through the top request; any other value is
		/// sent to the select API by Restart.
		/// </summary>
		public string id = string.Empty;
		public MODE mode;

		public Param(string id, MODE mode = MODE.CHARACTER, AWAKE awake = AWAKE.OFF)
		{
			this.id = id;
			this.mode = mode;
			this.awake = awake;
		}
	}

	/// <summary>
	/// 合成モード
	/// </summary>
	public enum MODE
	{
		CHARACTER, // キャラ合成モード
		ACCESSORY, // 装備合成モード
		/// <summary>
		/// Shares the value 0 with CHARACTER, so a comparison against either name matches both.
		/// </summary>
		SKILL_BOOK = CHARACTER, // the base select screen's name for CHARACTER
	}

	/// <summary>
	/// 素材選択モード
	/// </summary>
	public enum TYPE
	{
		ABILITY,	// 特殊能力スロット選択
		SKILL,		// スキルスロット選択
	}

	/// <summary>
	/// 覚醒合成モード
	/// </summary>
	public enum AWAKE
	{
		OFF,
		ON,
	}

	/// <summary>
	/// 合成結果表示タイプ
	/// </summary>
	public enum COMPTYPE
	{
		GRAN,
		COIN,
		MONSTER_COIN, // read by CompositionBaseSkillItem; nothing sets it
	}

	/// <summary>
	/// 素材タイプ
	/// </summary>
	public enum MATTYPE
	{
		CHAR,
		/// <summary>
		/// BOOK makes OnComposeConfirm, RecalculateCompositionPrice and OnComposeExecute send skill
		/// ids under "skillids" instead of material cids under "materials".
		/// </summary>
		BOOK,
		CHARACTER = CHAR, // the material select screen's name for CHAR
	}

	/// <summary>
	/// 合成オブジェクト
	/// </summary>
	[SerializeField]
	List<CompositionContents> contents = new List<CompositionContents>();

	/// <summary>
	/// アセットバンドルローダー
	/// </summary>
	[SerializeField]
	AssetBundleLoader loader;

	/// <summary>
	/// メインビュー
	/// </summary>
	[SerializeField]
	GameObject main;

	/// <summary>
	/// 合成ボタン群オブジェクト
	/// </summary>
	[SerializeField]
	GameObject comButons;

	/// <summary>
	/// ヘルプボタン
	/// </summary>
	[SerializeField]
	HelpButton helpButton;

	/// <summary>
	/// エラーポップアップ
	/// </summary>
	[SerializeField]
	CompositionExeError exeError;

	/// <summary>
	/// マスク用パネル
	/// </summary>
	[SerializeField]
	GameObject maskPanel;

	/// <summary>
	/// 吹き出しボタン
	/// </summary>
	[SerializeField]
	LongTap tipsButton;

	/// <summary>
	/// 背景テクスチャ
	/// </summary>
	[SerializeField]
	public UITexture bgTexture;

	/// <summary>
	/// スキル進化キャンセルポップアップ
	/// </summary>
	[SerializeField]
	CompositionSkillEvolutionCancelPopup evolutionCancelPopup;

	/// <summary>
	/// スキル進化有無確認
	/// </summary>
	[SerializeField]
	CompositionSkillEvolutionCheckPopup evoCheckPopup;

	/// <summary>
	/// チュートリアルガイド
	/// </summary>
	[SerializeField]
	TutorialGuide tutorialGuide;

	/// <summary>
	/// 合成情報データ
	/// </summary>
	[HideInInspector]
	public CompositionData.Composition compData;

	/// <summary>
	/// 合成確認情報データ
	/// </summary>
	[HideInInspector]
	public CompositionData.CompositionConfirm confirmData;

	/// <summary>
	/// 装備合成確認情報データ
	/// </summary>
	[HideInInspector]
	public CompositionData.CompositionAccsConfirm accsConfirmData;

	/// <summary>
	/// 合成情報データ
	/// </summary>
	[HideInInspector]
	public CompositionData.CompositionExecute exeData;

	/// <summary>
	/// 装備合成結果データ
	/// </summary>
	[HideInInspector]
	public CompositionData.CompositionAccsExecute accExeData;

	/// <summary>
	/// キャラクターアイコンアセットファイル名
	/// </summary>
	[HideInInspector]
	public CharacterIconAsset charAsset;

	/// <summary>
	/// 装備アイコンアセットファイル名
	/// </summary>
	[HideInInspector]
	public AccessoryIconAsset accsAsset;

	/// <summary>
	/// 合成モード
	/// </summary>
	[HideInInspector]
	public MODE cmpMode;

	/// <summary>
	/// 覚醒合成モード
	/// </summary>
	[HideInInspector]
	public AWAKE awakeMode;

	/// <summary>
	/// 覚醒マテリアルタイプ
	/// </summary>
	[HideInInspector]
	public MATTYPE matType;

	/// <summary>
	/// オススメキャラ表示
	/// </summary>
	[HideInInspector]
	public bool recommendShow;

	/// <summary>
	/// 合成結果表示タイプ
	/// </summary>
	[HideInInspector]
	public COMPTYPE cmpType;

	/// <summary>
	/// スキルセット有りのポップアップ表示を促しているかフラグ
	/// </summary>
	[HideInInspector]
	public bool skillSetContinue;

	/// <summary>
	/// スキル進化フラグリセット用フラグ
	/// </summary>
	[HideInInspector]
	public bool resetFilter = true;

	/// <summary>
	/// 選択中のテーブル。
	/// </summary>
	private CompositionContents currentContent;

	/// <summary>
	/// 次に表示するテーブル
	/// </summary>
	private CompositionContents nextContent;

	/// <summary>
	/// 該当のコンテンツを検索
	/// </summary>
	/// <param name="cont"></param>
	/// <returns></returns>
	CompositionContents GetContent(CompositionContents.CONTENT cont)
	{
		// Linear search that converts each entry to its CONTENT value; the first match wins, and a
		// missing screen yields null. Callers use the result directly, so every CONTENT this class
		// asks for must be present in the list.
		foreach (CompositionContents content in contents)
		{
			if ((CompositionContents.CONTENT)content == cont)
			{
				return content;
			}
		}
		return null;
	}

	/// <summary>
	/// キャラクター画像を取得する
	/// </summary>
	/// <returns></returns>
	public CharacterIconAsset GetCharacterIconAsset()
	{
		return this.charAsset;
	}

	/// <summary>
	/// 初期化
	/// </summary>
	void Awake()
	{
		// 不要なので非表示
		main.gameObject.SetActive(false);
		// The mask stays on until the first OnLoadAsset, which hides it and reveals main.
		maskPanel.gameObject.SetActive(true);

		// Every screen starts hidden and receives this controller through Init before any of them
		// is shown.
		foreach (CompositionContents content in this.contents)
		{
			content.gameObject.SetActive(false);
			content.Init(this);
		}
		this.currentContent = null;
		this.nextContent = null;

		// キャラ・装備画像アセットファイル
		this.charAsset = new CharacterIconAsset(loader);
		this.accsAsset = new AccessoryIconAsset(loader);
		// OnLoadAsset becomes the loader's completion handler, so every load started by the
		// handlers below ends there. EventDelegate.Set replaces any handlers already in the list.
		EventDelegate.Set(this.loader.onLoad, new EventDelegate.Callback(this.OnLoadAsset));
	}

	/// <summary>
	/// 合成画面開く
	/// </summary>
	/// <param name="bootParam"></param>
	public void OnStartScene(object bootParam)
	{
		// A non-null bootParam that is neither a Param nor a string gives a null id through the as
		// cast, which opens the list screen. With a string id, cmpMode and awakeMode keep whatever
		// values they already hold.
		string id = string.Empty;
		if (bootParam != null)
		{
			if (bootParam is Composition.Param)
			{
				Composition.Param param = bootParam as Composition.Param;
				id = param.id;
				this.cmpMode = param.mode;
				this.awakeMode = param.awake;
			}
			else
			{
				id = bootParam as string;
			}
		}

		// オススメキャラフラグ
		recommendShow = false;

		// スキルセットフラグ
		skillSetContinue = false;

		// 吹き出しボタン表示/非表示
		tipsButton.gameObject.SetActive(this.awakeMode == AWAKE.ON);

		// 初期化情報取得実行
		CompositionStart(id);
	}

	/// <summary>
	/// 合成画面起動
	/// </summary>
	/// <param name="id"></param>
	void CompositionStart(string id)
	{
		// The help topic is chosen from awakeMode on every start, including the restarts triggered
		// from the result screens.
		this.helpButton.SetId(this.awakeMode == AWAKE.ON ? HelpButton.HelpId.COMPOSITION_AWAKE : HelpButton.HelpId.COMPOSITION);

		if (!string.IsNullOrEmpty(id))
		{
			// 選択中のMY装備から呼ばれた場合はここにくる
			Restart(id);
		}
		else
		{
			ProtocolService.DefaultService service = new ProtocolService.DefaultService();
			// The tutorial URL takes precedence over awake mode.
			if (ProtocolManager.instance.isTutorial)
			{
				service.url = "tutorial/composition/";
			}
			else
			{
				service.url = this.awakeMode == AWAKE.ON ? "composition/awake/" : "composition/";
			}
			service.onRecieveResponse += OnReceiveComposeTop;
			// The loading overlay shown below stays up until OnLoadAsset or an error branch hides
			// it.
			service.isLoading = false;
			ProtocolManager.Request(service);
			SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0.0f);
		}
	}

	/// <summary>
	/// 合成画面構成API受信
	/// </summary>
	/// <param name="service"></param>
	public void OnReceiveComposeTop(ProtocolService.ProtocolServiceBase service)
	{
		// Clearing the loader after choosing BASE drops the previous screen's asset list, so only
		// this screen's, the guide's and the background assets are loaded.
		this.nextContent = GetContent(CompositionContents.CONTENT.BASE);
		loader.Clear();

		// compData must exist before the load completes, because OnLoadAsset reads
		// compData.skillsetflg first thing.
		this.compData = new CompositionData.Composition(service.responseObject.param, charAsset, accsAsset);

		nextContent.AddAsset(loader);

		// チュートリアルか確認し、受信したScenarioをセットする
		if (ProtocolManager.instance.isTutorial)
		{
			IDictionary<string, object> param = service.responseObject.param;
			object objTutorial;
			if (param.TryGetValue("tutorial", out objTutorial))
			{
				tutorialGuide.LoadCharScenario(objTutorial as IDictionary<string, object>);
			}

			tutorialGuide.AddAssets(loader);
		}
		else
		{
			// Outside the tutorial the same response is handed to the first-time guide together
			// with the loader, before Load is called.
			tutorialGuide.ParseFirstGuide(loader, service.responseObject.param);
		}

		// 背景
		loader.Add("common_bg/common_bg_1");

		loader.Load(true);
	}

	/// <summary>
	/// 合成画面再起動
	/// </summary>
	/// <param name="id"></param>
	void Restart(string id)
	{
		// A null or empty id does nothing, leaving the current screen and overlay as they are.
		if (string.IsNullOrEmpty(id))
		{
			return;
		}
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = this.awakeMode == AWAKE.ON ? "composition/awake/select/" : "composition/select/";
		service.onRecieveResponse += OnReceiveComposeSelect;
		// The select API takes both ids and the one not in use is sent as "0". For example,
		// accessory mode with id "77" sends cid "0" and eid "77"; character mode sends cid "77"
		// and eid "0".
		if (cmpMode == MODE.ACCESSORY)
		{
			service.request.param.Add("cid", "0");
			service.request.param.Add("eid", id.ToString());
		}
		else
		{
			service.request.param.Add("cid", id.ToString());
			service.request.param.Add("eid", "0");
		}
		service.isLoading = false;
		ProtocolManager.Request(service);
		SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0.0f);
	}

	/// <summary>
	/// 基本素材選択
	/// </summary>
	/// <param name="item"></param>
	void OnBaseSelect(IconInterface item)
	{
		// item is whatever the BASE screen passed to its finish callback.
		if (cmpMode == MODE.ACCESSORY)
		{
            //MyEquipの選択アイコンを取得
			AccessoryIcon baseItem = item.GetComponent<AccessoryIcon>();
			// Without an AccessoryIcon component nothing happens and the BASE screen stays.
			if (baseItem != null)
			{
				//MyEquipで強化を選択していた場合
				if (this.awakeMode == AWAKE.ON)
				{
					// In awake mode choosing a base goes through the select API, which rebuilds
					// compData and loads MATERIAL via OnReceiveComposeSelect.
					Restart(baseItem.data.eid);
				}
				else
				{
                    //コンポに表示する情報を更新する
					compData.baseAccsData = baseItem.data;

					// 次の画面のアセットを読み込む
					nextContent = GetContent(CompositionContents.CONTENT.MATERIAL);
					// Equipment materials need no skill evolution lookup, so MATERIAL is loaded at
					// once with no request.
					loader.Clear();
					nextContent.AddAsset(loader);

					loader.Load(true);
				}
			}
		}
		else if (cmpMode == MODE.CHARACTER)
		{
			CharacterIcon.Data data = null;

            //MyCharから渡されたスタイルを取得+チェック
			CharacterIcon charItem = item.GetComponent<CharacterIcon>();
			// Icons from the character list carry CharacterIcon and frames from a previous
			// composition carry CompositionCharItemFrame; with neither, data stays null and
			// nothing happens.
			if (charItem != null)
				data = charItem.data;
			else
			{
                //強化合成してた場合こっち
				CompositionCharItemFrame compItem = item.GetComponent<CompositionCharItemFrame>();
				if (compItem != null)
					data = compItem.data;
			}

			//ベースキャラクターを取得+チェック
			if (data != null)
			{
				//マイキャラ側の強化ボタンを押した場合
				if (this.awakeMode == AWAKE.ON)
				{
					Restart(data.cid);
				}
				else
				{
					// The base is stored before the request so the MATERIAL screen finds it once
					// OnReceiveEvoNeedSkill loads that screen.
					compData.baseCharaData = data;

                    //スキルに関する情報を取りに行く
					ProtocolService.DefaultService service = new ProtocolService.DefaultService();
					if (ProtocolManager.instance.isTutorial)
					{
						service.url = "tutorial/composition/getskillevoneed/";
					}
					else
					{
						service.url = "composition/getskillevoneed/";
					}

                    //受信時にスキル進化フラグを設定
					service.onRecieveResponse += OnReceiveEvoNeedSkill;
					service.request.param.Add("cid", data.cid);
					service.isLoading = false;
					ProtocolManager.Request(service);

					SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0.0f);
				}
			}
		}
	}


	/// <summary>
	/// 素材スキル受信
	/// </summary>
	/// <param name="service"></param>
	public void OnReceiveEvoNeedSkill(ProtocolService.ProtocolServiceBase service)
	{
		// 次の画面のアセットを読み込む
		this.nextContent = GetContent(CompositionContents.CONTENT.MATERIAL);
		// Evolution flags are written onto the materials and books already in compData; compData
		// is not rebuilt on this path.
		SetSkillEvoFlag(service.responseObject.param);
		PrepareToShowNextContent();
	}

	/// <summary>
	/// 次のコンテンツのアセットローダーを準備する。
	/// </summary>
	private void PrepareToShowNextContent()
	{
		// Order matters: nextContent must already be set, Clear drops the previous asset list, and
		// only the next screen's assets are queued. OnLoadAsset then shows whatever nextContent
		// holds when the load finishes.
		loader.Clear();
		this.nextContent.AddAsset(loader);
		loader.Load(true);
	}

	/// <summary>
	/// 素材スロット再受信
	/// </summary>
	/// <param name="service"></param>
	public void OnReceiveComposeSelect(ProtocolService.ProtocolServiceBase service)
	{
		// 次の画面のアセットを読み込む
		nextContent = GetContent(CompositionContents.CONTENT.MATERIAL);
		loader.Clear();

		// compData is rebuilt before SetSkillEvoFlag because that method walks compData.materials
		// and compData.books.
		compData = new CompositionData.Composition(service.responseObject.param, charAsset, accsAsset);
		SetSkillEvoFlag(service.responseObject.param);
		nextContent.AddAsset(loader);

		// 背景
		loader.Add("common_bg/common_bg_1");

		// The background is queued here too, since this handler produces the first screen when the
		// scene starts with an id.
		loader.Load(true);
	}

	/// <summary>
	/// 合成開始
	/// </summary>
	/// <param name="materials"></param>
	public void OnComposeConfirm(List<string> materials)
	{
		//素材がなければリターン
		if (materials == null)
		{
			// A null list leaves the MATERIAL screen showing with no request; an empty list is
			// still sent.
			return;
		}

		if (cmpMode == MODE.ACCESSORY)
		{
			ProtocolService.DefaultService service = new ProtocolService.DefaultService();
			// Equipment confirm has no tutorial URL and always sends the list under "materials".
			service.request.param.Add("eid", compData.baseAccsData.eid);
			service.request.param.Add("materials", materials);
			service.url = this.awakeMode == AWAKE.ON ? "composition/equip/awake/confirm/" : "composition/equip/confirm/";
			service.onRecieveResponse += OnReceiveComposeAccsConfirm;
			service.isLoading = false;
			ProtocolManager.Request(service);
			SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0.0f);
		}
		else if (cmpMode == MODE.CHARACTER)
		{
			ProtocolService.DefaultService service = new ProtocolService.DefaultService();
			service.request.param.Add("cid", compData.baseCharaData.cid);
			// BOOK sends the selection under "skillids", any other matType under "materials".
			if (matType == MATTYPE.BOOK)
			{
				service.request.param.Add("skillids", materials);
			}
			else
			{
				service.request.param.Add("materials", materials);
			}
			if (ProtocolManager.instance.isTutorial)
			{
				service.url = "tutorial/composition/confirm/";
			}
			else
			{
				service.url = this.awakeMode == AWAKE.ON ? "composition/awake/confirm/" : "composition/confirm/";
			}
			service.onRecieveResponse += OnReceiveComposeConfirm;
			service.isLoading = false;
			ProtocolManager.Request(service);
			SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0.0f);
		}
	}

	/// <summary>
	/// SKillコンポ確認
	/// </summary>
	/// <param name="service"></param>
	public void OnReceiveComposeConfirm(ProtocolService.ProtocolServiceBase service)
	{
		// 次の画面のアセットを読み込む
		nextContent = this.awakeMode == AWAKE.ON ? GetContent(CompositionContents.CONTENT.AWAKECONFIRM) : GetContent(CompositionContents.CONTENT.CONFIRM);
		// confirmData is replaced on every confirm response and is what
		// RecalculateCompositionPrice and OnComposeExecute read later.
		confirmData = new CompositionData.CompositionConfirm(service.responseObject.param);

		// The tutorial skips the evolution check popup and goes straight to the confirm screen.
		if (ProtocolManager.instance.isTutorial)
		{
			PrepareToShowNextContent();
			return;
		}

		// 特殊能力のスキル進化判定
		if (confirmData.compInfo != null)
		{
			// 進化可能なすべての特殊能力リストを作成
			List<BaseSkillInfo> checkSkills = new List<BaseSkillInfo>();
			foreach (BaseSkillInfo data in confirmData.compInfo.base_skills)
			{
				bool canEvolve = false;
				// A skill counts as evolvable when any entry of its rate_list is nonzero; for
				// example rates {0, 0, 5} qualify and {0, 0, 0} do not.
				foreach (int rate in data.rate_list)
				{
					if (rate != 0)
					{
						canEvolve = true;
						break;
					}
				}
				// evo_check is set to 1 on every base skill, evolvable or not, before the popup
				// sees them; these values are what later requests send as skchks.
				data.evo_check = 1;
				if (canEvolve)
				{
					checkSkills.Add(data);
				}
			}

			// 進化可能な特殊能力がある場合はポップアップを表示する
			if (0 < checkSkills.Count)
			{
				// The overlay is hidden so the popup can be used. The popup receives the same
				// BaseSkillInfo objects that stay in compInfo.base_skills, so any change it makes
				// to them is what the recalculation sends.
				SceneManager.instance.HideLoading(0, false);
				this.evoCheckPopup.Show(checkSkills, () =>
					{
						RecalculateCompositionPrice();
					});
			}
			else
			{
				PrepareToShowNextContent();
			}
		}
		else
		{
			PrepareToShowNextContent();
		}
	}

	/// <summary>
	/// スキル進化キャンセル処理と再計算
	/// </summary>
	private void RecalculateCompositionPrice()
	{
		// Only reached outside the tutorial, so no tutorial URL is chosen.
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();

		// 送信URL設定
		service.url = "composition/recalculation/";

		// 共通パラメータ作成
		service.request.param.Add("cid", confirmData.baseChara.cid);
		// evoskids holds each distinct nonzero skillid whose evo_check is nonzero, while skchks
		// keeps one evo_check per base skill in order. Example: skillids {12, 30, 12} with
		// evo_check {1, 0, 1} give evoskids [12] and skchks [1, 0, 1].
		service.request.param.Add("evoskids", confirmData.compInfo.base_skills.Where(sk => sk.evo_check != 0 && sk.skillid != 0).Select(sk => sk.skillid).Distinct().ToList());
		service.request.param.Add("skchks", confirmData.compInfo.base_skills.Select(a => a.evo_check).ToList());
		// Materials are rebuilt from confirmData rather than from the list the user sent: skill
		// ids for books, cids for characters.
		if (this.matType == MATTYPE.BOOK)
		{
			service.request.param.Add("skillids", confirmData.books.Select(a => a.skillid).ToList());
		}
		else
		{
			service.request.param.Add("materials", confirmData.materials.Select(a => a.cid).ToList());
		}

		// 受信イベントを登録しリクエスト発行
		service.onRecieveResponse += (response) => {
			// CompInfo取得
			IDictionary<string, object> paramDict = response.responseObject.param;
			object buffer;
			if (paramDict.TryGetValue("info", out buffer))
			{
				// compInfo is replaced only when "info" is present, otherwise the old prices stay;
				// the confirm screen is loaded in either case.
				confirmData.compInfo = new CompInfo(buffer as IDictionary<string, object>);
			}
			PrepareToShowNextContent();
		};
		service.isLoading = false;
		ProtocolManager.Request(service);
		SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0.0f);
	}

	/// <summary>
	/// 装備合成処理完了
	/// </summary>
	/// <param name="service"></param>
	public void OnReceiveComposeAccsConfirm(ProtocolService.ProtocolServiceBase service)
	{
		// 次の画面のアセットを読み込む
		nextContent = this.awakeMode == AWAKE.ON ? GetContent(CompositionContents.CONTENT.AWAKECONFIRM) : GetContent(CompositionContents.CONTENT.ACCSCONFIRM);
		// Equipment confirm has no evolution check, so the next screen loads at once.
		accsConfirmData = new CompositionData.CompositionAccsConfirm(service.responseObject.param);

		// 次の画面のアセットを読み込む
		PrepareToShowNextContent();
	}

	/// <summary>
	/// スキルコンポ支払い方法確定終了
	/// </summary>
	/// <param name="type"></param>
	public void OnComposeConfirmFinished(PAYTYPE type)
	{
		// Any PAYTYPE other than GRAN, including JEWEL, maps to COMPTYPE.COIN.
		if (type == PAYTYPE.GRAN)
		{
			this.cmpType = COMPTYPE.GRAN;
		}
		else
		{
			this.cmpType = COMPTYPE.COIN;
		}

		// No request is made; the skill confirm screen works from the confirmData already
		// received.
		nextContent = GetContent(CompositionContents.CONTENT.SKILLCONFIRM);

		// 次の画面のアセットを読み込む
		PrepareToShowNextContent();
	}

	/// <summary>
	/// スキルコンポ確定命令
	/// </summary>
	/// <param name="comp_type"></param>
	public void OnComposeExecute(PAYTYPE comp_type = PAYTYPE.GRAN)
	{
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		// cid and materials come from confirmData, so they match what the confirm and
		// recalculation responses priced.
		service.request.param.Add("cid", confirmData.baseChara.cid);
		if (matType == MATTYPE.BOOK)
		{
			service.request.param.Add("skillids", confirmData.books.Select(a => a.skillid).ToList());
		}
		else
		{
			service.request.param.Add("materials", confirmData.materials.Select(a => a.cid).ToList());
		}
		// Awake execution sends only the awake price, with no skchks, exp, level or pay type.
		if (this.awakeMode == AWAKE.ON)
		{
			service.url = "composition/awake/execute/";
			service.request.param.Add("price", confirmData.awakeInfo.price.ToString());
		}
		else
		{
			if (ProtocolManager.instance.isTutorial)
			{
				service.url = "tutorial/composition/execute/";
			}
			else
			{
				service.url = "composition/execute/";
			}
			service.request.param.Add("skchks", confirmData.compInfo.base_skills.Select(a => a.evo_check).ToList());
			// Index choice per pay type: JEWEL uses prices[2] with exp[1] and lv[1], COIN uses
			// prices[1] with exp[1] and lv[1], and GRAN or any other value uses index 0 of all
			// three. The JEWEL path therefore needs at least three prices.
			if (comp_type == PAYTYPE.JEWEL)
			{
				service.request.param.Add("price", confirmData.compInfo.prices[2].ToString());
				service.request.param.Add("exp", confirmData.compInfo.exp[1].ToString());
				service.request.param.Add("next", confirmData.compInfo.lv[1].ToString());
			}
			else if (comp_type == PAYTYPE.COIN)
			{
				service.request.param.Add("price", confirmData.compInfo.prices[1].ToString());
				service.request.param.Add("exp", confirmData.compInfo.exp[1].ToString());
				service.request.param.Add("next", confirmData.compInfo.lv[1].ToString());
			}
			else
			{
				service.request.param.Add("price", confirmData.compInfo.prices[0].ToString());
				service.request.param.Add("exp", confirmData.compInfo.exp[0].ToString());
				service.request.param.Add("next", confirmData.compInfo.lv[0].ToString());
			}

			// 支払い方法
			service.request.param.Add("type", ((int)comp_type).ToString());
		}
		service.onRecieveResponse += OnReceiveComposeExecute;
		service.isLoading = false;
		ProtocolManager.Request(service);
		SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0.0f);
	}

	/// <summary>
	/// 装備コンポ確定命令
	/// </summary>
	public void OnComposeAccsExecute()
	{
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		// Materials are the eids of the accessories held in the confirm data, not a list passed in
		// by the caller.
		service.request.param.Add("eid", accsConfirmData.baseAccs.eid);
		service.request.param.Add("materials", accsConfirmData.accessories.Select(a => a.eid).ToList());
		// Awake equipment execution sends only the awake price; the normal path also sends the
		// expected exp and level from the confirm data.
		if (this.awakeMode == AWAKE.ON)
		{
			service.request.param.Add("price", accsConfirmData.awakeInfo.price.ToString());
			service.url = "composition/equip/awake/execute/";
		}
		else
		{
			service.request.param.Add("price", accsConfirmData.price.ToString());
			service.request.param.Add("exp", accsConfirmData.exp.ToString());
			service.request.param.Add("next", accsConfirmData.level.ToString());
			service.url = "composition/equip/execute/";
		}
		service.onRecieveResponse += OnReceiveComposeAccsExecute;
		service.isLoading = false;
		ProtocolManager.Request(service);
		SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0.0f);
	}

	/// <summary>
	/// スキルコンポセレクト確定
	/// </summary>
	/// <param name="service"></param>
	public void OnReceiveComposeExecute(ProtocolService.ProtocolServiceBase service)
	{
		object objValue;
		string msg = string.Empty;
		IDictionary<string, object> dictValue = service.responseObject.param;
		IDictionary<string, object> param = null;

		// On the missing-status path this default is never used; that path only hides the overlay
		// and leaves the screen as is.
		EXESTATUS status = EXESTATUS.STS_OK;

		// 現在の所持数などを判定
		if (dictValue.TryGetValue("status", out objValue))
		{
			// status is parsed through its text form, so a value that is not an integer makes
			// int.Parse throw.
			status = (EXESTATUS)(int.Parse(objValue.ToString()));
			if (status == EXESTATUS.STS_OK)
			{
				// An OK status without a "param" entry hides the overlay and stays on the current
				// screen.
				if (dictValue.TryGetValue("param", out objValue))
				{
					param = objValue as IDictionary<string, object>;
				}
				else
				{
					SceneManager.instance.HideLoading(0, false);
					return;
				}

				nextContent = this.awakeMode == AWAKE.ON ? GetContent(CompositionContents.CONTENT.AWAKECHARACTION) : GetContent(CompositionContents.CONTENT.CHARACTION);
				exeData = new CompositionData.CompositionExecute(param);
				// Blank book counts are read from the top level of the response, not from param,
				// and keep their CompositionExecute values when absent.
				if (dictValue.TryGetValue("sblank", out objValue))
				{
					exeData.num_sk_blankbook = int.Parse(objValue.ToString());
				}
				if (dictValue.TryGetValue("ablank", out objValue))
				{
					exeData.num_ab_blankbook = int.Parse(objValue.ToString());
				}
				PrepareToShowNextContent();
			}
			else
			{
				// エラーウィンドウ表示
				switch (status)
				{
					case EXESTATUS.STS_NOGRAN:
						exeError.Show(PAYTYPE.GRAN);
						break;
					case EXESTATUS.STS_NOCOIN:
						// A coin shortage opens the shared shop popup instead of exeError; after
						// stones are reloaded, the callback redraws the coin label only if the
						// skill confirm screen is still current.
						ApplicationManager.instance.gotoShopPopup.Show(string.Empty);
						ApplicationManager.instance.gotoShopPopup.onReloadStone = () =>
						{
							if (currentContent is CompositionSkillConfirm)
							{
								// コインの再描画
								((CompositionSkillConfirm)currentContent).stoneLabel.text = DataManager.instance.playerData.coin.ToString("#,0");
							}
						};
						break;
					case EXESTATUS.STS_NOITEM:
						exeError.Show(PAYTYPE.JEWEL);
						break;
					case EXESTATUS.STS_NO_LIMIT_BREAK:
						if (dictValue.TryGetValue("param", out objValue))
						{
							param = objValue as IDictionary<string, object>;
						}

						// For limit break failures the text comes from param["message"]; without
						// it no popup is shown and only the overlay is hidden.
						if (param != null && param.TryGetValue("message", out objValue))
						{
							msg = objValue.ToString();
						}

						if (msg != string.Empty)
						{
							exeError.ShowMessage(msg);
						}
						break;
					default:
						break;
				}
				// Every error status hides the overlay and stays on the current screen; statuses
				// not listed above show nothing.
				SceneManager.instance.HideLoading(0, false);
			}
		}
		else
		{
			SceneManager.instance.HideLoading(0, false);
		}
	}

	/// <summary>
	/// 装備コンポセレクト確定
	/// </summary>
	/// <param name="service"></param>
	public void OnReceiveComposeAccsExecute(ProtocolService.ProtocolServiceBase service)
	{
		object objValue;
		IDictionary<string, object> dictValue = service.responseObject.param;
		IDictionary<string, object> param = null;

		EXESTATUS status = EXESTATUS.STS_OK;

		// 現在の所持数などを判定
		if (dictValue.TryGetValue("status", out objValue))
		{
			// Same parsing rule as the character handler: the status must be an integer.
			status = (EXESTATUS)(int.Parse(objValue.ToString()));
			if (status == EXESTATUS.STS_OK)
			{
				if (dictValue.TryGetValue("param", out objValue))
				{
					param = objValue as IDictionary<string, object>;
				}
				else
				{
					SceneManager.instance.HideLoading(0, false);
					return;
				}

				// 次の画面のアセットを読み込む
				nextContent = this.awakeMode == AWAKE.ON ? GetContent(CompositionContents.CONTENT.AWAKEACCSACTION) : GetContent(CompositionContents.CONTENT.ACCSACTION);
				accExeData = new CompositionData.CompositionAccsExecute(param);
				PrepareToShowNextContent();
			}
			else
			{
				// エラーウィンドウ表示
				switch (status)
				{
					case EXESTATUS.STS_NOGRAN:
						exeError.Show(PAYTYPE.GRAN);
						break;
					// Unlike character execution, a coin shortage here shows exeError with
					// PAYTYPE.COIN rather than the shop popup.
					case EXESTATUS.STS_NOCOIN:
						exeError.Show(PAYTYPE.COIN);
						break;
					case EXESTATUS.STS_NOITEM:
						exeError.Show(PAYTYPE.JEWEL);
						break;
					default:
						break;
				}
				SceneManager.instance.HideLoading(0, false);
			}
		}
		else
		{
			SceneManager.instance.HideLoading(0, false);
		}
	}

	/// <summary>
	/// 結果情報再取得	
	/// </summary>
	public void RequestResult()
	{
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		// Called from OnLoadAsset when compData.skillsetflg is set; the request carries no
		// parameters.
		service.url = "composition/result/";
		service.onRecieveResponse += OnReceiveComposeResult;
		service.isLoading = false;
		ProtocolManager.Request(service);
		SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0.0f);
	}

	/// <summary>
	/// 結果情報再取得完了
	/// </summary>
	/// <param name="service"></param>
	public void OnReceiveComposeResult(ProtocolService.ProtocolServiceBase service)
	{
		IDictionary<string, object> param = service.responseObject.param;

		// exeData is replaced with the fetched result and the character result screen is loaded.
		nextContent = GetContent(CompositionContents.CONTENT.CHARRESULT);
		exeData = new CompositionData.CompositionExecute(param);
		PrepareToShowNextContent();
	}

	/// <summary>
	/// 合成完了
	/// </summary>
	public void OnFinshedAction()
	{
		// The overlay covers the gap until OnLoadAsset hides it; the result screen reads the
		// exeData or accExeData already stored by the execute handlers.
		SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0.0f);

		if (cmpMode == MODE.ACCESSORY)
		{
			nextContent = GetContent(CompositionContents.CONTENT.ACCSRESULT);
		}
		else
		{
			nextContent = GetContent(CompositionContents.CONTENT.CHARRESULT);
		}

		PrepareToShowNextContent();
	}

	/// <summary>
	/// テーブル選択完了
	/// </summary>
	/// <param name="obj"></param>
	public void OnFinshContent(object obj)
	{
        //合成コンポ
        switch ((CompositionContents.CONTENT)currentContent)
		{
			// obj's type depends on the screen that finished: an IconInterface from BASE, a
			// List<string> from MATERIAL, a boxed int pay type from CONFIRM and SKILLCONFIRM, a
			// string id from the result screens; other screens' obj is ignored.
			case CompositionContents.CONTENT.BASE:
                //合成画面で素材を選択
                OnBaseSelect(obj as IconInterface);
				break;
			case CompositionContents.CONTENT.MATERIAL:
                //合成画面で素材確定
                OnComposeConfirm(obj as List<string>);
				break;
			case CompositionContents.CONTENT.CONFIRM:
                //合成画面で支払い方法を選択
                OnComposeConfirmFinished((PAYTYPE)(int)obj);
				break;
			case CompositionContents.CONTENT.SKILLCONFIRM:
                //合成画面で合成を実行
                OnComposeExecute((PAYTYPE)(int)obj);
				break;
			case CompositionContents.CONTENT.ACCSCONFIRM:
                //装備合成で決定ボタンが押された
                OnComposeAccsExecute();
				break;
			// Awake confirm serves both modes; character awake passes the default GRAN, and
			// OnComposeExecute does not read the pay type in awake mode.
			case CompositionContents.CONTENT.AWAKECONFIRM:
				//装備コンポか確認
                if (this.cmpMode == MODE.ACCESSORY)
				{
					OnComposeAccsExecute();
				}
				else
				{
					OnComposeExecute(PAYTYPE.GRAN);
				}
				break;
			// All four action screens lead to the result screen chosen by cmpMode.
			case CompositionContents.CONTENT.CHARACTION:
			case CompositionContents.CONTENT.ACCSACTION:
			case CompositionContents.CONTENT.AWAKECHARACTION:
			case CompositionContents.CONTENT.AWAKEACCSACTION:
                OnFinshedAction();
				break;
			case CompositionContents.CONTENT.CHARRESULT:
			case CompositionContents.CONTENT.ACCSRESULT:
				// Null, empty or "0" restarts from the list request; any other id reopens that
				// base through the select API.
				string id = obj as string;
				// 未選択の場合は最初から
				if (string.IsNullOrEmpty(id) || id == "0")
				{
					CompositionStart(null);
				}
				else
				{
					// 選択後
					Restart(id);
				}
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// アセットロード完了
	/// </summary>
	public void OnLoadAsset()
	{
		// スキルセットフラグが有効な場合は結果情報を再取得して処理する
		if (compData.skillsetflg)
		{
			// A set skillsetflg diverts the finished load: the flag is cleared so the next load
			// proceeds normally, modes are forced to character and non-awake, and the result is
			// refetched. The screen just loaded is not shown, and OnReceiveComposeResult
			// overwrites nextContent.
			skillSetContinue = true;
			compData.skillsetflg = false;

			cmpMode = MODE.CHARACTER;
			awakeMode = AWAKE.OFF;
			RequestResult();

			return;
		}

		SceneManager.instance.HideLoading(0, false);

		main.gameObject.SetActive(true);
		maskPanel.gameObject.SetActive(false);

		// 背景
		if (bgTexture.mainTexture == null)
		{
			// The background is taken from the loader only while the texture is unset, so later
			// loads keep the first one.
			bgTexture.mainTexture = loader.LoadObject("common_bg/common_bg_1", "bg.png") as Texture2D;
		}

        // currentContent is null only before the first screen is shown.
        if (this.currentContent != null)
        {
            this.currentContent.Hide();
        }

        // After the swap nextContent stays null until the next handler sets it.
        this.currentContent = this.nextContent;
        this.nextContent = null;

        // 合成ボタンアクティブ判定
        switch ((CompositionContents.CONTENT)this.currentContent)
        {
            // BASE and MATERIAL show the composition buttons and help; confirm screens keep the
            // buttons but hide help; every other screen hides the buttons and leaves help as it
            // was.
            case CompositionContents.CONTENT.BASE:
            case CompositionContents.CONTENT.MATERIAL:
                this.comButons.SetActive(true);
                this.helpButton.gameObject.SetActive(true);
                break;
            case CompositionContents.CONTENT.CONFIRM:
            case CompositionContents.CONTENT.SKILLCONFIRM:
            case CompositionContents.CONTENT.ACCSCONFIRM:
            case CompositionContents.CONTENT.AWAKECONFIRM:
                this.comButons.SetActive(true);
                this.helpButton.gameObject.SetActive(false);
                break;
            default:
                this.comButons.SetActive(false);
                break;
        }

        // 次のコンテンツを表示
        this.currentContent.Show(this.loader, this.OnFinshContent);

        // チュートリアル
        if ( ProtocolManager.instance.isTutorial )
        {
            // The first load in the tutorial activates the guide and starts navigation; every
            // later load reports the finished step instead.
            if ( !tutorialGuide.gameObject.activeSelf )
            {
                tutorialGuide.OnLoadAssets( this.loader );
                tutorialGuide.mainNaviHandler = this.TutorialNavi;
                tutorialGuide.gameObject.SetActive( true );

                // ナビゲート開始
                TutorialNavi();
            }
            else
            {
                tutorialGuide.FinishedStep();
            }
        }
        else
        {
            // Outside the tutorial the first-time guide receives the loaded assets and starts only
            // when its isFirstGuide flag is set.
            tutorialGuide.OnLoadFirstGuide( this.loader );
            if (tutorialGuide.isFirstGuide)
            {
                tutorialGuide.StartFirstGuide();
            }
        }
    }

    /// <summary>
    /// 戻るボタンクリック処理
    /// </summary>
    public void OnClickReturn()
	{
		// Back navigation switches screens directly with no request or load, so the target shows
		// with the data the class already holds.
		CompositionContents next = null;
		switch ((CompositionContents.CONTENT)this.currentContent)
		{
			case CompositionContents.CONTENT.MATERIAL:
				// 強化側から呼ばれた場合は一覧に戻らず合成強化したキャラのスロット画面に戻る
				if (this.awakeMode == AWAKE.ON)
				{
					// In awake mode, going back from MATERIAL reruns the start request instead of
					// showing BASE.
					CompositionStart(null);
					return;
				}
				next = GetContent(CompositionContents.CONTENT.BASE);
				break;
			case CompositionContents.CONTENT.CONFIRM:
				next = GetContent(CompositionContents.CONTENT.MATERIAL);
				// Help is turned back on because confirm screens hid it in OnLoadAsset.
				this.helpButton.gameObject.SetActive(true);
				break;
			case CompositionContents.CONTENT.SKILLCONFIRM:
				next = GetContent(CompositionContents.CONTENT.CONFIRM);
				break;
			case CompositionContents.CONTENT.ACCSCONFIRM:
				next = GetContent(CompositionContents.CONTENT.MATERIAL);
				break;
			case CompositionContents.CONTENT.AWAKECONFIRM:
				next = GetContent(CompositionContents.CONTENT.MATERIAL);
				break;
			default:
				break;
		}

		// Screens with no back target, such as BASE, the action screens and the result screens,
		// close the scene instead.
		if (next != null)
		{
			if (this.currentContent != null)
			{
				this.currentContent.Hide();
			}
			this.currentContent = next;
			this.nextContent = null;
			this.currentContent.Show(this.loader, this.OnFinshContent);
		}
		else
		{
			OnClickCancel();
		}
	}

	/// <summary>
	/// キャンセルボタンクリック処理
	/// </summary>
	public void OnClickCancel()
	{
        //トップ画面に戻る
        MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.Composition);
	}

	/// <summary>
	/// スキル進化フラグ設定
	/// </summary>
	/// <param name="data"></param>
	public void SetSkillEvoFlag(IDictionary<string, object> data)
	{
		// Collects the ability and skill ids that need evolution from the response; a missing key
		// leaves its list empty, which clears every flag of that kind.
		List<int> pskillAry = new List<int>();
		List<int> skillAry = new List<int>();
		object objValue;
		// Each entry is parsed through ToString, so numbers and numeric strings both work.
		if (data.TryGetValue("evo_need_abilities", out objValue))
		{
			foreach (var pskill in objValue as object[])
			{
				pskillAry.Add(int.Parse(pskill.ToString()));
			}
		}
		if (data.TryGetValue("evo_need_skills", out objValue))
		{
			foreach (var skill in objValue as object[])
			{
				skillAry.Add(int.Parse(skill.ToString()));
			}
		}

		// キャラクター
		foreach (var chara in compData.materials)
		{
			// Flags are reset first so each call reflects only this response; a character is
			// flagged when any of its non-null skills has an id in the matching list. Example:
			// evo_need_skills [101] and skills with ids {55, 101} set skillEvoFlag.
			chara.pskillEvoFlag = false;
			chara.skillEvoFlag = false;

			if (chara.pskills.Count > 0 && pskillAry.Count > 0)
			{
				foreach (var skill in chara.pskills)
				{
					if (skill != null && pskillAry.IndexOf(skill.id) >= 0)
					{
						chara.pskillEvoFlag = true;
						break;
					}
				}
			}

			if (chara.skills.Count > 0 && skillAry.Count > 0)
			{
				foreach (var skill in chara.skills)
				{
					if (skill != null && skillAry.IndexOf(skill.id) >= 0)
					{
						chara.skillEvoFlag = true;
						break;
					}
				}
			}
		}

		// スキルブック
		foreach (var book in compData.books)
		{
			book.pskillEvoFlag = false;
			book.skillEvoFlag = false;

			// Books without a skill keep both flags false.
			if (book.skill == null)
				continue;

			// ABILITY books are checked against evo_need_abilities and ACTION books against
			// evo_need_skills; books of other types stay false.
			if (book.type == BOOKTYPE.ABILITY)
			{
				if (pskillAry.IndexOf(book.skill.id) >= 0)
				{
					book.pskillEvoFlag = true;
				}
			}
			else if (book.type == BOOKTYPE.ACTION)
			{
				if (skillAry.IndexOf(book.skill.id) >= 0)
				{
					book.skillEvoFlag = true;
				}
			}
		}
	}

	/// <summary>
	/// 合成後のレベル取得
	/// </summary>
	/// <param name="exp"></param>
	/// <param name="maxlevel"></param>
	/// <returns></returns>
	public static int GetAfterLevel(long exp, int maxlevel)
	{
		int level = 0;
		// Looks up the level entry for the total exp and caps it at maxlevel; with no entry the
		// result is 0. Example: an entry of level 35 with maxlevel 30 returns 30.
		var addData = DataManager.instance.GetNearestCharaLevel(exp);
		if (addData == null)
			return 0;

		//計算後のレベルがキャラクターの上限を超えないかを確認する
		if (addData.level > maxlevel)
		{
			//超える場合は上限値を返す
			level = maxlevel;
		}
		else
		{
			//超えない場合は計算結果の値を返す
			level = addData.level;
		}

		return level;
	}

	/// <summary>
	/// 合成後の次のレベルまでに必要な経験値算出
	/// </summary>
	/// <param name="exp"></param>
	/// <param name="level"></param>
	/// <param name="maxlevel"></param>
	/// <returns></returns>
	public static long GetAfterNextExp(long exp, int level, int maxlevel)
	{
		// At or above maxlevel the next exp is 0 and the table is not consulted; otherwise
		// DataManager.GetNextExp(level, exp) supplies it.
		long ex = 0;

		// レベルMaxならnext情報は0
		if (level >= maxlevel)
		{
			ex = 0;
		}
		else
		{
			ex = DataManager.instance.GetNextExp(level, exp);
		}

		return ex;
	}

	#region チュートリアル

	private void TutorialNavi()
	{
		// Each call takes the next step number from the guide and sets up that step. Most steps
		// continue by calling TutorialNavi again from a callback once the scenario or highlighted
		// UI is done, and each step casts currentContent to the screen type it expects.
		switch (tutorialGuide.NextStep())
		{
			// キャラ掴み取りと処理説明
			case 0:
				tutorialGuide.CharNavigate(tutorialGuide.GetCharScenario((int)TutorialGuide.ScenCharType.COMP_ATTENTION_1), () => {
					TutorialNavi();
				});
				break;


			// ベースキャラ選択
			case 1:
                CompositionBaseSelect baseSel = this.currentContent as CompositionBaseSelect;
				// 一番したのキャラ
				CharacterIcon ci = baseSel.GetCharIcon(0);

				// nullの場合は次へ
				if (ci == null)
				{
					// With no icon the step is skipped by moving straight to the next one.
					TutorialNavi();
				}
				else
				{
					// Long tap is turned off on the highlighted icon only.
					ci.disableLongTap = true;
					List<TutorialGuide.UIParts> uiList = new List<TutorialGuide.UIParts>()
					{
						new TutorialGuide.UIParts(ci.gameObject)
					};
					tutorialGuide.UINavigate(uiList, () => {
						TutorialNavi();
					});
				}
				break;


			// キャラ掴み取りと説明
			case 2:
				tutorialGuide.CharNavigate(tutorialGuide.GetCharScenario((int)TutorialGuide.ScenCharType.COMP_ATTENTION_2), () => {
					TutorialNavi();
				});
				break;


			// スキル選択
			case 3:
                CompositionMaterialSelect skillSel = this.currentContent as CompositionMaterialSelect;
				// Material selection steps route onSelected to OnSelectedMaterial, which reports
				// the step finished to the guide.
				skillSel.onSelected = OnSelectedMaterial;
				List<TutorialGuide.UIParts> uiList1 = new List<TutorialGuide.UIParts>()
				{
					new TutorialGuide.UIParts(skillSel.bookButton),
				};
				tutorialGuide.UINavigate(uiList1, () => {
					TutorialNavi();
				});
				break;


			// スキルスロット1選択
			case 4:
                CompositionMaterialSelect skillSel1 = this.currentContent as CompositionMaterialSelect;
				skillSel1.onSelected = OnSelectedMaterial;
				List<TutorialGuide.UIParts> uiList2 = new List<TutorialGuide.UIParts>()
				{
					new TutorialGuide.UIParts(skillSel1.GetSkillPlusButton(0)),
				};
				tutorialGuide.UINavigate(uiList2, () => {
					TutorialNavi();
				});
				break;

			// スキルスロット2選択
			case 5:
                CompositionMaterialSelect skillSel2 = this.currentContent as CompositionMaterialSelect;
				skillSel2.onSelected = OnSelectedMaterial;
				List<TutorialGuide.UIParts> uiList3 = new List<TutorialGuide.UIParts>()
				{
					new TutorialGuide.UIParts(skillSel2.GetSkillPlusButton(1)),
				};
				tutorialGuide.UINavigate(uiList3, () => {
					TutorialNavi();
				});
				break;


			// キャラ掴み取りと処理説明
			case 6:
				tutorialGuide.CharNavigate(tutorialGuide.GetCharScenario((int)TutorialGuide.ScenCharType.COMP_ATTENTION_3), () => {
					TutorialNavi();
				});
				break;


			// OKボタン選択
			case 7:
                CompositionMaterialSelect confirmBtnSel = this.currentContent as CompositionMaterialSelect;
				List<TutorialGuide.UIParts> uiList4 = new List<TutorialGuide.UIParts>()
				{
					new TutorialGuide.UIParts(confirmBtnSel.okButtonObj),
				};
				tutorialGuide.UINavigate(uiList4, () => {
					TutorialNavi();
				});
				break;


			// OKボタン再選択
			case 8:
                CompositionMaterialSelect confirmBtnReSel = this.currentContent as CompositionMaterialSelect;
				confirmBtnReSel.onSelected = OnSelectedMaterial;
				List<TutorialGuide.UIParts> uiList5 = new List<TutorialGuide.UIParts>()
				{
					new TutorialGuide.UIParts(confirmBtnReSel.confirmOkButtonObj),
				};
				tutorialGuide.UINavigate(uiList5, () => {
					TutorialNavi();
				});
				break;


			// 強化の成功率 100%
			case 9:
				// This step, like 16 and 17, sets up nothing and schedules no further call from
				// here.
				break;


			// 支払い方法決定画面
			case 10:
				tutorialGuide.CharNavigate(tutorialGuide.GetCharScenario((int)TutorialGuide.ScenCharType.COMP_ATTENTION_4), () => {
					TutorialNavi();
				});
				break;


			// タップ待ち
			case 11:
				tutorialGuide.HideNaviChar();
				tutorialGuide.TapWait(() => {
					TutorialNavi();
				});
				break;


			// グランでスキルを強化成功
			case 12:
				tutorialGuide.CharNavigate(tutorialGuide.GetCharScenario((int)TutorialGuide.ScenCharType.COMP_ATTENTION_5), () => {
					TutorialNavi();
				});
				break;


			// 強化判定
			case 13:
                CompositionConfirm conf = this.currentContent as CompositionConfirm;
				List<TutorialGuide.UIParts> uiList11 = new List<TutorialGuide.UIParts>()
				{
					new TutorialGuide.UIParts(conf.tutorialExeBtn),
				};
				tutorialGuide.UINavigate(uiList11, () => {
					TutorialNavi();
				});
				break;


			// 強化不可画面でグラン強化判定
			case 14:
                CompositionSkillConfirm lackConf = this.currentContent as CompositionSkillConfirm;
				// onTutorial on the skill confirm screen points at TutorialNavi, so that screen
				// can advance the guide itself.
				lackConf.onTutorial = this.TutorialNavi;
				List<TutorialGuide.UIParts> uiList13 = new List<TutorialGuide.UIParts>()
				{
					new TutorialGuide.UIParts(lackConf.tutorialGranBtn),
				};
				tutorialGuide.UINavigate(uiList13, () => {
					TutorialNavi();
				});
				break;


			// 盗む強化判定
			case 15:
                CompositionSkillConfirm lackConf2 = this.currentContent as CompositionSkillConfirm;
				lackConf2.onTutorial = this.TutorialNavi;
				List<TutorialGuide.UIParts> uiList14 = new List<TutorialGuide.UIParts>()
				{
					new TutorialGuide.UIParts(lackConf2.tutorialExeBtn),
				};
				tutorialGuide.UINavigate(uiList14, () => {
					TutorialNavi();
				});
				break;


			// 成功！
			case 16:
				// 素材の色整える
				tutorialGuide.ClearMaskColor();
				break;


			// 失敗？
			case 17:
				break;


			// 強化結果説明
			case 18:
				tutorialGuide.CharNavigate(tutorialGuide.GetCharScenario((int)TutorialGuide.ScenCharType.COMP_ATTENTION_8), () => {
					TutorialNavi();
				});
				break;


			// 選択可能に
			case 19:
				{
                    CompositionResult results = this.currentContent as CompositionResult;
					// Selecting a skill reports the step finished to the guide; with no selectable
					// skill the step is skipped.
					results.SetOnSelectCallback( ()=> tutorialGuide.FinishedStep() );
					GameObject skill = results.GetSelectSkill();

					if(skill == null)
					{
						TutorialNavi();
						return;
					}

					List<TutorialGuide.UIParts> uiList = new List<TutorialGuide.UIParts>(){
						new TutorialGuide.UIParts(skill)
					};
					tutorialGuide.UINavigate(uiList, TutorialNavi );
				}
				break;


			// スキルセットOKボタン選択
			case 20:
				{
                    CompositionResult results = this.currentContent as CompositionResult;
					List<TutorialGuide.UIParts> uiList = new List<TutorialGuide.UIParts>(){
						new TutorialGuide.UIParts( results.SkillSetOKButton() )
					};
					tutorialGuide.UINavigate( uiList, TutorialNavi );
				}
				break;


			// OKボタンタップ
			case 21:
				{
                    CompositionResult results = this.currentContent as CompositionResult;
					List<TutorialGuide.UIParts> uiList = new List<TutorialGuide.UIParts>(){
						new TutorialGuide.UIParts( results.ConfirmOKButton() )
					};
					tutorialGuide.UINavigate( uiList, TutorialNavi );
				}
				break;

			// 最後のセリフ
			case 22:
				tutorialGuide.HideNaviChar();
				tutorialGuide.TapWait(() => {
					TutorialNavi();
				});
				break;


			// 合成終了
			case 23:
				tutorialGuide.CharNavigate(tutorialGuide.GetCharScenario((int)TutorialGuide.ScenCharType.COMP_ATTENTION_7), () => {
					TutorialNavi();
				});
				break;

			case 24:
				// The last step broadcasts OnFinishedTutorialScene through the scene manager,
				// passing this controller.
				MonoSingleton<SceneManager>.instance.SendMessageAll("OnFinishedTutorialScene",this);
				break;
		}
	}

    private void DelayFinishedStep()
    {
        // Invoke finds the method by name, so the string must match InvokeFinishedStep; the call
        // runs 0.3 seconds later on this component.
        Invoke( "InvokeFinishedStep", 0.3f );
    }

    private void InvokeFinishedStep()
    {
        tutorialGuide.FinishedStep();
    }

    private void OnSelectedMaterial()
    {
        tutorialGuide.FinishedStep();
    }

	#endregion
}
