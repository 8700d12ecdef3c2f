/*
 * Parse the treasure-draw responses into plain objects; each constructor reads the keys it knows
 * and keeps its defaults for missing ones. Ticket and TicketViewData hold the owned tickets,
 * ElectedUser and ResultViewData the winners for the result view, and PrizeTicket, ConfirmData and
 * ReceivedPrizeData the prize confirmation and the receive result. Numeric fields go through
 * int.Parse or long.Parse on the value's string form, so a non-numeric value throws.
 */
using System.Collections.Generic;

namespace TreasureDrawData
{
	public class Ticket
	{
		public string number = string.Empty;

		public Ticket(IDictionary<string, object> data)
		{
			object obj;
			if (data.TryGetValue("number", out obj))
			{
				number = obj.ToString();
			}
		}
	}

	public class TicketViewData
	{
		public string numTicket = "0";
		/// <summary>
		/// Used as the maximum when the response has no maxnum.
		/// </summary>
		public string maxTicket = "300";
		public string dateText = string.Empty;
		public List<Ticket> tickets = new List<Ticket>();

		public TicketViewData(IDictionary<string, object> data)
		{
			object obj;
			if (data.TryGetValue("owned", out obj))
			{
				numTicket = obj.ToString();
			}
			if (data.TryGetValue("maxnum", out obj))
			{
				maxTicket = obj.ToString();
			}
			if (data.TryGetValue("publish_date", out obj))
			{
				dateText = obj.ToString();
			}
			if (data.TryGetValue("ticket_list", out obj))
			{
				foreach (var item in (obj as object[]))
				{
					tickets.Add(new Ticket(item as IDictionary<string, object>));
				}
			}
		}
	}

	/// <summary>
	/// Extends the character icon data so a winner can be handed straight to a character icon.
	/// </summary>
	public class ElectedUser : CharacterIconBase.Data
	{
		public string uid;
		public string name;
		public int title1;
		public int title2;
		public string number;

		public ElectedUser(IDictionary<string, object> data)
		{
			object obj;
			if (data.TryGetValue("uid", out obj))
			{
				uid = obj.ToString();
			}
			if (data.TryGetValue("uname", out obj))
			{
				name = obj.ToString();
			}
			if (data.TryGetValue("title1", out obj))
			{
				title1 = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("title2", out obj))
			{
				title2 = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("number", out obj))
			{
				number = obj.ToString();
			}
			if (data.TryGetValue("favorite", out obj))
			{
				var character = obj as IDictionary<string, object>;
				if (character.TryGetValue("mid", out obj))
				{
					mid = long.Parse(obj.ToString());
				}
				if (character.TryGetValue("attr", out obj))
				{
					attr = int.Parse(obj.ToString());
				}
				if (character.TryGetValue("awake", out obj))
				{
					awake = int.Parse(obj.ToString());
				}
				// Rarity comes from master data for the favorite character's mid, not from the
				// response, and stays unset if no master character is found.
				var masterChara = MonoSingleton<DataManager>.instance.GetCharacter(mid);
				if (masterChara != null)
				{
					rare = masterChara.rare;
				}
			}
		}
	}

	public class ResultViewData
	{
		public List<ElectedUser> topElecteds = new List<ElectedUser>();
		public List<ElectedUser> electeds = new List<ElectedUser>();

		public ResultViewData(IDictionary<string, object> data)
		{
			object obj;
			if (data.TryGetValue("god_prize_list", out obj))
			{
				var topElectedDatas = obj as object[];
				// The loop stops after the first entry, so at most one top winner is kept.
				for (var i = 0; i < topElectedDatas.Length; ++i)
				{
					obj = topElectedDatas[i];
					topElecteds.Add(new ElectedUser(obj as IDictionary<string, object>));

					// 一位取得はトップ
					break;
				}
			}

			if (data.TryGetValue("first_prize_list", out obj))
			{
				// Example: with five entries the first three are kept, because the count is
				// checked after each Add.
				foreach (var item in (obj as object[]))
				{
					electeds.Add(new ElectedUser(item as IDictionary<string, object>));

					// 二位取得は上限3人
					if (3 <= electeds.Count)
					{
						break;
					}
				}
			}
		}
	}

	public class PrizeTicket
	{
		public string category;
		public int num;
		public List<string> prizes = new List<string>();

		public PrizeTicket(IDictionary<string, object> data)
		{
			object obj;
			if (data.TryGetValue("category_name", out obj))
			{
				category = obj.ToString();
			}
			if (data.TryGetValue("num", out obj))
			{
				num = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("rewards", out obj))
			{
				foreach (var item in (obj as object[]))
				{
					prizes.Add(item.ToString());
				}
			}
		}
	}

	public class ConfirmData
	{
		public bool isReceived = false;
		public List<PrizeTicket> prizeTickets = new List<PrizeTicket>();
		public string total = "0";
		/// <summary>
		/// The default unit text is looked up when the object is built and is used if the response
		/// has no unit.
		/// </summary>
		public string unit = Localization.Get("CMN_GRAN");

		public ConfirmData(IDictionary<string, object> data)
		{
			object obj;
			if (data.TryGetValue("reward_list", out obj))
			{
				foreach (var item in (obj as object[]))
				{
					prizeTickets.Add(new PrizeTicket(item as IDictionary<string, object>));
				}
			}
			if (data.TryGetValue("total", out obj))
			{
				total = obj.ToString();
			}
			if (data.TryGetValue("unit", out obj))
			{
				unit = obj.ToString();
			}
			if (data.TryGetValue("is_received", out obj))
			{
				// Only the value 1 counts as received.
				isReceived = int.Parse(obj.ToString()) == 1;
			}
		}
	}

	public class ReceivedPrizeData
	{
		public List<string> texts = new List<string>();
		public ReceivedPrizeData(IDictionary<string, object> data)
		{
			object obj;
			if (data.TryGetValue("result_list", out obj))
			{
				foreach (var item in (obj as object[]))
				{
					// Each entry becomes one line of the received-prize text.
					texts.Add(item.ToString());
				}
			}
		}
	}
}
