/*
 * Sets up a selection board whose wording depends on the category. AddAsset must run first,
 * because it creates the loaders and the pending item that OnLoadAsset uses to fill the icon
 * before showing the board.
 */
using UnityEngine;

public class GachaSelectBoard : MonoBehaviour
{
	[SerializeField]
	private UILabel headerLabel;

	[SerializeField]
	private MultiTypeIcon icon;

	[SerializeField]
	private UILabel cautionLabel;

	[SerializeField]
	private UILabel selectButtonLabel;

	private BonusData.Loaders loaders;

	private BonusData.Item data;

	public void AddAsset(AssetBundleLoader loader, GachaData.SelectGacha data)
	{
		// The loaders are made once. Later calls keep the first loader and ignore the one passed
		// in.
		if (loaders == null)
		{
			loaders = new BonusData.Loaders(loader);
		}
		// Every category other than CARD is worded as an accessory.
		string text = Localization.Get((data.category == BonusData.ITEMCATEGORY.CARD) ? "CMN_CHARACTER" : "CMN_ACCESSORY");
		headerLabel.text = Localization.Format("GACHA_CHOOSING_CARD_FORMAT", text);
		cautionLabel.text = Localization.Format("GACHA_CHOOSING_CARD_CAUTION_FORMAT", text);
		selectButtonLabel.text = Localization.Format("GACHA_SELECT_CARD_FORMAT", text);
		// A mid of 0 builds no item, and the caution label is shown in its place.
		if (data.mid != 0)
		{
			this.data = new BonusData.Item(loaders, data.rawData);
		}
		cautionLabel.gameObject.SetActive(data.mid == 0);
		// A tap opens character detail or accessory detail; other categories do nothing.
		icon.onTapIcon = delegate(BonusData.Item item)
		{
			if (item.category == BonusData.ITEMCATEGORY.CARD)
			{
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterDetail, new CharacterDetailData.BootParam
				{
					mid = item.mid,
					isMaster = true
				});
			}
			else if (item.category == BonusData.ITEMCATEGORY.EQUIPMENT)
			{
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.AcceDetail, new AcceDetail.BootParam
				{
					mid = item.mid,
					isMaster = true
				});
			}
		};
	}

	public void OnLoadAsset()
	{
		if (data != null)
		{
			icon.Init(loaders, data, false);
		}
		gameObject.SetActive(true);
	}

	public AssetBundleLoader GetLoader()
	{
		// This is null until AddAsset has run once.
		return (loaders == null) ? null : loaders.loader;
	}
}
