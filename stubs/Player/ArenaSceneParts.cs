// The start (not the game): what the scene files of the companion (shinkou), tournament and ranking
// scenes hold that the scene builder cannot tell from the controllers' fields – panels whose field
// is typed as their base class, the entries of lists wired in the editor, values and names set
// there, and loaders that sit on the scene rather than under the panel that uses them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using static Player.SceneParts;

namespace Player
{
	public static class ArenaSceneParts
	{
		/// <summary>Adds the parts of scene <paramref name="name"/> under its root, before the controller
		/// wakes (its Awake readies the panels).</summary>
		public static void Add(string name, GameObject root)
		{
			switch (name)
			{
				case "Shinkou": Shinkou(root.GetComponent<global::Shinkou.Shinkou>()); break;
				case "Tournament": Tournament(root.GetComponent<global::Tournament.Tournament>()); break;
				case "Ranking": Ranking(root.GetComponent<global::Ranking.Ranking>()); break;
				case "RankingCommon": RankingCommon(root.GetComponent<global::Ranking.CommonRanking>()); break;
			}
		}

		/// <summary>The top panel is the companion top (ShinkouTop), with three hearts.</summary>
		static void Shinkou(global::Shinkou.Shinkou shinkou)
		{
			var top = Part<global::Shinkou.ShinkouTop>(shinkou, "TopPanel", t =>
			{
				Set(t, "hearts", Enumerable.Range(1, 3).Select(i => Part<global::Shinkou.ShinkouHeart>(t, "Heart" + i)).ToList());
				// The loader is on an object of the scene that stays active while the panel is hidden.
				Set(t, "loader", Part<AssetBundleLoader>(shinkou, "TopLoader"));
			});
			// The shown character's Spine is its navi's Spine.
			var chara = (global::Shinkou.SelectChara)Get(top, "selectChara");
			Share(chara, "chara", (UnityEngine.Object)Get(chara.naviChara, "chara"));
			Set(shinkou, "topPanel", top);
		}

		/// <summary>The entry and home panels, each with its content; each past ranking popup has its
		/// three winner panels.</summary>
		static void Tournament(global::Tournament.Tournament tournament)
		{
			// The panels' loaders are on objects of the scene that stay active while the panels are hidden.
			var entry = Part<global::Tournament.TournamentEntry>(tournament, "EntryPanel", p => { p.content = global::Tournament.TournamentPanel.CONTENT.ENTRY; Set(p, "loader", Part<AssetBundleLoader>(tournament, "EntryLoader")); });
			var home = Part<global::Tournament.TournamentHome>(tournament, "HomePanel", p => { p.content = global::Tournament.TournamentPanel.CONTENT.HOME; Set(p, "loader", Part<AssetBundleLoader>(tournament, "HomeLoader")); });
			Set(tournament, "panels", new List<global::Tournament.TournamentPanel> { entry, home });
			foreach (var ranking in new Component[] { entry, home }.SelectMany(p => p.GetComponentsInChildren<global::Tournament.PastRanking>(true)))
			{
				var winners = Enumerable.Range(1, 3).Select(i => new global::Tournament.PastRanking.WinnerInfo
				{
					panel = Part<Transform>(ranking, "Winner" + i).gameObject,
				}).ToList();
				foreach (var w in winners)
				{
					w.icon = Part<CharacterIconBase>(w.panel.transform, "icon");
					Set(w, "titlePrefab", Part<Commons.UserTitlePrefab>(w.panel.transform, "title"));
					w.name = Part<UILabel>(w.panel.transform, "name");
					w.point = Part<UILabel>(w.panel.transform, "point");
				}
				Set(ranking, "winners", winners);
			}
		}

		/// <summary>The ranking top's button that opens the colosseum maniac ranking.</summary>
		static void Ranking(global::Ranking.Ranking ranking)
		{
			Part<global::Ranking.RankingOpenButton>(ranking, "ManiacButton", b => Set(b, "show", global::Ranking.AddSceneParam.COLOSSEUM_MANIAC));
		}

		/// <summary>The tabs, each named by its index, and the pager arrows named left and right.</summary>
		static void RankingCommon(global::Ranking.CommonRanking common)
		{
			foreach (var popup in common.GetComponentsInChildren<global::Ranking.RankingPopup>(true))
			{
				var pager = Get(popup, "pagerInfo");
				((Component)Get(pager, "leftButton")).gameObject.name = "left";
				((Component)Get(pager, "rightButton")).gameObject.name = "right";
			}
			foreach (var detail in common.GetComponentsInChildren<global::Ranking.CommonRankingDetail>(true))
				foreach (var view in new[] { "colosseumView", "rookieView", "rookieHistoryView", "maniacView" })
				{
					var v = Get(detail, view);
					var root = (GameObject)Get(v, "root");
					Set(v, "toggles", Enumerable.Range(0, 5).Select(i => Part<UIToggle>(root.transform, i.ToString())).ToList());
				}
			var events = (global::Ranking.EventRankingTop)Get(common, "eventRankingTop");
			Set(events, "toggles", new[] { "0", "1" }.Select(n => Part<UIToggle>(events, n)).ToList());
			var inside = (global::Ranking.CommonRankingGuildInside)Get(common, "guildInsidePopup");
			var infoType = typeof(global::Ranking.CommonRankingGuildInside).GetNestedType("ToggleInfo", BindingFlags.NonPublic);
			var infos = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(infoType));
			foreach (var n in new[] { "0", "1", "2" })
			{
				var info = Activator.CreateInstance(infoType);
				var toggle = Part<UIToggle>(inside, n);
				Set(info, "toggle", toggle);
				Set(info, "back", Part<UISprite>(toggle, "back"));
				Set(info, "check", Part<UISprite>(toggle, "check"));
				infos.Add(info);
			}
			Set(inside, "toggles", infos);
		}
	}
}
