/*
 * Shows the detail popup for one accessory, either as a master entry looked up by mid or as an
 * owned item looked up by eid. OnStartScene sends one of two server requests. Either response
 * handler builds detailData and calls OnReceivedResponse, which queues the icon, illustration and
 * plate assets and registers OnLoadAsset to fill the panels once they load. Four tab panels share
 * the body, and only one of them is active at a time. Cancel, composition and awake all go through
 * ChangeScene, which saves a changed lock flag to the server before it closes the popup or moves
 * to the stored target scene.
 */
using UnityEngine;

public class AcceDetail : MonoBehaviour {
	// パラメータ定義
	public class BootParam {
		public string uid;
		public string eid;
		/// <summary>
		/// Receives the open, close and lock-change callbacks. It may be null, and every use checks
		/// for that.
		/// </summary>
		public PopupParentInterface parent		= null;
		public long	mid							= 0;
		/// <summary>
		/// When true, the popup requests "equipment/howtoget/" with mid; otherwise it requests
		/// "equipment/detail/" with eid.
		/// </summary>
		public bool	isMaster					= false;
	}

	[SerializeField]	AssetBundleLoader		loader;
	[SerializeField]	GameObject				main;
	[SerializeField]	UITable					iconTable;
	[SerializeField]	AccessoryIconBase		acceIcon;
	[SerializeField]	CharacterDetailLockControl	lockControl;
	[SerializeField]	AcceDetailViewParam		viewParam;
	[SerializeField]	AcceDetailViewProf		viewProf;
	[SerializeField]	AcceDetailSkillPanel	viewSkill;
	[SerializeField]	AcceDetailAwakePanel	viewAwake;
	[SerializeField]	UITexture				acceTexture;
	[SerializeField]	UILabel					acceName;
	[SerializeField]	UILabel					acceNamePrefix;
	[SerializeField]	CharacterDetailFullIllust	fullIllust;
	[SerializeField]	AccePlate				accePlate;
	[SerializeField]	GameObject				footerCloseBtn;
	/// <summary>
	/// Enabled only when composition is allowed; the matching mask object is shown when it is not.
	/// </summary>
	[SerializeField]	Commons.LongTap			gotoCompositeSceneBtn;
	[SerializeField]	GameObject				gotoCompositeSceneMask;
	[SerializeField]	Commons.LongTap			gotoAwakeSceneBtn;
	[SerializeField]	GameObject				gotoAwakeSceneMask;
	[SerializeField]	UITable					footerButtonTable;
	private	PopupParentInterface	parent;
	private	AccessoryIconAsset		iconAsset;
	/// <summary>
	/// Null until a server response arrives. OnLoadAsset, the click handlers and ChangeScene all
	/// read it, so they depend on that response having been handled.
	/// </summary>
	private	AcceDetailData.Detail	detailData;
	// 表示状態が切替可能なエリアプレハブ
	private	GameObject				currentView				= null;
	// ロック状態保存後の遷移先シーン情報
	private	SceneId					changeSceneId;
	private	object					changeSceneParam	= null;
	// ブートパラメータ
	private	BootParam				bootParam					= null;

	private void Awake() {
		// The main body stays hidden until OnLoadAsset has filled it.
		main.gameObject.SetActive(false);
		// 初期パネル
		currentView = viewParam.gameObject;
		viewParam.gameObject.SetActive(true);
		viewProf.gameObject.SetActive(false);
		viewSkill.gameObject.SetActive(false);
		viewAwake.gameObject.SetActive(false);

		// アセットハンドラを生成
		iconAsset = new AccessoryIconAsset(loader);
	}

	public void OnStartScene(object param) {
		bootParam = param as BootParam;
		// noparamが渡された場合はデバッグでページを直接開かれているため、デバッグのマスターIDを指定する
		if (bootParam == null) {
			bootParam = new BootParam();
			bootParam.mid = 773000070;
			bootParam.isMaster = true;
		}

		parent = bootParam.parent;

		var service = new ProtocolService.DefaultService();
		if (bootParam.isMaster) {
			service.url = "equipment/howtoget/";
			service.onRecieveResponse += OnReceiveHowtoGet;
			service.request.param.Add("mid", bootParam.mid);
		}
		else {
			service.url = "equipment/detail/";
			service.onRecieveResponse += OnReceiveDetail;
			service.request.param.Add("eid", bootParam.eid);
		}

		// The loading indicator is shown here by hand and hidden only at the end of OnLoadAsset,
		// so it stays up through both the request and the asset load.
		service.isLoading = false;
		ProtocolManager.Request(service);

		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0);
	}

	private void OnReceiveDetail(ProtocolService.ProtocolServiceBase service) {
		var param = service.responseObject.param;
		// For an owned item, the whole detail is built from the response parameters.
		detailData = new AcceDetailData.Detail(param);

		OnReceivedResponse();
	}

	private void OnReceiveHowtoGet(ProtocolService.ProtocolServiceBase service) {
		// For a master entry, the detail is built from the master id, and only ownership and
		// evolution materials come from the response.
		detailData = new AcceDetailData.Detail(bootParam.mid);

		var responseParam = service.responseObject.param;
		object obj;
		if (responseParam.TryGetValue("isowned", out obj)) {
			// The value is parsed through its string form: 1 means owned, any other integer means
			// not owned, and a missing key keeps the value set by the constructor.
			detailData.isOwned = int.Parse(obj.ToString()) == 1 ? true : false;
		}
		if (responseParam.TryGetValue("evo_materials", out obj)) {
			foreach( var eqmid in obj as object[] ) {
				// Each element is converted through its string form, so "123" and 123 both add 123
				// to evo_materials.
				detailData.evo_materials.Add(long.Parse(eqmid.ToString()));
			}
		}

		OnReceivedResponse();
	}

	private void OnReceivedResponse() {
		// The loader is reset before this accessory's assets are queued.
		loader.Clear();

		gotoCompositeSceneBtn.enabled = detailData.isEnableComposition;
		gotoCompositeSceneMask.SetActive(!detailData.isEnableComposition);
		gotoAwakeSceneBtn.enabled = detailData.isEnableAwake;
		gotoAwakeSceneMask.SetActive(!detailData.isEnableAwake);

		iconAsset.AddLoadMasterId(detailData.mid);

		// Icons for the evolution materials are queued with the accessory's own icon, because the
		// awake panel list draws them from the same iconAsset.
		foreach( var m in detailData.evo_materials) {
			iconAsset.AddLoadMasterId(m);
		}

		// OnLoadAsset reads N.png and L.png from this same "accs_illust/" + mid path, so the two
		// paths must stay identical.
		loader.Add("accs_illust/" + detailData.mid.ToString());
		accePlate.AddAssets(loader, (int)detailData.mid);
		// Set rather than Add, so the loader has this single completion handler.
		EventDelegate.Set(loader.onLoad, OnLoadAsset);
		loader.Load(true);
	}

	public void OnLoadAsset()
	{
		main.gameObject.SetActive(true);

		acceTexture.mainTexture = loader.LoadObject("accs_illust/" + detailData.mid.ToString(), "N.png") as Texture2D;
		fullIllust.texture.mainTexture = loader.LoadObject("accs_illust/" + detailData.mid.ToString(), "L.png") as Texture2D;

		acceIcon.Init(detailData, iconAsset);
		acceIcon.LockMark(false);
		acceIcon.enableCollider = false;

		viewParam.Init(loader, detailData);
		viewProf.Init(loader, detailData);
		viewSkill.Init(detailData.mid);
		viewAwake.Init(detailData.evo_materials, iconAsset, parent);

		acceName.text = detailData.master.name;
		acceNamePrefix.text = detailData.master.byword;

		// Master view hides the lock control and the scene buttons and shows the close footer.
		// Owned view does the reverse and treats any nonzero flock as locked.
		if (detailData.isMaster) {
			lockControl.gameObject.SetActive(false);
			acceIcon.enableAwakeMark = false;
			footerCloseBtn.SetActive(true);
			gotoCompositeSceneBtn.gameObject.SetActive(false);
			gotoAwakeSceneBtn.gameObject.SetActive(false);
		}
		else {
			lockControl.SetLock(detailData.flock == 0 ? false : true);
			acceIcon.enableAwakeMark = true;
			footerCloseBtn.SetActive(false);
			gotoCompositeSceneBtn.gameObject.SetActive(true);
			gotoAwakeSceneBtn.gameObject.SetActive(true);
		}

		// Both tables are re-laid out after the footer buttons are toggled, so the layout skips
		// the hidden children.
		iconTable.Reposition();
		footerButtonTable.Reposition();

		// プレートのアセット読み込み
		accePlate.OnLoadAssets(loader, (int)detailData.mid, detailData.rare);

		MonoSingleton<SceneManager>.instance.HideLoading();

		// 解放待ちの保存
		if (parent != null) {
			// The parent is told the popup is open only after everything is filled and the loading
			// indicator is hidden.
			parent.OnOpenPopup();
		}
	}

	/// <summary>
	/// タブやウィンドウの切り替え
	/// </summary>
	public void OnChangeView(GameObject obj) {
		GameObject targetView = null;
		switch (obj.name) {
			case "SwParam":
				targetView = viewParam.gameObject;
				break;
		    case "SwProf":
				targetView = viewProf.gameObject;
				break;
		    case "SwSkill":
				targetView = viewSkill.gameObject;
				break;
		    case "SwAwake":
				targetView = viewAwake.gameObject;
				break;
		}

		// Tapping the tab that is already shown does nothing.
		if (targetView != currentView) {
			currentView.SetActive(false);
			targetView.SetActive(true);
			currentView = targetView;

			// The plate is visible only on the parameter tab.
			accePlate.gameObject.SetActive(currentView == viewParam.gameObject);
		}
	}

	/// <summary>
	/// 画像部分のタッチで立ち絵の表示
	/// </summary>
	public void OnClickCharacterIllust() {
		// The large illustration opens only for accessories the player owns.
		if (detailData.isOwned) {
			fullIllust.Show();
		}
	}

	/// <summary>
	/// The default SceneId.None means close the popup rather than change scene. The target is
	/// stored because a lock request may run first.
	/// </summary>
	private void ChangeScene(SceneId sceneId = SceneId.None, object bootParamater = null) {
		changeSceneId = sceneId;
		changeSceneParam = bootParamater;

		// flock 1 from the server means locked. A request is sent only when the toggle differs
		// from that value, and its response continues the flow in OnReceiveSaveLockStatus.
		bool isLock = ( detailData.flock == 1);
		if (isLock != lockControl.GetLock()) {
			var service = new ProtocolService.DefaultService();
			service.url = "equipment/lock/";
			service.onRecieveResponse += OnReceiveSaveLockStatus;
			service.request.param.Add("eid", detailData.eid);
			service.request.param.Add("flock", lockControl.GetLock() ? 1 : 0);
			service.isLoading = false;
			ProtocolManager.Request(service);

			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0);
		}
		else {
			// ロック状態が変化しなかったらそのまま次のシーンに遷移
			OnPreChangeScene();
		}
	}
	public void OnReceiveSaveLockStatus(ProtocolService.ProtocolServiceBase service) {
		var param = service.responseObject.param;
		// If the response has no "flock" key, the item is reported to the parent as unlocked.
		int flock = 0;
		object objFlock;
		if (param.TryGetValue("flock", out objFlock)) {
			flock = int.Parse(objFlock.ToString());
		}

		if (parent != null) {
			// ロック更新のコールバック
			// 装備研究や装備覚醒は認証やフラグ更新のみ行われる
			bool isLock = flock == 1;
			parent.OnChangeLockState(detailData.eid, isLock);
		}

		MonoSingleton<SceneManager>.instance.HideLoading();

		OnPreChangeScene();
	}

	/// <summary>
	/// シーン遷移の前の共通処理
	/// </summary>
	private void OnPreChangeScene() {
		// None closes the popup; any other id changes scene using the stored boot parameter.
		if (changeSceneId == SceneId.None) {
			CloseDetail();
		}
		else {
			MonoSingleton<SceneManager>.instance.ChangeScene(changeSceneId, changeSceneParam);
		}
	}

	/// <summary>
	/// 戻るボタンタッチ時
	/// </summary>
	public void OnClickCancel() {
		ChangeScene();
	}

	/// <summary>
	/// 装備研究ボタンタッチ時
	/// </summary>
	public void OnClickComposition() {
		if (!detailData.isEnableComposition) {
			return;
		}

		// Composition and awake open the same Party scene and differ only in the Composition.AWAKE
		// flag.
		ChangeScene(SceneId.Party, new Party.StartupInfo(
			new Composition.Param(detailData.eid, Composition.MODE.ACCESSORY, Composition.AWAKE.OFF)));
	}

	/// <summary>
	/// 装備覚醒ボタンタッチ時
	/// </summary>
	public void OnClickAwake() {
		if (!detailData.isEnableAwake) {
			return;
		}

		ChangeScene(SceneId.Party, new Party.StartupInfo(
			new Composition.Param(detailData.eid, Composition.MODE.ACCESSORY, Composition.AWAKE.ON)));
	}

	public void CloseDetail() {
		main.gameObject.SetActive(false);

		if (parent != null) {
			parent.OnClosePopup();
		}

		// The scene removed is the one named by the SceneRoot on this same object.
		SceneId id = GetComponent<SceneRoot>().sceneId;
		MonoSingleton<SceneManager>.instance.RemoveScene(id);
	}
	public void OnClickReturn() {
		OnClickCancel();
	}
}
