/*
 * Loads, applies and saves sound and push-notification settings. Sound entries come from
 * PlayerPrefs and push entries from the server's "config/" response, and both are held in static
 * lists that ConfigPopup edits in place. When the popup closes, the push list is sent to
 * "config/change/". Only after that reply are the sound settings written to PlayerPrefs and
 * applied. The scene is then removed, or, if the master sound switch changed, the sound manager is
 * reset and the title scene opened.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ConfigMenu : MonoBehaviour {
	public enum SOUNDTYPE {
		BGM			= 1,
		SE			= 2,
		VOICE		= 3,
		ENABLE		= 4,
	}

	public class ConfigData {
		public int type;
		public bool flg;
		public float volume;

		public ConfigData (int type, bool flg, float volume) {
			this.type = type;
			this.flg = flg;
			this.volume = volume;
		}

		/// <summary>
		/// A null dictionary leaves every field at its default; volume is never read here and stays
		/// 0.
		/// </summary>
		public ConfigData (IDictionary<string, object> data) {
			if (data == null) {
				return;
			}

			object obj;
			if (data.TryGetValue("type", out obj)) {
				this.type = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("flg", out obj)) {
				// Any non-zero number means on.
				this.flg = (int.Parse(obj.ToString()) != 0);
			}
		}
	}

	[SerializeField]
	private ConfigPopup configPopup;

	// ==============
	// static members.
	// ==============
	static List<ConfigData> _sound = new List<ConfigData>();
	/// <summary>
	/// Both lists are static and shared with ConfigPopup, which changes their entries directly.
	/// </summary>
	static List<ConfigData> _notify = new List<ConfigData>();

	// key
	static string soundKey(int type) { 
		return string.Format("ConfigMenu:Sound:{0}", type.ToString());
	}
	static string volumeKey(int type) {
		return string.Format("ConfigMenu:Volume:{0}", type.ToString());
	}
	static string soundMasterKey() {
		return soundKey((int)SOUNDTYPE.ENABLE);
	}

	public static void LoadConfig(IDictionary<string, object> data = null) {
		_sound.Clear ();
		_notify.Clear ();

		// One entry per SOUNDTYPE. A missing flag counts as on, and a missing volume defaults to 1
		// when the flag is on and 0 when it is off, clamped to 0..1.
		foreach (SOUNDTYPE type in System.Enum.GetValues(typeof(SOUNDTYPE))) {
			var flg = (PlayerPrefs.GetInt(soundKey((int)type), 1) != 0);
			var volume = Mathf.Clamp01(PlayerPrefs.GetFloat(volumeKey((int)type), (flg) ? 1f : 0f));
			_sound.Add(new ConfigData((int)type, flg, volume));
		}

		object obj;
		if (data != null && data.TryGetValue("push_list", out obj)) {
			foreach (object o in obj as object[]) {
				_notify.Add (new ConfigData(o as IDictionary<string, object>));
			}
		}

		UpdateSoundSetting ();
	}

	/// <summary>
	/// Writes only the ENABLE flag, which is read back on the next LoadConfig.
	/// </summary>
	public static void SaveMasterSoundSetting(bool on) {
		PlayerPrefs.SetInt(soundMasterKey(), (on)?1:0);
	}

	/// <summary>
	/// Volumes map 0..1 onto 0..0.6, so a stored 0.5 plays at 0.3. ENABLE only sets the static
	/// sound switch.
	/// </summary>
	static void UpdateSound(ConfigData d) {
		switch ((SOUNDTYPE)d.type) {
		case SOUNDTYPE.BGM: MonoSingleton<SoundManager>.instance.BGMVolume = Mathf.Lerp(0f, 0.6f, d.volume); break;
		case SOUNDTYPE.SE: MonoSingleton<SoundManager>.instance.SEVolume = Mathf.Lerp(0f, 0.6f, d.volume); break;
		case SOUNDTYPE.VOICE: MonoSingleton<SoundManager>.instance.VoiceVolume = Mathf.Lerp(0f, 0.6f, d.volume); break;
		case SOUNDTYPE.ENABLE: SoundManager.enableSound = d.flg; break;
		}
	}

	static void UpdateSoundSetting() {
		foreach (ConfigData d in _sound) {
			UpdateSound(d);
		}
	}

	/// <summary>
	/// Only NOTICE entries trigger a refresh; other types are skipped.
	/// </summary>
	static void UpdatePushSetting() {
		foreach (ConfigData d in _notify) {
			switch ((PUSHTYPE)d.type) {
			case PUSHTYPE.NOTICE:	PushNotification.UpdatePushConfig(PUSHTYPE.NOTICE); break;
			}
		}
	}

	void Awake() {
		// Lets volume bars change the sound live, before anything is saved.
		configPopup.onVolumeChange = OnVolumeChange;
		configPopup.gameObject.SetActive (false);
	}

	// ==============
	// For ConfigPopup Callback.
	// ==============
	public void OnVolumeChange(ConfigData d) {
		UpdateSound (d);
	}

	public void OnConfigDataChange() {
		UpdateSoundSetting ();
		UpdatePushSetting ();
	}

	// ==============
	// For SceneManager Callback.
	// ==============
	bool enableSound;
	void OnStartScene(object bootParam) {
		// Snapshot of the master switch on entry, compared after saving to decide whether sound
		// must be restarted.
		enableSound = SoundManager.enableSound;

		ProtocolService.DefaultService service = new ProtocolService.DefaultService ();
		service.url = "config/";
		service.onRecieveResponse += OnReceiveProtocol;

		service.isLoading = false;
		ProtocolManager.Request( service );
		MonoSingleton<SceneManager>.instance.ShowLoading( true, Loading.TYPE.CONNECT );
	}

	public void OnReceiveProtocol(ProtocolService.ProtocolServiceBase service) {
		LoadConfig (service.responseObject.param);
		// The popup receives the same list objects, so its edits change the static lists directly.
		configPopup.Show (ref _sound, ref _notify, OnPopupCallback);
		MonoSingleton<SceneManager>.instance.HideLoading ();
	}

	/// <summary>
	/// Only push settings go to the server; sound settings stay local and are written once the
	/// reply arrives.
	/// </summary>
	void OnPopupCallback(object obj) {
		ProtocolService.DefaultService service = new ProtocolService.DefaultService ();
		service.url = "config/change/";
		service.onRecieveResponse += OnReceiveSaveProtocol;

		List<object> push_list = new List<object> ();
		foreach( ConfigData d in _notify ) {
			push_list.Add( new Dictionary<string, object>(){ {"type", d.type}, {"flg", d.flg} } );
		}
		service.request.param.Add ("push_list", push_list);
		service.isLoading = false;
		ProtocolManager.Request( service );
		MonoSingleton<SceneManager>.instance.ShowLoading( true, Loading.TYPE.CONNECT );
	}

	public void OnReceiveSaveProtocol(ProtocolService.ProtocolServiceBase service) {
		MonoSingleton<SceneManager>.instance.HideLoading ();

		// Apply Config.
		foreach (ConfigData d in _sound) {
			PlayerPrefs.SetInt(soundKey(d.type), (d.flg) ? 1 : 0);
			PlayerPrefs.SetFloat(volumeKey(d.type), Mathf.Clamp01(d.volume));
		}
		foreach (ConfigData d in _notify) {
			// Each disabled push type is stored as 0 and passed to PushNotification.Cancel.
			PlayerPrefs.SetInt(PushTypeExt.KeyName((PUSHTYPE)d.type), (d.flg)?1:0);
            if (!d.flg)
            {
                PushNotification.Cancel((PUSHTYPE)d.type);
            }
		}

		UpdateSoundSetting ();
		UpdatePushSetting ();

		// A changed master switch resets the sound manager and returns to the title scene;
		// otherwise only this scene closes.
		if (enableSound != SoundManager.enableSound) {
			MonoSingleton<SoundManager>.instance.ResetSoundManager ();
            MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.Title, null);
		}
		else {
			MonoSingleton<SceneManager>.instance.RemoveScene (SceneId.ConfigMenu);
		}
	}
}
