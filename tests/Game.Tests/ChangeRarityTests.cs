/*
 * Walks the rarity change of a character and of an accessory from the fusion menu: list,
 * confirmation, execution and result. Each step checks the request's id and the labels shown. Open
 * enters the base selection through Fusion.Open and waits for it. Fusion.Chara and Fusion.Accs
 * pick an entry, and Util.Wait waits for each next view. Refused cases check that the confirmation
 * stays up and no result view appears.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Changing the rarity of a character and of an accessory.</summary>
	public class ChangeRarityTests
	{
		static void Open(Host host)
		{
			Fusion.Open(host, "OnClickChangeRarity");
			Util.Wait<ChangeRarityBaseSelect>(host);
		}

		[Fact]
		public void ChangeTheRarityOfACharacter()
		{
			using var host = Util.LogIn();
			Open(host);
			// The list request is sent with all set to 1, and the count reads 3 of 100.
			Assert.Equal("1", host.Request("card/cardgodup/list/")["all"].ToString());
			Assert.Equal("3/100", Util.Label("ChangeRarity/baseView/charCount"));
			Fusion.Chara("c101");
			Util.Wait<ChangeRarityConfirm>(host);
			Assert.Equal("c101", host.Request("card/cardgodup/detail/")["cid"]);
			// The confirmation text gives the new rarity and the new level cap, and the card after
			// the change reads level 50 of 70.
			Assert.Equal("Rarity goes up to SR.\nThe level cap becomes 70.", Util.Label("ChangeRarity/confirmView/msgLabel"));
			Assert.Equal("LV.50/70", Util.Field<ChangeRarityConfirm.CardInfo>(Util.Find<ChangeRarityConfirm>(), "aftrCard").level.text);
			Util.Find<ChangeRarityConfirm>().OnTapExecute();
			Util.Wait<ChangeRarityResult>(host);
			Assert.Equal("c101", host.Request("card/cardgodup/")["cid"]);
			Assert.False(Util.Find<ChangeRarityConfirm>() != null);
			Assert.Equal("70", Util.Label("ChangeRarity/resultView/maxLv"));
			Assert.Equal("Aria", Util.Label("ChangeRarity/resultView/charName"));
			// Closing the result lists the cards again.
			Util.Find<ChangeRarityResult>().OnTapClose();
			host.Game.Wait(1);
			// Closing the result sends the list request a second time and the base selection is
			// back.
			Assert.Equal(2, host.Urls.Count(u => u == "card/cardgodup/list/"));
			Assert.NotNull(Util.Find<ChangeRarityBaseSelect>());
		}

		[Fact]
		public void ChangeTheRarityOfAnAccessory()
		{
			using var host = Util.LogIn();
			Open(host);
			// Switching to accessories changes the count to 2/50, and the requests then use the
			// equipment/godup/ paths.
			Util.Find<ChangeRarityBaseSelect>().OnChangeMode(Util.Button("accs"));
			host.Game.Wait(0.5f);
			Assert.Equal("2/50", Util.Label("ChangeRarity/baseView/charCount"));
			Fusion.Accs("e201");
			Util.Wait<ChangeRarityConfirm>(host);
			Assert.Equal("e201", host.Request("equipment/godup/detail/")["eid"]);
			Assert.Equal("LV.20/30", Util.Field<ChangeRarityConfirm.AccsInfo>(Util.Find<ChangeRarityConfirm>(), "aftrAccs").level.text);
			Util.Find<ChangeRarityConfirm>().OnTapExecute();
			Util.Wait<ChangeRarityAccsResult>(host);
			Assert.Equal("e201", host.Request("equipment/godup/")["eid"]);
			// An accessory change sends no card request.
			Assert.DoesNotContain("card/cardgodup/", host.Urls);
			Assert.Equal("Silver Ring", Util.Label("ChangeRarity/accsResultView/accsName"));
		}

		[Fact]
		public void ValidCardsAreListedFirst()
		{
			using var host = Util.LogIn();
			Open(host);
			// c103 (rare 4) cannot change its rarity: it comes after c101 and c104 whatever the rarity.
			var order = UnityEngine.Object.FindObjectsOfType<CharacterIcon>().Where(i => i.data != null).Select(i => i.data.cid);
			Assert.Equal(new[] { "c101", "c104", "c103" }, order);
		}

		[Fact]
		public void ACardNotReadyCannotBeChanged()
		{
			using var host = Util.LogIn();
			Open(host);
			Fusion.Chara("c103");
			Util.Wait<ChangeRarityConfirm>(host);
			var confirm = Util.Find<ChangeRarityConfirm>();
			Assert.Equal("Rarity goes up to UR.\nAwaken Cyra fully first.", Util.Label("ChangeRarity/confirmView/msgLabel"));
			// For a card that is not ready, the execute button is hidden and the disabled one is
			// shown instead.
			Assert.False(Util.Field<Commons.LongTap>(confirm, "execButton").gameObject.activeSelf);
			Assert.True(Util.Field<UISprite>(confirm, "disableButton").gameObject.activeSelf);
		}

		[Fact]
		public void AFailedChangeShowsTheServersMessage()
		{
			using var host = Util.LogIn();
			// Status 2 with a message makes the change fail. Its title and text go into the
			// message popup, and the confirmation stays.
			host.Server.Replies["card/cardgodup/"] = new Dictionary<string, object>
			{
				{ "status", 2 }, { "message", new Dictionary<string, object> { { "title", "Not enough items" }, { "text", "Gold Key x2 is needed." } } },
			};
			Open(host);
			Fusion.Chara("c101");
			Util.Wait<ChangeRarityConfirm>(host);
			Util.Find<ChangeRarityConfirm>().OnTapExecute();
			host.Game.Wait(1);
			Assert.Equal("Not enough items", Util.Label("ChangeRarity/messagePop/titleLabel"));
			Assert.Equal("Gold Key x2 is needed.", Util.Label("ChangeRarity/messagePop/textLabel"));
			Assert.NotNull(Util.Find<ChangeRarityConfirm>());
			Assert.Null(Util.Find<ChangeRarityResult>());
		}
	}
}
