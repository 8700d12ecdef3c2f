using UnityEngine;

/// <summary>
/// One row of the title lists: number, rank and name, and either the count held (LIST) or the
/// price (PURCHASE). A tap hands the row to onItemTap.
/// </summary>
public class TitleItem1 : MonoBehaviour
{
	public enum TYPE
	{
		LIST,		// 所持一覧
		PURCHASE,	// 購入
	}

	public delegate void OnItemTap(TitleItem1 item);

	[SerializeField] UILabel titleNo;
	[SerializeField] CharacterTitle.TitleInfo title;
	[SerializeField] UILabel countLabel;
	[SerializeField] UILabel priceLabel;
	[SerializeField] GameObject disableMask;

	[HideInInspector]
	public TYPE type = TYPE.LIST;
	// 所持金（購入時の判定用）
	[HideInInspector]
	public long money;

	public OnItemTap onItemTap;

	private CharacterTitle.UserTitle _data;

	/// <summary>
	/// A row can be bought when the money covers the price; in the list a row is enabled when the
	/// title is held.
	/// </summary>
	public bool isEnable { get; private set; }

	public CharacterTitle.UserTitle data {
		get { return _data; }
		set {
			_data = value;
			if (_data == null) {
				return;
			}
			titleNo.text = _data.title.no.ToString();
			title.rank = _data.title.rank;
			title.title = _data.title.name;
			title.color = _data.title.color;

			if (type == TYPE.PURCHASE) {
				isEnable = _data.title.price <= money;
				priceLabel.gameObject.SetActive(true);
				priceLabel.text = _data.title.price.ToString("#,0");
				countLabel.gameObject.SetActive(false);
			}
			else {
				isEnable = _data.count > 0;
				priceLabel.gameObject.SetActive(false);
				countLabel.gameObject.SetActive(true);
				countLabel.text = _data.count.ToString();
			}
			disableMask.SetActive(!isEnable);
		}
	}

	// タップ
	void OnClick()
	{
		if (onItemTap != null) {
			onItemTap(this);
		}
	}
}
