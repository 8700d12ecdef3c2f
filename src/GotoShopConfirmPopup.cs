/*
 * Shows a not-enough-coin prompt that can send the user on to the charge popup with a stone reload
 * callback. The popup clears both callbacks whenever it closes.
 */
using UnityEngine;
using System.Linq;

public class GotoShopConfirmPopup : MonoBehaviour
{
	public delegate void OnFinish();

	[SerializeField]
	private UILabel descLabel;

	public OnFinish onFinish;
	public ShopCharge.ReloadStone onReloadStone;

	/// <summary>
	/// An empty or omitted desc falls back to the localized not-enough-coin text. Show resets
	/// onFinish, so callers must assign it after calling Show.
	/// </summary>
	public void Show(string desc = "")
	{
		this.onFinish = null;
		this.gameObject.SetActive(true);

		if(!string.IsNullOrEmpty(desc))
		{
			descLabel.text = desc;
		}
		else
		{
			descLabel.text = Localization.Get("SHOP_NOT_ENOUGH_COIN");
		}

		this.GetComponentsInChildren<UIButton>().Select(a => a.isEnabled = (Time.timeScale == 0));
		this.GetComponentsInChildren<Commons.LongTap>().Select(a => a.isEnabled = (Time.timeScale != 0));
	}

	public void OnCancel()
	{
		this.gameObject.SetActive(false);
		if(this.onFinish != null)
		{
			// Any exception from onFinish is caught so the popup still hides and clears its
			// callbacks.
			try
			{
				this.onFinish();
			}
			catch
			{
			}
		}

		this.onFinish = null;
		this.onReloadStone = null;
	}

	public void GotoShop()
	{
		var bootParam = new ShopCharge.BootParam();
		// The reload callback is copied into the boot parameter before OnCancel sets the field to
		// null.
		bootParam.onReloadStone = this.onReloadStone;
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.ShopChargePopup, bootParam);
		this.OnCancel();
	}
}
