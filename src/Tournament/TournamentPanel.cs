/*
 * Provides the base for tournament screens: the parent Tournament switches between them, and each
 * opens through a fixed sequence. Show stores the data and asks IsReady; a subclass that loads
 * assets returns false and later calls OnShowReady itself. OnShowReady hides the previous panel,
 * waits for its close callback, and then activates this panel, calls OnActive and fires the open
 * callback. The class also sends battle execute and replay requests, plays the returned battle
 * through the parent, and ends in OnBattleFinished.
 */
using UnityEngine;

namespace Tournament
{
	public class TournamentPanel : MonoBehaviour
	{
		public enum CONTENT
		{
			ENTRY,
			HOME,
			SELECT,
			BATTLE,
			HISTORY,
		}

		public delegate void Callbak(TournamentPanel panel);

		[SerializeField] protected UIAnimation	anim;
		[SerializeField] protected Error			errorPopup;

		public		CONTENT		content;

		protected	Tournament		parent;
		protected	TournamentData		tdata;
		protected	object			tparam;

		protected	Callbak			onOpen;
		protected	Callbak			onClose;

		/// <summary>
		/// The panel shown before this one; it is hidden when this panel becomes ready.
		/// </summary>
		protected	TournamentPanel		from;

		protected BattleExecData		execData;
		protected BattleReplayData	replayData;

		protected long GetRemainTime()
		{
			return parent.GetRemainTime();
		}

		public virtual bool IsReady()
		{
			return true;
		}

		public virtual void OnActive()
		{
		}

		public virtual void OnTournamentData()
		{
		}

		public virtual void OnBattleFinished()
		{
		}

		public void Init(Tournament panel)
		{
			gameObject.SetActive(false);
			
			parent				= panel;
		}

		/// <summary>
		/// The data and callback are stored before IsReady runs, because subclasses read tdata
		/// while preparing.
		/// </summary>
		public void Show(TournamentPanel from, Callbak callback, TournamentData data, object param)
		{
			tdata		= data;
			tparam		= param;

			this.from	= from;
			onOpen		= callback;

			if(IsReady())
				OnShowReady();
		}

		public void UpdateData(TournamentData data)
		{
			parent.UpdateData(data);
		}

		public void GetTournamentData()
		{
			parent.GetTournamentData(this, OnTournamentData);
		}

		public void SetContent(CONTENT cont, object param = null)
		{
			parent.SetContent(this, cont, param);
		}

		/// <summary>
		/// When there is no other previous panel, the previous-panel hide step is skipped and the
		/// panel activates directly.
		/// </summary>
		public void OnShowReady()
		{
			if(from != null && from != this)
				from.Hide(OnHide);
			else
				OnHide();
		}

		/// <summary>
		/// Called with the panel that just closed; it is deactivated before this one is shown. If
		/// this panel was inactive, it is shown with the animation set forward; if it was already
		/// active, it only refreshes and fires the open callback.
		/// </summary>
		private void OnHide(TournamentPanel from = null)
		{
			if(from != null && from != this)
				from.gameObject.SetActive(false);

			if(!gameObject.activeSelf)
			{
				gameObject.SetActive(true);
				anim.forward			= true;
				OnActive();
				OnFinished();
			}
			else
			{
				OnActive();
				if(onOpen != null)
					onOpen(this);
			}
		}

		/// <summary>
		/// Does nothing when the panel is already inactive, so in that case the callback is not
		/// invoked.
		/// </summary>
		private void Hide(Callbak callback)
		{
			if(gameObject.activeSelf)
			{
				onClose = callback;
				anim.forward = false;
				OnFinished();
			}
		}

		/// <summary>
		/// The animation direction chooses the callback: forward fires onOpen, backward fires
		/// onClose.
		/// </summary>
		private void OnFinished()
		{
			if(anim.forward)
			{
				if(onOpen != null)
					onOpen(this);
			}
			else
			{
				if(onClose != null)
					onClose(this);
			}
		}

		protected void ReplayBattle(long rid)
		{
			ProtocolService.DefaultService service = new ProtocolService.DefaultService();
			service.url					= "tournament/battle/replay/";
			service.onRecieveResponse		+= OnReceiveReplayProtocol;
			service.request.param.Add("no",	rid.ToString());
			service.request.param.Add("tid",	Tournament.tournamentID);
			service.isLoading				= false;
			ProtocolManager.Request(service);
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
		}
		
		public void OnReceiveReplayProtocol(ProtocolService.ProtocolServiceBase service)
		{
			MonoSingleton<SceneManager>.instance.HideLoading();
			
			replayData				= new BattleReplayData(service.responseObject.param);
			
			if(replayData.battle != null)
				parent.PlayBattle(replayData.battle, OnBattleFinished);			// アニメ再生
			else
				OnBattleFinished();
		}

		/// <summary>
		/// Sends the current day, the chosen id and the tournament id; the reply arrives in
		/// OnReceiveBattleProtocol.
		/// </summary>
		protected void ExecuteBattle(long pid)
		{
			ProtocolService.DefaultService service = new ProtocolService.DefaultService();
			service.url					= "tournament/battle/execute/";
			service.onRecieveResponse		+= OnReceiveBattleProtocol;
			service.request.param.Add("day",	tdata.day.ToString());
			service.request.param.Add("pid",	pid.ToString());
			service.request.param.Add("tid",	Tournament.tournamentID);
			service.isLoading				= false;
			ProtocolManager.Request(service);
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
		}
		
		public void OnReceiveBattleProtocol(ProtocolService.ProtocolServiceBase service)
		{
			MonoSingleton<SceneManager>.instance.HideLoading();
			
			execData				= new BattleExecData(service.responseObject.param);

			// A nonzero status takes priority over any battle data. With status 0, a returned
			// battle is played, and with no battle the finish handler runs at once.
			if(execData.status != 0)
			{
				// 挑戦期間終了
				ReloadTournament();
			}
			else if(execData.battle != null)
			{
				parent.PlayBattle(execData.battle, OnBattleFinished);			// アニメ再生
			}
			else
			{
				OnBattleFinished();
			}
		}

		/// <summary>
		/// The reload happens only after the player dismisses the error popup, and it asks the
		/// parent to fetch fresh tournament data.
		/// </summary>
		public void ReloadTournament()
		{
			errorPopup.Show(Localization.Get("TNMT_CHANGED_DATE"), tdata, ReloadTournamentCallback);		// エラーポップアップを表示し、OKを押したらリロードする。
		}

		private void ReloadTournamentCallback(object param)
		{
			GetTournamentData();		// コールバックでリロード
		}
	}
}
