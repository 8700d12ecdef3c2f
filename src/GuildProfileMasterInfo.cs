/*
 * Fills a guild master's profile panel from a PlayerUnitData: name, formatted level, and icon,
 * frame and title widgets. Each widget gets the resource manager's EnableGetData flag, the id and
 * an acquisition text from a data table. The leader and sub-leader badges are shown or hidden
 * separately.
 */
using UnityEngine;
using UnityEngine.UI;
using LMF;

public class GuildProfileMasterInfo : MonoBehaviour {
	[SerializeField] Text nameArea = null;
	[SerializeField] Text levelArea = null;
	[SerializeField] CommonIcon commonIcon = null;
	[SerializeField] CommonFrame commonFrame = null;
	[SerializeField] CommonTitle commonTitle = null;
	[SerializeField] GameObject leaderArea = null;
	[SerializeField] GameObject subLeaderArea = null;

	public void Init(PlayerUnitData p) {
		nameArea.text = p.player_name;
		levelArea.text = System.String.Format(TextConst.プロフ_レベル, p.player_level);
		bool isGetData = MonoSingleton<ResourceManager>.instance.EnableGetData;
		commonIcon.Init(isGetData, p.player_icon_no, DataTableManager.player_dataTable.GetData(p.player_icon_no).acquire_way_str02);
		commonFrame.Init(isGetData, p.frameId, DataTableManager.frame_dataTable.GetData(p.frameId).acquire_text);
		// The title's text comes from player_dataTable, the same table the icon uses, not from a
		// title table.
		commonTitle.Init(isGetData, p.player_title, DataTableManager.player_dataTable.GetData(p.player_title).acquire_way_str02);
	}

	public void SetLeaderMode(bool flg) {
		leaderArea.SetActive(flg);
	}

	public void SetSubLeaderMode(bool flg) {
		subLeaderArea.SetActive(flg);
	}
}
