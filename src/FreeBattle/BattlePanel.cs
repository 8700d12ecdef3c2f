using UnityEngine;

namespace FreeBattle
{
	/// <summary>
	/// Base of the free battle panels. Show stores the caller and the param and asks IsReady; a
	/// panel that loads first returns false and calls OnShowReady when it is done, which hides the
	/// previous panel, activates this one and runs OnActive. The screen's data lives on the parent
	/// and is shared by all panels.
	/// </summary>
	public class BattlePanel : MonoBehaviour
	{
		public enum CONTENT
		{
			HOME,
			ROOM,
			FIND,
			PARTY,
			GUILD,
			BATTALION,
			ADMIN,
			CHOICEHISTORY,
			SUBSCRIBE,
			CLOSED,
		}

		[SerializeField]
		public CONTENT content;

		protected FreeBattle parent;
		protected object fparam;
		protected BattlePanel from;

		public virtual bool IsReady()
		{
			return true;
		}

		public virtual void OnActive()
		{
		}

		public virtual void OnLoadAsset()
		{
			OnShowReady();
		}

		public virtual void OnBattleFinished()
		{
		}

		public void Init(FreeBattle panel)
		{
			gameObject.SetActive(false);
			parent = panel;
		}

		public void Show(BattlePanel from, object param)
		{
			fparam = param;
			this.from = from;
			if (IsReady())
			{
				OnShowReady();
			}
		}

		public void OnShowReady()
		{
			if (from != null && from != this)
			{
				from.gameObject.SetActive(false);
			}
			gameObject.SetActive(true);
			OnActive();
		}

		public FreeBattleData battleData
		{
			get { return parent.battleData; }
			set { parent.battleData = value; }
		}

		public BattleRoomData roomData
		{
			get { return parent.roomData; }
			set { parent.roomData = value; }
		}

		public void SetContent(CONTENT cont, object param = null)
		{
			parent.SetContent(this, cont, param);
		}

		/// <summary>
		/// Plays the battle on the parent's battle view; OnBattleFinished runs when it ends.
		/// </summary>
		protected void ExecuteBattle(BattleData.BattleDirection direct)
		{
			parent.PlayBattle(direct, OnBattleFinished);
		}
	}
}
