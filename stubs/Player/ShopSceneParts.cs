// The start (not the game): what the scene files and prefabs of the shop and gacha area (shop top,
// event shop, gacha list, result and detail, treasure draw) hold that the scene builder cannot tell
// from the controllers' fields – the shop top's buttons, each set to its shop, the event shop's cost
// and currency slots, the gacha list item's draw buttons, their layouts and taps, the stamp slots,
// the result's card and bonus slots, the detail rows' icons, the rate rows, the winners and the
// ticket slots.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static Player.SceneParts;

namespace Player
{
	public static class ShopSceneParts
	{
		/// <summary>The shops the top has a button for.</summary>
		static readonly ShopData.SHOPTYPE[] TopShops =
		{
			ShopData.SHOPTYPE.COIN, ShopData.SHOPTYPE.ITEM, ShopData.SHOPTYPE.GEM, ShopData.SHOPTYPE.MAGIC_ORE,
			ShopData.SHOPTYPE.MEDAL, ShopData.SHOPTYPE.PIECE, ShopData.SHOPTYPE.PACK, ShopData.SHOPTYPE.EVENT,
		};
		/// <summary>The costs an event shop item shows, and the event currencies held.</summary>
		const int EventCosts = 3;

		/// <summary>Adds the parts of scene <paramref name="name"/> under its root, before the controller wakes.</summary>
		public static void Add(string name, GameObject root)
		{
			switch (name)
			{
				case "Shop": Shop(root.GetComponent<global::Shop.Shop>()); break;
				case "ShopEvent": ShopEvent(root.GetComponent<global::Shop.ShopEvent>()); break;
				case "Gacha": Gacha(root.GetComponent<global::Gacha>()); break;
				case "GachaDetail": GachaDetail(root.GetComponent<global::GachaDetail>()); break;
				case "TreasureDraw": TreasureDraw(root.GetComponent<global::TreasureDraw>()); break;
			}
		}

		/// <summary>The shop top's buttons, one per shop that shop/top/ reports (named Shop + its type), each with
		/// the LongTap it listens to; the pack shop's is the pack button, with its sprite and animation.</summary>
		static void Shop(global::Shop.Shop shop)
		{
			var buttons = (List<GotoShopButton>)Get(shop, "gotoButtons");
			foreach (var type in TopShops)
			{
				var go = new GameObject("Shop" + type);
				go.transform.SetParent(shop.transform, false);
				Engine.Fill(go.AddComponent<Commons.LongTap>());
				var button = go.AddComponent<GotoShopButton>();
				Set(button, "shopType", type);
				Engine.Fill(button);
				buttons.Add(button);
				if (type != ShopData.SHOPTYPE.PACK) continue;
				go.AddComponent<UISprite>();
				go.AddComponent<Commons.AnimationButton>();
				Share(shop, "packButton", go);
			}
		}

		/// <summary>The event shop: the lineup row prefab's cost slots, the confirmation's cost rows and the held
		/// currencies, three each.</summary>
		static void ShopEvent(global::Shop.ShopEvent shop)
		{
			var row = ((GameObject)Get(shop, "itemPrefab")).AddComponent(typeof(global::Shop.ShopEvent).Assembly.GetType("Shop.ShopMultiCostLineupItem"));
			Entries(row, "costs", "Cost", EventCosts);
			Entries((Component)Get(shop, "confirmPopup"), "costList", "Cost", EventCosts);
			Entries((Component)Get(shop, "currencyViewer"), "currencies", "Currency", EventCosts);
		}

		/// <summary>The list item prefab's draw buttons: a layout for single + multi, one for a ticket,
		/// one for multi alone, and the bonus/select draw's multi, each wired to its tap; the stamp card's
		/// three slots; the result's card and bonus slots.</summary>
		static void Gacha(global::Gacha gacha)
		{
			var prefab = (GameObject)Get(gacha, "itemPrefab");
			var item = prefab.AddComponent<GachaListItem>();
			Engine.Fill(item);
			var single = Part<GachaExecuteButton>(item, "single");
			var multi = Part<GachaExecuteButton>(item, "multi");
			var ticket = Part<GachaExecuteButton>(item, "ticket");
			var layouts = (IList)Get(item, "buttonInfo");
			layouts.Add(Layout((GachaListItem.GTYPE.Single, single), (GachaListItem.GTYPE.Multi, multi)));
			layouts.Add(Layout((GachaListItem.GTYPE.Ticket, ticket)));
			layouts.Add(Layout((GachaListItem.GTYPE.Multi, multi)));
			Set(item, "bgMultiButtonInfo", Layout((GachaListItem.GTYPE.Multi, multi)));
			Set(item, "bgSingleButtonInfo", Layout((GachaListItem.GTYPE.Single, single)));

			// Each draw button's LongTap calls its OnPressGacha.
			foreach (var btn in new[] { single, multi, ticket })
				((Commons.LongTap)Get(btn, "button")).onTap.Add(new EventDelegate(btn, "OnPressGacha"));

			var stamp = (GachaStamp)Get(gacha, "stamp");
			var slots = (List<GachaStampItem>)Get(stamp, "items");
			for (int i = 0; i < 3; i++) slots.Add(Part<GachaStampItem>(stamp, "stamp" + i));

			// The result (hidden until a draw): the multi view's eleven card slots, the bonus view's three
			// (each icon with the LongTap it turns on when tappable).
			var result = (GachaResult)Get(gacha, "result");
			result.gameObject.SetActive(false);
			var cards = (List<GachaCharIcon>)Get(Get(result, "multiView"), "charIcons");
			for (int i = 0; i < 11; i++) cards.Add(Part<GachaCharIcon>(result, "card" + i));
			var bonus = (GachaResultBonus)Get(result, "bonusView");
			var bonusIcons = (List<GachaResultBonus.BonusIconUI>)Get(bonus, "icons");
			for (int i = 0; i < 3; i++)
				bonusIcons.Add(new GachaResultBonus.BonusIconUI { icon = Part<MultiTypeIcon>(bonus, "bonus" + i, c => c.gameObject.AddComponent<Commons.LongTap>()), numLabel = Part<UILabel>(bonus, "bonusNum" + i) });
		}

		static GachaListItem.GButtonInfo Layout(params (GachaListItem.GTYPE type, GachaExecuteButton btn)[] buttons)
		{
			var info = new GachaListItem.GButtonInfo();
			foreach (var b in buttons) info.buttons.Add(new GachaListItem.GButton { type = b.type, btn = b.btn });
			return info;
		}

		/// <summary>The row prefab's five icons and the rate table's three rows.</summary>
		static void GachaDetail(global::GachaDetail detail)
		{
			var rowPrefab = (GameObject)Get(detail, "itemPrefab");
			var row = rowPrefab.AddComponent<GachaDetailRareItem>();
			Engine.Fill(row);
			var icons = (IList)Get(row, "icons");
			for (int i = 0; i < 5; i++) icons.Add(Part(row, "icon" + i, typeof(GachaDetailRareItem).Assembly.GetType("GachaDetailIcon")));

			var ratePrefab = (GameObject)Get(detail, "ratingTableItem");
			var rateItem = ratePrefab.AddComponent<GachaRateItem>();
			Engine.Fill(rateItem);
			var rates = (List<GachaRateItem.Rate>)Get(rateItem, "rates");
			for (int i = 0; i < 3; i++)
				rates.Add(new GachaRateItem.Rate { label = Part<UILabel>(rateItem, "rate" + i), upMark = Part<UISprite>(rateItem, "up" + i) });
		}

		/// <summary>The result view's three winner slots and the ticket row prefab's three tickets.</summary>
		static void TreasureDraw(global::TreasureDraw draw)
		{
			var result = (TreasureDrawViewResult)Get(draw, "resultView");
			var electeds = (List<TreasureDrawElected>)Get(result, "electeds");
			for (int i = 0; i < 3; i++) electeds.Add(Part<TreasureDrawElected>(result, "elected" + i));

			var ticketView = (TreasureDrawViewTicket)Get(draw, "ticketView");
			var rowPrefab = (GameObject)Get(ticketView, "listItem");
			var row = rowPrefab.AddComponent<TreasureDrawListItem>();
			var tickets = (List<TreasureDrawListItem.TicketUI>)Get(row, "ticketUI");
			for (int i = 0; i < 3; i++)
			{
				var label = Part<UILabel>(row, "ticket" + i);
				tickets.Add(new TreasureDrawListItem.TicketUI { obj = label.gameObject, label = label });
			}
		}
	}
}
