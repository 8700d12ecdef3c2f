using System.Collections.Generic;
using UnityEngine;

namespace Ranking
{
	/// <summary>
	/// The RankingCommon scene: opens the ranking popup its parameter names, and closes the scene
	/// when that popup closes, telling the other scenes how it closed.
	/// </summary>
	public class CommonRanking : MonoBehaviour
	{
		/// <summary>
		/// Which ranking to open: the scene parameter, a ranking type (0 for none) and sub-type,
		/// and the months known for past rankings.
		/// </summary>
		public class Param
		{
			public AddSceneParam category;
			public int type;
			public string sub_type;
			public List<DayInfoData> term_list;

			public Param(AddSceneParam category) : this(category, 0, null, null)
			{
			}

			public Param(AddSceneParam category, int type, string sub_type) : this(category, type, sub_type, null)
			{
			}

			public Param(AddSceneParam category, int type, string sub_type, List<DayInfoData> term_list)
			{
				this.category = category;
				this.type = type;
				this.sub_type = sub_type;
				this.term_list = term_list;
			}
		}

		[SerializeField] CommonRankingTop topPopup;
		[SerializeField] CommonRankingDetail detailPopup;
		[SerializeField] CommonRankingGuildInside guildInsidePopup;
		[SerializeField] EventRankingTop eventRankingTop;
		[SerializeField] FavoriteRankingTop favoritePopup;

		/// <summary>
		/// The member ranking of a guild event; the event id goes in sub_type.
		/// </summary>
		public static Param CreateGuildInsideRankingParam(string evid)
		{
			return new Param(AddSceneParam.GUILD_INSIDE, 0, evid, null);
		}

		public void OnStartScene(object param)
		{
			Param p = param as Param;
			switch (p.category)
			{
			case AddSceneParam.EVENT_PERSONAL:
			case AddSceneParam.EVENT_GUILD:
				eventRankingTop.Show(p);
				break;
			case AddSceneParam.GUILD_INSIDE:
				guildInsidePopup.Show(p.sub_type, p.term_list, OnClose);
				break;
			case AddSceneParam.FAVORITE:
				favoritePopup.Show(p, OnClose);
				break;
			case AddSceneParam.COLOSSEUM_MANIAC:
				topPopup.Show(p, OnClose);
				break;
			default:
				detailPopup.Show(p, OnClose);
				break;
			}
		}

		/// <summary>
		/// Scenes that implement IRankingScene receive the close value ("close" closes them too).
		/// </summary>
		public void OnClose(object obj)
		{
			MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.RankingCommon);
			MonoSingleton<SceneManager>.instance.SendMessageAll("OnRemoveRankingScene", obj);
		}
	}
}
