using UnityEngine;

/// <summary>
/// Item detail screen (SceneId.ItemDetail). Callers open it with the item's master id.
/// </summary>
public class ItemDetail : MonoBehaviour
{
	public class BootParam
	{
		public int mid;
		// The reward's announce flag (BonusData.Item.announce_flg).
		public bool announce;

		public BootParam(int mid, bool announce = false)
		{
			this.mid = mid;
			this.announce = announce;
		}

		/// <summary>For an id that arrives as text (an EventDelegate parameter).</summary>
		public BootParam(string mid, bool announce = false) : this(int.Parse(mid), announce)
		{
		}
	}
}
