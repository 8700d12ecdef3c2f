using UnityEngine;
using CompositionData;

/// <summary>
/// The last check before the fusion runs, with its price and the player's gran and coin
/// (stone). Execute hands the pay type, as an int, to Composition; the gran button switches the
/// payment to gran. When coins run short Composition redraws stoneLabel after the shop.
/// </summary>
public class CompositionSkillConfirm : CompositionContents
{
	[SerializeField]
	private UILabel priceLabel;
	[SerializeField]
	private UILabel granLabel;

	/// <summary>
	/// The player's coins.
	/// </summary>
	public UILabel stoneLabel;

	/// <summary>
	/// The gran button and the execute button, which the tutorial points at.
	/// </summary>
	public GameObject tutorialGranBtn;
	public GameObject tutorialExeBtn;

	/// <summary>
	/// Set by the tutorial; the gran button calls it once the payment has switched.
	/// </summary>
	public System.Action onTutorial;

	private PAYTYPE payType;

	public override void Show(AssetBundleLoader loader, OnFinishCallback callback)
	{
		base.Show(loader, callback);

		payType = cmpType == Composition.COMPTYPE.COIN ? PAYTYPE.COIN : PAYTYPE.GRAN;
		UpdateLabels();
	}

	private void UpdateLabels()
	{
		// The price list is indexed by the pay type (GRAN 0, COIN 1).
		CompInfo info = confirmData.compInfo;
		int price = (info != null && (int)payType < info.prices.Count) ? info.prices[(int)payType] : 0;
		priceLabel.text = price.ToString("#,0");
		granLabel.text = DataManager.instance.playerData.gran.ToString("#,0");
		stoneLabel.text = DataManager.instance.playerData.coin.ToString("#,0");
	}

	public void OnClickGran()
	{
		payType = PAYTYPE.GRAN;
		UpdateLabels();
		if (onTutorial != null)
		{
			onTutorial();
		}
	}

	public void OnClickExec()
	{
		OnFinish((int)payType);
	}
}
