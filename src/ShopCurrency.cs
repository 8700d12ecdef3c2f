/*
 * Shows one currency amount with its icon. Setting num reformats the label with thousands
 * separators and shows negatives in red without a gradient; SetResult updates num from a server
 * response.
 */
using UnityEngine;
using ShopData;

public class ShopCurrency : MonoBehaviour
{
	[SerializeField]
	public UITexture _priceIcon;

	[SerializeField]
	private UILabel _numLabel;

	private int _num;

	public int num
	{
		get
		{
			return this._num;
		}
		set
		{
			this._num = value;
			this._numLabel.text = string.Format("{0: #,0}", num);
			Color c = new Color ();

			this._numLabel.applyGradient = this._num > -1;
			if (ColorUtility.TryParseHtmlString(this._num > -1 ? "#FFFFFF" : "#FF0000", out c))
				this._numLabel.color = c;
		}
	}

	public void SetIcon(ImageLoader imageLoader, string iconURL)
	{
		if (string.IsNullOrEmpty(iconURL))
		{
			return;
		}
		if (imageLoader)
		{
			imageLoader.LoadTexture(this._priceIcon, iconURL, false);
		}
	}

	/// <summary>
	/// Only a response with status 1 and a currency entry changes the amount; anything else leaves
	/// it unchanged.
	/// </summary>
	public void SetResult(ProtocolService.ProtocolServiceBase service)
	{
		System.Collections.Generic.IDictionary<string, object> param = service.responseObject.param;
		object obj;
		if (param.TryGetValue("status", out obj) && int.Parse(obj.ToString()) == 1)
		{
			if (param.TryGetValue("currency", out obj))
			{
				this.num = int.Parse(obj.ToString());
			}
		}
	}


}
