// Stand-in for Unity's audio (AudioClip, AudioSource, AudioType; Unity engine): silent clips;
// a source keeps its settings and play state. Nothing is played.
namespace UnityEngine
{
	public enum AudioType { UNKNOWN = 0, ACC = 1, AIFF = 2, IT = 10, MOD = 12, MPEG = 13, OGGVORBIS = 14, S3M = 17, WAV = 20, XM = 21, XMA = 22, VAG = 23, AUDIOQUEUE = 24 }

	/// <summary>A silent clip without length: only its name.</summary>
	public sealed class AudioClip : Object
	{
		internal AudioClip(string name) { this.name = name; }
	}

	public class AudioSource : Behaviour
	{
		bool playing;
		int playFrame;

		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public AudioClip clip { get; set; }

		/// <summary>The clips have no length: a looping clip plays until Stop, any other only in the frame Play was called in
		/// (as Animation's clips without length).</summary>
		public bool isPlaying { get { return playing && (loop || Time.frameCount == playFrame); } }

		public void Play() { playing = clip != null; playFrame = Time.frameCount; }
		/// <summary>A clip without length is over at once.</summary>
		public void PlayOneShot(AudioClip clip) { }
		public void Stop() { playing = false; }
	}
}
