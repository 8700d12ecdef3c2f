/*
 * Exercises the guild link-field screens by logging in, opening the screen from My Page and then
 * calling its buttons. The tests check the requests the server received, the labels and sprites
 * shown, and Alert.cautionDesc for refusals. Open and OpenField return a logged-in host that each
 * test disposes with using; OpenField also enters the field and waits for the main view's
 * isInited. Changed replies are either Util.Data files edited in place or small dictionaries
 * holding only an rcode.
 */
using System.Collections.Generic;
using System.Linq;
using LinkField;
using Xunit;

namespace Game.Tests
{
	/// <summary>The link field (guild battle on a 5x5 field): top, entry, the field, battles, members and results.</summary>
	public class LinkFieldTests
	{
		/// <summary>Logs in and opens the link field from My Page's panel.</summary>
		static Host Open(Dictionary<string, object> top = null)
		{
			// When top is given, it replaces linkfield/top/'s reply after the login, so only the
			// screen opened next receives it.
			var host = Util.LogIn();
			if (top != null) host.Server.Replies["linkfield/top/"] = top;
			host.Game.Call("MyPageLinkField", "OnClickEntryButton");
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.GuildLinkField));
			// One second of frames lets the screen's first requests be answered before the test
			// looks at the requests sent or at the labels.
			host.Game.Wait(1);
			return host;
		}

		/// <summary>Opens the field (the battle is in session).</summary>
		static Host OpenField()
		{
			var host = Open();
			host.Game.Call("LinkField", "OnEntryButton");
			// Find returns null until the main view exists, so the null check comes before
			// isInited is read. The cast assumes that isInited holds a bool.
			Assert.True(host.WaitFor(() => Util.Find<LinkFieldMainView>() != null && (bool)Util.Get(Util.Find<LinkFieldMainView>(), "isInited")));
			host.Game.Wait(0.5f);
			return host;
		}

		static LinkFieldGridChildPrefab Cell(int no)
		{
			// Matches the spawned grid prefabs on their no field. First throws if no cell has that
			// number.
			return Util.FindAll<LinkFieldGridChildPrefab>("gridItemPrefab(Clone)").First(c => (int)Util.Get(c, "no") == no);
		}

		static void Attack(Host host, int no)
		{
			// Tapping a cell opens the battle confirm, and its OnClickDone sends
			// linkfield/battle/. The waits give each step frames to run.
			Cell(no).OnTapThis();
			host.Game.Wait(0.5f);
			host.Game.Call("LinkFieldBattleConfirm", "OnClickDone");
			host.Game.Wait(1);
		}

		[Fact]
		public void FieldShowsTheGridAndTickets()
		{
			using var host = OpenField();
			Assert.Contains("linkfield/party/", host.Urls);
			Assert.Contains("guild/chatlog/", host.Urls);
			// gid may arrive as either int or long, so Convert.ToInt64 makes the comparison with
			// 501L work for both.
			Assert.Equal(501L, System.Convert.ToInt64(host.Request("guild/chatlog/")["gid"]));
			// The guild chat shows the log's messages by the guild's members.
			Assert.Equal(new[] { "Let's take field 4!", "On my way." }, Util.Labels("chatView/container/Row01/msg").Concat(Util.Labels("chatView/container/Row02/msg")));
			Assert.Equal("2", Util.Label("ticketNumLabel"));
			// The field is 5x5, so 25 cell prefabs are expected.
			Assert.Equal(25, Util.FindAll<LinkFieldGridChildPrefab>("gridItemPrefab(Clone)").Length);
			// Open cells can be attacked; defeated, spark and NPC cells cannot.
			Assert.Equal("guild_linkfield_panel_3", Cell(1).transform.Find("bgSprite").GetComponent<UISprite>().spriteName);
			Assert.Equal("guild_linkfield_panel_2", Cell(2).transform.Find("bgSprite").GetComponent<UISprite>().spriteName);
			Assert.Equal("guild_linkfield_panel_0", Cell(5).transform.Find("bgSprite").GetComponent<UISprite>().spriteName);
			Assert.True(Cell(5).transform.Find("defeatedMark").gameObject.activeSelf);
			Assert.Equal("linkfield_spark_obj_blue", Cell(7).transform.Find("sparkMark").GetComponent<UISprite>().spriteName);
			Assert.True(Cell(9).transform.Find("npcMark").gameObject.activeSelf);
		}

		[Fact]
		public void ASetPhraseSentWhileTheChatIsDownIsSentOnReconnecting()
		{
			using var host = OpenField();
			var chat = Util.Find<LinkFieldChatView>();
			((UIInputEx)Util.Get(chat, "input")).value = "Half typed";
			// The chat server drops the connection; the phrase's send fails and is kept for the reconnect.
			Util.Find<SocketIO.SocketIOComponent>().Close();
			// A short wait lets the closed connection take effect before the phrase is sent.
			host.Game.Wait(0.1f);
			chat.OnClickSetPatternStr("Attack field 4!");
			host.Game.Wait(0.5f);
			// At follows chat, then chatLogPopup, then messages. The phrase must come directly
			// after the log's last message.
			var messages = Util.At<List<MessageRoomData.MessageData>>(chat, "chatLogPopup", "messages");
			Assert.Equal(new[] { "On my way.", "Attack field 4!" }, messages.Skip(messages.Count - 2).Select(m => m.msg));
		}

		[Fact]
		public void AttackingACellPlaysTheBattleAndShowsThePoints()
		{
			using var host = OpenField();
			Cell(1).OnTapThis();
			host.Game.Wait(0.5f);
			// Read while the confirm is shown and before OnClickDone, so it can be compared with
			// the pid that linkfield/battle/ sends.
			int pid = Util.Find<Commons.PartySelector>().GetCurrentPartyData().pid;
			host.Game.Call("LinkFieldBattleConfirm", "OnClickDone");
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.Battle));
			var sent = host.Request("linkfield/battle/");
			Assert.Equal(pid, sent["pid"]);
			Assert.Equal(3, sent["field"]);
			// grid carries the number of the tapped cell.
			Assert.Equal(1, sent["grid"]);
			Assert.True(host.WaitFor(() => Util.Label("attackNumberLabel") == "1"));
			Assert.Equal("[ffff00]30[-]", Util.Label("battlePtLabel"));
			Assert.Equal("400", Util.Label("myGuildTotalPtLabel"));
			Assert.Equal("Ghost Fleet", Util.Label("userName"));
			host.Game.Call("LinkFieldBattleResult", "OnClickReturn");
			host.Game.Wait(1);
			Assert.Contains("linkfield/status/", host.Urls);
			// The status reload after the result shows one ticket fewer than the 2 shown on
			// opening.
			Assert.Equal("1", Util.Label("ticketNumLabel"));
		}

		[Fact]
		public void AttackWithoutTicketsIsRefused()
		{
			using var host = Open();
			var party = Util.Data("linkfield/party/");
			var status = Util.Data("linkfield/status/");
			((Dictionary<string, object>)status["status"])["ticket"] = 0;
			// The party reply gets the status with ticket set to 0, so the field opens with no
			// tickets. Tapping cell 1 is then refused before any battle request is made.
			party["status"] = status["status"];
			host.Server.Replies["linkfield/party/"] = party;
			host.Game.Call("LinkField", "OnEntryButton");
			Assert.True(host.WaitFor(() => (bool)Util.Get(Util.Find<LinkFieldMainView>(), "isInited")));
			Cell(1).OnTapThis();
			// No localization file is set here, so cautionDesc is compared with the key as it
			// stands.
			Assert.Equal("LF_CANT_ATTACK_NO_COUNT", Alert.cautionDesc);
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.Alert));
			Assert.DoesNotContain("linkfield/battle/", host.Urls);
		}

		[Theory]
		[InlineData(20, "LF_UPDATED_FIELD")]
		[InlineData(21, "LF_SMASHED_ALREADY")]
		public void AttackOnAChangedFieldTellsSoAndReloads(int rcode, string message)
		{
			using var host = OpenField();
			// A reply holding only rcode. Each InlineData row pairs an rcode with the caution key
			// it should produce, and no battle scene follows.
			host.Server.Replies["linkfield/battle/"] = new Dictionary<string, object> { { "rcode", rcode } };
			Attack(host, 1);
			Assert.Equal(message, Alert.cautionDesc);
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.Alert));
			Assert.NotEqual(SceneId.Battle, host.Game.CurrentScene);
		}

		[Fact]
		public void MemberSettingShowsTheRolesAndSendsTheEditedOnes()
		{
			using var host = Open();
			// In session the top also fetches the entry data.
			Assert.Equal(new[] { "linkfield/top/", "linkfield/entry/" }, host.Urls.Where(u => u.StartsWith("linkfield/")));
			host.Game.Call("LinkFieldFirstView", "OnTapMemberSettingButton");
			host.Game.Wait(1);
			Assert.Contains("linkfield/member/", host.Urls);
			Assert.Equal("Sora", Util.Text(host, "bossPrefab/userNameLabel"));
			host.Game.Call("LinkFieldMemberSettingPopup", "OnTapMemberSettingButton");
			host.Game.Wait(0.5f);
			var rows = Util.FindAll<LinkFieldMemberSettingPrefab>("prefab(Clone)");
			// Rows are picked by the text of their name label, so the test does not depend on the
			// rows' order.
			var rin = rows.First(r => r.transform.Find("userNameLabel").GetComponent<UILabel>().text == "Rin");
			var sora = rows.First(r => r.transform.Find("userNameLabel").GetComponent<UILabel>().text == "Sora");
			// One boss only; at most two members of three people.
			rin.OnTapSetBossButton();
			Assert.Equal("common_btn_type06_pink_off", rin.transform.Find("setBossButton").GetComponent<UISprite>().spriteName);
			rin.OnTapSetMemberButton();
			Assert.Equal("2/2", Util.Label("memberStatusLabel"));
			sora.OnTapSetMemberButton();
			Assert.Equal("1/1", Util.Label("bossStatusLabel"));
			host.Game.Call("LinkFieldMemberSettingPopup", "OnTapDecisionButton");
			host.Game.Wait(1);
			// member is an array of dictionaries. Each one becomes "uid:type" in the order sent,
			// and the expected result is three entries.
			var sent = ((object[])host.Request("linkfield/member/setting/")["member"]).Cast<Dictionary<string, object>>()
				.Select(m => m["uid"] + ":" + m["type"]).ToArray();
			Assert.Equal(new[] { "100001:1", "100002:2", "100004:1" }, sent);
			Assert.Equal("LF_SUCCESSED_REGISTER", Alert.cautionDesc);
		}

		[Theory]
		[InlineData(2, "LF_CANT_SETTING_AUTH")]
		[InlineData(3, "LF_INVALID_SETTING")]
		[InlineData(9, "LF_CANT_SETTING")]
		public void RefusedMemberSettingSaysWhy(int rcode, string message)
		{
			using var host = Open();
			// A reply holding only rcode. Each InlineData row pairs an rcode with the caution key
			// that explains the refusal.
			host.Server.Replies["linkfield/member/setting/"] = new Dictionary<string, object> { { "rcode", rcode } };
			host.Game.Call("LinkFieldFirstView", "OnTapMemberSettingButton");
			host.Game.Wait(1);
			host.Game.Call("LinkFieldMemberSettingPopup", "OnTapMemberSettingButton");
			host.Game.Call("LinkFieldMemberSettingPopup", "OnTapDecisionButton");
			host.Game.Wait(1);
			Assert.Equal(message, Alert.cautionDesc);
		}

		[Fact]
		public void ResultsListTheRoundsAndTheirMvps()
		{
			using var host = Open();
			host.Game.Call("LinkFieldFirstView", "OnTapResultButton");
			host.Game.Wait(1);
			Assert.Contains("linkfield/result/", host.Urls);
			// Latest round first.
			Assert.Equal(new[] { "Sky Lancers", "Iron Wolves" }, Util.Texts(host, "prefab(Clone)/vsGuildNameLabel"));
			var latest = Util.FindAll<LinkFieldResultPrefab>("prefab(Clone)").First();
			latest.OnTapToShowMVP();
			host.Game.Wait(1);
			// The rounds are listed latest first, so tapping the first row asks for the ranking of
			// round 2.
			Assert.Equal(2, host.Request("linkfield/result/ranking/")["round"]);
			Assert.Equal(new[] { "Sora", "Player One", "Player One", "Rin" }, Util.Texts(host, "prefab(Clone)/userNameLabel"));
		}

		[Fact]
		public void HistoryShowsAnOldFieldAsReadOnly()
		{
			using var host = OpenField();
			var row = Util.Find<LinkFieldHistoryButtonsPrefab>("prefab(Clone)");
			// The history row is handed a button named "1". The grid request then asks for field 1
			// alone, with sfield and efield both set to 1, and the reloaded cell 1 shows the
			// defeated mark.
			row.OnTapThisPrefab(Util.Button("1"));
			host.Game.Wait(1);
			Assert.Equal(1, host.Request("linkfield/grid/")["sfield"]);
			Assert.Equal(1, host.Request("linkfield/grid/")["efield"]);
			Assert.True(Cell(1).transform.Find("defeatedMark").gameObject.activeSelf);
		}

		[Fact]
		public void ATopWithoutABackgroundIdStillOpensThePrizeAnnouncement()
		{
			var top = Util.Data("linkfield/top/");
			// With bgid removed from the top data, the prize button must still open the
			// announcement web view.
			top.Remove("bgid");
			using var host = Open(top);
			host.Game.Call("LinkFieldFirstView", "OnTapPrizeButton");
			Assert.True(host.WaitFor(() => SceneManager.instance.sceneIds.Contains(SceneId.AnnounceWebView)));
		}

		[Fact]
		public void GuildEntryBeforeEnteringRegistersTheGuild()
		{
			var top = Util.Data("linkfield/top/");
			// With isregist 0 and stcode 1, the test expects the master-only message. Entering
			// then sends linkfield/guildentry/ and never linkfield/party/.
			top["isregist"] = 0;
			top["stcode"] = 1;
			using var host = Open(top);
			Assert.Equal("LF_MSG_ENTRY_MASTER_ONLY", Util.Label("otherDescLabel"));
			host.Game.Call("LinkField", "OnEntryButton");
			host.Game.Wait(1);
			Assert.Contains("linkfield/guildentry/", host.Urls);
			Assert.DoesNotContain("linkfield/party/", host.Urls);
		}
	}
}
