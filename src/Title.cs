/*
 * Runs the title screen: it reveals the main view, turns taps and long presses into a login, and
 * sends the logged-in account to the tutorial, the tutorial nickname scene or My Page. Login is a
 * coroutine that resets the protocol and asset bundle managers, waits for login, and then picks
 * the next scene from the tutorial phase and the skipTutorial flag. Each server call creates a
 * DefaultService, attaches a response handler, sends it and shows a connect loading view. A
 * cache-clear path resets the same managers, cleans cached bundles and resets the account.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Title : MonoBehaviour
{
	[SerializeField]
	private GameObject main = null;
	[SerializeField]
	private GameObject caution = null;
	[SerializeField]
	private GameObject cautionTexts = null;
	[SerializeField]
	private GameObject menu = null;
	[SerializeField]
	private UILabel messageLabel = null;
	[SerializeField]
	private GameObject messageView = null;
	[SerializeField]
	private GameObject topMask = null;
	[SerializeField]
	private GameObject cacheClearConfirmView = null;
	[SerializeField]
	private GameObject debugGroup = null;
	[SerializeField]
	private GameObject undebugGroup = null;
	[SerializeField]
	private Commons.LongTap agreeButton = null;
	[SerializeField]
	private GameObject agreeMessage = null;
	[SerializeField]
	private GameObject tutorialSkipConfirm = null;
	[SerializeField]
	private GameObject skipConfirmDialog = null;
	[SerializeField]
	private UILabel versionLabel = null;
	[SerializeField]
	private GameObject langError = null;
	[SerializeField]
	private UIToggle soundToggle = null;

	private bool started = false;
	private bool startLogin = false;
	private bool skipTutorial = false;

	bool isPressed = false;
	float lastTime = 0;

	bool endCaution = false;

	private void Awake()
	{
		main.gameObject.SetActive (false);
	}

	private void OnStartScene(object param) {
		if (ApplicationManager.language != "Japanese") {
		}
		this.StartScene ();
	}

	/// <summary>
	/// An "error" entry equal to 1 marks a language error, which is shown over the main view
	/// instead of starting the scene. A missing entry counts as no error. The value is parsed from
	/// its string form, so a numeric 1 and the text "1" both match.
	/// </summary>
	private void OnRecieveLangCheck(ProtocolService.ProtocolServiceBase service) {
		IDictionary<string, object> parameter = service.responseObject.param;
		bool isLangError = false;
		object value;
		if (parameter.TryGetValue ("error", out value)) {
			isLangError = int.Parse (value.ToString ()) == 1;
		}
		MonoSingleton<SceneManager>.instance.HideLoading ();
		if (isLangError) {
			this.main.gameObject.SetActive (true);
			this.langError.SetActive (true);
		} else {
			this.StartScene ();
		}
	}

	/// <summary>
	/// Marks the caution as dismissible straight away and fills in the version label and sound
	/// toggle from the current settings.
	/// </summary>
	private void StartScene() {
		this.main.gameObject.SetActive (true);
		this.OnFinishedCautionText ();
		this.versionLabel.text = string.Format ("Ver.{0}", MonoSingleton<SystemSetting>.instance.bundleVersion);
		this.soundToggle.value = SoundManager.enableSound;
	}


	public void OnFinishedCautionText() {
		this.endCaution = true;
	}

	/// <summary>
	/// The caution panel closes only after OnFinishedCautionText has set endCaution.
	/// </summary>
	public void OnPressCaution() {
		if (this.endCaution) {
			this.caution.SetActive (false);
		}
	}

	/// <summary>
	/// Saves the toggle and resets the sound manager. When sound is on, it restarts this scene's
	/// BGM if the SceneRoot on this object names one.
	/// </summary>
	public void OnPressSound() {
		SoundManager.enableSound = this.soundToggle.value;
		ConfigMenu.SaveMasterSoundSetting (SoundManager.enableSound);
		MonoSingleton<SoundManager>.instance.ResetSoundManager ();
		if (SoundManager.enableSound) {
			var sceneRoot = this.GetComponent<SceneRoot> ();
			if (sceneRoot.bgmId != BgmId.None) {
				MonoSingleton<SoundManager>.instance.PlayBGM (sceneRoot.bgmId);
			}
		}
	}

	/// <summary>
	/// Three cases. With no zalvanorID stored, the current Android activity is asked to show its
	/// login, and nothing happens if there is no activity. A press with an account already stored
	/// starts at once. Otherwise, a press records the time for Update's long-press check, and a
	/// release counts as a tap only if the long press has not fired.
	/// </summary>
	private void OnPress(bool isDown) {
		if (string.IsNullOrEmpty (MonoSingleton<DataManager>.instance.zalvanorID)) {
			// The using blocks dispose the Java class and activity references when done.
			using (AndroidJavaClass cls = new AndroidJavaClass ("com.unity3d.player.UnityPlayer")) {
				using (AndroidJavaObject ob = cls.GetStatic<AndroidJavaObject> ("currentActivity")) {
					if (ob == null) return;
					ob.Call ("showJalsaFenLogin");
				}
			}
		} else if (isDown) {
			if (!string.IsNullOrEmpty (MonoSingleton<DataManager>.instance.acc)) {
				this.OnTap ();
				return;
			}
			this.lastTime = Time.time;
			this.isPressed = true;
		} else {
			if (this.isPressed) {
				this.OnTap ();
			}
			this.isPressed = false;
		}
	}

	private void OnTap() {
		// started keeps repeated taps from playing the sound or starting login twice.
		if (!this.started) {
			this.started = true;
			MonoSingleton<SoundManager>.instance.PlaySE ("79");
			this.OnPressStart();
		}
	}

	private void OnLongTap() {
		// The tutorial skip prompt is offered only to new accounts.
		if (!MonoSingleton<DataManager>.instance.isNewAccount) {
			return;
		}
		this.tutorialSkipConfirm.SetActive (true);
	}

	private void Update() {
		// A press held more than 5 seconds becomes a long tap. isPressed is cleared first so the
		// later release no longer counts as a tap. For example, a press at 10.0 s seen by Update
		// at 15.1 s fires OnLongTap.
		if (this.isPressed && (Time.time - this.lastTime > 5.0f)) {
			this.isPressed = false;
			this.OnLongTap ();
		}
		// The new-account flag is consumed once: it is cleared, the top mask is lowered and the
		// skip confirm dialog is shown.
		if (MonoSingleton<DataManager>.instance.isNewAccount) {
			MonoSingleton<DataManager>.instance.isNewAccount = false;

			this.topMask.SetActive (false);
			this.skipConfirmDialog.SetActive (true);
		}
	}

	public void OnClickMenu() {
		ProtocolService.DefaultService service = new ProtocolService.DefaultService ();
		service.url = "tutorial/util/";
		service.onRecieveResponse += (response) => {
			MonoSingleton<SceneManager>.instance.HideLoading ();
			IDictionary<string, object> parameter = service.responseObject.param;
			object value;
			// Debug mode is set by whether a "debug" entry exists, not by its value.
			MonoSingleton<ProtocolManager>.instance.debugMode = parameter.TryGetValue ("debug", out value);
			this.debugGroup.SetActive (MonoSingleton<ProtocolManager>.instance.debugMode);
			// undebugGroup always shows the opposite of debugGroup.
			this.undebugGroup.SetActive (!this.debugGroup.activeSelf);
			this.OpenCacheClearView ();
		};
		service.isLoading = false;
		MonoSingleton<ProtocolManager>.instance.EnableAllRequest ();
		ProtocolManager.RawRequest (service);
		MonoSingleton<SceneManager>.instance.ShowLoading (true, Loading.TYPE.CONNECT);
	}

	public void OnPressStart() {
		this.StartLogin ();
	}

	public void OnSkipConfirm(GameObject obj) {
		this.skipConfirmDialog.SetActive (false);
		// Only the button named OKBtn chooses to skip; any other button continues with the
		// tutorial.
		this.skipTutorial = (obj.name == "OKBtn");
		this.topMask.SetActive (true);
		MonoSingleton<ProtocolManager>.instance.RequestLogin (string.Empty);
	}

	public void StartLogin() {
		// startLogin lets login run only once per scene instance, and the top mask stays up while
		// it runs.
		if (!this.startLogin) {
			this.startLogin = true;
			this.topMask.SetActive (true);
			StartCoroutine (this.Login ());
		}
	}

	/// <summary>
	/// Waits for the asset bundle reset only if it is not already done, then polls isLoggedIn every
	/// frame. If no account exists afterwards, a given hoId and hoPass pair shows a message and
	/// stops; without them the coroutine throws.
	/// </summary>
	private IEnumerator Login(string hoId = null, string hoPass = null) {
		MonoSingleton<ProtocolManager>.instance.Reset ();
		AsyncOperation op = MonoSingleton<AssetBundleManager>.instance.Reset ();
		if (!op.isDone) {
			yield return op;
		}
		MonoSingleton<ProtocolManager>.instance.Login (hoId, hoPass);
		while(!MonoSingleton<ProtocolManager>.instance.isLoggedIn) {
			yield return 0;
		}
		if(string.IsNullOrEmpty (MonoSingleton<DataManager>.instance.acc)) {
			if (!string.IsNullOrEmpty (hoId) && !string.IsNullOrEmpty (hoPass)) {
				// 引き継ぎで不正
				this.ShowMessage (Localization.Get ("TITLE_HANDOVER_INVALID"));
				MonoSingleton<SceneManager>.instance.HideLoading ();
				yield break;
			} else {
				throw new System.Exception ("failed auth");
			}
		}

		// With the tutorial unfinished and skipTutorial set, the nickname scene is added on top
		// with TutorialDone as its callback. With the tutorial unfinished and the flag clear, the
		// tutorial scene replaces this one. Finished accounts go to My Page with isFirstAccess set
		// to false.
		if (MonoSingleton<ProtocolManager>.instance.tutorial != Tutorial.PHASE.DONE) {
			if (this.skipTutorial) {
				TutorialNickname.BootParam param = new TutorialNickname.BootParam ();
				param.onDone = this.TutorialDone;
				MonoSingleton<SceneManager>.instance.AddScene (SceneId.TutorialNickname, param);
			} else {
				MonoSingleton<SceneManager>.instance.ChangeScene (SceneId.Tutorial);
			}
		} else {
			MypageData.bootFromTitleParam param = new MypageData.bootFromTitleParam ();
			param.isFirstAccess = false;
			MonoSingleton<SceneManager>.instance.ChangeScene (SceneId.MyPage, param);
		}
	}

	/// <summary>
	/// Removes the nickname scene, then reports the finished tutorial. OnRecieveTutorialDone marks
	/// the phase DONE locally and opens My Page as a first access.
	/// </summary>
	public void TutorialDone() {
		MonoSingleton<SceneManager>.instance.RemoveScene (SceneId.TutorialNickname);

		ProtocolService.DefaultService service = new ProtocolService.DefaultService ();
		service.url = "tutorial/done/";
		service.onRecieveResponse += this.OnRecieveTutorialDone;
		service.isLoading = false;
		ProtocolManager.Request (service);
		MonoSingleton<SceneManager>.instance.ShowLoading (true, Loading.TYPE.CONNECT);
	}

	public void OnRecieveTutorialDone(ProtocolService.ProtocolServiceBase service) {
		MonoSingleton<ProtocolManager>.instance.tutorial = Tutorial.PHASE.DONE;
		MonoSingleton<SceneManager>.instance.HideLoading ();
		MypageData.bootFromTitleParam param = new MypageData.bootFromTitleParam ();
		param.isFirstAccess = true;
		MonoSingleton<SceneManager>.instance.ChangeScene (SceneId.MyPage, param);
	}

	public void OnPressClear() {
		string fileName = String.Empty;
		try {
			// Deleting the cached opening movie is best effort: any exception is ignored and the
			// cache clear continues.
			fileName = Application.temporaryCachePath + "/" + Tutorial.openingMovieFileName;
			System.IO.File.Delete (fileName);
		} catch(System.Exception) {}

		MonoSingleton<SceneManager>.instance.ShowLoading (true, Loading.TYPE.CONNECT);
		StartCoroutine (this.CacheClear ());
	}

	/// <summary>
	/// The order matters: the managers are reset and the bundle reset is awaited before the cache
	/// is cleaned and the account reset, and the view closes only after that.
	/// </summary>
	private IEnumerator CacheClear() {
		MonoSingleton<ProtocolManager>.instance.Reset ();
		AsyncOperation op = MonoSingleton<AssetBundleManager>.instance.Reset ();
		if (!op.isDone) {
			yield return op;
		}
		MonoSingleton<AssetBundleManager>.instance.CleanCache ();	// キャッシュクリア
		MonoSingleton<DataManager>.instance.InitAccount ();		// アカウント削除
		this.CloseCacheClearView ();
		MonoSingleton<SceneManager>.instance.HideLoading ();
	}

	public void OnPressInit() {
		MonoSingleton<DataManager>.instance.InitAccount ();
	}

	public void OnPressTutorialSkip() {
		this.skipTutorial = true;
	}

	private void AgreeButtonStatus(bool on) {
		// Switches the agree button between enabled red and disabled gray, and shows the agree
		// message only while the button is disabled.
		if (on) {
			this.agreeButton.isEnabled = true;
			this.agreeButton.gameObject.GetComponent<UISprite> ().spriteName = "common_btn_type01_red";
			this.agreeMessage.gameObject.SetActive (false);
		} else {
			this.agreeButton.isEnabled = false;
			this.agreeButton.gameObject.GetComponent<UISprite> ().spriteName = "common_btn_type01_gray";
			this.agreeMessage.gameObject.SetActive (true);
		}
	}

	public void OpenCacheClearView() {
		this.cacheClearConfirmView.SetActive (true);
	}
	public void CloseCacheClearView() {
		this.cacheClearConfirmView.SetActive (false);
	}

	private void ShowMessage(string msg) {
		this.messageLabel.text = msg;
		this.messageView.SetActive (true);
	}
	public void HideMessage() {
		this.messageView.SetActive (false);
	}

	public void TutorialSkipOK() {
		// Closes the prompt and starts through OnTap. skipTutorial is set first, so Login picks
		// the nickname scene.
		this.tutorialSkipConfirm.SetActive (false);
		this.skipTutorial = true;
		this.OnTap ();
	}

	public void TutorialSkipCancel() {
		// Closes the prompt and starts through OnTap while leaving skipTutorial as it was.
		this.tutorialSkipConfirm.SetActive (false);
		this.OnTap ();
	}

	public void OnTapLangError() {
	}

	/// <summary>
	/// Asks the server for a report page and opens its "url" in the external browser if one is
	/// returned. The loading view hides either way.
	/// </summary>
	public void OnTapReport() {
		ProtocolService.DefaultService service = new ProtocolService.DefaultService ();
		service.url = "tutorial/report/";
		service.onRecieveResponse += (response) => {
			object url;
			if (service.responseObject.param.TryGetValue ("url", out url)) {
				Application.OpenURL (url.ToString ());
			}
			MonoSingleton<SceneManager>.instance.HideLoading ();
		};
		service.isLoading = false;
		ProtocolManager.Request (service);
		MonoSingleton<SceneManager>.instance.ShowLoading (true, Loading.TYPE.CONNECT);
	}
}
