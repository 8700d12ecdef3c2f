/// <summary>
/// The accessory equip screen. What is left of it here is its change report: what a party screen's
/// OnChangeAccessory gets once an accessory was put on (or taken off) a party member.
/// </summary>
public class AcceEquip
{
	public class OnChangeParam
	{
		/// <summary>Party id, 1-based.</summary>
		public int pid;
		/// <summary>Member slot in the party, 1-based.</summary>
		public int pos;
		/// <summary>Accessory master id; 0 when the accessory was taken off.</summary>
		public int mid;
		public string eid;
		// The member's stats with the accessory.
		public int hp;
		public int atk;
		public int def;
		public int agi;
	}
}
