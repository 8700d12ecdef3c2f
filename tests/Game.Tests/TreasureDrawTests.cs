using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.Util;

namespace Game.Tests
{
	/// <summary>The treasure draw of the colosseum: the tickets held or the winners (colosseum/treasure/),
	/// and receiving the prizes (colosseum/treasure/confirm/, colosseum/treasure/recieve/).</summary>
	public class TreasureDrawTests
	{
		/// <summary>
		/// Builds a host whose colosseum/treasure/ reply is the one given, or the default when
		/// null, and opens the draw screen through the colosseum banner.
		/// </summary>
		static Host OpenDraw(Dictionary<string, object> reply = null)
		{
			var host = new Host();
			// The reply has to be in place before logging in, since the draw screen asks for it on
			// opening.
			if (reply != null) host.Server.Replies["colosseum/treasure/"] = reply;
			host.LogIn();
			host.Game.Call("MyPageRookieRanking", "OnClickColosseum");
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.Colosseum));
			host.Game.Wait(1f);
			host.Game.Call("Colosseum", "OnTapBanner");
			// The scene switches before the reply arrives, so the wait also needs the draw's main
			// object to be shown.
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.TreasureDraw && ((GameObject)Get(Object.FindObjectOfType<TreasureDraw>(), "main")).activeSelf));
			return host;
		}

		[Fact]
		public void WinnersAreShownAndThePrizesReceived()
		{
			using var host = OpenDraw();
			var draw = Object.FindObjectOfType<TreasureDraw>();
			Assert.Equal("CLSM_TREASURE_ANNOUNCE", ((UILabel)Get(draw, "titleLabel")).text);
			var result = (TreasureDrawViewResult)Get(draw, "resultView");
			Assert.True(result.gameObject.activeSelf);
			Assert.Equal("Lucky Lynn", ((UILabel)Get(Get(result, "topElected"), "nameLabel")).text);
			var electeds = (List<TreasureDrawElected>)Get(result, "electeds");
			Assert.Equal(new[] { "Marco", "Sena" }, electeds.Where(e => e.gameObject.activeSelf).Select(e => ((UILabel)Get(e, "nameLabel")).text));
			// Only two winners follow the top one, so the third slot stays hidden.
			Assert.False(electeds[2].gameObject.activeSelf);

			result.OnTapReceive();
			var confirm = (TreasureDrawReceiveConfirm)Get(result, "confirmPopup");
			// The total comes from the colosseum/treasure/confirm/ reply, so the label is polled
			// until it arrives.
			Assert.True(host.WaitFor(() => ((UILabel)Get(confirm, "totalLabel")).text == "53,000"));
			var prizes = ((UITable)Get(confirm, "prizeTable")).GetComponentsInChildren<TreasureDrawPrizeItem>();
			Assert.Equal(new[] { "1st prize", "Consolation" }, prizes.Select(p => ((UILabel)Get(p, "categoryLabel")).text));
			confirm.OnTapDone();
			Assert.True(host.WaitFor(() => ((GameObject)Get(confirm, "prizePop")).activeSelf));
			Assert.Contains("colosseum/treasure/recieve/", host.Urls);
			// One line per prize, with the amounts using thousands separators.
			Assert.Equal("Received Gran x53,000.\nReceived Gacha Ticket x5.", ((UILabel)Get(confirm, "prizeLabel")).text);
			draw.OnTapReturn();
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.Colosseum));
		}

		[Fact]
		public void TicketsAreListedThreeToARow()
		{
			// With status 1 the screen shows the held tickets rather than the winners. The owned
			// count is sent as a string and shown as it is.
			using var host = OpenDraw(new Dictionary<string, object>
			{
				{ "status", 1 }, { "owned", "4" }, { "publish_date", "Winners announced 2030/07/01" },
				{ "ticket_list", new object[] { T("A-0012"), T("A-0345"), T("B-1021"), T("C-0007") } },
			});
			var draw = Object.FindObjectOfType<TreasureDraw>();
			Assert.Equal("CLSM_TREASURE", ((UILabel)Get(draw, "titleLabel")).text);
			var view = (TreasureDrawViewTicket)Get(draw, "ticketView");
			Assert.Equal("4", ((UILabel)Get(view, "numLabel")).text);
			Assert.Equal("300", ((UILabel)Get(view, "maxLabel")).text);
			var rows = ((UIScrollContent)Get(view, "scrollContent")).GetComponentsInChildren<TreasureDrawListItem>()
				.Select(r => ((List<TreasureDrawListItem.TicketUI>)Get(r, "ticketUI")).Where(t => t.obj.activeSelf).Select(t => t.label.text).ToArray()).ToList();
			// Four tickets fill one row of three and one row of one; the unused slots of the last
			// row stay hidden.
			Assert.Equal(new[] { new[] { "A-0012", "A-0345", "B-1021" }, new[] { "C-0007" } }, rows);
		}

		[Fact]
		public void PrizesAlreadyReceivedAreNotClaimedAgain()
		{
			using var host = OpenDraw();
			// With is_received set to 1, Done has to close the popup without claiming again.
			host.Server.Replies["colosseum/treasure/confirm/"] = new Dictionary<string, object> { { "total", "53,000" }, { "is_received", 1 } };
			var result = (TreasureDrawViewResult)Get(Object.FindObjectOfType<TreasureDraw>(), "resultView");
			result.OnTapReceive();
			var confirm = (TreasureDrawReceiveConfirm)Get(result, "confirmPopup");
			Assert.True(host.WaitFor(() => ((GameObject)Get(confirm, "main")).activeSelf && ((UILabel)Get(confirm, "totalLabel")).text == "53,000"));
			confirm.OnTapDone();
			// The pause gives a receive request time to show up if one were sent.
			host.Game.Wait(0.5f);
			Assert.DoesNotContain("colosseum/treasure/recieve/", host.Urls);
			Assert.False(((GameObject)Get(confirm, "main")).activeSelf);
		}

		/// <summary>
		/// A ticket record that carries only its number.
		/// </summary>
		static Dictionary<string, object> T(string number) { return new Dictionary<string, object> { { "number", number } }; }
	}
}
