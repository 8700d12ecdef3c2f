// The start (not the game): what the boot scene file holds for its managers that the scene builder
// cannot tell from their fields – the UI root the header and footer sit on, the footer's buttons in
// the order of Footer.TYPE, each wired to its screen, the loading overlay's indicators in the order
// of Loading.TYPE with the revolver's panels and its fade wired to its end, and the sound effects the
// sound manager holds or preloads.
using System.Linq;
using UnityEngine;
using static Player.SceneParts;

namespace Player
{
	public static class BootSceneParts
	{
		/// <summary>The footer's buttons, in the order of Footer.TYPE, each named by the screen it opens.</summary>
		static readonly string[] FooterButtons = { "Home", "Quest", "Battle", "Party", "Shop", "Gacha" };
		/// <summary>The footer's toggle group (apart from the groups the screens' scripts ask for).</summary>
		const int FooterGroup = 20;
		/// <summary>The panels turning on the loading revolver.</summary>
		const int RevolverPanels = 5;
		/// <summary>The sound effect the scene holds: the tap every LongTap plays.</summary>
		static readonly int[] ResidentSe = { 79 };
		/// <summary>The sound effects loaded from their bundles (se/id) at login: those the scripts play by id.</summary>
		static readonly int[] PreloadSe = { 19, 20, 80, 86, 87, 88, 90, 91 };

		/// <summary>Adds the parts of the boot scene's manager <paramref name="name"/>, before it wakes.</summary>
		public static void Add(string name, GameObject manager)
		{
			switch (name)
			{
				case "SceneManager":
				{
					var sm = manager.GetComponent<SceneManager>();
					// The header and footer are on a UI root of the game's design size, as each scene is.
					var ui = manager.AddComponent<UIRoot>();
					ui.manualWidth = 960;
					ui.manualHeight = 640;
					Footer((global::Footer)Get(sm, "footer"));
					Loading((global::Loading)Get(sm, "loading"));
					break;
				}
				case "SoundManager":
				{
					var sound = manager.GetComponent<SoundManager>();
					Set(sound, "selist", ResidentSe.Select(id => (AudioClip)Resources.Load("se/" + id, typeof(AudioClip))).ToList());
					sound.preLoadSeList = PreloadSe.ToList();
					break;
				}
			}
		}

		/// <summary>One toggle per screen in the footer's grid, in one group; a tap opens its screen.</summary>
		static void Footer(global::Footer footer)
		{
			foreach (var screen in FooterButtons)
			{
				var toggle = Part<UIToggle>(footer.grid, screen + "Button", t => t.group = FooterGroup);
				toggle.gameObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(footer, "OnPress" + screen));
				footer.buttons.Add(toggle);
			}
		}

		/// <summary>The indicators (the revolver with its panels) and the fade, which ends in OnTweenFinished.</summary>
		static void Loading(global::Loading loading)
		{
			var items = System.Enum.GetNames(typeof(Loading.TYPE)).Select(n => Part<Transform>(loading, n).gameObject).ToArray();
			Set(loading, "items", items);
			var revolver = items[(int)global::Loading.TYPE.REVOLVER].transform;
			Set(loading, "revolvers", Enumerable.Range(1, RevolverPanels).Select(i => Part<UIPanel>(revolver, "Panel" + i)).ToList());
			var alpha = (TweenAlpha)Get(loading, "alpha");
			alpha.enabled = false;
			EventDelegate.Add(alpha.onFinished, loading.OnTweenFinished);
		}
	}
}
