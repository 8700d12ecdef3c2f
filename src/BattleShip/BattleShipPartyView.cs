/*
 * Lets the player pick a party for a battle. Init queues the party assets on the shared loader
 * with the last used party preselected, and the first Show loads them into the selector. The
 * execute button passes the selected party's pid to the callback that sends the battle request.
 */
using UnityEngine;
using System;

namespace BattleShip
{
    class BattleShipPartyView : MonoBehaviour
    {
        [SerializeField]
        private BattleShipMainView mainView;

        [SerializeField]
        private Commons.PartySelector partySelector;

        AssetBundleLoader loader;
        TopData topData;
        Action<int> onExecuteBattleCallback;
        bool isLoadedPartyAsset;

        internal void Init(AssetBundleLoader loader, TopData topData, Action<int> onExecuteBattleCallback)
        {
            this.loader = loader;
            this.topData = topData;
            this.onExecuteBattleCallback = onExecuteBattleCallback;

            this.partySelector.activeOnly = true;
            this.partySelector.AddAssets(loader, this.topData.userData.partyData, this.topData.userData.lastPartyIndex);
        }

        internal void Show()
        {
            gameObject.SetActive(true);
            // The selector's assets are loaded only on the first Show; later returns from the main
            // view reuse them.
            if (!isLoadedPartyAsset)
            {
                this.partySelector.OnLoadAssets(this.loader, this.topData.userData.partyData);

                isLoadedPartyAsset = true;
            }
        }

        internal void Hide()
        {
            gameObject.SetActive(false);
        }

        public void OnTapReturnButton()
        {
            // Returning shows the main view again, which keeps the rows it built on its own first
            // Show.
            Hide();
            this.mainView.Show();
        }

        public void OnTapExecuteBattleButton()
        {
            if (onExecuteBattleCallback != null)
            {
                onExecuteBattleCallback(this.partySelector.GetCurrentPartyData().pid);
            }
        }
    }
}
