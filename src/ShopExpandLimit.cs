using UnityEngine;

/// <summary>
/// Shop scene that raises a holding limit with coins ("shop/expand/").
/// </summary>
public class ShopExpandLimit : MonoBehaviour
{
	/// <summary>
	/// Sent as "target" to shop/expand/exec/; numbered in the order ShopExpandLimitData lists the
	/// limits (card, accs, book, friend, party).
	/// </summary>
	public enum ExpandTarget
	{
		[LocalizeText("CMN_FRIEND")]
		FRIEND = 4,
		[LocalizeText("CMN_PARTY")]
		PARTY = 5,
	}

	public class BootParam
	{
		public ExpandTarget targetOnly;
		public System.Action<ShopData.ShopExpandLimitData> onFinishExpand;
	}
}
