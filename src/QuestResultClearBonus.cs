/*
 * Displays a single clear-bonus item in a masked popup. For item, coin and gran categories it
 * loads a large illustration; other categories get an initialised MultiTypeIcon. The "radiation"
 * spine asset is loaded in OnLoadAssets and created in Show, so AddAssets, OnLoadAssets and Show
 * must run in that order. Hide undoes the activation, and OnClickDone forwards to onFinished.
 */
using UnityEngine;

public class QuestResultClearBonus : MonoBehaviour
{
	public delegate void OnFinishedCallback();
	public OnFinishedCallback onFinished;

	[SerializeField]
	private UISprite popupMask;
	[SerializeField]
	private UITexture itemIllust;
	[SerializeField]
	private MultiTypeIcon icon;
	[SerializeField]
	private UILabel itemName;

	[SerializeField]
	private SpineUtility spineBackLight;

	private SpineUtility.SpineAsset spineAsset;

	/// <summary>
	/// Categories that get an illustration. AddAssets and OnLoadAssets both test membership with
	/// Array.IndexOf, so the bundle that is queued and the one that is loaded always agree.
	/// </summary>
	private BonusData.ITEMCATEGORY[] illustCategories = new BonusData.ITEMCATEGORY[]
	{
		BonusData.ITEMCATEGORY.ITEM,
		BonusData.ITEMCATEGORY.COIN,
		BonusData.ITEMCATEGORY.GRAN
	};

	public void AddAssets(QuestData.Loaders loaders, BonusData.Item data)
	{
		if (System.Array.IndexOf(this.illustCategories, data.category) != -1)
		{
			loaders.loader.Add(ItemIconAsset.GetItemIllustAssetName(data.category, data.type, (int)data.mid));
		}

		loaders.loader.Add("quest/result/first_bonus");
	}

	public void OnLoadAssets(QuestData.Loaders loaders, BonusData.Item data)
	{
		if (System.Array.IndexOf(this.illustCategories, data.category) != -1)
		{
			// Uses the same asset name AddAssets queued and takes its "N.png" texture.
			// MakePixelPerfect then sizes the widget to that texture.
			this.itemIllust.mainTexture = loaders.loader.LoadObject(ItemIconAsset.GetItemIllustAssetName(data.category, data.type, (int)data.mid), "N.png") as Texture2D;
			this.itemIllust.MakePixelPerfect();
		}
		else
		{
			this.icon.Init(new BonusData.Loaders(loaders.loader), data, false);
		}

		// The localized format receives the item name and count as its two arguments.
		this.itemName.text = Localization.Format("QST_RESULT_BONUS_FORMAT", data.name, data.num);

		var spineAssetDirect = new SpineUtility.SpineAssetDirect("quest/result/first_bonus", "radiation");
		this.spineAsset = SpineUtility.Load(spineAssetDirect, loaders.loader);
	}

	public void Show()
	{
		this.popupMask.gameObject.SetActive(true);
		this.gameObject.SetActive(true);
		MonoSingleton<SoundManager>.instance.PlaySE("90");
		// The spine is created from the stored asset only when the popup is shown, so its
		// animation begins together with the popup.
		this.spineBackLight.Create(this.spineAsset, "radiation", null);
	}

	public void Hide()
	{
		this.popupMask.gameObject.SetActive(false);
		this.gameObject.SetActive(false);
	}

	public void OnClickDone()
	{
		if (this.onFinished != null)
		{
			this.onFinished();
		}
	}
}
