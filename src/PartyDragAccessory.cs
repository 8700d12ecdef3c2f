/// <summary>
/// Drag icon for an accessory. It carries AccessoryIcon.Data and reports its eid as the drag ID, or
/// null when there is no data. The AccessoryIconBase on dragIcon is looked up once and then cached.
/// SetAsset stores the asset and also hands it to each drop target's PartyDropAccessory, and
/// InitIcon draws only when data is set.
/// </summary>
public class PartyDragAccessory : PartyDragIcon
{
    private AccessoryIconBase _accsIcon;
    private AccessoryIconAsset asset;

    private AccessoryIconBase accsIcon
    {
        get
        {
            return this._accsIcon ?? (this._accsIcon = this.dragIcon.GetComponent<AccessoryIconBase>());
        }
    }

    public AccessoryIcon.Data iconData
    {
        get;
        set;
    }

    public void SetAsset(AccessoryIconAsset asset)
    {
        this.asset = asset;
        this.dropTarget.ForEach(delegate(PartyDropIcon t)
        {
            t.GetComponent<PartyDropAccessory>().SetAsset(asset);
        });
    }

    public override object GetData()
    {
        return this.iconData;
    }

    public override string GetID()
    {
        return (this.iconData == null) ? null : this.iconData.eid;
    }

    public override void InitIcon()
    {
        if (this.iconData != null)
        {
            this.accsIcon.Init(this.iconData, this.asset, null);
        }
    }
}
