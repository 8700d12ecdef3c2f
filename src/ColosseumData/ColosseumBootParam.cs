namespace ColosseumData
{
	public enum MODE
	{
		NORMAL,
		SHINOU,
	}

	/// <summary>
	/// How the colosseum opens: its mode, the event, the scene to go back to, and the user it was
	/// opened for (0 for none).
	/// </summary>
	public class ColosseumBootParam
	{
		public MODE mode;
		public int eventID;
		public SceneId sceneID;
		public long uid;
		public int eventType;
		public string eventSubtype = string.Empty;

		public ColosseumBootParam(MODE mode, int eventID, SceneId sceneID)
		{
			this.mode = mode;
			this.eventID = eventID;
			this.sceneID = sceneID;
		}
	}
}
