/*
 * One icon cell in a rare group, made of a MultiTypeIcon, a selection frame and an optional New or
 * Limited mark. isSelected reads and writes the flag on the shared GachaItemData, so the selection
 * is kept in the data rather than only in the sprite.
 */
using UnityEngine;

internal class GachaDetailIcon : MonoBehaviour
{
	[SerializeField]
	internal MultiTypeIcon		icon = null;
	[SerializeField]
	internal UISprite			selectSprite = null;
	[SerializeField]
	internal UISprite			markSprite = null;
	
	internal GachaData.GachaItemData data = null;

	internal bool isSelected
	{
		get
		{
			// With no data, the getter returns false and the setter does nothing, so the frame is
			// left unchanged.
			return data != null ? data.isSelected : false;		
		}
		set
		{
			if( data == null ){
				return;
			}
			
			data.isSelected = value;
			selectSprite.gameObject.SetActive(value);
		}
	}
		
	public void Init( BonusData.Loaders loaders, GachaData.GachaItemData data )
	{
		this.data = data;
		icon.Init( loaders, data, true );
		// Goes through the setter so the frame matches the stored flag.
		isSelected = data.isSelected;
		
		// アイコンマーク
		switch( data.mark ) {
			case GachaData.IconMark.New:
				markSprite.gameObject.SetActive(true);
				markSprite.spriteName = "select_new";
				break;
			case GachaData.IconMark.Limited:
				markSprite.gameObject.SetActive(true);
				markSprite.spriteName = "select_limit";
				break;
			default:
				markSprite.gameObject.SetActive(false);
				break;
		}
		
		// アイコン
		SetActive(true);
	}
	
	/// <summary>
	/// Turning the icon on only shows the icon itself; the mark and frame are restored by Init, not
	/// here.
	/// </summary>
	internal void SetActive( bool active )
	{
		icon.gameObject.SetActive( active );
		
		if( !active ){
			markSprite.gameObject.SetActive(false);	
			selectSprite.gameObject.SetActive(false);	
		}
	}
}
