using System;
using UnityEngine;

/// <summary>
/// The special login bonus screen that My Page opens first when the home/ reply has
/// "sp_loginbonus" set.
/// </summary>
public class SpecialLoginBonus : MonoBehaviour
{
	public class BootParam
	{
		/// <summary>Continues My Page's chain of login popups once this screen is done.</summary>
		public Action onClose;

		public BootParam(Action onClose)
		{
			this.onClose = onClose;
		}
	}
}
