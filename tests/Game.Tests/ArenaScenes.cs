using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using Player;
using UnityEngine;

namespace Game.Tests
{
	/// <summary>
	/// What the scene files of the colosseum, ranking, tournament and shinkou screens hold and the
	/// scene builder can't make: panels whose field is typed as their base class, the entries of
	/// serialized lists, values and names set in the editor. Tests of these screens build their
	/// scenes through this.
	/// </summary>
	public static class ArenaScenes
	{
		/// <summary>Builds each scene as the Player does, then adds what its scene file holds.</summary>
		public static void Use(Host host)
		{
			Engine.SceneBuilder = name =>
			{
				GameHost.BuildScene(name);
				if (Enum.TryParse(name, out SceneId id) && Scenes().TryGetValue(id, out var root)) Complete(id, root.gameObject);
			};
		}

		static Dictionary<SceneId, SceneRoot> Scenes()
		{
			return (Dictionary<SceneId, SceneRoot>)typeof(SceneManager).GetField("_scenes", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(SceneManager.instance);
		}

		static void Complete(SceneId id, GameObject root)
		{
			switch (id)
			{
				case SceneId.Shinkou: Shinkou(root.GetComponent<Shinkou.Shinkou>()); break;
				case SceneId.Tournament: Tournament(root.GetComponent<Tournament.Tournament>()); break;
				case SceneId.Ranking: Ranking(root.GetComponent<Ranking.Ranking>()); break;
				case SceneId.RankingCommon: RankingCommon(root.GetComponent<Ranking.CommonRanking>()); break;
			}
		}

		// ---- the scenes ----

		/// <summary>The top panel is the companion top (ShinkouTop), with three hearts.</summary>
		static void Shinkou(Shinkou.Shinkou shinkou)
		{
			var top = Part<Shinkou.ShinkouTop>(shinkou, "TopPanel", t =>
			{
				Set(t, "hearts", Enumerable.Range(1, 3).Select(i => Part<Shinkou.ShinkouHeart>(t, "Heart" + i)).ToList());
				// The loader is on an object of the scene that stays active while the panel is hidden.
				Set(t, "loader", Part<AssetBundleLoader>(shinkou, "TopLoader"));
			});
			// The shown character's Spine is its navi's Spine.
			var chara = At<Shinkou.SelectChara>(top, "selectChara");
			Set(chara, "chara", At<SpineUtility>(chara.naviChara, "chara"));
			Set(shinkou, "topPanel", top);
			top.Init(shinkou);
		}

		/// <summary>The entry and home panels, each with its content; each past ranking popup has its
		/// three winner panels.</summary>
		static void Tournament(Tournament.Tournament tournament)
		{
			// The panels' loaders are on objects of the scene that stay active while the panels are hidden.
			var entry = Part<Tournament.TournamentEntry>(tournament, "EntryPanel", p => { p.content = global::Tournament.TournamentPanel.CONTENT.ENTRY; Set(p, "loader", Part<AssetBundleLoader>(tournament, "EntryLoader")); });
			var home = Part<Tournament.TournamentHome>(tournament, "HomePanel", p => { p.content = global::Tournament.TournamentPanel.CONTENT.HOME; Set(p, "loader", Part<AssetBundleLoader>(tournament, "HomeLoader")); });
			var panels = new List<Tournament.TournamentPanel> { entry, home };
			Set(tournament, "panels", panels);
			foreach (var p in panels) p.Init(tournament);
			foreach (var ranking in new[] { entry, (Component)home }.SelectMany(p => p.GetComponentsInChildren<Tournament.PastRanking>(true)))
			{
				var winners = Enumerable.Range(1, 3).Select(i => new Tournament.PastRanking.WinnerInfo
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
		static void Ranking(Ranking.Ranking ranking)
		{
			Part<Ranking.RankingOpenButton>(ranking, "ManiacButton", b => Set(b, "show", global::Ranking.AddSceneParam.COLOSSEUM_MANIAC));
		}

		/// <summary>The tabs, each named by its index, and the pager arrows named left and right.</summary>
		static void RankingCommon(Ranking.CommonRanking common)
		{
			foreach (var popup in common.GetComponentsInChildren<Ranking.RankingPopup>(true))
			{
				var pager = Get(popup, "pagerInfo");
				((Component)Get(pager, "leftButton")).gameObject.name = "left";
				((Component)Get(pager, "rightButton")).gameObject.name = "right";
			}
			foreach (var detail in common.GetComponentsInChildren<Ranking.CommonRankingDetail>(true))
				foreach (var view in new[] { "colosseumView", "rookieView", "rookieHistoryView", "maniacView" })
				{
					var v = Get(detail, view);
					var root = (GameObject)Get(v, "root");
					Set(v, "toggles", Enumerable.Range(0, 5).Select(i => Part<UIToggle>(root.transform, i.ToString())).ToList());
				}
			var events = (Ranking.EventRankingTop)Get(common, "eventRankingTop");
			Set(events, "toggles", new[] { "0", "1" }.Select(n => Part<UIToggle>(events, n)).ToList());
			var inside = (Ranking.CommonRankingGuildInside)Get(common, "guildInsidePopup");
			var infoType = typeof(Ranking.CommonRankingGuildInside).GetNestedType("ToggleInfo", BindingFlags.NonPublic);
			var infos = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(infoType));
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

		// ---- helpers ----

		/// <summary>A scene object under parent carrying T: the values given are set first, then its other
		/// serialized fields are filled as the scene builder fills them.</summary>
		public static T Part<T>(Component parent, string name, Action<T> set = null) where T : Component
		{
			var go = Engine.CreatePlaceholder(name, true);
			go.SetActive(false);
			go.transform.SetParent(parent.transform, false);
			var c = typeof(T) == typeof(Transform) ? (T)(Component)go.transform : go.AddComponent<T>();
			set?.Invoke(c);
			if (!(c is Transform)) Engine.Fill(c);
			go.SetActive(true);
			return c;
		}

		public static object Get(object obj, string field)
		{
			return Field(obj.GetType(), field).GetValue(obj);
		}

		public static void Set(object obj, string field, object value)
		{
			Field(obj.GetType(), field).SetValue(obj, value);
		}

		static FieldInfo Field(Type type, string name)
		{
			for (var t = type; t != null; t = t.BaseType)
			{
				var f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (f != null) return f;
			}
			throw new MissingFieldException(type.Name, name);
		}

		/// <summary>The stand-in's data file for url, as the server reads it (to change a copy for one test).</summary>
		public static Dictionary<string, object> Data(string url, Host host = null)
		{
			var text = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", url.TrimEnd('/') + ".json"));
			if (host != null) text = text.Replace("{server}", host.Server.Url);
			return (Dictionary<string, object>)GameServer.Server.FromJson(JsonDocument.Parse(text).RootElement);
		}

		/// <summary>The first active component of type T.</summary>
		public static T Find<T>() where T : Component
		{
			return UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault();
		}

		/// <summary>The object reached from obj through the serialized fields named.</summary>
		public static T At<T>(object obj, params string[] fields)
		{
			foreach (var f in fields) obj = Get(obj, f);
			return (T)obj;
		}

		/// <summary>The text of the label at path (an active object).</summary>
		public static string Text(string path)
		{
			return GameHost.Find(path).GetComponent<UILabel>().text;
		}
	}
}
