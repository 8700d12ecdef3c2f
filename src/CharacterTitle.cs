/*
 * Lets the player view and change a front and back title, keeping the applied pair and a pending
 * pair as separate title ids. ResetTitleData asks the server for the player's titles.
 * OnReceiveProfile then parses the equipped ids and owned counts, rebuilds one UserTitle per
 * master title, refreshes the labels through UpdateTitle, opens the main panel on the first
 * response and notifies any open popups. The selection popup changes only the pending pair, and a
 * confirmed submit copies it into the applied pair. Closing the panel removes the scene and tells
 * every scene whether the applied pair changed.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterTitle : MonoBehaviour
{
	/// <summary>
	/// Bundles the labels for one displayed title; rank is kept in _rank even when rankLabel is
	/// unset.
	/// </summary>
	[System.Serializable]
	public class TitleInfo
	{
		public UILabel titleLabel;
		public UILabel rankLabel;

		private int _rank;
		public string title { get { return titleLabel.text; } set { titleLabel.text = value; } }
		/// <summary>
		/// With prefix on, the rank goes through the CHR_RANK_FORMAT localized format and any value
		/// of 0 or below is shown as 1. With prefix off, the raw number is shown, including 0 or
		/// negatives.
		/// </summary>
		public int rank { get { return _rank; } set { _rank = value; if( rankLabel != null ) { rankLabel.text = prefix ? Localization.Format("CHR_RANK_FORMAT", (value > 0) ? value.ToString() : "1") : value.ToString(); } } }
		public Color color { get { return titleLabel.color; } set { titleLabel.color = value; } }
		public UILabel.Effect effect { get { return titleLabel.effectStyle; } set { titleLabel.effectStyle = value; } }
		public bool prefix = true;
	}

	/// <summary>
	/// Pairs a master title with how many the player holds; count is 0 for titles the server did
	/// not list.
	/// </summary>
	public class UserTitle
	{
		public MasterData.Title title;
		public int count;

		public UserTitle(MasterData.Title _title, int _count)
		{
			title = _title;
			count = _count;
		}

		public string GetTypeString()
		{
			// Any type other than FRONT or BACK is labelled "All".
			switch ((TitleData.TYPE)title.type)
			{
				case TitleData.TYPE.FRONT: return "1st";
				case TitleData.TYPE.BACK: return "2nd";
				default: return "All";
			}
		}

		/// <summary>
		/// Yields an empty string unless cnd1 and ref1 are both positive and ref1 is a key in the
		/// title master; otherwise it formats cnd1 with the referenced title's no and name.
		/// GetCnd2String does the same with cnd2 and ref2.
		/// </summary>
		public string GetCnd1String()
		{
			if (title.cnd1 > 0 && title.ref1 > 0)
			{
				Dictionary<long, MasterData.Title> titleMaster = TitleData.GetTitleMaster();
				MasterData.Title master;
				if (titleMaster.TryGetValue(title.ref1, out master))
				{
					return Localization.Format("CHR_TITLE_GET_FORMAT", title.cnd1, master.no, master.name);
				}
			}
			return string.Empty;
		}

		public string GetCnd2String()
		{
			if (title.cnd2 > 0 && title.ref2 > 0)
			{
				Dictionary<long, MasterData.Title> titleMaster = TitleData.GetTitleMaster();
				MasterData.Title master;
				if (titleMaster.TryGetValue(title.ref2, out master))
				{
					return Localization.Format("CHR_TITLE_GET_FORMAT", title.cnd2, master.no, master.name);
				}
			}
			return string.Empty;
		}
	}

    [SerializeField]
    private PopupTitleMain mainPanel;
    [SerializeField]
    private UILabel pTitle;
    [SerializeField]
    private UILabel pClass;
    [SerializeField]
    private UISprite frontMask;
    [SerializeField]
    private UISprite backMask;
    [SerializeField]
    private Commons.LongTap frontButton;
    [SerializeField]
    private Commons.LongTap backButton;
	[SerializeField]
	private PopupTitleList titleList;
	[SerializeField]
	private PopupTitleSelect titleSelect;
	[SerializeField]
	private PopupTitleShop titleShop;
	[SerializeField]
	private PopupTitleConfirm titleConfirm;
    [SerializeField]
    private TitleInfo currentTitle;
    [SerializeField]
    private TitleInfo nextTitle;
    [SerializeField]
    private TitleInfo frontTitle;
    [SerializeField]
    private TitleInfo backtTitle;

	/// <summary>
	/// Popups refreshed through OnTitleDataUpdate after each server response, skipping entries that
	/// are null or inactive.
	/// </summary>
	[SerializeField]
	private List<TitlePopup> popups = new List<TitlePopup>();

    /// <summary>
    /// Set on a confirmed submit when the applied pair changed, and reported by OnHideFinish.
    /// </summary>
    private bool update = false;

    private List<UserTitle> userTitles = new List<UserTitle>();

    /// <summary>
    /// Applied front and back ids. -1 means no response has arrived yet, so the first
    /// OnReceiveProfile seeds them from the server.
    /// </summary>
    private int prevFrontTid = -1;
    private int prevBackTid = -1;
    /// <summary>
    /// Pending ids edited by the selection popup; 0 means the slot is empty.
    /// </summary>
    private int nextFrontTid = -1;
    private int nextBackTid = -1;
    private static readonly Color32 disableColor = new Color32(124, 90, 53, 255);

    /// <summary>
    /// The response goes to OnReceiveProfile, which hides the loading indicator shown here.
    /// </summary>
    public void ResetTitleData()
    {
        ProtocolService.DefaultService service = new ProtocolService.DefaultService();
        service.url = "home/title/";
        service.onRecieveResponse += OnReceiveProfile;

        service.isLoading = false;
        ProtocolManager.Request(service);
        MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
    }

	/// <summary>
	/// Sorts the shared userTitles list in place and returns that same list, not a copy, so callers
	/// see later sorts and rebuilds. Descending order comes from swapping the lambda parameter
	/// names.
	/// </summary>
	public List<UserTitle> GetUserTitle(TitleData.SORT sort, TitleData.SORTDIR dir)
	{
		switch (sort)
		{
			case TitleData.SORT.NO:
				if (dir == TitleData.SORTDIR.DSC)
				{
					userTitles.Sort((UserTitle b, UserTitle a) => a.title.no - b.title.no);
				}
				else
				{
					userTitles.Sort((UserTitle a, UserTitle b) => a.title.no - b.title.no);
				}
				break;
			case TitleData.SORT.NAME:
				if (dir == TitleData.SORTDIR.DSC)
				{
					// Different words compare with string.Compare; equal words fall back to no.
					userTitles.Sort((UserTitle b, UserTitle a) => (a.title.word != b.title.word) ?
						string.Compare(a.title.word, b.title.word) : a.title.no - b.title.no);
				}
				else
				{
					userTitles.Sort((UserTitle a, UserTitle b) => (a.title.word != b.title.word) ?
						string.Compare(a.title.word, b.title.word) : a.title.no - b.title.no);
				}
				break;
			// In the branch without DSC, b.rank - a.rank puts higher ranks first, with ties by
			// ascending no. The DSC branch reverses both, putting lower ranks first with ties by
			// descending no. COUNT follows the same pattern with count.
			case TitleData.SORT.RANK:
				if (dir == TitleData.SORTDIR.DSC)
				{
					userTitles.Sort((UserTitle b, UserTitle a) => (b.title.rank != a.title.rank) ?
						b.title.rank - a.title.rank : a.title.no - b.title.no);
				}
				else
				{
					userTitles.Sort((UserTitle a, UserTitle b) => (b.title.rank != a.title.rank) ?
						b.title.rank - a.title.rank : a.title.no - b.title.no);
				}
				break;
			case TitleData.SORT.COUNT:
				if (dir == TitleData.SORTDIR.DSC)
				{
					userTitles.Sort((UserTitle b, UserTitle a) => (b.count != a.count) ?
						b.count - a.count : a.title.no - b.title.no);
				}
				else
				{
					userTitles.Sort((UserTitle a, UserTitle b) => (b.count != a.count) ?
						b.count - a.count : a.title.no - b.title.no);
				}
				break;
		}
		return userTitles;
	}

    void Awake()
    {
		// Keeps the panel hidden until the first title response arrives and OnReceiveProfile shows
		// it.
		mainPanel.gameObject.SetActive(false);
    }

    public void OnStartScene(object param)
    {
        // Clears the change flag so a new visit reports only its own submits.
        update = false;
        ResetTitleData();
    }

    public void OnReceiveProfile(ProtocolService.ProtocolServiceBase service)
    {
		MonoSingleton<SceneManager>.instance.HideLoading();

		object obj;
		int title1Tid = 0;
		int title2Tid = 0;
		if (service.responseObject.param.TryGetValue("title1", out obj))
		{
			title1Tid = int.Parse(obj.ToString());
		}
		if (service.responseObject.param.TryGetValue("title2", out obj))
		{
			title2Tid = int.Parse(obj.ToString());
		}

		// Only the first response seeds the applied and pending pairs; later refreshes keep the
		// player's unsubmitted selection.
		if (prevFrontTid < 0)
		{
			prevFrontTid = title1Tid;
			prevBackTid = title2Tid;
		}
		if (nextFrontTid < 0)
		{
			nextFrontTid = title1Tid;
			nextBackTid = title2Tid;
		}

		// Owned counts keyed by tid. Entries with a zero tid or a zero count are dropped, and a
		// repeated tid keeps its last count.
		Dictionary<int, int> titles = new Dictionary<int, int>();
		if (service.responseObject.param.TryGetValue("titles", out obj))
		{
			// The array is taken from obj once before the loop starts, so reusing obj for the item
			// lookups below does not disturb the iteration.
			foreach (object o in obj as object[])
			{
				Dictionary<string, object> item = o as Dictionary<string, object>;
				int tid = 0;
				int num = 0;
				if (item.TryGetValue("tid", out obj))
				{
					tid = int.Parse(obj.ToString());
				}
				if (item.TryGetValue("num", out obj))
				{
					num = int.Parse(obj.ToString());
				}
				if (tid != 0 && num != 0)
				{
					titles[tid] = num;
				}
			}
		}

		// Every master title gets an entry, owned or not, so list popups see the full catalogue
		// with counts.
		userTitles.Clear();
		Dictionary<long, MasterData.Title> titleMaster = TitleData.GetTitleMaster();
		foreach (MasterData.Title master in titleMaster.Values)
		{
			int userNum;
			if (titles.TryGetValue(master.tid, out userNum))
			{
				userTitles.Add(new UserTitle(master, userNum));
			}
			else
			{
				userTitles.Add(new UserTitle(master, 0));
			}
		}

        UpdateTitle();

		// Later responses arrive while the panel is already open and only refresh it.
		if (!mainPanel.gameObject.activeSelf)
		{
			mainPanel.Show(this, OnHideFinish);
		}

		// update popups.
		foreach (TitlePopup popup in popups)
		{
			if (popup != null && popup.gameObject.activeSelf)
			{
				popup.OnTitleDataUpdate();
			}
		}
    }

    void UpdateTitle()
    {
        // The current label shows the applied pair; the rest of the method shows the pending pair.
        TitleData data = TitleData.GetTitle(prevFrontTid, prevBackTid);
        currentTitle.rank = data.rank;
        currentTitle.title = data.name;

        data = TitleData.GetTitle(nextFrontTid, nextBackTid);
        // If the pending front title is FIX, the back slot is locked and cleared; otherwise, if
        // the back title is FIX, the front slot is locked and cleared. Front is checked first, so
        // when both are FIX the back is cleared. The data is looked up again after clearing so the
        // labels match the new pair.
        bool front = (data.front != null && data.front.type == (int)TitleData.TYPE.FIX);
        bool back = (data.back != null && data.back.type == (int)TitleData.TYPE.FIX);

		// Masks and buttons are reset on each call, so a lock from an earlier FIX choice is lifted
		// once that choice is replaced.
		frontMask.gameObject.SetActive(false);
		backMask.gameObject.SetActive(false);
		frontButton.isEnabled = true;
		backButton.isEnabled = true;
		if (front)
		{
			backMask.gameObject.SetActive(true);
			backButton.isEnabled = false;
			nextBackTid = 0;
			data = TitleData.GetTitle(nextFrontTid, nextBackTid);
		}
		else if (back)
		{
			frontMask.gameObject.SetActive(true);
			frontButton.isEnabled = false;
			nextFrontTid = 0;
			data = TitleData.GetTitle(nextFrontTid, nextBackTid);
		}

        if (data.front != null)
        {
            frontTitle.rank = data.front.rank;
            frontTitle.title = data.front.name;
            frontTitle.color = data.front.color;
            frontTitle.effect = UILabel.Effect.Outline8;
        }
        else
        {
            // An empty slot shows the no-setting text at rank 1 in disableColor with no outline.
            frontTitle.rank = 1;
            frontTitle.title = Localization.Get("FREE_BTL_NO_SETTING");
            frontTitle.color = disableColor;
            frontTitle.effect = UILabel.Effect.None;
        }

        if (data.back != null)
        {
            backtTitle.rank = data.back.rank;
            backtTitle.title = data.back.name;
            backtTitle.color = data.back.color;
            backtTitle.effect = UILabel.Effect.Outline8;
        }
        else
        {
            backtTitle.rank = 1;
            backtTitle.title = Localization.Get("FREE_BTL_NO_SETTING");
            backtTitle.color = disableColor;
            backtTitle.effect = UILabel.Effect.None;
        }

        nextTitle.rank = data.rank;
        nextTitle.title = data.name;
    }

    /// <summary>
    /// The pressed object's name picks the slot, and the filter combines FIX with that slot's type.
    /// The object is passed on to the popup for OnSelectCallback to tell the slots apart.
    /// </summary>
    public void OnPressTitleSelect(GameObject obj)
	{
        if (obj.name == "front")
        {
            titleSelect.Show(this, OnSelectCallback, TitleData.TYPE.FIX | TitleData.TYPE.FRONT, obj);
        }
        else if (obj.name == "back")
        {
            titleSelect.Show(this, OnSelectCallback, TitleData.TYPE.FIX | TitleData.TYPE.BACK, obj);
        }
	}

    /// <summary>
    /// Writes the chosen tid into the pending pair only; nothing is applied until a confirmed
    /// submit. UpdateTitle may then clear the other slot if the new choice is FIX.
    /// </summary>
    public void OnSelectCallback(object obj)
    {
        if (obj.ToString() == "front")
        {
            nextFrontTid = titleSelect.selectedTitle.title.tid;
            UpdateTitle();
        }
        else if (obj.ToString() == "back")
        {
            nextBackTid = titleSelect.selectedTitle.title.tid;
            UpdateTitle();
        }
    }

	public void OnPressTitleList()
	{
		titleList.Show(this, null, TitleData.TYPE.ALL, string.Empty);
	}

	public void OnPressTitleSubmit()
	{
        // The confirm popup gets the pending pair; OnSubmitCallback applies it on "yes".
        titleConfirm.Show(this, OnSubmitCallback, nextFrontTid, nextBackTid);
	}

    public void OnSubmitCallback(object obj)
    {
        if (obj.ToString() == "yes")
        {
            // update reflects only this submit, comparing the applied pair with the pending one
            // before copying it over.
            update = (prevFrontTid != nextFrontTid || prevBackTid != nextBackTid);
            prevFrontTid = nextFrontTid;
            prevBackTid = nextBackTid;
            UpdateTitle();
        }
    }

	public void OnPressTitleShop()
	{
		titleShop.Show(this, null, TitleData.TYPE.ALL, string.Empty);
	}

    public void OnPressClose()
	{
		mainPanel.Hide(null);
    }

	/// <summary>
	/// Registered as the main panel's hide callback in OnReceiveProfile. It sends OnTitleChange to
	/// every scene, with "update" if the title pair changed and an empty string if not.
	/// </summary>
	public void OnHideFinish(object obj)
	{
		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.CharacterTitle);
        MonoSingleton<SceneManager>.instance.SendMessageAll("OnTitleChange", (update) ? "update" : string.Empty);
	}
}
