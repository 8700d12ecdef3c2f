using UnityEngine;

/// <summary>
/// Board of a bonus gacha ("boardinfo"): its image, rank, the texts around it and the price before
/// and after the bonus.
/// </summary>
public class GachaInfoBoard : MonoBehaviour
{
	[SerializeField]
	private UITexture image;
	[SerializeField]
	private UILabel topLabel;
	[SerializeField]
	private UILabel rankLabel;
	[SerializeField]
	private UILabel nextLabel;
	[SerializeField]
	private UILabel midLabel;
	[SerializeField]
	private UILabel prevLabel;
	[SerializeField]
	private UILabel aftrLabel;
	[SerializeField]
	private UILabel btmLabel;
	[SerializeField]
	private UITexture[] payIcons = new UITexture[0];

	public void Show(GachaData.BonusGacha data, ImageLoader imageLoader, string payItemUrl)
	{
		if (!string.IsNullOrEmpty(data.imgUrl))
		{
			imageLoader.LoadTexture(image, data.imgUrl);
		}
		topLabel.text = data.topTxt;
		rankLabel.text = data.rank.ToString();
		nextLabel.text = data.nextText;
		midLabel.text = data.midTxt;
		prevLabel.text = data.prev.ToString();
		aftrLabel.text = data.aftr.ToString();
		btmLabel.text = data.btmTxt;
		foreach (var icon in payIcons)
		{
			imageLoader.LoadTexture(icon, payItemUrl);
		}
		gameObject.SetActive(true);
	}
}
