/*
 * Shows the skill or ability book. OnStartScene picks a layout from BootParam.type and requests
 * the player's book data. OnReceiveResponse turns the response into the list of master skills and
 * the id sets used for greying out and for the latent tab, then OnLoadAsset reveals the view once
 * the loader finishes. Later sort, filter and tab changes all go through OnSelectedSort, which
 * rebuilds the scroll plate from GetSkills and saves the sort choice. sortStatus is shared state:
 * read from PlayerPrefs before the request, edited in place by the filter toggles, and replaced by
 * each applied result.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class SkillBook : PopupParentInterface
{
	public enum TYPE
	{
		SKILL = 1,
		ABILITY,
	};

	/// <summary>
	/// Passed as the scene parameter; with a null parent, no caller is told about open, cancel or
	/// return.
	/// </summary>
	public class BootParam
	{
		public TYPE type;
		public PopupParentInterface parent;
	};

	[SerializeField] private AssetBundleLoader loader;
	[SerializeField] private GameObject main;
	[SerializeField] private UIScrollSkillPlate scrollPlate;
	[SerializeField] private GameObject tabPanel;
	[SerializeField] private GameObject listPanel;
	[SerializeField] private UIPanel scroll;
	[SerializeField] private UISprite slider;
	[SerializeField] public GameObject normalMask;
	[SerializeField] public GameObject latentMask;
	[SerializeField] private UILabel sortButtonLabel;
	[SerializeField] private UILabel titleLabel;
	[SerializeField] private UILabel numCount;
	[SerializeField] private TutorialGuide tutorialGuide;
	[SerializeField] private List<UIToggle> toggles = new List<UIToggle>();

	private SkillBookData.SkillList listData;

	/// <summary>
	/// Prefs keys start with the id of the enclosing SceneRoot, so each scene hosting the book
	/// keeps its own sort choice; the component is looked up on every access.
	/// </summary>
	private string sortKey { get { return this.GetComponentInParent<SceneRoot>().sceneId + ":SkillBookSort" ; } }
	private string orderKey { get { return this.GetComponentInParent<SceneRoot>().sceneId + ":SkillBookOrder" ; } }

	private int numCacheItem = 16;
	private SortMenu.Result sortStatus;
	/// <summary>
	/// Fallback used by OnSelectedSort when a result arrives with sortType NONE; beforeSortType is
	/// refreshed by each applied sort.
	/// </summary>
	private SortMenu.TYPE beforeSortType = SortMenu.TYPE.RARE;
	private SortMenu.ORDER_TYPE beforeOrderType = SortMenu.ORDER_TYPE.DESC;

	private SkillBook.BootParam bootParam;

	private SkillBook.ABILITYTYPE abilityType = SkillBook.ABILITYTYPE.NORMAL;
	public enum ABILITYTYPE {
		NORMAL = 1,
		LATENT = 2,
	}
	/// <summary>
	/// Filled from uskill_ids; in ability mode these ids decide which skills go on the latent tab
	/// and which on the normal tab.
	/// </summary>
	public HashSet<int> uskills = new HashSet<int>();

	/// <summary>
	/// Tells the scroll plate which entries to grey out. In SKILL mode an entry counts as seen when
	/// historyMap holds its id, in ABILITY mode when it holds its group, so one group id covers
	/// every skill of that group.
	/// </summary>
	private class SkillChecker : SkillInfoContainer.SkillChecker
	{
		public SkillBook.TYPE type;
		public Dictionary<int, int> historyMap = new Dictionary<int, int>();

		public override bool isDisable(MasterData.Skill data)
		{
			bool disable = false;
			if (type == SkillBook.TYPE.SKILL) {
				disable = !historyMap.ContainsKey(data.id);
			}
			else {
				disable = !historyMap.ContainsKey(data.group);
			}
			return disable;
		}
	}
	private SkillChecker skillChecker = new SkillChecker();

	void Awake()
	{
		this.main.gameObject.SetActive(false);
	}

	public void	OnStartScene(object param)
	{
		// A missing or wrongly typed param falls back to ability mode with no parent.
		this.bootParam = param as SkillBook.BootParam;
		if(this.bootParam == null) {
			this.bootParam = new SkillBook.BootParam();
			this.bootParam.type = TYPE.ABILITY;
		}
		this.abilityType = SkillBook.ABILITYTYPE.NORMAL;
		// Skill mode hides the tab bar and gives its space to the list: the panel moves from y
		// -120 to -80, the clip height grows from 720 to 800, and the slider stays 40 shorter than
		// the clip.
		if(this.bootParam.type == TYPE.SKILL)
		{
			this.tabPanel.SetActive(false);
			this.listPanel.transform.localPosition = new Vector3(0, -80, 0);
			this.scroll.baseClipRegion = new Vector4(0,0,550,800);
			this.slider.height = 760;
		}
		else
		{
			this.tabPanel.SetActive(true);
			this.listPanel.transform.localPosition = new Vector3(0, -120, 0);
			this.scroll.baseClipRegion = new Vector4(0,0,550,720);
			this.slider.height = 680;
		}
		LoadSortParam();
		ProtocolService.DefaultService service = new ProtocolService.DefaultService() ;
		service.url = "book/skill/" ;
		service.request.param.Add("type", (int)this.bootParam.type);
		service.onRecieveResponse += this.OnReceiveResponse ;
		service.isLoading = false ;
		ProtocolManager.Request(service) ;
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0 ) ;
	}

	private void	OnReceiveResponse(ProtocolService.ProtocolServiceBase service)
	{
		IDictionary<string, object> data = service.responseObject.param;
		this.skillChecker.historyMap.Clear();
		this.skillChecker.type = this.bootParam.type;
		object work;
		if(data.TryGetValue("ids", out work)) {
			object[] ids = work as object[];
			foreach(object ins in ids) {
				// Ids are parsed from their string form; a repeated id makes Dictionary.Add throw.
				this.skillChecker.historyMap.Add(int.Parse(ins.ToString()), 1);
			}
		}
		var hideList = new List<int>();
		if(data.TryGetValue("hide_ids", out work)) {
			object[] ids = work as object[];
			foreach(object ins in ids) {
				hideList.Add(int.Parse(ins.ToString()));
			}
		}

		this.uskills.Clear();
		if(data.TryGetValue("uskill_ids", out work)) {
			object[] ids = work as object[];
			foreach(object ins in ids) {
				this.uskills.Add(int.Parse(ins.ToString()));
			}
		}

		// The loader is cleared before the tutorial guide reads its data further down, and Load
		// starts only after onLoad points at OnLoadAsset.
		this.loader.Clear();
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0 ) ;
		this.listData = new SkillBookData.SkillList();

		// Skill mode lists every skill of the type except hidden ids; ability mode also drops any
		// entry whose level is not 1.
		if(this.bootParam.type == SkillBook.TYPE.SKILL)
		{
			foreach(var skill in MonoSingleton<DataManager>.instance.AllSkillList((int)this.bootParam.type))
			{
				if(hideList.Where(m => m == skill.id).Count() > 0) { continue; }
				this.listData.Add(skill);
			}
		}
		else
		{
			foreach(var skill in MonoSingleton<DataManager>.instance.AllSkillList((int)this.bootParam.type))
			{
				if(hideList.Where(m => m == skill.id).Count() > 0) { continue; }
				if(skill.level != 1) { continue; }
				this.listData.Add(skill);
			}
		}
		// Seen over listed, e.g. 12 ids in the response and NumAllSkills of 40 give "12/40".
		this.numCount.text = string.Format("{0}/{1}", this.skillChecker.historyMap.Count, this.listData.NumAllSkills);

		this.tutorialGuide.ParseFirstGuide(this.loader, data);
		EventDelegate.Set(loader.onLoad, this.OnLoadAsset);
		loader.Load(true);
	}

	public void	OnLoadAsset()
	{
		this.tutorialGuide.OnLoadFirstGuide(this.loader, false);
		this.main.gameObject.SetActive(true);
		this.titleLabel.text = Localization.Get(this.bootParam.type == TYPE.SKILL ? "CMN_SKILL" : "CMN_ABILITY");

		foreach(var tgl in toggles) {
			tgl.value = false;
		}
		// First build of the list, using the sortStatus read in LoadSortParam.
		this.OnSelectedSort(sortStatus);
		MonoSingleton<SceneManager>.instance.HideLoading(0, false);
		if(this.bootParam.parent != null) {
			this.bootParam.parent.OnOpenPopup();
		}
		if(this.tutorialGuide.isFirstGuide) {
			this.tutorialGuide.StartFirstGuide(0, false, null);
		}
	}

	/// <summary>
	/// Creates sortStatus on first use with a mode matching the book type, then overwrites its sort
	/// and order with the saved prefs, defaulting to RARE and DESC.
	/// </summary>
	public void LoadSortParam()
	{
		if(this.sortStatus == null) {
			this.sortStatus = new SortMenu.Result(this.bootParam.type == TYPE.SKILL ? SortMenu.MODE.SKILL : SortMenu.MODE.SKILLBOOK);
		}
		this.sortStatus.sortType = (SortMenu.TYPE)PlayerPrefs.GetInt(this.sortKey, (int)SortMenu.TYPE.RARE);
		this.sortStatus.orderType = (SortMenu.ORDER_TYPE)PlayerPrefs.GetInt(this.orderKey, (int)SortMenu.ORDER_TYPE.DESC);
	}

	public void SaveSortParam()
	{
		if(this.sortStatus != null) {
			PlayerPrefs.SetInt(this.sortKey, (int)this.sortStatus.sortType);
			PlayerPrefs.SetInt(this.orderKey, (int)this.sortStatus.orderType);
		}
	}

	public void OnSelect(SkillInfo skill)
	{
		var param = new SkillDetail.BootParam();
		param.parent = this;
		param.skillId = skill.data.id;
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.SkillDetail, param);
	}

	#region PopupParentInterface
	public override void OnOpenPopup()
	{

	}

	public override void OnClosePopup()
	{

	}
	#endregion

	/// <summary>
	/// Cancel and return both close this scene; they differ only in whether the parent receives
	/// OnCancelPopup or OnClosePopup.
	/// </summary>
	public void OnClickCancel()
	{
		if(this.bootParam.parent != null) {
			this.bootParam.parent.OnCancelPopup();
		}
		SceneId sceneid = this.GetComponent<SceneRoot>().sceneId;
		MonoSingleton<SceneManager>.instance.RemoveScene(sceneid);
	}

	public void OnClickReturn()
	{
		if(this.bootParam.parent != null) {
			this.bootParam.parent.OnClosePopup();
		}
		SceneId sceneid = this.GetComponent<SceneRoot>().sceneId;
		MonoSingleton<SceneManager>.instance.RemoveScene(sceneid);
	}

	public void OnClickSortMenu()
	{
		var param = new SortMenu.BootParam();
		param.onSelected = this.OnSelectedSort;
		param.initStatus = this.sortStatus;
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.SortMenu, param);
	}

	/// <summary>
	/// Copies the toggle states into sortStatus.attrFilterList and rebuilds the list only when at
	/// least one attribute was added or removed.
	/// </summary>
	public void OnValueChange()
	{
		bool isChanged = false;
		foreach(var tgl in toggles) {
			var attr = tgl.GetComponent<SortMenuAttrButtonType>().attr;
			if(tgl.value) {
				if(!sortStatus.attrFilterList.Contains(attr)) {
					sortStatus.attrFilterList.Add(attr);
					isChanged = true;
				}
			}
			else {
				if(sortStatus.attrFilterList.Contains(attr)) {
					sortStatus.attrFilterList.Remove(attr);
					isChanged = true;
				}
			}
		}

		if(isChanged) {
			OnSelectedSort(sortStatus);
		}
	}

	public void OnPressTab(GameObject go)
	{
		// Only a tab object named latent selects the latent tab; any other name selects normal.
		var type = go.name == "latent" ? SkillBook.ABILITYTYPE.LATENT : SkillBook.ABILITYTYPE.NORMAL;
		if(this.abilityType != type) {
			this.abilityType = type;
			this.OnSelectedSort(sortStatus);
		}
	}

	/// <summary>
	/// Sorts through listData, then in ability mode keeps only uskills ids for the latent tab or
	/// only the others for the normal tab; skill mode returns the sorted list unfiltered.
	/// </summary>
	private List<MasterData.Skill> GetSkills(SortMenu.Result result)
	{
		var skills = this.listData.Sort(result);
		if(this.bootParam.type == TYPE.ABILITY) {
			if(this.abilityType == SkillBook.ABILITYTYPE.LATENT) {
				skills = skills.Where(s => this.uskills.Contains(s.id)).ToList();
			}
			else {
				skills = skills.Where(s => !this.uskills.Contains(s.id)).ToList();
			}
		}
		return skills;
	}

	/// <summary>
	/// Single redraw path, reached from the sort menu callback, the filter toggles, tab changes and
	/// OnLoadAsset. A null result skips the redraw but still removes the SortMenu scene.
	/// </summary>
	public void OnSelectedSort(SortMenu.Result result)
	{
		if(result != null) {
			if (bootParam.type == SkillBook.TYPE.ABILITY) {
				if (this.abilityType == SkillBook.ABILITYTYPE.LATENT) {
					this.normalMask.SetActive(false);
					this.latentMask.SetActive(true);
				}
				else {
					this.normalMask.SetActive(true);
					this.latentMask.SetActive(false);
				}
			}

			// A NONE sort type is replaced by the last applied type and by beforeOrderType before
			// sorting.
			if (result.sortType == SortMenu.TYPE.NONE)
			{
				result.sortType = beforeSortType;
				result.orderType = beforeOrderType;
			}
			// The plate is emptied, refilled, reset and set up with the same checker, so greyed
			// entries follow the current historyMap.
			this.scrollPlate.ClearAll();

			foreach(var skill in this.GetSkills(result)) {
				this.scrollPlate.Add(skill);
			}
			this.scrollPlate.scrollContent.ResetAll();
			this.scrollPlate.Setup(numCacheItem, skillChecker);
			this.scrollPlate.onSelect = this.OnSelect;
			this.scrollPlate.ResetPosition();
			// The applied result becomes the shared sortStatus and is saved, so the next
			// LoadSortParam restores it.
			this.sortStatus = result;

			this.beforeSortType = result.sortType;
			this.sortButtonLabel.text = SortMenu.Utility.getSortString(result);
			this.SaveSortParam();
		}

		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.SortMenu);
	}
}
