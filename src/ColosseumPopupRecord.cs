using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Popup with the player's colosseum record, filled from the colosseum/record/ reply.
/// </summary>
public class ColosseumPopupRecord : ColosseumPopup
{
	[SerializeField] private UIScrollView scrollView;
	[SerializeField] private CharacterIconBase charIcon;
	[SerializeField] private Commons.UserTitlePrefab titlePrefab;
	[SerializeField] private UILabel userRank;
	[SerializeField] private UILabel userName;
	[SerializeField] private UILabel winCount;
	[SerializeField] private UIGrid grid;

	/// <summary>
	/// Rows are matched to recInfo by index; rows past recInfo, or whose key the reply lacks, are
	/// hidden.
	/// </summary>
	[SerializeField] private List<ColosseumShinouRecordItem> items = new List<ColosseumShinouRecordItem>();

	private Colosseum parent;
	private CharacterIconAsset iconAsset;
	private CharacterIconBase.Data charaData;

	private List<ColosseumShinouRecord.RecordInfo> recInfo = new List<ColosseumShinouRecord.RecordInfo>()
	{
		new ColosseumShinouRecord.RecordInfo("win_rate",		new LocalizeText("CLSM_RECORD_WINRATE"),			new LocalizeText("CMN_PERCENT_UNIT")),
		new ColosseumShinouRecord.RecordInfo("swins_max",		new LocalizeText("CLSM_RECORD_MAX_STRAIGH"),		new LocalizeText("BTL_STRAIGH_UNIT")),
		new ColosseumShinouRecord.RecordInfo("dmg_max",			new LocalizeText("CLSM_RECORD_MAX_DAMAGE"),			new LocalizeText("CMN_EMPTY")),
		new ColosseumShinouRecord.RecordInfo("battle_num",		new LocalizeText("CLSM_RECORD_BATTLE_COUNT"),		new LocalizeText("CMN_TIMES_UNIT")),
		new ColosseumShinouRecord.RecordInfo("ultimate_wins",	new LocalizeText("CLSM_RECORD_ULTIMATE_WIN_COUNT"),	new LocalizeText("CMN_TIMES_UNIT")),
		new ColosseumShinouRecord.RecordInfo("perfect_wins",	new LocalizeText("CLSM_RECORD_PERFECT_WIN_COUNT"),	new LocalizeText("CMN_TIMES_UNIT")),
	};

	public ProtocolService.DefaultService CreateRequest()
	{
		return new ProtocolService.DefaultService(){request = {param = {{"evid",	Colosseum.bootParam.eventID.ToString()}}}, url = "colosseum/record/"};
	}

	/// <summary>
	/// Queues the leader's icon and fills the labels; Show builds the icon once it has loaded.
	/// </summary>
	public void AddAssets(AssetBundleLoader loader, IDictionary<string, object> data)
	{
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
			if (i < recInfo.Count && data.TryGetValue(recInfo[i].key, out obj)) {
				var rec = recInfo[i];
				item.gameObject.SetActive(true);
				item.SetItem(rec.title.ToString(), obj.ToString() + rec.unit);
			} else {
				item.gameObject.SetActive(false);
			}
		}
		grid.Reposition();
	}

	public void Show(Colosseum parent)
	{
		this.parent = parent;
		gameObject.SetActive(true);
		charIcon.Init(charaData, iconAsset);
		scrollView.ResetPosition();
	}

	public void OnClickCancel()
	{
		gameObject.SetActive(false);
		parent.ClosePopup();
	}
}
