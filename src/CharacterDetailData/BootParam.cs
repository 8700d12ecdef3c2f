namespace CharacterDetailData
{
	/// <summary>
	/// How the character detail screen is opened: a master entry by mid (isMaster), or a card by
	/// uid and cid.
	/// </summary>
	public class BootParam
	{
		public PopupParentInterface parent;
		public long mid;
		public string cid;
		public string uid;
		public bool isMaster;
		public bool enableGodUp;
		public bool enableCreateSkillbook;
		// Replaces the skill book jump of the skill info popup; gets the skill id.
		public System.Action<int> onTapSkillDetail;
	}
}
