using UnityEngine;
using System.Collections.Generic;

namespace FreeBattle
{
	/// <summary>
	/// Holder of the free battle panels: keeps the top data and the current room for them, sends
	/// the top request, switches panels and plays their battles.
	/// </summary>
	public class FreeBattle : MonoBehaviour
	{
		/// <summary>
		/// The closed tournament banner, downloaded once by the home panel and reused.
		/// </summary>
		[HideInInspector]
		public Texture2D closedTexture;

		[SerializeField] private FreeBattlePlay battlePlay;
		[SerializeField] private List<BattlePanel> panels = new List<BattlePanel>();

		public FreeBattleData battleData;
		public BattleRoomData roomData;

		private void Awake()
		{
			foreach (BattlePanel p in panels)
			{
				p.Init(this);
			}
		}

		/// <summary>
		/// The home panel opens first; its "reload" requests the top.
		/// </summary>
		public void OnStartScene(object param)
		{
			SetContent(null, BattlePanel.CONTENT.HOME, "reload");
		}

		public void RequestFreeBattle(ProtocolService.ProtocolServiceBase.OnRecieveResponse callback)
		{
			ProtocolService.DefaultService service = new ProtocolService.DefaultService();
			service.url = "freebattle/";
			service.onRecieveResponse += callback;
			service.isLoading = false;
			ProtocolManager.Request(service);
		}

		public void SetContent(BattlePanel curr, BattlePanel.CONTENT next, object param)
		{
			foreach (BattlePanel p in panels)
			{
				if (p.content == next)
				{
					p.Show(curr, param);
					return;
				}
			}
		}

		public void PlayBattle(BattleData.BattleDirection direct, FreeBattlePlay.Callbak callback)
		{
			battlePlay.Play(direct, callback);
		}
	}
}
