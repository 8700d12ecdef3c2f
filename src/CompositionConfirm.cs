using UnityEngine;
using CompositionData;

/// <summary>
/// Pay type choice: shows what the chosen materials give with gran and with coin (experience, level,
/// price, rate notes) and hands the chosen PAYTYPE, as an int, to Composition.
/// </summary>
public class CompositionConfirm : CompositionContents
{
	[SerializeField]
	private CharacterIconBase baseCharaItem;
	[SerializeField]
	private UILabel baseName;
	[SerializeField]
	private UILabel baseLevel;
	[SerializeField]
	private CompositionDetailBaseInfo detailInfo;
	[SerializeField]
	private UILabel granPrice;
	[SerializeField]
	private UILabel coinPrice;
	[SerializeField]
	private UILabel granRateInfo;
	[SerializeField]
	private UILabel coinRateInfo;

	/// <summary>
	/// The gran button, which the tutorial points at.
	/// </summary>
	public GameObject tutorialExeBtn;

	public override void Show(AssetBundleLoader loader, OnFinishCallback callback)
	{
		base.Show(loader, callback);

		CompositionData.Char baseChara = confirmData.baseChara;
		baseCharaItem.Init(baseChara, charaAsset);
		MasterData.Character master = baseChara != null ? MonoSingleton<DataManager>.instance.GetCharacter(baseChara.mid) : null;
		baseName.text = master != null ? master.name : string.Empty;
		baseLevel.text = baseChara != null ? string.Format("LV.{0}/{1}", baseChara.level, baseChara.maxlevel) : string.Empty;

		// Index 0 is the gran fusion and index 1 the coin fusion.
		CompInfo info = confirmData.compInfo;
		if (info != null && baseChara != null)
		{
			detailInfo.Init(baseChara.level, Get(info.exp, 0), Get(info.exp, 1), Get(info.lv, 0), Get(info.lv, 1));
			granPrice.text = Get(info.prices, 0).ToString("#,0");
			coinPrice.text = Get(info.prices, 1).ToString("#,0");
		}
		granRateInfo.text = confirmData.normal_rate_info ?? string.Empty;
		coinRateInfo.text = confirmData.coin_rate_info ?? string.Empty;
	}

	private static int Get(System.Collections.Generic.List<int> list, int index)
	{
		return index < list.Count ? list[index] : 0;
	}

	public void OnClickGran()
	{
		OnFinish((int)PAYTYPE.GRAN);
	}

	public void OnClickCoin()
	{
		OnFinish((int)PAYTYPE.COIN);
	}
}
