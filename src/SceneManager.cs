/*
 * Coordinates additively loaded scenes through one persistent manager. Each SceneRoot registers
 * itself on Awake. That records it in a dictionary and appends its id to a history list, and the
 * newest registration becomes the current scene. Change, add, remove and swap requests run as
 * coroutines that wait their turn in a shared queue of key objects, so only the coroutine at the
 * head proceeds and it releases its key when done. After loading, a transition waits for the new
 * scene to register, then boots it by applying the scene's background, header, footer, BGM and
 * frame-rate settings and broadcasting OnStartScene. The shared header, footer, loading screen,
 * input block and camera fade are also driven from here.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

//----------------------------------------------
// scene manger.
//----------------------------------------------
public class SceneManager : MonoSingleton<SceneManager> {
	/// <summary>
	/// Values held in restrictType, which is set, read and reset through the three restrict-type
	/// methods near the end.
	/// </summary>
	public enum RESTRICTTYPE
	{
		NONE,
		EMPTY,
		REGISTED,
	}
	[SerializeField]
	private Background background;
	[SerializeField]
	private Header header;
	[SerializeField]
	private Footer footer;
	[SerializeField]
	private Loading loading;
	[SerializeField]
	private GameObject    block;
	[SerializeField]
	private CameraFade    fadeCamera;
	[SerializeField]
	private Shader        defaultFadeShader;
	private CameraShader cameraShader;
    /// <summary>
    /// While true, ShowLoading is ignored and HideLoading only acts when forced; ShowSpineLoading
    /// sets it and either hide path clears it.
    /// </summary>
    private bool loadingLock = false;

	/// <summary>
	/// Each queued coroutine enqueues a fresh object and spins until that object is at the head,
	/// dequeuing it when it finishes, so transitions run one at a time in request order.
	/// </summary>
	private Queue<object> keys = new Queue<object>();
	// Dictionary of registration scene.
	private Dictionary<SceneId, SceneRoot> _scenes = new Dictionary<SceneId, SceneRoot>();
	// sceneの履歴
	private List<SceneId> _scenesIds = new List<SceneId>();
	// current scene id.
	private SceneId _currentSceneId = SceneId.None;

	/// <summary>
	/// Starts as NONE, the enum's first value, until SetRestrictType is called.
	/// </summary>
	SceneManager.RESTRICTTYPE restrictType;

	/// <summary>
	/// Indexed by position; enableMotionBlur uses index 2 unless told otherwise.
	/// </summary>
	[SerializeField]
	private List<Camera> cameras = new List<Camera>();
	#region
	// fps setting.

	//frame rate
	[SerializeField, Header("Frame rate setting")]
	private int defaultRate = 30;


	/// <summary>
	/// A target frame rate paired with the scenes that use it; UpdateFrameRate takes the first
	/// entry whose list contains the scene.
	/// </summary>
	[Serializable]
	public class FrameRate
	{
		public int rate;
		public List<SceneId> scenes = new List<SceneId>();

		public FrameRate(int rate, List<SceneId> scenes)
		{
			this.rate = rate;
			this.scenes = scenes;
		}
	}

	/// <summary>
	/// With this initial list, Battle and QuestPlay run at 50 fps and any other scene falls back to
	/// defaultRate (30).
	/// </summary>
	[SerializeField]
	private List<FrameRate> rates = new List<FrameRate>
	{
		new FrameRate(50, new List<SceneId>{ SceneId.Battle, SceneId.QuestPlay })
	};
	#endregion
	#region public API

	/// <summary>
	/// 現在のScene ID.
	/// </summary>
	public SceneId  CurrentSceneId { get { return _currentSceneId; } }

	/// <summary>
	/// シーンの数.
	/// </summary>
	public int sceneCount { get { return _scenesIds.Count; } }
	/// <summary>
	/// シーンの履歴.
	/// </summary>
	public List<SceneId> sceneIds { get { return _scenesIds; } }

	/// <summary>
	/// 背景表示.
	/// </summary>
	public void ShowBackground(BackGrouundID id = 0)
	{
		if (background != null){
			background.Show(id);
		}
	}

	/// <summary>
	/// 背景非表示.
	/// </summary>
	public void HideBackground()
	{
		if (background != null){
			background.Hide();
		}
	}
		
	/// <summary>
	/// ヘッダー表示.
	/// </summary>
	public void ShowHeader(bool anim = true)
	{
		if (header != null){
			header.Show(anim);
		}
	}

	/// <summary>
	/// ヘッダー非表示.
	/// </summary>
	public void HideHeader(bool anim = true)
	{
		if (header != null){
			header.Hide(anim);
		}
	}

    public Header GetHeader() 
    {
        return header;
    }

    public Footer GetFooter()
    {
        return footer;
    }

    /// <summary>
    /// Write-only, and forwards straight to header without the null check the show and hide methods
    /// use.
    /// </summary>
    public bool multiAlert {
        set {
            header.multiAlert = value;
        }
    }

	/// <summary>
	/// フッター表示.
	/// </summary>
	public void ShowFooter(bool anim = true)
	{
		// During the tutorial the footer is left as it is; hiding it is still allowed.
		if (ProtocolManager.instance.isTutorial)
			return;

		if (footer != null){
			footer.Show(anim);
		}
	}

	/// <summary>
	/// フッター非表示.
	/// </summary>
	public void HideFooter(bool anim = true)
	{
		if (footer != null){
			footer.Hide(anim);
		}
	}

	/// <summary>
	/// ローディング表示.
	/// </summary>
	public void ShowLoading(bool isTrans = false, Loading.TYPE type = Loading.TYPE.CONNECT, float duration = 0)
	{
		if (loading != null){
			if (!loadingLock){
				loading.Show(isTrans, type, duration);
			}
		}
	}

	/// <summary>
	/// ローディング非表示.
	/// </summary>
    public void HideLoading(float duration = 0,bool force = false)
    {
        if (loading != null)
        {
            // Passing force bypasses the lock taken by ShowSpineLoading, and any hide that runs
            // here also clears the lock.
            if (!loadingLock || force)
            {
                loading.Hide(duration);
                loadingLock = false;
            }
        }
    }
   
    public void ShowMessage(string msg)
    {
        if (loading != null)
        {
            loading.ShowMessage(msg);
        } 
    }

    public void HideMessage()
    {
        if (loading != null)
        {
            loading.HideMessage();
        }       
    }

    public UILabel GetMessageLabel()
    {
        if (loading != null)
        {
           return loading.GetMessageLabel();
        }
        return null;
    }

    /// <summary>
    /// Shows the same spine loading as ShowSpineLoading, but takes no lock and plays no BGM, so an
    /// ordinary HideLoading closes it.
    /// </summary>
    public void ShowLoading(SpineUtility.SpineAsset asset, List<string> anims, bool isTrans = false) 
    {
        if (loading != null) {
            loading.SetSpine(asset, anims);
            loading.Show(isTrans, Loading.TYPE.SPINE);
        }
    }

    public void ShowSpineLoading(SpineUtility.SpineAsset asset, List<string> anims, AudioClip bgm = null)
    {
        if (loading != null)
        {
            loading.SetSpine(asset, anims);
            loading.Show(false, Loading.TYPE.SPINE);
            // The lock is taken after showing, so ordinary ShowLoading and HideLoading calls made
            // meanwhile cannot replace or close this screen.
            loadingLock = true;
            if (bgm != null)
            {
                // Registered under the key "loading" so HideSpineLoading can stop and unregister
                // it.
                SoundManager.instance.RegistBGM("loading", bgm);
                SoundManager.instance.PlayBGM("loading", true, 2f);
            }
        }
    }

    /// <summary>
    /// Counterpart of ShowSpineLoading: hides regardless of the lock, releases it and fades the BGM
    /// out over 1 second before unregistering the "loading" clip.
    /// </summary>
    public void HideSpineLoading()
    {
        if (loading != null)
        {
            loading.Hide();
            loadingLock = false;
            SoundManager.instance.StopBGM(true, 1f);
            SoundManager.instance.UnRegistBGM("loading");
        }
    }

	/// <summary>
	/// ローディング背景カラー設定.
	/// </summary>
	public Color    loadBgColor{ set { loading.bgColor = value; } }
	/// <summary>
	/// ロード文言設定.
	/// </summary>
	public string   loadLabel{ set { loading.loadLabel = value; } }
	/// <summary>
	/// ロード進捗設定.
	/// </summary>
	public float    loadValue{ set { loading.loadValue = value; } }

	/// <summary>
	/// ローディング表示中かどうか.
	/// </summary>
	public bool isLoadingActive { get { return loading.isActive; } }

	/// <summary>
	/// 直前のローディングのIsTrans.
	/// </summary>
	public bool lastLoadingTrans { get { return loading.lastTrans; } }
	/// <summary>
	/// 直前のローディングのType.
	/// </summary>
	public Loading.TYPE lastLoadingType { get { return loading.lastType; } }

	/// <summary>
	/// CameraFadeリセット.
	/// </summary>
	public void ResetCameraFade()
	{
		// Drops both callback lists, stops any running fade and, through the null argument,
		// restores defaultFadeShader.
		fadeCamera.onFadeIn.Clear();
		fadeCamera.onFadeOut.Clear();
		fadeCamera.Stop();
		SetCameraFadeShader(null);
	}

	/// <summary>
	/// CameraFadeのシェーダーを設定.
	/// </summary>
	public void SetCameraFadeShader(Shader shader)
	{
		// The CameraShader component is looked up once and cached; if the fade camera has none,
		// the shader is not changed.
		if (cameraShader == null) {
			cameraShader = fadeCamera.GetComponent<CameraShader>();
		}
		if (cameraShader != null) {
			cameraShader.shader = (shader != null) ? shader : defaultFadeShader;
		}
	}

	/// <summary>
	/// カメラフェードイン.
	/// </summary>
	public void CameraFadeIn(float duration, EventDelegate ev = null, Shader shader = null)
	{
		// Keeps at most one fade-in callback: earlier handlers are dropped before ev is added.
		// Without a shader argument, the shader set last stays in use.
		fadeCamera.onFadeIn.Clear();
		if (ev != null) EventDelegate.Add(fadeCamera.onFadeIn, ev);
		if (shader != null) SetCameraFadeShader(shader);
		fadeCamera.FadeIn(duration, 0);
	}

	/// <summary>
	/// カメラフェードアウト.
	/// </summary>
	public void CameraFadeOut(float duration, EventDelegate ev = null, Shader shader = null)
	{
		fadeCamera.onFadeOut.Clear();
		if (ev != null) EventDelegate.Add(fadeCamera.onFadeOut, ev);
		if (shader != null) SetCameraFadeShader(shader);
		fadeCamera.FadeOut(duration, 0);
	}

	/// <summary>
	/// 画面操作ロック.
	/// </summary>
	public void BlockControl(bool isBlock)
	{
        NGUITools.SetActive(block, isBlock);
	}
	#endregion

	/// <summary>
	/// Linear scan where the first match wins, so a scene listed in two entries gets the earlier
	/// entry's rate.
	/// </summary>
	void UpdateFrameRate(SceneId sceneId)
	{
		// fps setting.
		foreach (var item in rates) {
			if (item.scenes.Contains(sceneId)) {
				Application.targetFrameRate = item.rate;
				return;
			}
		}
		Application.targetFrameRate = defaultRate;
	}

    /// <summary>
    /// Called from SceneRoot.Awake. The first registration, made while no scene is current, boots
    /// that scene directly. A later registration only records the scene in history and makes it
    /// current, leaving the boot to the transition coroutine that is waiting for it. Registering an
    /// id again overwrites its dictionary entry but appends the id to history a second time.
    /// </summary>
    public void RegistScene(SceneId sceneId, SceneRoot scene){
		_scenes[sceneId] = scene;
		if (_scenes.Count == 1 && _currentSceneId == SceneId.None) {
			_scenesIds.Add(sceneId);
			_currentSceneId = sceneId;
			StartCoroutine(CoBootScene(_scenes[_currentSceneId]));
		} else {
			_scenesIds.Add(sceneId);
			_currentSceneId = sceneId;
		}
	}
	/// <summary>
	/// Does nothing and returns null when sceneId is already current; otherwise input stays blocked
	/// until the coroutine finishes.
	/// </summary>
	public Coroutine ChangeScene(SceneId sceneId, object bootParamater = null){
		if (_currentSceneId != sceneId) {
			BlockControl(true);
			return StartCoroutine(CoChangeScene(sceneId, bootParamater));
		}

		return null;
	}
	IEnumerator CoChangeScene(SceneId sceneId, object bootParamater){

		// Waits out any level load Unity is already running.
		while (Application.isLoadingLevel) {
			yield return null;
		}


		object key = new object();
		keys.Enqueue(key);

		// Waits until every transition queued earlier has dequeued its key.
		while (keys.Peek() != key) {
			yield return null;
		}


		// Another queued transition may already have reached this scene. The block is lifted and
		// the key is still released before leaving.
		if (_currentSceneId == sceneId) {
			BlockControl(false);
			keys.Dequeue();
			yield break;
		}

		// The data-exception flag is reset for every destination except Alert.
		if (sceneId != SceneId.Alert) {
			DataManager.instance.isCatchedDataException = false;
		}

		string sceneName = sceneId.ToString();
		List<SceneId> removes = new List<SceneId> ();
		// Iterates a copy so entries can be removed from _scenes inside the loop. A scene flagged
		// for removal is either destroyed and listed for asset unloading, or only disabled (and
		// deactivated if it manages its own activation) while staying registered.
		foreach (KeyValuePair<SceneId, SceneRoot> item in _scenes.ToArray()) {
			if (item.Value.isRemoveOnSceneChange) {
				if (item.Value.isDestroyOnRemove) {
					_scenesIds.Remove (item.Key);
					_scenes.Remove (item.Key);
					removes.Add (item.Key);
					item.Value.BroadcastMessage ("OnRemoveScene", SendMessageOptions.DontRequireReceiver);
					item.Value.OnRemoveScene ();
					Destroy (item.Value.gameObject);
				} else {
					item.Value.enabled = false;
					if (item.Value.isAutoActivationManage) {
						item.Value.gameObject.SetActive (false);
					}
				}
			}
		}

		// Waits one frame so the objects passed to Destroy are gone before their asset bundles are
		// unloaded.
		yield return null;
		AsyncOperation unloadAsset = AssetBundleManager.instance.UnloadAssets (removes);
		if (!unloadAsset.isDone) {
			yield return unloadAsset;
		}
		SoundManager.instance.ClearAudioAsset ();

		// The level is loaded by the enum member's name, so SceneId.Battle loads the level named
		// "Battle".
		AsyncOperation asyncOp = Application.LoadLevelAdditiveAsync (sceneName);
		if (!asyncOp.isDone) {
			yield return null;
		}

		// Registration also makes the new scene current, so the second wait loop only holds if
		// another scene registered after it.
		SceneRoot scene = null;

		// 登録まで待つ
		while (!_scenes.TryGetValue(sceneId, out scene)) {
			yield return null;
		}

		// 遷移先までループ
		while (_currentSceneId != sceneId) {
			yield return null;
		}

		// Input stays blocked and the key stays held until the boot, including any BGM start it
		// waits on, completes.
		yield return StartCoroutine(CoBootScene(scene, bootParamater));

		BlockControl(false);
		keys.Dequeue();
	}
	IEnumerator CoBootScene(SceneRoot scene, object param = null){
		
		// For header and footer, AutoTrue and AutoFalse show or hide with animation while Show and
		// Hide do so without it. The background takes no animation flag, so each pair acts alike
		// there. A value matching none of the four leaves the element as it is.
		if (scene.bg == SceneOperation.AutoTrue) {
			ShowBackground(scene.backgroundId);
		} else if (scene.bg == SceneOperation.Show) {
			ShowBackground(scene.backgroundId);
		} else if (scene.bg == SceneOperation.AutoFalse) {
			HideBackground();
		} else if (scene.bg == SceneOperation.Hide) {
			HideBackground();
		}
		if (scene.header == SceneOperation.AutoTrue) {
			ShowHeader ();
		} else if (scene.header == SceneOperation.Show) {
			ShowHeader (false);
		} else if (scene.header == SceneOperation.AutoFalse) {
			HideHeader ();
		} else if (scene.header == SceneOperation.Hide) {
			HideHeader (false);
		}
		
		if (scene.footer == SceneOperation.AutoTrue) {
			ShowFooter ();
		} else if (scene.footer == SceneOperation.Show) {
			ShowFooter (false);
		} else if (scene.footer == SceneOperation.AutoFalse) {
			HideFooter ();
		} else if (scene.footer == SceneOperation.Hide) {
			HideFooter (false);
		}

		// Stop fades the current BGM out over 1 second, None keeps whatever is playing, and any
		// other id is played and waited on before the scene starts.
		switch (scene.bgmId) {
		case BgmId.Stop:
			SoundManager.instance.StopBGM (true, 1f);
			break;
		case BgmId.None:
			break;
		default:
			yield return SoundManager.instance.CoPlayBGM (scene.bgmId, true, 1f);
			break;
		}

		UpdateFrameRate (scene.sceneId);

		// Receivers of OnStartScene always get a non-null argument.
		if (param == null) {
			param = new object ();
		}
		// A scene that manages its own activation is shown now, so its objects receive the start.
		if (scene.isAutoActivationManage) {
			scene.gameObject.SetActive (true);
			scene.enabled = true;
		}
		scene.BroadcastMessage ("OnStartScene", param, SendMessageOptions.DontRequireReceiver);
		yield return null;
	}

	/// <summary>
	/// Unlike ChangeScene, this proceeds even when the scene is already current and removes
	/// nothing. The new scene is layered over the existing ones, since RegistScene appends it to
	/// history and makes it current.
	/// </summary>
	public Coroutine AddScene(SceneId sceneId, object bootParamater = null){
		BlockControl(true);
		return StartCoroutine(CoAddScene(sceneId, bootParamater));
	}
	IEnumerator CoAddScene(SceneId sceneId, object bootParamater){
		object key = new object();
		keys.Enqueue(key);

		while (keys.Peek() != key) {
			yield return null;
		}

		string sceneName = sceneId.ToString();
		AsyncOperation asyncOp = Application.LoadLevelAdditiveAsync(sceneName);
		if (!asyncOp.isDone) {
			yield return null;
		}

		SceneRoot scene = null;

		// 登録まで待つ
		while (!_scenes.TryGetValue(sceneId, out scene)) {
			yield return null;
		}

		yield return StartCoroutine(CoBootScene(scene, bootParamater));

		BlockControl(false);
		keys.Dequeue();
	}

	/// <summary>
	/// Input is not blocked here, unlike the other transitions. After removal, the newest remaining
	/// history entry becomes current and its BGM and frame rate are reapplied. Its layout is not
	/// reapplied and OnStartScene is not sent.
	/// </summary>
	public Coroutine RemoveScene(SceneId sceneId)
	{
        DataManager.instance.isCatchedDataException = false;
		return StartCoroutine("CoRemoveScene", sceneId);
	}
	IEnumerator CoRemoveScene(SceneId sceneId)
	{
		object key = new object();
		keys.Enqueue(key);

		while (keys.Peek() != key) {
			yield return null;
		}

		SceneRoot scene;
		// An id that is not registered still gets its asset bundles unloaded.
		if (_scenes.TryGetValue(sceneId, out scene)) {
            _scenesIds.Remove(sceneId);
            _scenes.Remove(sceneId);

            scene.BroadcastMessage("OnRemoveScene", SendMessageOptions.DontRequireReceiver);
            scene.OnRemoveScene();

            DestroyImmediate(scene.gameObject);

            yield return null;
        AsyncOperation unloadAsset = AssetBundleManager.instance.UnloadAssets(new List<SceneId>() { sceneId });
		if (!unloadAsset.isDone) {
			yield return unloadAsset;
        }
		} else {
			AsyncOperation unloadAsset = AssetBundleManager.instance.UnloadAssets(new List<SceneId>() { sceneId });
			if (!unloadAsset.isDone) {
				yield return unloadAsset;
			}
		}

		// Needs at least one scene left in history, since Last() throws on an empty list and the
		// indexer throws if that id is no longer in _scenes.
		_currentSceneId = _scenesIds.Last();
		scene = _scenes[_currentSceneId];
		switch (scene.bgmId) {
		case BgmId.Stop:
			SoundManager.instance.StopBGM (true, 1f);
			break;
		case BgmId.None:
			break;
		default:
			yield return SoundManager.instance.CoPlayBGM (scene.bgmId, true, 1f);
			break;
		}

		UpdateFrameRate(scene.sceneId);

		keys.Dequeue();
	}

	/// <summary>
	/// Removes only the current scene before loading the new one.
	/// </summary>
	public Coroutine SwapCurrentScene(SceneId sceneId, object bootParamater = null)
	{
		BlockControl (true);
		return StartCoroutine(CoSwapScene(new List<SceneId> { _currentSceneId }, sceneId, bootParamater));
	}
	/// <summary>
	/// A null list lets the coroutine choose every history entry except the first.
	/// </summary>
	public Coroutine SwapScene(SceneId sceneId, object bootParamater = null)
	{
		BlockControl (true);
		return StartCoroutine(CoSwapScene(null, sceneId, bootParamater));
	}
	public Coroutine SwapScene(List<SceneId> froms, SceneId sceneId, object bootParamater = null)
	{
		BlockControl (true);
		return StartCoroutine(CoSwapScene(froms, sceneId, bootParamater));
	}
	IEnumerator CoSwapScene(List<SceneId> froms, SceneId sceneId, object bootParamater)
	{
		object key = new object();
		keys.Enqueue(key);

		while (keys.Peek() != key) {
			yield return null;
		}

		// Example: history [Home, Menu, Shop] gives froms [Shop, Menu], removed newest first,
		// leaving Home; with a single entry in history, that scene itself is removed.
		if (froms == null) {
			froms = new List<SceneId>();
			if (_scenesIds.Count > 1) {
				for (int i = _scenesIds.Count - 1; i > 0; --i) {
					froms.Add (_scenesIds [i]);
				}
			} else {
				froms.Add (_currentSceneId);
			}
		}

		SceneRoot scene;
		foreach (SceneId id in froms) {
			if (_scenes.TryGetValue(id, out scene)) {
				_scenesIds.Remove(id);
				_scenes.Remove(id);

				scene.BroadcastMessage("OnRemoveScene", SendMessageOptions.DontRequireReceiver);
				scene.OnRemoveScene();

				DestroyImmediate(scene.gameObject);

				yield return null;
				AsyncOperation unloadAsset = AssetBundleManager.instance.UnloadAssets(new List<SceneId>() { id });
				if (!unloadAsset.isDone) {
					yield return unloadAsset;
				}
			} else {
				AsyncOperation unloadAsset = AssetBundleManager.instance.UnloadAssets(new List<SceneId>(){id});
				if (!unloadAsset.isDone) {
					yield return unloadAsset;
				}
			}
		}
		// The newest surviving history entry stays current until the loaded scene registers and
		// takes over.
		_currentSceneId = _scenesIds.Last();

		string sceneName = sceneId.ToString();
		AsyncOperation asyncOp = Application.LoadLevelAdditiveAsync(sceneName);
		if (!asyncOp.isDone) {
			yield return null;
		}

		// 登録まで待つ
		while (!_scenes.TryGetValue(sceneId, out scene)) {
			yield return null;
		}

		// 遷移先までループ
		while (_currentSceneId != sceneId) {
			yield return null;
		}

		yield return StartCoroutine(CoBootScene(scene, bootParamater));

		BlockControl(false);
		keys.Dequeue();
	}

    /// <summary>
    /// Sends to the header first, then to every registered scene; objects without a matching method
    /// are skipped.
    /// </summary>
    public void SendMessageAll(string method, object param)
    {
        header.BroadcastMessage(method, param, SendMessageOptions.DontRequireReceiver);
        foreach (KeyValuePair<SceneId, SceneRoot> item in _scenes.ToArray())
        {
            item.Value.BroadcastMessage(method, param, SendMessageOptions.DontRequireReceiver);
        }
    }

	/// <summary>
	/// layerの再帰的な設定.
	/// </summary>
	public static void SetLayer(Transform trans, int layer){
		// Recurses depth-first, setting the root and every descendant.
		trans.gameObject.layer = layer;
		for (int i=0; i<trans.childCount; ++i) {
			SetLayer(trans.GetChild(i), layer);
		}
	}

	public void SetRestrictType(SceneManager.RESTRICTTYPE type)
	{
		this.restrictType = type;
	}

	public SceneManager.RESTRICTTYPE GetRestrictType()
	{
		return this.restrictType;
	}

	public void ResetRestrictType()
	{
		restrictType = SceneManager.RESTRICTTYPE.NONE;
	}

	/// <summary>
	/// An index at or past the list's end, or a camera without MotionBlur, leaves everything
	/// unchanged.
	/// </summary>
	public void enableMotionBlur(bool enable, int index = 2)
	{
		if( index < cameras.Count )
		{
			Camera cam = cameras[index];
			UnityStandardAssets.ImageEffects.MotionBlur blur = cam.GetComponent<UnityStandardAssets.ImageEffects.MotionBlur>();
			if ( null != blur ) blur.enabled = enable;
		}
	}

	//特定のscene以外は全部非表示化（編成）
	public void AllScenesHide(SceneId[] excludeScenes)
	{
		// Deactivates every registered scene whose id is not in excludeScenes;
		// AllScenesReverseHide reactivates every registered scene, whether or not it was hidden
		// here.
		foreach (SceneRoot scene in _scenes.Values)
		{
			if (excludeScenes.Where(exid => exid == scene.sceneId).Count() == 0)
			{
				scene.gameObject.SetActive(false);
			}
		}
	}

	public void AllScenesReverseHide()
	{
		foreach ( SceneRoot scene in _scenes.Values)
		{
			scene.gameObject.SetActive(true);
		}
	}

}
