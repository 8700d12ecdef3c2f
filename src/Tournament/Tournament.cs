using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Tournament
{
	/// <summary>
	/// The Tournament scene: fetches the tournament data, shows the panel that fits it (entry or
	/// home) and switches panels, plays battles and opens the party edit for its panels.
	/// </summary>
	public class Tournament : MonoBehaviour
	{
		public delegate void Callback();

		/// <summary>
		/// The closed tournament shown (its id, given as the scene parameter), 0 for the regular
		/// one. Every tournament request sends it as "tid".
		/// </summary>
		public static int tournamentID;

		[SerializeField]
		private List<TournamentPanel> panels = new List<TournamentPanel>();

		[SerializeField]
		private TournamentBattlePlay battlePlay;

		private TournamentData tdata;

		private void Awake()
		{
			foreach (TournamentPanel panel in panels)
			{
				panel.Init(this);
			}
		}

		public void OnStartScene(object param)
		{
			int id;
			tournamentID = (param != null && int.TryParse(param.ToString(), out id)) ? id : 0;
			GetTournamentData(null, null);
		}

		/// <summary>
		/// Requests the tournament data again; the panel fitting it is shown (from the given one)
		/// and callback runs after.
		/// </summary>
		public void GetTournamentData(TournamentPanel from, Callback callback)
		{
			ProtocolService.DefaultService service = new ProtocolService.DefaultService();
			service.url = "tournament/top/";
			service.onRecieveResponse += delegate(ProtocolService.ProtocolServiceBase response)
			{
				MonoSingleton<SceneManager>.instance.HideLoading();
				UpdateData(new TournamentData(response.responseObject.param));
				SetContent(from, (tdata.view_type == (int)APIManager.VIEWTYPE.ENTRY) ? TournamentPanel.CONTENT.ENTRY : TournamentPanel.CONTENT.HOME, null);
				if (callback != null)
				{
					callback();
				}
			};
			service.request.param.Add("tid", tournamentID);
			service.isLoading = false;
			ProtocolManager.Request(service);
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
		}

		public void UpdateData(TournamentData data)
		{
			tdata = data;
		}

		/// <summary>
		/// Seconds until the next battle starts (starttime, unix time); 0 or less once it has.
		/// </summary>
		public long GetRemainTime()
		{
			if (tdata == null)
			{
				return 0;
			}
			return tdata.starttime - UnixTime.ToUnixTime(DateTime.Now);
		}

		/// <summary>
		/// Shows the panel for the content; the panel hides the one it comes from.
		/// </summary>
		public void SetContent(TournamentPanel from, TournamentPanel.CONTENT content, object param)
		{
			foreach (TournamentPanel panel in panels)
			{
				if (panel.content == content)
				{
					panel.Show(from, null, tdata, param);
					return;
				}
			}
		}

		public void PlayBattle(BattleData.BattleDirection battle, TournamentBattlePlay.Callback callback)
		{
			battlePlay.Play(battle, callback);
		}

		/// <summary>
		/// Opens the party edit over the tournament; onFinished runs once it has closed (the entry
		/// sends itself again then).
		/// </summary>
		public void TournamentPartyEdit(Callback onFinished = null, AreaData area = null)
		{
			StartCoroutine(CoPartyEdit(onFinished));
		}

		private IEnumerator CoPartyEdit(Callback onFinished)
		{
			yield return MonoSingleton<SceneManager>.instance.AddScene(SceneId.PartyEdit, null);
			while (MonoSingleton<SceneManager>.instance.sceneIds.Contains(SceneId.PartyEdit))
			{
				yield return null;
			}
			if (onFinished != null)
			{
				onFinished();
			}
		}
	}
}
