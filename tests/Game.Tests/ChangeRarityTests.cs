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
			Fusion.Wait<ChangeRarityBaseSelect>(host);
		}

		[Fact]
		public void ChangeTheRarityOfACharacter()
		{
			using var host = Fusion.Boot();
			Open(host);
			Assert.Equal("1", host.Request("card/cardgodup/list/")["all"].ToString());
			Assert.Equal("3/100", Fusion.Label("ChangeRarity/baseView/charCount"));
			Fusion.Chara("c101");
			Fusion.Wait<ChangeRarityConfirm>(host);
			Assert.Equal("c101", host.Request("card/cardgodup/detail/")["cid"]);
			Assert.Equal("Rarity goes up to SR.\nThe level cap becomes 70.", Fusion.Label("ChangeRarity/confirmView/msgLabel"));
			Assert.Equal("LV.50/70", Fusion.Field<ChangeRarityConfirm.CardInfo>(Fusion.Active<ChangeRarityConfirm>(), "aftrCard").level.text);
			Fusion.Active<ChangeRarityConfirm>().OnTapExecute();
			Fusion.Wait<ChangeRarityResult>(host);
			Assert.Equal("c101", host.Request("card/cardgodup/")["cid"]);
			Assert.False(Fusion.Active<ChangeRarityConfirm>() != null);
			Assert.Equal("70", Fusion.Label("ChangeRarity/resultView/maxLv"));
			Assert.Equal("Aria", Fusion.Label("ChangeRarity/resultView/charName"));
			// Closing the result lists the cards again.
			Fusion.Active<ChangeRarityResult>().OnTapClose();
			host.Game.Wait(1);
			Assert.Equal(2, host.Urls.Count(u => u == "card/cardgodup/list/"));
			Assert.NotNull(Fusion.Active<ChangeRarityBaseSelect>());
		}

		[Fact]
		public void ChangeTheRarityOfAnAccessory()
		{
			using var host = Fusion.Boot();
			Open(host);
			Fusion.Active<ChangeRarityBaseSelect>().OnChangeMode(Fusion.Button("accs"));
			host.Game.Wait(0.5f);
			Assert.Equal("2/50", Fusion.Label("ChangeRarity/baseView/charCount"));
			Fusion.Accs("e201");
			Fusion.Wait<ChangeRarityConfirm>(host);
			Assert.Equal("e201", host.Request("equipment/godup/detail/")["eid"]);
			Assert.Equal("LV.20/30", Fusion.Field<ChangeRarityConfirm.AccsInfo>(Fusion.Active<ChangeRarityConfirm>(), "aftrAccs").level.text);
			Fusion.Active<ChangeRarityConfirm>().OnTapExecute();
			Fusion.Wait<ChangeRarityAccsResult>(host);
			Assert.Equal("e201", host.Request("equipment/godup/")["eid"]);
			Assert.DoesNotContain("card/cardgodup/", host.Urls);
			Assert.Equal("Silver Ring", Fusion.Label("ChangeRarity/accsResultView/accsName"));
		}

		[Fact]
		public void ValidCardsAreListedFirst()
		{
			using var host = Fusion.Boot();
			Open(host);
			// c103 (rare 4) cannot change its rarity: it comes after c101 and c104 whatever the rarity.
			var order = UnityEngine.Object.FindObjectsOfType<CharacterIcon>().Where(i => i.data != null).Select(i => i.data.cid);
			Assert.Equal(new[] { "c101", "c104", "c103" }, order);
		}

		[Fact]
		public void ACardNotReadyCannotBeChanged()
		{
			using var host = Fusion.Boot();
			Open(host);
			Fusion.Chara("c103");
			Fusion.Wait<ChangeRarityConfirm>(host);
			var confirm = Fusion.Active<ChangeRarityConfirm>();
			Assert.Equal("Rarity goes up to UR.\nAwaken Cyra fully first.", Fusion.Label("ChangeRarity/confirmView/msgLabel"));
			Assert.False(Fusion.Field<Commons.LongTap>(confirm, "execButton").gameObject.activeSelf);
			Assert.True(Fusion.Field<UISprite>(confirm, "disableButton").gameObject.activeSelf);
		}

		[Fact]
		public void AFailedChangeShowsTheServersMessage()
		{
			using var host = Fusion.Boot();
			host.Server.Replies["card/cardgodup/"] = new Dictionary<string, object>
			{
				{ "status", 2 }, { "message", new Dictionary<string, object> { { "title", "Not enough items" }, { "text", "Gold Key x2 is needed." } } },
			};
			Open(host);
			Fusion.Chara("c101");
			Fusion.Wait<ChangeRarityConfirm>(host);
			Fusion.Active<ChangeRarityConfirm>().OnTapExecute();
			host.Game.Wait(1);
			Assert.Equal("Not enough items", Fusion.Label("ChangeRarity/messagePop/titleLabel"));
			Assert.Equal("Gold Key x2 is needed.", Fusion.Label("ChangeRarity/messagePop/textLabel"));
			Assert.NotNull(Fusion.Active<ChangeRarityConfirm>());
			Assert.Null(Fusion.Active<ChangeRarityResult>());
		}
	}
}
