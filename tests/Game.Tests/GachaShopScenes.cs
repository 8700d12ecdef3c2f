using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Player;
using UnityEngine;

namespace Game.Tests
{
	/// <summary>
	/// What the scene files of the gacha and shop area hold and the scene builder can't make: the
	/// entries of serialized lists (the shop top's buttons, the gacha list's draw buttons, the detail
	/// rows' icons, the rate rows, the stamp slots, the winners) and the values set in the editor.
	/// </summary>
	public static class GachaShopScenes
	{
		/// <summary>Builds each scene as the Player does, then adds what its scene file holds.</summary>
		public static void Use(Host host)
		{
			Engine.SceneBuilder = name =>
			{
				GameHost.BuildScene(name);
				if (Enum.TryParse(name, out SceneId id) && Scenes().TryGetValue(id, out var root)) Complete(id, root.gameObject);
			};
		}

		static Dictionary<SceneId, SceneRoot> Scenes()
		{
			return (Dictionary<SceneId, SceneRoot>)typeof(SceneManager).GetField("_scenes", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(SceneManager.instance);
		}

		static void Complete(SceneId id, GameObject root)
		{
			switch (id)
			{
				case SceneId.Shop: Shop(root.GetComponent<Shop.Shop>()); break;
				case SceneId.Gacha: Gacha(root.GetComponent<Gacha>()); break;
				case SceneId.GachaDetail: GachaDetail(root.GetComponent<GachaDetail>()); break;
				case SceneId.TreasureDraw: TreasureDraw(root.GetComponent<TreasureDraw>()); break;
			}
		}

		/// <summary>The shop top's buttons, one per shop, each with the LongTap it listens to.</summary>
		static void Shop(Shop.Shop shop)
		{
			var buttons = (List<GotoShopButton>)Get(shop, "gotoButtons");
			foreach (var type in new[] { ShopData.SHOPTYPE.COIN, ShopData.SHOPTYPE.ITEM, ShopData.SHOPTYPE.GEM, ShopData.SHOPTYPE.EVENT })
			{
				var go = new GameObject("Shop" + type);
				go.transform.SetParent(shop.transform, false);
				Engine.Fill(go.AddComponent<Commons.LongTap>());
				var button = go.AddComponent<GotoShopButton>();
				Set(button, "shopType", type);
				Engine.Fill(button);
				buttons.Add(button);
			}
		}

		/// <summary>The list item prefab's draw buttons: a layout for single + multi, one for a ticket,
		/// one for multi alone, and the bonus/select draw's multi.</summary>
		static void Gacha(Gacha gacha)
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

			var stamp = (GachaStamp)Get(gacha, "stamp");
			var slots = (List<GachaStampItem>)Get(stamp, "items");
			for (int i = 0; i < 3; i++) slots.Add(Part<GachaStampItem>(stamp, "stamp" + i));
		}

		static GachaListItem.GButtonInfo Layout(params (GachaListItem.GTYPE type, GachaExecuteButton btn)[] buttons)
		{
			var info = new GachaListItem.GButtonInfo();
			foreach (var b in buttons) info.buttons.Add(new GachaListItem.GButton { type = b.type, btn = b.btn });
			return info;
		}

		/// <summary>The row prefab's five icons and the rate table's three rows.</summary>
		static void GachaDetail(GachaDetail detail)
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
		static void TreasureDraw(TreasureDraw draw)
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

		// ---- helpers ----

		public static T Part<T>(Component parent, string name) where T : Component
		{
			return (T)Part(parent, name, typeof(T));
		}

		static Component Part(Component parent, string name, Type type)
		{
			var go = new GameObject(name);
			go.transform.SetParent(parent.transform, false);
			var c = go.AddComponent(type);
			Engine.Fill(c);
			return c;
		}

		public static object Get(object obj, string field)
		{
			return Field(obj.GetType(), field).GetValue(obj);
		}

		public static void Set(object obj, string field, object value)
		{
			Field(obj.GetType(), field).SetValue(obj, value);
		}

		static FieldInfo Field(Type type, string name)
		{
			for (var t = type; t != null; t = t.BaseType)
			{
				var f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (f != null) return f;
			}
			throw new MissingFieldException(type.Name, name);
		}
	}
}
