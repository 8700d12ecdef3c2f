/*
 * Each test opens the fusion for accessory e201 straight from a party scene start-up
 * (Fusion.OpenForEquipment) and picks materials with ChooseMaterials. It then goes through the
 * rare material popup, the confirm screen and the action screen to the result, checking what each
 * request carried and what each screen shows. Enhancing and awakening share the material screen
 * but send to different endpoints. One test raises the confirm price through an edited reply to
 * see the execute button stay off.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Enhancing and awakening an accessory (opened from its detail, as the equipment screens do).</summary>
	public class CompositionAccessoryTests
	{
		/// <summary>Materials e202 and e203 for e201; e202 is a Silver Ring as the base, so the player ticks the warning.</summary>
		static void ChooseMaterials(Host host, params string[] eids)
		{
			// Icons are tapped in the order given; First throws if no icon holds that eid, so a
			// wrong id fails the test at this point.
			foreach (var eid in eids) Fusion.Accs(eid);
			Util.Find<CompositionMaterialSelect>().OnClickDone();
			// Half a second lets the check reply arrive before the caller looks for popups.
			host.Game.Wait(0.5f);
		}

		[Fact]
		public void EnhanceAnAccessory()
		{
			using var host = Util.LogIn();
			Fusion.OpenForEquipment(host, "e201", Composition.AWAKE.OFF);
			var select = host.Request("composition/select/");
			// The select request sends cid "0" next to the equipment id.
			Assert.Equal(new object[] { "0", "e201" }, new[] { select["cid"], select["eid"] });
			Assert.Equal("Silver Ring", Util.Label("Composition/main/CompositionMaterialSelect/baseName"));
			ChooseMaterials(host, "e202", "e203");
			// 250 exp + 120 + 90 = 460: level 4 (from 450), 240 short of level 5.
			Assert.Equal("210", Util.Label("Composition/main/CompositionMaterialSelect/getExp"));
			Assert.Equal("[76D0DB]000000[-]240 EXP", Util.Label("Composition/main/CompositionMaterialSelect/nextExp"));
			// The tick (OnPressUserOK) must come before Yes; without it Yes does nothing, as the
			// next test shows.
			Util.Find<CompositionRareConfirmPopup>().OnPressUserOK();
			Util.Find<CompositionRareConfirmPopup>().OnPressYes();
			Util.Wait<CompositionAccsConfirm>(host);
			Assert.Equal("e201", host.Request("composition/equip/confirm/")["eid"]);
			// The materials go out in the reverse order of the taps, so e203 comes first.
			Assert.Equal("e203,e202", Util.Strings(host.Request("composition/equip/confirm/")["materials"]));
			Assert.Equal("800", Util.Label("Composition/main/CompositionAccsConfirm/need_gran"));
			Assert.Equal("Lv.4", Util.Label("Composition/main/CompositionAccsConfirm/nextLv1"));
			Util.Find<CompositionAccsConfirm>().OnClickExec();
			Fusion.Touch<CompositionAccsAction>(host);
			Util.Wait<CompositionAccsResult>(host);
			var exec = host.Request("composition/equip/execute/");
			// Execute values are sent as strings: price 800, total exp 460 and the new level 4.
			Assert.Equal(new object[] { "e201", "800", "460", "4" }, new[] { exec["eid"], exec["price"], exec["exp"], exec["next"] });
			Assert.Equal("Lv4/", Util.Label("Composition/main/CompositionAccsResult/lv"));
			Assert.Equal("112", Util.Label("Composition/main/CompositionAccsResult/hp"));
		}

		[Fact]
		public void AMaterialLikeTheBaseWaitsForThePlayersTick()
		{
			using var host = Util.LogIn();
			Fusion.OpenForEquipment(host, "e201", Composition.AWAKE.OFF);
			ChooseMaterials(host, "e202");
			Assert.Equal("CMPS_ATTENTION_AWAKE", Util.Label("Composition/main/CompositionMaterialSelect/rareConfirmPopup/AttentionLabel"));
			Util.Find<CompositionRareConfirmPopup>().OnPressYes();
			host.Game.Wait(0.5f);
			// Without the tick, Yes sends no confirm request.
			Assert.DoesNotContain("composition/equip/confirm/", host.Urls);
			Util.Find<CompositionRareConfirmPopup>().OnPressUserOK();
			Util.Find<CompositionRareConfirmPopup>().OnPressYes();
			host.Game.Wait(0.5f);
			Assert.Contains("composition/equip/confirm/", host.Urls);
		}

		[Fact]
		public void TooLittleGranLeavesTheEnhanceButtonOff()
		{
			using var host = Util.LogIn();
			var confirm = Util.Data("composition/equip/confirm/");
			((Dictionary<string, object>)confirm["info"])["price"] = 40000;
			host.Server.Replies["composition/equip/confirm/"] = confirm;
			Fusion.OpenForEquipment(host, "e201", Composition.AWAKE.OFF);
			ChooseMaterials(host, "e203");
			// e203 alone is not like the base, so Yes goes through without the tick.
			Util.Find<CompositionRareConfirmPopup>().OnPressYes();
			Util.Wait<CompositionAccsConfirm>(host);
			Assert.Equal("40,000", Util.Label("Composition/main/CompositionAccsConfirm/need_gran"));
			// The price is still shown, but the execute button stays disabled.
			Assert.False(Util.Find<CompositionAccsConfirm>().execButton.isEnabled);
		}

		[Fact]
		public void AwakenAnAccessory()
		{
			using var host = Util.LogIn();
			Fusion.OpenForEquipment(host, "e201", Composition.AWAKE.ON);
			// Awake mode sends composition/awake/select/ instead of composition/select/.
			Assert.Equal("e201", host.Request("composition/awake/select/")["eid"]);
			ChooseMaterials(host, "e202");
			// Awakening asks no tick for a material like the base.
			Util.Find<CompositionRareConfirmPopup>().OnPressYes();
			Util.Wait<CompositionAwakeConfirm>(host);
			Assert.Equal("e202", Util.Strings(host.Request("composition/equip/awake/confirm/")["materials"]));
			Assert.Equal("Silver Ring", Util.Label("Composition/main/CompositionAwakeConfirm/basename"));
			Assert.Equal("2,000", Util.Label("Composition/main/CompositionAwakeConfirm/need_gran"));
			Util.Find<CompositionAwakeConfirm>().OnClickExec();
			Fusion.Touch<CompositionAwakeAccsAction>(host);
			Util.Wait<CompositionAccsResult>(host);
			var exec = host.Request("composition/equip/awake/execute/");
			// The awake execute request carries only the id and the price, with no exp, and the
			// result shows the raised max level.
			Assert.Equal(new object[] { "e201", "2000" }, new[] { exec["eid"], exec["price"] });
			Assert.False(exec.ContainsKey("exp"));
			Assert.Equal("25", Util.Label("Composition/main/CompositionAccsResult/maxLv"));
		}
	}
}
