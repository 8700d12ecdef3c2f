/// <summary>
/// Drag icon for a character. It carries CharacterIcon.Data and reports its cid as the drag ID, or
/// null when there is no data. The PlainCharacterIcon on dragIcon is looked up once and then
/// cached. SetAsset stores the asset and also hands it to each drop target's PartyDropCharacter,
/// and InitIcon draws only when data is set.
/// </summary>
public class PartyDragCharacter : PartyDragIcon
{
    private PlainCharacterIcon _charaIcon;
    private CharacterIconAsset asset;

    private PlainCharacterIcon charaIcon
    {
        get
        {
            return this._charaIcon ?? (this._charaIcon = this.dragIcon.GetComponent<PlainCharacterIcon>());
        }
    }

    public CharacterIcon.Data iconData
    {
        get;
        set;
    }

    public void SetAsset(CharacterIconAsset asset)
    {
        this.asset = asset;
        this.dropTarget.ForEach(delegate(PartyDropIcon t)
        {
            t.GetComponent<PartyDropCharacter>().SetAsset(asset);
        });
    }

    public override object GetData()
    {
        return this.iconData;
    }

    public override string GetID()
    {
        return (this.iconData == null) ? null : this.iconData.cid;
    }

    public override void InitIcon()
    {
        if (this.iconData != null)
        {
            this.charaIcon.Init(this.iconData, this.asset);
        }
    }
}
