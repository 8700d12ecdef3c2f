/*
 * Sets up one gacha execute button from a GachaTable: currency icons, the multi-pull sprite and
 * layout, the original and current price, a popup label, and whether the purchase limit still
 * allows a pull. Pressing the button raises onExecute with the table stored by Init.
 */
using UnityEngine;
using System.Collections.Generic;

public class GachaExecuteButton : MonoBehaviour
{
	public delegate void OnClickGachaExecute( GachaData.GachaTable data );

	[SerializeField]
	private Commons.LongTap button = null;
	[SerializeField]
	private UISprite buttonSprite = null;
	[SerializeField]
	private List<UITexture> coinTexture = null;
	[SerializeField]
	private UILabel defaultPrice = null;
	[SerializeField]
	private UILabel specialPrice = null;
	[SerializeField]
	private UIGrid priceGrid = null;
	[SerializeField]
	private UILabel countLabel = null;

	public OnClickGachaExecute onExecute;

	private GachaData.GachaTable data;
	
	public void Init( GachaData.GachaTable data, ImageLoader imageLoader )
	{
		// A null table hides the whole button and leaves the previously stored table in place.
		if(data == null)
		{
			gameObject.SetActive( false );
			return;
		}

		this.data = data;

		foreach(var icon in coinTexture) {
			imageLoader.LoadTexture(icon, data.payItemUrl);
		}
		switch( data.gachaType ) {
		case GachaData.GACHATYPE.SINGLE:
			break;

		case GachaData.GACHATYPE.MULTI:
			// A coin multi pull uses the large sprite without resizing. An item multi pull resizes
			// its sprite and moves the price grid down to y -66.
			if(data.payType == GachaData.PAYTYPE.COIN) {
				// コインガチャのときはサイズが大きいタイプにして、文言もなしに
				buttonSprite.spriteName = "gacga_btn_l";
			} else {
				// アイテムガチャの時は文言をつける
				buttonSprite.spriteName = "gacha_btn_10ren";
				buttonSprite.MakePixelPerfect();
				var pos = priceGrid.transform.localPosition;
				priceGrid.transform.localPosition = new Vector3(pos.x, -66, pos.z);
			}
			break;
		}

		var unitName = Localization.Get(data.isTicket ? "CMN_CARD_UNIT" : "CMN_ITEM_UNIT" );
		// The original price is shown only when it is set and differs from the current price. For
		// example, diff_price 300 with priceNow 250 shows both, while 0 or 250 hides it.
		if (data.diff_price != 0 &&
		    data.diff_price != data.priceNow) {
			defaultPrice.gameObject.SetActive( true );
			defaultPrice.text = string.Format( "{0}{1}", data.diff_price, unitName);
		}
		else {
			defaultPrice.gameObject.SetActive( false );
		}
		
		specialPrice.text = string.Format( "{0}{1}", data.priceNow, unitName);
		priceGrid.Reposition();
		
		if (!string.IsNullOrEmpty(data.popup_text)) {
			countLabel.gameObject.SetActive(true);
			countLabel.text = data.popup_text;
		} else {
			countLabel.gameObject.SetActive(false);
		}
		
		// 挑戦可能チェック
		button.isEnabled = data.limitNum == 0 || data.count <= data.limitNum;
	}
	
	public void OnPressGacha()
	{
		if( onExecute != null )
		{
			onExecute(data);	
		}
	}

	public void OnEnable()
	{
	}
}
