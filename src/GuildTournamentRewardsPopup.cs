/*
 * Shows the guild tournament rankings and their rewards in a scroll view and lets the player claim
 * the rewards. Init parses the entries, sorts them by their sort value and marks the popup ready;
 * until then Show does nothing. Show creates at most six rows itself and gives viewContent
 * OnInitializeItem and the full index range for the others. The receive button sends a request and
 * shows the server's message in a nested result popup.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class GuildTournamentRewardsPopup : MonoBehaviour {

    /// <summary>
    /// Nested result popup that only toggles its root object and sets its message label.
    /// </summary>
    [Serializable]
    class ReceievedPopup
    {
        [SerializeField]private GameObject popupBase;
        [SerializeField]private UILabel resultLabel;

        public void Show(string message)
        {
            popupBase.SetActive(true);
            resultLabel.text = message;
        }

        public void Hide()
        {
            popupBase.SetActive(false);
        }
    }

	[SerializeField]private UIScrollView view;
    [SerializeField]private UIScrollContent viewContent;
    [SerializeField]private UIScrollBar scrollBar;
    [SerializeField]private GameObject rewardPrefab;
    [SerializeField]private GameObject rewardButton;
    [SerializeField]private GameObject closeButton;
    [SerializeField]private ReceievedPopup recievedPopup;
    private BonusData.Loaders loaders;
    private bool initialized = false;

    public bool isInitialized { get { return initialized; } }
    private List<GuildTournamentRankerPrefab.Data> rewards = new List<GuildTournamentRankerPrefab.Data>();

    public void Init(BonusData.Loaders loaders, object data)
    {
        this.loaders = loaders;

        this.rewards = (data as object[]).Select(d => new GuildTournamentRankerPrefab.Data(loaders, d as IDictionary<string, object>)).ToList();
        // OrderBy is a stable sort, so entries with equal sort values keep their response order.
        this.rewards = this.rewards.OrderBy(r => r.sort).ToList();
        
        view.restrictWithinPanel = true;
        view.disableDragIfFits = true;

        initialized = true;
    }

    public void Show(bool history = false)
    {
        if (!initialized)
            return;

        recievedPopup.Hide();
        this.gameObject.SetActive(true);
        // History mode shows only the close button; otherwise only the receive button is shown.
        rewardButton.gameObject.SetActive(!history);
        closeButton.gameObject.SetActive(history);

        viewContent.ResetAll();
        viewContent.onInitializeItem = OnInitializeItem;
        viewContent.minIndex = 0;
        // With no entries, maxIndex becomes -1 and the loop below adds no rows.
        viewContent.maxIndex = this.rewards.Count - 1;

        // At most six rows are created here; for example, 10 entries give rows 0 to 5, and indexes
        // 6 to 9 are left to viewContent with the 0 to 9 range set above.
        int rewardsCount = Math.Min(this.rewards.Count, 6);
        for (int i = 0; i < rewardsCount; i++)
        {
            GameObject rewardItem = NGUITools.AddChild(this.view.gameObject, rewardPrefab);
            OnInitializeItem(rewardItem, 0, i);
        }
        viewContent.SortBasedOnScrollMovement();
        view.ResetPosition();
    }

    public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
    {
        GuildTournamentRankerPrefab rankerPrefab = obj.GetComponent<GuildTournamentRankerPrefab>();
        rankerPrefab.Init(loaders, rewards[realIdx]);
    }

    public void OnClickReceiveButton()
    {
        ProtocolService.DefaultService service = new ProtocolService.DefaultService();
        service.url = "guild/tournamentreward/";
        service.onRecieveResponse += (ProtocolService.ProtocolServiceBase response) =>
        {
            string message = string.Empty;
            Dictionary<string, object> param = service.responseObject.param;
            object obj;
            // A missing messages key still shows the result popup, with an empty message.
            if (param.TryGetValue("messages", out obj)) message = obj.ToString();

            this.recievedPopup.Show(message);
        };
        service.isLoading = false;
        ProtocolManager.Request(service);
    }

    public void OnClose()
    {
        this.recievedPopup.Hide();
        this.gameObject.SetActive(false);
    }
	
}
