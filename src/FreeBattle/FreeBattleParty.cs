/*
 * Lets the player pick two of their own parties and fight them against each other. IsReady queues
 * the icon of every character with a non-zero master id across all parties, starts the load and
 * returns false. OnActive fills both selectors from the same list with group ids 55 and 56,
 * OnPressBattle posts both party ids, and OnReceiveProtocol runs the returned battle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


namespace FreeBattle
{
	public class FreeBattleParty : BattlePanel
	{
		[SerializeField]
		AssetBundleLoader loader;		// アセットバンドル
		[SerializeField]
		PartySelector firstSelecter;
		[SerializeField]
		PartySelector secondSelecter;

		CharacterIconAsset iconAsset = null;

		private static int FIRSTGRPID = 55;
		private static int SECONDGRPID = 56;

		public override bool IsReady()
		{
			if (iconAsset == null)
			{
				iconAsset = new CharacterIconAsset(loader);
			}

			loader.Clear();
			// battleData.party_list must be non-null here; it is set only when the top response
			// had a "party_list".
			foreach (BattlePartyData party in battleData.party_list)
			{
				foreach (CharaData chara in party.charas)
				{
					if (chara.mid != 0)
					{
						iconAsset.AddLoadMasterId(chara.mid);
					}
				}
			}
			loader.Load(true);

			return false;
		}

		public override void OnActive()
		{
			firstSelecter.Init(battleData.party_list, iconAsset, FIRSTGRPID);
			secondSelecter.Init(battleData.party_list, iconAsset, SECONDGRPID);
		}

		public void OnPressBattle()
		{
			long pid1 = firstSelecter.GetPartyID();
			long pid2 = secondSelecter.GetPartyID();
			// If either id is 0, the press does nothing.
			if (pid1 != 0 && pid2 != 0)
			{
				ProtocolService.DefaultService req = new ProtocolService.DefaultService();
				req.url = "freebattle/party/battle/";
				req.onRecieveResponse += OnReceiveProtocol;
				req.request.param.Add("pid1", pid1.ToString());
				req.request.param.Add("pid2", pid2.ToString());
				req.isLoading = false;
				ProtocolManager.Request(req);

				MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0);
			}

			return;
		}
		public void OnReceiveProtocol(ProtocolService.ProtocolServiceBase service)
		{
			MonoSingleton<SceneManager>.instance.HideLoading();

			object obj;
			// A reply without a "battle" entry only hides the loading indicator.
			if (service.responseObject.param.TryGetValue("battle", out obj) && obj != null)
			{
				ExecuteBattle(new BattleData.BattleDirection(obj as IDictionary<string, object>));
			}
		}

        public override void OnBattleFinished()
        {
            MonoSingleton<SceneManager>.instance.ShowHeader(false);
            MonoSingleton<SceneManager>.instance.ShowFooter(false);
        }
    }
}
