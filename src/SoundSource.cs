/*
 * Drives the volume of the AudioSource on the same object, fading linearly in Update, and destroys
 * its own game object when a stop fade ends or a one-shot finishes. Play, Stop, FadeIn and FadeOut
 * all store a start time, from and to volumes, a duration and a fade mode, and a new call replaces
 * the fade in progress. Stop with no duration destroys the object immediately.
 */
using UnityEngine;

/// <summary>
/// 音源動画用クラス
/// サウンドソースの生成は各インスタンスが自由に行える
/// 生成時に対象AudioClip,ループ状態等を設定できる。
/// 再生中にVolumeを変更し、フェードインアウトを行う
/// </summary>
[RequireComponent (typeof(AudioSource))]
public class SoundSource : MonoBehaviour
{
    public enum FADE
    {
        NONE, // フェードなし
        IN,   // フェードイン
        OUT   // フェードアウト
    }

    public OnFinished onFinished;
    public delegate void OnFinished();

    private AudioSource _source = null;
    private AudioSource source{
        get{
            // Fetches the component once and then reuses the cached reference.
            return _source ?? (_source = GetComponent<AudioSource>());
        }
    } 

    /// <summary>
    /// Set by Stop. Update destroys the object only when this is set, so FadeOut alone leaves the
    /// source alive at its final volume.
    /// </summary>
    private bool delete = false; // 音の終了時に自身を破棄するかどうか

    // フェードイン・フェードアウトパラメータ

    // 開始時間
    private float startTime = 0;

    // フェードは上書きする
    private FADE fade = FADE.NONE;

    // フェードの開始ボリューム
    [HideInInspector]
    public float from = 1.0f;

    // フェードの最終ボリューム
    [HideInInspector]
    public float to = 1.0f;

    // フェードが完了するまでの時間
    [HideInInspector]
    public float duration = 1.0f;

    // ワンショットで再生、再生終わると自己を破棄 オプションでなにか呼ぶ
    private bool oneshot = false;

    /// <summary>
    /// SoundManager uses this game object name as the key of the playing BGM track.
    /// </summary>
    public string name { get{ return gameObject.name; } set{ gameObject.name = value; } }
    public AudioClip clip { get{ return source.clip; } set{ source.clip = value; } }
    public float volume { get{ return source.volume; } set{ source.volume = value; } }
    public bool loop { get{ return source.loop; } set{ source.loop = value; } }
    public bool mute { get{ return source.mute; } set{ source.mute = value; } }
    

    /// <summary>
    /// With a positive duration the volume starts at from and moves to to; Play(0, 0.6, 1) is at
    /// 0.3 after half a second. With no duration the current volume is kept. Nothing happens
    /// without a clip.
    /// </summary>
    public void Play(float from, float to, float duration = 0.0f)
    {
        if(source.clip==null){
            return;
        }

        startTime = Time.time;
        this.from = from;
        this.to = to;
        this.duration = duration;

        if(duration>0.0f)
		{
            fade = FADE.IN;
            source.volume = from;
		}
		else
		{
			fade = FADE.NONE;
		}
        source.Play();
    }

    public void Play()
    {
        // Plays at the current volume, with no fade.
        Play(0f, 0f, 0f);
    }

    public void PlayOnshot(OnFinished callback = null)
    {
        onFinished = callback;

        oneshot = true;
        loop = false;

        Play(0f, 0f, 0f);
    }

    /// <summary>
    /// With no duration the object is destroyed at once; otherwise Update destroys it when the
    /// fade-out completes.
    /// </summary>
    public void Stop(float from, float to, float duration = 0.0f)
    {
        delete = true;

        startTime = Time.time;
        this.from = from;
        this.to = to;
        this.duration = duration;

        if(duration>0.0f)
		{
            fade = FADE.OUT;
            source.volume = from;
		}
		else
		{
            source.Stop();
            GameObject.DestroyImmediate(gameObject);
        }
    }

    public void Stop()
    {
        Stop(0f, 0f, 0f);
    }

    public void FadeIn(float from, float to, float duration = 1.0f)
    {
        // A fade-in can replace a fade-out already in progress.
        if(source.clip==null || fade==FADE.IN){
            return;
        }
        startTime = Time.time;
        this.from = from;
        this.to = to;
        this.duration = duration;
        fade = FADE.IN;
    }

    public void FadeOut(float from, float to, float duration = 1.0f)
    {
        if(source.clip==null || fade==FADE.OUT){
            return;
        }
        startTime = Time.time;
        this.from = from;
        this.to = to;
        this.duration = duration;
        fade = FADE.OUT;
    }

    void Update()
    {
        // A one-shot skips all fading, calls the callback once its clip stops, and destroys the
        // object.
        if(oneshot){
            if(!source.isPlaying){
                if(onFinished!=null){
                    onFinished();
                }
                GameObject.DestroyImmediate(gameObject);
            }
            return;
        }

        if(fade != FADE.NONE)
		{
			// A duration of zero or less jumps straight to the final volume.
			float rate = (0<duration) ? Mathf.Clamp01((Time.time - startTime) / duration) : 1.0f;
			source.volume = Mathf.Clamp01(Mathf.Lerp(from, to, rate));
			if(rate >= 1.0f)
			{
				if(fade!=FADE.OUT)
				{
					// フェードイン完了時はそのまま
					fade = FADE.NONE;
				}
				else
				{
					// フェードアウト完了時は削除チェック
					fade = FADE.NONE;
					if(delete){
						source.Stop();
						GameObject.DestroyImmediate(gameObject);
					}
				}
			}
		}
    }

}
