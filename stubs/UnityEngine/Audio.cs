// Stand-in for Unity's audio (AudioClip, AudioSource, AudioType; Unity engine): silent clips;
// a source keeps its settings and play state. Nothing is played.
namespace UnityEngine
{
	public enum AudioType { UNKNOWN = 0, ACC = 1, AIFF = 2, IT = 10, MOD = 12, MPEG = 13, OGGVORBIS = 14, S3M = 17, WAV = 20, XM = 21, XMA = 22, VAG = 23, AUDIOQUEUE = 24 }

	/// <summary>A silent clip: a name and a length (0 for the blank clips the stand-in makes).</summary>
	public sealed class AudioClip : Object
	{
		public float length { get; private set; }
		internal AudioClip(string name, float length) { this.name = name; this.length = length; }
	}

	public class AudioSource : Behaviour
	{
		AudioClip clipValue;
		bool playing;
		float playStart;
		float oneShotEnd = float.NegativeInfinity;

		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public AudioClip clip { get { return clipValue; } set { clipValue = value; } }

		/// <summary>True after Play until Stop; a clip that has a length and does not loop ends after it.</summary>
		public bool isPlaying
		{
			get
			{
				if (Time.time < oneShotEnd) return true;
				if (!playing) return false;
				if (!loop && clipValue != null && clipValue.length > 0 && Time.time - playStart >= clipValue.length) playing = false;
				return playing;
			}
		}

		public void Play() { playing = clipValue != null; playStart = Time.time; }
		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip != null && clip.length > 0) oneShotEnd = Mathf.Max(oneShotEnd, Time.time + clip.length);
		}
		public void Stop() { playing = false; oneShotEnd = float.NegativeInfinity; }
	}
}
