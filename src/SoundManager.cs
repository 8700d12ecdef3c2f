/*
 * Plays and tracks background music, sound effects, jingles and voices from one component. Clips
 * are kept in three name-keyed dictionaries for BGM, SE and voice. They are filled from inspector
 * lists in OnInitialize or from asset bundles through the two loaders, and the play methods look
 * clips up by name. Each BGM track plays on a newly created SoundSource that fades and destroys
 * itself when stopped, while SE, jingles and voices use fixed AudioSources. Volume and mute live
 * in fields that the property setters push to the active sources. A BgmId can be remapped to
 * another asset number through the table filled by OverWriteBgm.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 音源マネージャ
/// BGM/効果音/ボイスを扱う
/// </summary>
public class SoundManager : MonoSingleton<SoundManager>
{
    /// <summary>
    /// Loads BGM bundles at paths "bgm/{id}" for CoLoadBgm and CoLoadingBgm, and is emptied by
    /// ClearAudioAsset.
    /// </summary>
    [SerializeField]
    private AssetBundleLoader bgmLoader;

    /// <summary>
    /// PlayVoice(string, string) queues asset names here, and OnLoadVoice reads the loaded clip
    /// back out.
    /// </summary>
    [SerializeField]
    private AssetBundleLoader voiceLoader;

    [SerializeField]
    private AudioClip defaultBGM;

    [SerializeField]
    private AudioClip defaultSE;

    [SerializeField]
    private AudioClip defaultVoice;

    /// <summary>
    /// Template that CreateSoundSource clones under _sndSourceContainer; it must carry a
    /// SoundSource component.
    /// </summary>
    [SerializeField]
    private GameObject _sndSource;

    [SerializeField]
    private GameObject _sndSourceContainer;

    /// <summary>
    /// Shared by all sound effects; PlayOneShot lets several effects overlap on it.
    /// </summary>
    [SerializeField]
    private AudioSource _seSource;

    [SerializeField]
    private AudioSource _jingleSource;

    /// <summary>
    /// Main voice channel. _regVoiceSource below is separate so a registered voice can play without
    /// cutting this one.
    /// </summary>
    [SerializeField]
    private AudioSource _voiceSource;

    [SerializeField]
    private AudioSource _regVoiceSource;

    /// <summary>
    /// Executed whenever isMute is set.
    /// </summary>
    [SerializeField]
    private List<EventDelegate> onChange = new List<EventDelegate>();

    /// <summary>
    /// Registered as resident in OnInitialize, so UnRegistBGM cannot remove them.
    /// </summary>
    [SerializeField]
    private List<AudioClip> bgmlist;

    [SerializeField]
    private List<AudioClip> selist;

    /// <summary>
    /// SE ids that PreLoadSE reads from "se/{id}" with the object name equal to the id.
    /// </summary>
    [SerializeField]
    public List<int> preLoadSeList;


    // ロードするボイスアセット名
    private string voiceAssetName;
    /// <summary>
    /// Remembered by PlayVoice(string, string) so that OnLoadVoice knows which object to take from
    /// voiceLoader.
    /// </summary>
    private string voiceObjectName;
    /// <summary>
    /// PlaySE and PlayJingle do nothing while this is false.
    /// </summary>
    private bool isfocusStatus = true;

    /// <summary>
    /// When false, OnInitialize registers no clips and CoPlayBGM neither loads nor plays.
    /// </summary>
    public static bool enableSound = true;

    // BGMアセットのパス
    private const string BGM_PATH_FMT = "bgm/{0}";

    // SEアセットのパス
    private const string SE_PATH = "se/";

    // ジングル再生中のBGM音量倍率
    private const float DEFAULT_BGM_THROTTLE = 0.3f;

    /// <summary>
    /// Stops every channel at once, with no BGM fade, and empties all three dictionaries, resident
    /// BGM included, before OnInitialize registers the inspector clips and defaults again.
    /// </summary>
    public void ResetSoundManager()
    {
        StopBGM(false);
        StopVoice();
        StopSE();
        StopJingle();
        _bgmList.Clear();
        _seList.Clear();
        _voiceList.Clear();
        // Clearing must come first because RegistBGM ignores names that are already registered.
        OnInitialize();
    }    

    // 現在再生中のBGM
    private SoundSource _currentBgmSource;
	
	// BGMを上書きするテーブル
	private Dictionary<BgmId,int> bgmOverwriteDict = new Dictionary<BgmId,int>();
	
    // BGM管理
	private Dictionary<string,BgmRegistInfo> _bgmList = new Dictionary<string, BgmRegistInfo>();
    /// <summary>
    /// The resident flag protects an entry from UnRegistBGM; only Clear removes it.
    /// </summary>
    class BgmRegistInfo
    {
		public AudioClip clip;
		public bool resident;
		public BgmRegistInfo(AudioClip clip, bool resident){
			this.clip = clip;
			this.resident = resident;
		}
    }
	
    // SE管理
    private Dictionary<string,AudioClip> _seList = new Dictionary<string, AudioClip>();

    // ボイス管理
    private Dictionary<string,AudioClip> _voiceList = new Dictionary<string, AudioClip>();

    // ミュート
    private bool _isMute = false;

    // BGM音量
    private float _bgmVolume = 0.6f;

    // SE音量
    private float _seVolume = 0.6f;

    //ボイス音量
    private float _voiceVolume = 0.8f;

    /// <summary>
    /// New BGM sources read isMute in PlayBGM; the setter only updates the source that is playing
    /// now.
    /// </summary>
    public bool isMute
    {
        get{
            return _isMute;
        }
        set{
            _isMute = value;

            if (_currentBgmSource!=null) {
                _currentBgmSource.mute = isMute;
            }
            _seSource.mute = isMute;
            _jingleSource.mute = isMute;
            _voiceSource.mute = isMute;
            _regVoiceSource.mute = isMute;

            EventDelegate.Execute(onChange);
        }
    }

    /// <summary>
    /// Only the current BGM source is changed here. Later tracks pick up _bgmVolume in PlayBGM, and
    /// CoPlayJingle fades back to it.
    /// </summary>
    public float BGMVolume
    {
        get{
            return _bgmVolume;
        }
        set{
            _bgmVolume = value;
            if (_currentBgmSource!=null) {
                _currentBgmSource.volume = _bgmVolume;
            }
        }
    }

    /// <summary>
    /// Jingles share the SE volume.
    /// </summary>
    public float SEVolume
    {
        get{
            return _seVolume;
        }
        set{
            _seVolume = value;
            if (_seSource){
                _seSource.volume = _seVolume;	
            }
            if (_jingleSource){
                _jingleSource.volume = _seVolume;
            }
        }
    }

    public float VoiceVolume
    {
        get{
            return _voiceVolume;
        }
        set{
            _voiceVolume = value;
            if (_voiceSource){
                _voiceSource.volume = _voiceVolume;
                _regVoiceSource.volume = _voiceVolume;	
            }
        }
    }

    /// <summary>
    /// Needs at least four entries. "1" means muted, and the others are integer percentages;
    /// {"0","60","60","80"} gives unmuted with volumes 0.6, 0.6 and 0.8. int.Parse throws on
    /// non-integer text.
    /// </summary>
    public void SetConfig(object[] config)
    {
        isMute = config[0].ToString() == "1";
        BGMVolume = int.Parse(config[1].ToString()) / 100.0f;
        SEVolume = int.Parse(config[2].ToString()) / 100.0f;
        VoiceVolume = int.Parse(config[3].ToString()) / 100.0f;
    }

    /// <summary>
    /// Writes the same four-value format that SetConfig reads. Volumes are truncated to whole
    /// percent, so 0.657 is sent as "65".
    /// </summary>
    public void SaveConfig()
    {
        var sender = new ProtocolService.DefaultService();
        sender.url = "mypage/config/";
        sender.request.param.Add(
            "sndconf",
            new string[]{
                isMute?"1":"0",
                ((int)(BGMVolume*100)).ToString(),
                ((int)(SEVolume*100)).ToString(),
                ((int)(VoiceVolume*100)).ToString()
            }
        );

        sender.onRecieveResponse += OnRecieveResponse;
        ProtocolManager.Request(sender);
    }

    public void OnRecieveResponse(ProtocolService.ProtocolServiceBase service)
    {
    }

    /// <summary>
    /// The saved config is loaded before any clip is registered. Because RegistBGM keeps the first
    /// entry, a list clip named "defaultBGM" would win over the defaultBGM field, while RegistSE
    /// overwrites, so the defaultSE field wins over a list clip named "defaultSE".
    /// </summary>
    public override void OnInitialize()
    {
        ConfigMenu.LoadConfig(null);

        if (enableSound) {
            // BGMの登録
            foreach (AudioClip clip in bgmlist) {
                RegistBGM(clip.name, clip, true);
            }

            // SEの登録
            foreach (AudioClip clip in selist) {
                RegistSE(clip.name, clip);
            }


            RegistBGM("defaultBGM", defaultBGM, false); // 未設定時用のデフォルト
            RegistSE("defaultSE", defaultSE); // 未設定時用のデフォルト
            RegistVoice("defaultVoice", defaultVoice); // 未設定時用のデフォルト
        }
    }
	
    /// <summary>
    /// BGM上書きテーブル受信
    /// </summary>
    internal void OverWriteBgm(IDictionary<string, object> data)
    {
		// Clearing first makes the new table replace the old one completely.
		bgmOverwriteDict.Clear();
		foreach(var k in data.Keys){
	    	// Keys are numeric BgmId values and values are asset numbers. {"3":"12"} makes BgmId 3
	    	// play the clip registered as "12", loaded from "bgm/12".
	    	bgmOverwriteDict[(BgmId)int.Parse(k)] = int.Parse(data[k].ToString());
		}
    }
    
	/// <summary>
	/// BGM上書きテーブルをもとにアセットからロード
	/// </summary>
    public YieldInstruction LoadBgm()
	{
		return StartCoroutine(CoLoadBgm());
	}
    /// <summary>
    /// Works in two passes: it first queues every mapped asset and waits for one batch load, then
    /// takes each clip out and registers it under its number. Numbers of zero or less and
    /// BgmId.Title are skipped in both passes, so mapping an id to 0 leaves it unloaded.
    /// </summary>
    private IEnumerator CoLoadBgm()
	{
		foreach(BgmId bgm in System.Enum.GetValues(typeof(BgmId))){
			var id = bgmOverwriteDict.ContainsKey(bgm) ? bgmOverwriteDict[bgm] : (int)bgm;
			if(0<id && bgm!=BgmId.Title){
				bgmLoader.Add(string.Format(BGM_PATH_FMT, id));
			}
		}
		// Waits on what Load(true) returns before any object is read.
		yield return bgmLoader.Load(true);
		foreach(BgmId bgm in System.Enum.GetValues(typeof(BgmId))){
			var id = bgmOverwriteDict.ContainsKey(bgm) ? bgmOverwriteDict[bgm] : (int)bgm;
			if(0<id && bgm!=BgmId.Title){
	    		var clip = bgmLoader.LoadObject(string.Format(BGM_PATH_FMT, id), "bgm") as AudioClip;
				if(clip!=null){
					RegistBGM(id.ToString(), clip);
				}
			}
		}
	}
	
	/// <summary>
	/// 個別にロード
	/// @param unload: ロード前にUnloadするか
	/// </summary>
    public YieldInstruction LoadingBgm(BgmId bgm, bool unload = false)
	{
		return StartCoroutine(CoLoadingBgm(bgm, unload));
	}
    /// <summary>
    /// Loads only when the mapped number is not registered yet, optionally unloading that bundle
    /// first. The clip is registered under the number so that PlayBGM(BgmId) can find it, and a
    /// null clip is ignored by RegistBGM.
    /// </summary>
    private IEnumerator CoLoadingBgm(BgmId bgm, bool unload = false)
	{
		var id = bgmOverwriteDict.ContainsKey(bgm) ? bgmOverwriteDict[bgm] : (int)bgm;
		if(!ExistBGM(id.ToString()))
		{
			if(unload){
				bgmLoader.Unload(string.Format(BGM_PATH_FMT, id));
			}
			bgmLoader.Add(string.Format(BGM_PATH_FMT, id));
	    	yield return bgmLoader.Load(true);
	    	var clip = bgmLoader.LoadObject(string.Format(BGM_PATH_FMT, id), "bgm") as AudioClip;
	    	RegistBGM(id.ToString(), clip);
		}
		// Waits one more frame even when nothing had to be loaded.
		yield return 0;
	}

	/// <summary>
	/// アセットネーム取得
	/// </summary>
	public static string BgmAssetName(BgmId bgm)
	{
		// Uses the enum's own number and ignores bgmOverwriteDict; a BgmId with value 5 gives
		// "bgm/5".
		return BgmAssetName(((int)bgm).ToString());
	}
	public static string BgmAssetName(string id)
	{
		return string.Format(BGM_PATH_FMT, id);
	}
	
	/// <summary>
	///　個別にロードしたBGMを登録
	/// </summary>
	public void RegistLoadedBGM(AssetBundleLoader loader, BgmId bgm)
	{
		// Like BgmAssetName, this uses the raw enum number rather than the overwrite table.
		RegistLoadedBGM(loader, ((int)bgm).ToString());
	}
	public void RegistLoadedBGM(AssetBundleLoader loader, string id)
	{
	    var clip = loader.LoadObject(string.Format(BGM_PATH_FMT, id), "bgm") as AudioClip;
		if(clip!=null){
			RegistBGM(id, clip);
		}
	}
	
    /// <summary>
    /// BGM登録
    /// </summary>
    public void RegistBGM(string name, AudioClip audioClip, bool resident = false)
    {
        // The first registration wins and null clips are ignored. To replace a non-resident entry,
        // call UnRegistBGM first.
        if(!_bgmList.ContainsKey(name) && audioClip!=null){
            _bgmList[name] = new BgmRegistInfo(audioClip, resident);
        }
    }

    /// <summary>
    /// BGM登録解除
    /// </summary>
    public void UnRegistBGM(BgmId bgm)
    {
        UnRegistBGM(((int)bgm).ToString());
    }
    public void UnRegistBGM(string name)
    {
        // Resident entries from OnInitialize cannot be removed here.
        if(_bgmList.ContainsKey(name) && !_bgmList[name].resident){
            _bgmList.Remove(name);
        }
    }

    /// <summary>
    /// サウンドソース作成
    /// </summary>
    public SoundSource CreateSoundSource()
    {
        // Each call clones a new object, which the caller then owns. The SoundSource destroys
        // itself when it is stopped or when a one-shot ends.
        SoundSource soundSource = (NGUITools.AddChild(_sndSourceContainer, _sndSource).GetComponent<SoundSource>());
        soundSource.gameObject.SetActive(true);

        return soundSource;
    }

    /// <summary>
    /// 登録されているBGMかどうか
    /// </summary>
    public bool ExistBGM(string name)
    {
        return _bgmList.ContainsKey(name);
    }

    /// <summary>
    /// 未ロード読み込み再生用
    /// </summary>
    public IEnumerator CoPlayBGM(BgmId bgm, bool isCrossFade = true, float duration = 1.0f)
    {
        if(_currentBgmSource != null && _currentBgmSource.name==name){
            yield break;
        }

		// Loads the clip if needed and waits for it before starting playback.
		if(enableSound)
		{
			yield return LoadingBgm(bgm);
			PlayBGM(bgm, isCrossFade, duration);
		}
    }

    /// <summary>
    /// BGM再生
    /// </summary>
    public void PlayBGM(BgmId bgm, bool isCrossFade = true, float duration = 1.0f)
    {
		// Resolves through the overwrite table to the string key; with 3 mapped to 12, BgmId 3
		// plays the entry "12".
		var id = bgmOverwriteDict.ContainsKey(bgm) ? bgmOverwriteDict[bgm] : (int)bgm;
		PlayBGM(id.ToString(), isCrossFade, duration);
	}
	
    public void PlayBGM(string name, bool isCrossFade = true, float duration = 1.0f)
    {
        // Asking for the track that is already playing does not restart it.
        if(_currentBgmSource != null && _currentBgmSource.name==name){
            return;
        }

        // 再生中のBGM終了
        StopBGM(isCrossFade, duration);

        // The old track has already been stopped, so an empty or unregistered name leaves no BGM
        // playing.
        if(name!=string.Empty && _bgmList.ContainsKey(name)){
            // A separate source per track lets the old one fade out while this one fades in.
            _currentBgmSource = CreateSoundSource();
            _currentBgmSource.name = name;
            _currentBgmSource.clip = _bgmList[name].clip;
            _currentBgmSource.volume = _bgmVolume;
            _currentBgmSource.mute = isMute;
            if(isCrossFade){
                // Fades in from silence to _bgmVolume over the given duration.
                _currentBgmSource.Play(0.0f, _bgmVolume, duration);
            } else{
                _currentBgmSource.Play(_bgmVolume, _bgmVolume, 0.0f);
            }
        }
    }

    /// <summary>
    /// BGM停止
    /// </summary>
    public void StopBGM(bool isFade = true, float duration = 1.0f)
    {
        // A fading source keeps running and destroys itself when its fade ends. The reference is
        // dropped at once so that a new track can start.
        if(_currentBgmSource != null){
            if(isFade){
                _currentBgmSource.Stop(_bgmVolume, 0.0f, duration);
            } else{
                _currentBgmSource.Stop(0, 0, 0);
            }
            _currentBgmSource = null;
        }
    }

    /// <summary>
    /// BGMフェードイン
    /// </summary>
    public void FadeInBGM(float volume, float duration = 1.0f)
    {
        // Fades from the given volume up to _bgmVolume. SoundSource ignores this while a fade-in
        // is already running.
        if(_currentBgmSource != null){
            _currentBgmSource.FadeIn(volume, _bgmVolume, duration);
        }
    }

    /// <summary>
    /// BGMフェードアウト
    /// </summary>
    public void FadeOutBGM(float volume, float duration = 1.0f)
    {
        // Only lowers the volume; the source stays alive because Stop is not called.
        if(_currentBgmSource != null){
            _currentBgmSource.FadeOut(_bgmVolume, volume, duration);
        }

    }

    /// <summary>
    /// SEのプリロード ※時間長くかかるのでsync非依存
    /// </summary>
    public void PreLoadSE(AssetBundleLoader loader)
    {
		// Each id is removed before it is reloaded, so an id whose load returns null stays
		// unregistered.
		foreach(int id in preLoadSeList){
			UnRegistSE(id.ToString());
	    	var clip = loader.LoadObject(SE_PATH + id.ToString(), id.ToString()) as AudioClip;
	    	if(clip!=null){
	        	RegistSE(id.ToString(), clip);
	    	}
		}
	}

    /// <summary>
    /// SE登録
    /// </summary>
    public void RegistSE(string name, AudioClip audioClip)
    {
        // Unlike RegistBGM, an existing name is overwritten.
        _seList[name] = audioClip;
    }
    public AudioClip GetSE(string name)
    {
        if(_seList.ContainsKey(name)){
        	return _seList[name];
        }
        return null;
    }
    /// <summary>
    /// SE登録解除
    /// </summary>
    public void UnRegistSE(string name)
    {
        if(_seList.ContainsKey(name)){
            _seList.Remove(name);
        }
    }

    /// <summary>
    /// 登録されているSEかどうか
    /// </summary>
    public bool ExistSE(string name)
    {
        if(_seList!=null){
        	return _seList.ContainsKey(name);
    	}
		return false;
    }


    /// <summary>
    /// SE再生
    /// </summary>
    public void PlaySE(string name)
    {
        // Unknown names are silently ignored.
        if(_seSource==null ||_seList==null || isfocusStatus == false){
            return;
        }

        if(_seSource != null && _seList.ContainsKey(name)){
            _seSource.PlayOneShot(_seList[name]);
        }
    }

    /// <summary>
    /// SE再生
    /// </summary>
    public void PlaySE(AudioClip audioClip)
    {
        if(_seSource!=null && audioClip!=null && isfocusStatus == true){
            _seSource.PlayOneShot(audioClip);
        }
    }


    public void StopSE()
    {
        if(_seSource!=null){
			_seSource.Stop();
		}
    }


    /// <summary>
    /// ジングル再生
    /// </summary>
    public void PlayJingle(string name)
    {
        // Jingles are looked up in the SE dictionary.
        if(_jingleSource==null ||_seList==null || isfocusStatus == false){
            return;
        }

        if(_seList.ContainsKey(name))
		{
            PlayJingle(_seList[name]);
        }
    }
    public void PlayJingle(AudioClip audioClip)
    {
        if(_jingleSource != null && audioClip != null && isfocusStatus == true)
		{
			// 同時に鳴らしたいジングルが出たときのため鳴らし直し
			if(_jingleSource.isPlaying)
			{
				_jingleSource.Stop();
			}
            // The coroutine ducks the BGM, plays the clip and restores the BGM afterwards.
            StartCoroutine(CoPlayJingle(audioClip, DEFAULT_BGM_THROTTLE));
        }
    }
	
    /// <summary>
    /// Only records the start time and length of the fade; the loop in CoPlayJingle does the
    /// fading. Nothing happens if no jingle is playing.
    /// </summary>
    public void CancelJingle(float duration = 1.0f)
    {
        if(_jingleSource != null && _jingleSource.isPlaying)
		{
			this.cancelStartTime = Time.time;
			this.cancelDuration = duration;
        }
    }
	
	private float cancelStartTime = 0.0f; // 経過時間計算用 0なら停止なし
	/// <summary>
	/// A value of zero or less makes the cancel silence the jingle on the next frame, because the
	/// rate becomes 1.
	/// </summary>
	private float cancelDuration = 1.0f;
    /// <summary>
    /// Polls once per frame until the jingle stops or a cancel fade reaches zero. Either way, it
    /// then fades the BGM back to _bgmVolume over one second.
    /// </summary>
    private IEnumerator CoPlayJingle(AudioClip audioClip, float bgmThrottle = DEFAULT_BGM_THROTTLE)
    {
		// キャンセルフラグリセット
		cancelStartTime = 0.0f;
		
		// BGMを小さくしジングル終了後戻す
		if(_currentBgmSource != null)
		{
			// The ducking target comes from the SE volume rather than the BGM volume: at SE 0.6
			// the BGM falls to 0.6 × 0.3 = 0.18 over one second.
			_currentBgmSource.FadeOut(_currentBgmSource.volume, this._seVolume*bgmThrottle, 1f);
		}
		// ジングルをならす
		this._jingleSource.clip = audioClip;
		this._jingleSource.volume = this._seVolume;
		this._jingleSource.mute = isMute;
		this._jingleSource.Play();
		
		while(this._jingleSource.isPlaying)
		{
			if(this.cancelStartTime>0.0f)
			{
				// With a one-second cancel, 0.5 s after CancelJingle the rate is 0.5, so at SE 0.6
				// the jingle volume is 0.3.
				float rate = (0<this.cancelDuration) ? Mathf.Clamp01((Time.time - cancelStartTime) / cancelDuration) : 1.0f;
				this._jingleSource.volume = Mathf.Clamp01(Mathf.Lerp(this._seVolume, 0.0f, rate));
				if(this._jingleSource.volume<=0.0f){
					break;
				}
			}
			yield return null;
		}
		
		// Also reached after StopJingle, since isPlaying turns false.
		if(_currentBgmSource != null)
		{
			_currentBgmSource.FadeIn(_currentBgmSource.volume, _bgmVolume, 1f);
		}
    }

    // がっつりとめるときクロスフェードはつかわない
    public void StopJingle()
    {
        // CoPlayJingle notices the stop on its next frame and restores the BGM.
        if(_jingleSource != null){
            _jingleSource.Stop();
        }
    }

    public void UnloadVoice()
    {
        // Also removes the defaultVoice entry added in OnInitialize.
        _voiceList.Clear();
    }
    /// <summary>
    /// ボイス登録
    /// </summary>
    public void RegistVoice(string name, AudioClip audioClip)
    {
        _voiceList[name] = audioClip;
    }

    /// <summary>
    /// ボイス登録解除
    /// </summary>
    public void UnRegistVoice(string name)
    {
        if(_voiceList.ContainsKey(name)){
            _voiceList.Remove(name);
        }
    }

	/// <summary>
	/// Checks only _voiceSource, not _regVoiceSource or one-shot voice sources.
	/// </summary>
	public bool IsPlayingVoice()
	{
		return _voiceSource.isPlaying;
	}

	public bool IsPlayingVoice(string name)
    {
		// Compares the clip's name, not its dictionary key.
		return _voiceSource.isPlaying ? _voiceSource.clip.name==name : false;
	}

	public bool IsPlayingVoice(AudioClip audioClip)
    {
		return _voiceSource.isPlaying ? _voiceSource.clip == audioClip : false;
	}
	
	
    // ボイス再生
    public void PlayVoice(string name, object data = null)
    {
        // Unregistered names are ignored. A voice already playing on _voiceSource is replaced.
        if(_voiceSource == null || _voiceList == null){
            return;
        }

        // 登録からロード
        if(_voiceList.ContainsKey(name)){
			if(_voiceSource.isPlaying){
				_voiceSource.Stop();
			}
            _voiceSource.clip = _voiceList[name];
            _voiceSource.Play();
        }
    }
	
	
	/// <summary>
	/// 外から直AudioClipを受け取り再生
	/// </summary>
    public void PlayVoice(AudioClip clip, object data = null)
    {
        if(_voiceSource == null){
            return;
        }
        // ロードから再生
		if(_voiceSource.isPlaying){
			_voiceSource.Stop();
		}
        _voiceSource.clip = clip;
        _voiceSource.Play();
    }
	
	/// <summary>
	/// 再生中のボイスに被せる
    /// </summary>
    public void PlayMultiVoice(AudioClip clip)
    {
        // Layers the clip over whatever _voiceSource is playing, without stopping it.
        if(_voiceSource != null && clip!=null){
	        _voiceSource.PlayOneShot(clip);
		}
    }

    public void PlayVoice(string assetName, string objName)
    {
        if(_voiceSource == null || _voiceList == null){
            return;
        }

		// ローダのためインスタンス変数に記録
		voiceAssetName = assetName;
		voiceObjectName = objName;

		// The key is the two names joined, so "a" and "b" look up "ab".
		var name = assetName+objName;
        // 登録から再生
        if(_voiceList.ContainsKey(name)){
			if(_voiceSource.isPlaying){
				_voiceSource.Stop();
			}
            _voiceSource.clip = _voiceList[name];
            _voiceSource.Play();
        }
        // ロードしてから再生
        else {
			// The load is not awaited here; OnLoadVoice later plays the clip without registering
			// it. A second call before that replaces the remembered names.
			voiceLoader.assetNames.Add(assetName);
			voiceLoader.Load(true);
        }
    }

    /// <summary>
    /// 登録ボイス再生
    /// </summary>
	public void PlayRegisterdVoice(string name)
	{
		// Uses its own source so that the main voice keeps playing.
		if (_regVoiceSource == null || _voiceList == null){
			return;
		}

		if (_voiceList.ContainsKey(name)) {
			if (_regVoiceSource.isPlaying) {
				_regVoiceSource.Stop();
			}
			_regVoiceSource.clip = _voiceList[name];
			_regVoiceSource.Play();
		}
	}

	/// <summary>
	/// Creates a fresh source for each call, set to the voice volume and mute state at that moment,
	/// so later VoiceVolume changes do not reach it. The source calls the callback and destroys
	/// itself once the clip ends.
	/// </summary>
	public SoundSource PlayOnshotVoice(AudioClip clip, SoundSource.OnFinished callback = null)
	{
		SoundSource soundsource = CreateSoundSource();
        soundsource.name = clip.name;
        soundsource.clip = clip;
        soundsource.volume = this._voiceVolume;
        soundsource.mute = isMute;
        soundsource.PlayOnshot(callback);

		return soundsource;
	}

    public void OnLoadVoice()
    {
        var clip = voiceLoader.LoadObject(voiceAssetName, voiceObjectName) as AudioClip;
        if(clip != null){
            PlayVoice(clip);
        }
    }

    /// <summary>
    /// ボイス停止
    /// </summary>
    public void StopVoice()
    {
		// Leaves _regVoiceSource and one-shot voices playing.
		if(this.IsPlayingVoice()){
            _voiceSource.Stop();
		}
    }
    /// <summary>
    /// 指定ボイス停止
    /// </summary>
    public void StopVoice(string name)
    {
        if(this.IsPlayingVoice(name)){
            _voiceSource.Stop();
		}
    }

    public AudioSource voiceSource { get{ return _voiceSource; } }
	
	/// <summary>
	/// 追加リソース消去
	/// </summary>
    public void ClearAudioAsset()
	{
		// Only the loaders are cleared; clips already registered stay in the dictionaries.
		bgmLoader.Clear();
		voiceLoader.Clear();
	}

	public void OnApplicationFocus( bool focusStatus )
	{
	}
}
