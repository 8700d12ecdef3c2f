using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using ShopData;

namespace Shop
{
	/// <summary>
	/// Event shop: the currencies the shown lineup is paid with, and how many the player holds.
	/// </summary>
	public class ShopEventCurrencyViewer : MonoBehaviour
	{
		[SerializeField] private List<Currency> currencies = new List<Currency>();

		public void Init(ImageLoader imageLoader, List<LineupItem> lineup, List<ShopEventData.EventCurrency> currency)
		{
			// Only the currencies some shown item costs are listed.
			var used = currency.Where(c => lineup.Any(item => item.costs.Any(cost => cost.mid == c.mid))).ToList();
			for (int i = 0; i < currencies.Count; i++)
			{
				currencies[i].Init(imageLoader, i < used.Count ? used[i] : null);
			}
		}

		[Serializable]
		private class Currency
		{
			[SerializeField] private GameObject baseObject;
			[SerializeField] private UITexture unitTexture;
			[SerializeField] private UILabel numLabel;

			internal void Init(ImageLoader imageLoader, ShopEventData.EventCurrency data)
			{
				baseObject.SetActive(data != null);
				if (data == null)
				{
					return;
				}
				numLabel.text = data.num.ToString("#,0");
				imageLoader.LoadTexture(unitTexture, data.url, false);
			}
		}
	}
}
