/*
 * Shows a player's event record popup. CreateRequest builds the record request for the current
 * event, AddAssets fills the labels from the response and queues the leader's icon on the loader,
 * and Show, called after loading, builds the icon and opens the popup. Stat rows are matched by
 * index: item slot i shows recInfo entry i when the response has that key, and any other slot is
 * hidden. OnClickCancel hides the popup and tells the owning Colosseum to close it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ColosseumShinouRecord : ColosseumPopup
{
	[SerializeField] private UIScrollView scrollView;
	[SerializeField] private CharacterIconBase charIcon;
	[SerializeField] private Commons.UserTitlePrefab titlePrefab;
	[SerializeField] private UILabel userRank;
	[SerializeField] private UILabel userName;
	[SerializeField] private UILabel winCount;
	[SerializeField] private UIGrid grid;

	[SerializeField] private List<ColosseumShinouRecordItem> items = new List<ColosseumShinouRecordItem>();
	
	private Colosseum parent;
	private CharacterIconAsset iconAsset;
	private CharacterIconBase.Data charaData;

	/// <summary>
	/// Order matters, because each entry fills the item slot with the same index; numeric entries
	/// show "--" instead of a zero or negative value.
	/// </summary>
	protected List<RecordInfo> recInfo = new List<RecordInfo>()
	{
		new RecordInfo("evpoint",					new LocalizeText("CLSM_RECORD_TOTAL_EP"),				new LocalizeText("CLSM_RECORD_TOTAL_EP_UNIT"), true),
		new RecordInfo("evrank",					new LocalizeText("CLSM_RECORD_RANK"),					new LocalizeText("CMN_RANK_UNIT"), true),
		new RecordInfo("win_rate",					new LocalizeText("CLSM_RECORD_WINRATE"),				new LocalizeText("CMN_PERCENT_UNIT")),
		new RecordInfo("swins_max", 				new LocalizeText("CLSM_RECORD_MAX_STRAIGH"),			new LocalizeText("BTL_STRAIGH_UNIT")),
		new RecordInfo("dmg_max", 					new LocalizeText("CLSM_RECORD_MAX_DAMAGE"),				new LocalizeText("CMN_EMPTY")),
		new RecordInfo("battle_num", 				new LocalizeText("CLSM_RECORD_BATTLE_COUNT"),			new LocalizeText("CMN_TIMES_UNIT")),
		new RecordInfo("ultimate_wins", 			new LocalizeText("CLSM_RECORD_ULTIMATE_WIN_COUNT"),		new LocalizeText("CMN_TIMES_UNIT")),
		new RecordInfo("perfect_wins", 				new LocalizeText("CLSM_RECORD_PERFECT_WIN_COUNT"),		new LocalizeText("CMN_TIMES_UNIT")),
		new RecordInfo("three_wins", 				new LocalizeText("CLSM_RECORD_3WIN_COUNT"),				new LocalizeText("CMN_TIMES_UNIT")),
		new RecordInfo("two_wins", 					new LocalizeText("CLSM_RECORD_2WIN_COUNT"),				new LocalizeText("CMN_TIMES_UNIT")),
		new RecordInfo("one_wins", 					new LocalizeText("CLSM_RECORD_1WIN_COUNT"),				new LocalizeText("CMN_TIMES_UNIT")),
		new RecordInfo("zero_wins", 				new LocalizeText("CLSM_RECORD_0WIN_COUNT"),				new LocalizeText("CMN_TIMES_UNIT")),
	};

	/// <summary>
	/// One stat row: the response key, the localized title and unit, and whether the value is
	/// parsed as an integer.
	/// </summary>
	public class RecordInfo
	{
		public string key = string.Empty;
		public LocalizeText title, unit;
		public bool numeric;
		
		public RecordInfo(string key, LocalizeText title, LocalizeText unit, bool numeric = false)
		{
			this.key = key;
			this.title = title;
			this.unit = unit;
			this.numeric = numeric;
		}
	}
	
	public ProtocolService.DefaultService CreateRequest()
	{
		return new ProtocolService.DefaultService(){request = {param = {{"evid",	Colosseum.bootParam.eventID.ToString()}}}, url = "colosseum/record/"};
	}
	
	public void AddAssets(AssetBundleLoader loader, IDictionary<string, object> data)
	{
		// The icon asset and icon data are created on the first call and reused on later ones.
		if (iconAsset == null)
		{
			iconAsset = new CharacterIconAsset(loader);
		}
		if (charaData == null)
		{
			charaData = new CharacterIconBase.Data();
		}
		object obj;
		if (data.TryGetValue("leader", out obj)) {
			var dic = obj as IDictionary<string, object>;
			if (dic.TryGetValue("mid", out obj)) {
				charaData.mid = long.Parse(obj.ToString());
				iconAsset.AddLoadMasterId(charaData.mid);
			}
			if (dic.TryGetValue("attr", out obj)) {
				charaData.attr = int.Parse(obj.ToString());
			}
			if (dic.TryGetValue("rare", out obj)) {
				charaData.rare = int.Parse(obj.ToString());
			}
			if (dic.TryGetValue("awake", out obj)) {
				charaData.awake = int.Parse(obj.ToString());
			}
		}
		if (data.TryGetValue("user_name", out obj)) {
			userName.text = obj.ToString();
		}

		// Missing titles stay 0 and are still passed to the title prefab.
		int title1 = 0;
		int title2 = 0;
		if (data.TryGetValue("title1", out obj)) {
			title1 = int.Parse(obj.ToString());
		}
		if (data.TryGetValue("title2", out obj)) {
			title2 = int.Parse(obj.ToString());
		}
		titlePrefab.Init(title1, title2);
		if (data.TryGetValue("rank", out obj)) {
			userRank.text = obj.ToString();
		}
		if (data.TryGetValue("win", out obj)) {
			winCount.text = obj.ToString();
		}

		for (int i = 0, imax = items.Count; i < imax; ++i) {
			var item = items[i];
			// Example: with 12 recInfo entries and 14 slots, slots 12 and 13 are always hidden; a
			// slot is also hidden when the response lacks its key.
			var valid = i < recInfo.Count && data.TryGetValue(recInfo[i].key, out obj);
			if (valid) {
				var rec = recInfo[i];
				item.gameObject.SetActive(true);
				if (rec.numeric) {
					// Example: evrank 0 shows "--" followed by the rank unit, while 5 shows "5"
					// followed by it; a non-integer value makes int.Parse throw.
					int val = int.Parse(obj.ToString());
					item.SetItem(
						rec.title.ToString(),
						string.Format("{0}{1}", val > 0 ? val.ToString() : "--", rec.unit)
					);
				} else {
					item.SetItem(
						rec.title.ToString(),
						obj.ToString() + rec.unit
					);
				}
			} else {
				item.gameObject.SetActive(false);
			}
		}

		// Repositioning after toggling slots keeps hidden rows from leaving gaps.
		grid.Reposition();
	}
	
	public void Show(Colosseum parent)
	{
		this.parent = parent;
		gameObject.SetActive(true);
		// The icon is built here rather than in AddAssets, which only queued its master id for
		// loading.
		charIcon.Init(charaData, iconAsset);
		scrollView.ResetPosition();
	}
	
	public void OnClickCancel()
	{
		gameObject.SetActive(false);
		// parent is set by Show, so this expects Show to have run first.
		parent.ClosePopup();
	}
}
