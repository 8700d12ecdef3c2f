using UnityEngine;

/// <summary>
/// An accessory slot of the party being edited; slot i is the accessory of character slot i.
/// </summary>
public class PartyDropAccessory : PartyDropIcon
{
	[SerializeField]
	private AccessoryIconBase icon;

	private AccessoryIconAsset asset;

	public AcceEquipData.Accessory iconData
	{
		get;
		private set;
	}

	public void SetAsset(AccessoryIconAsset asset)
	{
		this.asset = asset;
	}

	public override object GetData()
	{
		return this.iconData;
	}

	public override string GetID()
	{
		return (this.iconData == null) ? null : this.iconData.eid;
	}

	public override void SetData(object data)
	{
		this.iconData = data as AcceEquipData.Accessory;
		// A null data draws the empty slot.
		this.icon.Init(this.iconData, this.asset, null);
	}
}
