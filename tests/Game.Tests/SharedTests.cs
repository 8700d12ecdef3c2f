/*
 * Checks the master data and asset bundle helpers after a normal login. It covers lookups by id
 * and a missing id, the bundle loader's single onLoad for a batch of bundles, and the level and NG
 * word rules that read the master tables.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The game's shared classes: master data, asset bundles and the rules on them.</summary>
	public class SharedTests
	{
		[Fact]
		public void MasterDataIsLoadedAtLogin()
		{
			using var host = Util.LogIn();
			var data = DataManager.instance;
			Assert.True(data.isInitialized);
			Assert.Equal("Aria", data.GetCharacter(1001).name);
			Assert.Equal(MasterData.Character.TYPE.SKILL, data.GetCharacter(9001).type);
			Assert.Equal("Gale", data.GetSkill(2003).name);
			Assert.Equal("Gold Key", data.getItemData(102).name);
			Assert.Equal(2, data.GetGroupSkillList(2).Count + data.GetGroupSkillList(3).Count);
			// A missing id returns null and sets the data manager's caught-exception flag that the
			// next line checks.
			Assert.Null(data.GetCharacter(4242));
			Assert.True(data.isCatchedDataException);
		}

		[Fact]
		public void LoaderLoadsTwoBundlesAndFiresOnLoadOnce()
		{
			using var host = Util.LogIn();
			var loader = new GameObject("loader").AddComponent<AssetBundleLoader>();
			int loaded = 0;
			EventDelegate.Set(loader.onLoad, () => loaded++);
			loader.Add("data/master/items");
			loader.Add("data/master/titles");
			// onLoad fires once, after both bundles are loaded, not once per bundle.
			loader.Load();
			host.Game.Wait(0.5f);
			Assert.Equal(1, loaded);
			Assert.Contains("\"Gold Key\"", ((TextAsset)loader.LoadObject("data/master/items", "data.json")).text);
			// CheckLoadedAndAdd returns true for a bundle already loaded and false for one that is
			// not.
			Assert.True(loader.CheckLoadedAndAdd("data/master/titles"));
			Assert.False(loader.CheckLoadedAndAdd("data/master/skills"));
		}

		[Fact]
		public void LevelsAndNgWordsFollowTheMasterData()
		{
			using var host = Util.LogIn();
			var data = DataManager.instance;
			// charalevel holds thresholds 0, 100, 250, 450, 700.
			Assert.Equal(2, data.GetNearestCharaLevel(180).level);
			Assert.Equal(60, data.GetNextExp(1, 40));
			Assert.Equal(0, data.GetNextExp(5, 800));
			Assert.True(data.FindNGWord("no cheats here"));
			Assert.False(data.FindNGWord("Cheat"));
		}
	}
}
