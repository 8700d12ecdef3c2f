/*
 * Draws one present row in either receive or history mode. It sets name, comment and date, the
 * icon with detail on tap, and the action button's label and sprite, which differ in sell mode.
 * The button appears only while an onClick callback is set, and pressing it hands this row to that
 * callback.
 */
using UnityEngine;

public class PresentItem : MonoBehaviour
{
    public enum MODE
    {
        RECEIVE,
        HISTORY,
    }

    [SerializeField] private UILabel _name = default;

    [SerializeField] private UILabel _comment = default;

    [SerializeField] private UILabel _date = default;

    [SerializeField] private MultiTypeIcon _icon = default;

    [SerializeField] private Commons.LongTap _button = default;

    [SerializeField] private UILabel _buttonLabel = default;

    [SerializeField] private UISprite _buttonSprite = default;

    [SerializeField] private GameObject _selectMask = default;

    private PresentData.Item _data;

    public delegate void OnClickCallback(PresentItem item);

    private OnClickCallback _onClick;

    public PresentData.Item data { get => this._data; }
    public OnClickCallback onClick {
        get => this._onClick;
        set {
            this._onClick = value;
            // Clearing the callback hides the button, so rows without an action show none.
            this._button.gameObject.SetActive(this._onClick != null);
        }
    }
    
    public void Init(BonusData.Loaders loaders, MODE mode, PresentData.Item data,bool sellMode = false)
    {
        this._data = data;

        this._name.text = data.name;
        this._comment.text = data.comment;

        if (mode == MODE.HISTORY)
        {
            // History rows show the received time through a format; receive rows show limdate as
            // given.
            this._date.text = Localization.Format("PRESENT_RECEIVED_FORMAT", data.date);
        }
        else
        {
            this._date.text = data.limdate;
        }
        if (sellMode)
        {
            this._buttonSprite.spriteName = "common_btn_type01_blue";
            this.UpdateSelectStatus();
        }
        else
        {
            // ITEM category with type 91 gets the PRESENT_OPEN label; everything else gets
            // PRESENT_RECEIVE.
            this._buttonLabel.text = Localization.Get(this._data.category == BonusData.ITEMCATEGORY.ITEM && this._data.type == 91 ?"PRESENT_OPEN":"PRESENT_RECEIVE");
            this._buttonSprite.spriteName = "common_btn_type01_red";
            this._selectMask.SetActive(false);
        }
        this._icon.Init(loaders, data, false);
        this._icon.AddOnTapToShowDetail(false);
    }

    public void OnPressButton()
    {
        // Calls the callback only when one is set.
        switch (this.onClick)
        {
            case null:
                break;
            default:
                this.onClick(this);
                break;
        }
    }

    public void UpdateSelectStatus()
    {
        // Selected rows read PRESENT_CANCEL and show the mask; unselected rows read PRESENT_SALE.
        this._buttonLabel.text = Localization.Get(this._data.selected ? "PRESENT_CANCEL":"PRESENT_SALE");
        this._selectMask.SetActive(this._data.selected);
    }
}
