namespace ColosseumData
{
	/// <summary>
	/// A voice the colosseum top plays for a button: the voice name, and its clip once loaded.
	/// </summary>
	public class VoiceData
	{
		public string name;
		public UnityEngine.AudioClip clip;

		public VoiceData(string name)
		{
			this.name = name;
		}
	}
}
