using UnityEngine;

/// <summary>
/// A character slot of the party being edited.
/// </summary>
public class PartyDropCharacter : PartyDropIcon
{
	[SerializeField]
	private CharacterIconBase icon;

	private CharacterIconAsset asset;

	public PartyData.ListChar iconData
	{
		get;
		private set;
	}

	public void SetAsset(CharacterIconAsset asset)
	{
		this.asset = asset;
	}

	public override object GetData()
	{
		return this.iconData;
	}

	public override string GetID()
	{
		return (this.iconData == null) ? null : this.iconData.cid;
	}

	public override void SetData(object data)
	{
		this.iconData = data as PartyData.ListChar;
		// A null data draws the empty slot.
		this.icon.Init(this.iconData, this.asset, null);
	}
}
