/*
 * Drives the config popup in a hosted game and checks what it shows, what it stores on the device
 * and what it sends to the server. Open logs in, opens My Page's sub menu, presses Config, waits
 * for the ConfigMenu scene and one more second, then finds the popup. Every test calls Open first.
 * The tests then change toggles or a volume bar and close the popup. PlayerPrefs and the
 * config/change/ request are only checked after the close.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The config screen: sound kept on the device, notifications sent to the server.</summary>
	public class ConfigTests
	{
		static ConfigPopup Open(Host host)
		{
			host.LogIn();
			var page = Util.Find<MyPage>();
			page.OnOpenSubMenu();
			page._submenu.OnPressSubMenu(Util.Button("Config"));
			Assert.True(host.WaitFor(() => SceneManager.instance.sceneIds.Contains(SceneId.ConfigMenu)));
			host.Game.Wait(1f);
			return Util.Find<ConfigPopup>();
		}

		static UIToggle Toggle(ConfigPopup popup, string list, string type)
		{
			// Toggles are matched by GameObject name, so type is a name such as "1". First throws
			// if no toggle in the list has that name.
			return ((List<UIToggle>)Util.Get(popup, list)).First(t => t.name == type);
		}

		[Fact]
		public void SettingsAreShownSavedAndSent()
		{
			using var host = new Host();
			var popup = Open(host);
			Assert.Contains("config/", host.Urls);
			var notice = Toggle(popup, "notifyToggles", "1");
			var bgm = Toggle(popup, "soundToggles", "1");
			Assert.True(notice.value);
			Assert.True(bgm.value);

			host.Game.Tap("Sound/1");
			Assert.False(bgm.value);
			notice.value = false;
			popup.OnPressClose();
			Assert.True(host.WaitFor(() => !SceneManager.instance.sceneIds.Contains(SceneId.ConfigMenu), 3f));

			// push_list holds only the notification that changed, so turning notice 1 off gives
			// one entry: type 1 with flg false.
			var pushList = (object[])host.Request("config/change/")["push_list"];
			var push = (IDictionary<string, object>)Assert.Single(pushList);
			Assert.Equal(1, System.Convert.ToInt32(push["type"]));
			Assert.Equal(false, push["flg"]);
			// GetInt's default of 1 would read a missing key as on, so 0 proves the off value was
			// written.
			Assert.Equal(0, PlayerPrefs.GetInt("ConfigMenu:Sound:1", 1));
			Assert.Equal(0, PlayerPrefs.GetInt("CONFIG:PUSH:NOTICE", 1));
		}

		[Fact]
		public void AVolumeIsHeardAtOnceAndKeptOnceSaved()
		{
			using var host = new Host();
			var popup = Open(host);
			var bar = ((List<UIScrollBar>)Util.Get(popup, "volumeBar")).First(b => b.name == "1");
			bar.value = 0.5f;
			// The sound manager takes the bar's change at once, while the stored volume keeps its
			// default of 1 until the popup closes.
			Assert.Equal(0.3f, SoundManager.instance.BGMVolume, 3);
			Assert.Equal(1f, PlayerPrefs.GetFloat("ConfigMenu:Volume:1", 1f));
			popup.OnPressClose();
			host.Game.Wait(1f);
			Assert.Equal(0.5f, PlayerPrefs.GetFloat("ConfigMenu:Volume:1", 1f));
		}

		[Fact]
		public void TurningAllSoundOffGoesBackToTheTitle()
		{
			using var host = new Host();
			var popup = Open(host);
			var noticeLabel = (UILabel)Util.Get(popup, "noticeLabel");
			host.Game.Tap("Sound/4");
			Assert.True(noticeLabel.gameObject.activeSelf);
			Assert.False(SoundManager.enableSound);
			popup.OnPressClose();
			Assert.True(host.WaitFor(() => host.Game.CurrentScene == SceneId.Title, 3f));
			Assert.False(SoundManager.enableSound);
			// Sound 4 off disables all sound, and after the return to the title the setting is
			// both still off and stored as 0.
			Assert.Equal(0, PlayerPrefs.GetInt("ConfigMenu:Sound:4", 1));
		}
	}
}
