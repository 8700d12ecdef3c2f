/*
 * Shows one required material as an item icon with a count label. It passes taps to the callback
 * set through onTap, which also turns the object's BoxCollider on or off.
 */
using UnityEngine;

public class ChangeRarityMaterial : MonoBehaviour {

	public delegate void OnTapCallback( ChangeRarityMaterial material );

	private OnTapCallback onTapCallback;

	[SerializeField]private ItemIcon itemIcon;
	[SerializeField]private UILabel numLabel;

	private ChangeRarityData.Material _data;

	/// <summary>
	/// Setting null disables the BoxCollider so the icon stops taking taps, and any other value
	/// enables it; a BoxCollider must be on this GameObject.
	/// </summary>
	public OnTapCallback onTap{
		set{
			this.onTapCallback = value;
			BoxCollider collider = this.gameObject.GetComponent< BoxCollider >();
			if( value == null ){
				collider.enabled = false;
			}else{
				collider.enabled = true;
			}
		}
	}

	public ChangeRarityData.Material data{
		get{ return(this._data); }
	}

	public void Init( ItemIconAsset itemAsset, ChangeRarityData.Material data ){

		this._data = data;
		BonusData.ITEMCATEGORY category;
		category = ( BonusData.ITEMCATEGORY )data.category;

		this.itemIcon.Init( itemAsset, category, data.type, data.mid );
		// For GRAN only the needed amount is shown. Other items show held over needed: 3 held and
		// 5 needed gives "3/5".
		if ( category == BonusData.ITEMCATEGORY.GRAN ) {
			this.numLabel.text = data.need.ToString();
		} else {
			this.numLabel.text = string.Format( "{0}/{1}", data.num, data.need );
		}

		// Red marks a shortfall, so 3/5 is red while 5/5 or 6/5 is white; GRAN items are coloured
		// the same way.
		this.numLabel.color = ( data.need <= data.num ) ? Color.white : Color.red;
	}

	public void OnTapItem(){
		if( this.onTapCallback != null ){
			this.onTapCallback( this );
		}
	}
}
