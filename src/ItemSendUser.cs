using UnityEngine;

/// <summary>
/// One row of the gift recipient list (item/sendlist/): the player's favourite character, title,
/// name and rank. Tapping the row picks the player as recipient.
/// </summary>
public class ItemSendUser : MonoBehaviour
{
	public delegate void OnTapUser(ItemSendUser user);

	public OnTapUser onTapUser;

	public CharacterIconAsset asset;

	[SerializeField]
	private CharacterIconBase icon;

	[SerializeField]
	private Commons.UserTitlePrefab title;

	[SerializeField]
	private UILabel nameLabel;

	[SerializeField]
	private UILabel rankLabel;

	private ItemListData.SendUser _data;

	public ItemListData.SendUser data
	{
		get
		{
			return this._data;
		}
		set
		{
			this._data = value;
			if (this._data != null) {
				// A player without a favourite (mid 0) has no icon loaded for it.
				this.icon.Init(this._data.mid != 0L ? this._data : null, this.asset);
				this.title.Init(this._data.title1, this._data.title2);
				this.nameLabel.text = this._data.name;
				this.rankLabel.text = this._data.level.ToString();
			} else {
				this.icon.Init(null, this.asset);
				this.title.Clear();
				this.nameLabel.text = string.Empty;
				this.rankLabel.text = string.Empty;
			}
		}
	}

	public void OnClickUser()
	{
		if (this.onTapUser != null) {
			this.onTapUser(this);
		}
	}
}
