/*
 * Lets the player pick several skill and ability slots of one character and turn them into books
 * in one request. Show either queues the two blank-item icons or just reveals the move view. After
 * loading, OnLoadAsset fills the plates from detailData and routes taps to the click handlers,
 * which toggle selection marks and refresh the counts. OnExecute sends a precheck with the
 * selected master ids: a nonzero status opens the buy-blank popup, otherwise the selected slot
 * numbers go to the booklize request. The returned books are loaded through the shared loader and
 * listed by OnLoadResultAsset.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class CharacterDetailMultiBooklize : MonoBehaviour {
	[SerializeField] AssetBundleLoader loader;
	[SerializeField] GameObject normalView;
	[SerializeField] GameObject resultView;
	[SerializeField] GameObject moveView;
	[SerializeField] UIScrollView scrollView;
	[SerializeField] UIGrid grid;
	[SerializeField] UISlider slider;
	[SerializeField] ItemIcon skillIcon;
	[SerializeField] ItemIcon abilityIcon;
	[SerializeField] UILabel prevSkillItem;
	[SerializeField] UILabel nextSkillItem;
	[SerializeField] UILabel prevAbilityItem;
	[SerializeField] UILabel nextAbilityItem;
	[SerializeField] UILabel skNameLabel;
	[SerializeField] UILabel abNameLabel;
	[SerializeField] UILabel presentLabel;
	[SerializeField] GameObject itemPrefab;
	[SerializeField] Commons.LongTap execButton;
	[SerializeField] Commons.LongTap closeButton;
	[SerializeField] CharacterDetailBuyBlank buyBlankPopup;
	/// <summary>
	/// Plates in slot order: position i is filled from GetSkill(i) or GetAbility(i), and each
	/// plate's selected mark is the only record of whether that slot is chosen.
	/// </summary>
	[SerializeField] List<CharacterDetailSkillPlate> skills = new List<CharacterDetailSkillPlate>();
	[SerializeField] List<CharacterDetailSkillPlate> abilis = new List<CharacterDetailSkillPlate>();
	/// <summary>
	/// Set by Show and read by every later step; UpdateItemCount reads its blank counts and
	/// OnPopupClosed overwrites them.
	/// </summary>
	CharacterDetailData.Detail detailData;
	CharacterIconAsset charAsset;
	ItemIconAsset itemAsset;
	/// <summary>
	/// Filled by OnReceiveExecuteResponse and consumed by OnLoadResultAsset once the book icons
	/// have loaded.
	/// </summary>
	List<CompositionData.SkillBookInfo> skillbooks = new List<CompositionData.SkillBookInfo>();
	public void Show(CharacterDetailData.Detail data, bool enable)
	{
		detailData = data;
		closeButton.gameObject.SetActive(true);
		// The icon helpers are created once, bound to the same loader, and reused by later Show
		// calls.
		if (charAsset == null) {
			charAsset = new CharacterIconAsset(this.loader);
		}
		if (itemAsset == null) {
			itemAsset = new ItemIconAsset(this.loader);
		}
		if (enable) {
			normalView.SetActive(true);
			resultView.SetActive(false);
			moveView.SetActive(false);
			// Clearing first drops loads queued by an earlier request, so only the two blank icons
			// are loaded before OnLoadAsset runs.
			loader.Clear();
			itemAsset.AddLoadMasterId(detailData.sblank.category, detailData.sblank.type, (int)detailData.sblank.mid);
			itemAsset.AddLoadMasterId(detailData.ablank.category, detailData.ablank.type, (int)detailData.ablank.mid);
			// EventDelegate.Set replaces any earlier onLoad handler, such as OnLoadResultAsset
			// from a previous run, so only OnLoadAsset fires for this load.
			EventDelegate.Set(loader.onLoad, OnLoadAsset);
			loader.Load(true);
		}
		else {
			// Nothing is loaded in this path, so the object is activated here; in the other path
			// OnLoadAsset activates it after the load.
			gameObject.SetActive(true);
			normalView.SetActive(false);
			resultView.SetActive(false);
			moveView.SetActive(true);
		}
	}
	public void OnLoadAsset()
	{
		// Runs as the loader's onLoad callback; the loading overlay is hidden before the panel
		// appears.
		MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
		gameObject.SetActive(true);

		// スキル書アイコンの初期化、表示
		skillIcon.Init(itemAsset, detailData.sblank.category, detailData.sblank.type, (int)detailData.sblank.mid);
		abilityIcon.Init(itemAsset, detailData.ablank.category, detailData.ablank.type, (int)detailData.ablank.mid);
		skNameLabel.text = detailData.sblank.name + Localization.Get("CMN_POSSESSION_NUM");
		abNameLabel.text = detailData.ablank.name + Localization.Get("CMN_POSSESSION_NUM");

		// スキルプレートの初期化
		for (var i = 0; i < skills.Count; i++) {
			// Empty slots get Init(null, null, -1), giving index -1, which CheckItem and
			// OnReceiveCheckResponse use to skip them; no tap handler is assigned to them here.
			var skill = detailData.GetSkill(i);
			if (skill != null) {
				skills[i].Init(skill.master, detailData, i);
				skills[i].onClickSkillDetail = this.OnClickSkillDetail;
				skills[i].SelectMark(false);
			}
			else {
				skills[i].Init(null, null, -1);
			}
		}
		//アビリティプレートの初期化
		for (var i = 0; i < abilis.Count; i++) {
			var skill = detailData.GetAbility(i);
			if (skill != null) {
				abilis[i].Init(skill.master, detailData, i);
				abilis[i].onClickSkillDetail = this.OnClickAbilityDetail;
				abilis[i].SelectMark(false);
				// Abilities flagged as used get the disable band, and the plate's OnTap then
				// ignores taps, so they can't be selected.
				abilis[i].DisableMark(skill.used);
			}
			else {
				abilis[i].Init(null, null, -1);
			}
		}
		// With the marks just cleared, the remaining counts equal the owned blanks and the execute
		// button starts disabled.
		UpdateItemCount();
	}
	public void OnClickSkillDetail(MasterData.Skill data, CharacterDetailData.Detail detail, int slot_index)
	{
		if (data == null) { return; }
		// slot_index is the plate's own position from OnLoadAsset, so it indexes skills directly;
		// each tap flips the mark.
		var selected = skills[slot_index];
		selected.SelectMark(!selected.isSelected);
		UpdateItemCount();
	}
	public void OnClickAbilityDetail(MasterData.Skill data, CharacterDetailData.Detail detail, int slot_index)
	{
		if (data == null) { return; }
		var selected = abilis[slot_index];
		selected.SelectMark(!selected.isSelected);
		UpdateItemCount();
	}

	/// <summary>
	/// Each selected plate uses one blank: with 5 skill blanks and 2 skills selected, prev shows 5
	/// and next shows 3. The execute button is enabled once at least one slot of either kind is
	/// selected.
	/// </summary>
	void UpdateItemCount()
	{
		var sel_count = 0;
		var ab_count = 0;
		for (var i = 0; i < skills.Count; i++) {
			var item = skills[i];
			if (item.isSelected) { sel_count++; }
		}
		for (var i = 0; i < abilis.Count; i++) {
			var item = abilis[i];
			if (item.isSelected) { ab_count++; }
		}
		prevSkillItem.text = detailData.sblank.num.ToString();
		nextSkillItem.text = (detailData.sblank.num - sel_count).ToString();
		prevAbilityItem.text = detailData.ablank.num.ToString();
		nextAbilityItem.text = (detailData.ablank.num - ab_count).ToString();
		execButton.isEnabled = (sel_count + ab_count) > 0;
	}

	public void OnClickIcon(GameObject go)
	{
	}

	// 書庫するブランクアイテム数を決定
	public void OnExecute()
	{
		CheckItem();
	}

	void CheckItem()
	{
		var s_slot_ids = new List<int>();
		var a_slot_ids = new List<int>();
		for (var i = 0; i < skills.Count; i++) {
			var item = skills[i];
			// index >= 0 excludes empty plates, whose master is null.
			if (item.isSelected && item.index >= 0) {
				s_slot_ids.Add(item.master.id);
			}
		}
		for (var i = 0; i < abilis.Count; i++) {
			var item = abilis[i];
			if (item.isSelected && item.index >= 0) {
				a_slot_ids.Add(item.master.id);
			}
		}
		var service = new ProtocolService.DefaultService();
		service.url = "card/booklize/some/precheck/";
		// The precheck sends master skill ids, skills then abilities, joined into one skillids
		// list; the later booklize request sends slot numbers instead.
		service.requestObject.param.Add("skillids", s_slot_ids.Concat(a_slot_ids).ToList());
		service.onRecieveResponse += this.OnReceiveCheckResponse;
		service.isLoading = false;
		// The overlay stays up across the precheck, the booklize request and the result load,
		// until the status popup or OnLoadResultAsset hides it.
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
		ProtocolManager.Request(service);
	}

	/// <summary>
	/// Callback from the buy-blank popup: on "ok", type 1 sets the skill blank count and type 2 the
	/// ability blank count to num, then the labels refresh. Any other result changes nothing, and
	/// no request is sent again from here.
	/// </summary>
	public void OnPopupClosed(string obj, int type, int num)
	{
		if (obj == "ok") {
			if (type == 1) {
				detailData.sblank.num = num;
			}
			else if (type == 2) {
				detailData.ablank.num = num;
			}
			UpdateItemCount();
		}
	}

	void OnReceiveCheckResponse(ProtocolService.ProtocolServiceBase svc)
	{
		object p;
		// A missing status key counts as success; a nonzero status hides the overlay, hands the
		// whole response to the popup and stops.
		if (svc.responseObject.param.TryGetValue("status", out p)) {
			// int.Parse throws if the status isn't numeric text.
			var status = int.Parse(p.ToString());
			if (status != 0) {
				MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
				buyBlankPopup.Show(svc.responseObject.param, status, this.OnPopupClosed);
				return;
			}
		}
		var s_slot_ids = new List<int>();
		var a_slot_ids = new List<int>();
		for (var i = 0; i < skills.Count; i++) {
			var item = skills[i];
			if (item.isSelected && item.index >= 0) {
				// Slot numbers are sent 1-based: the plate at index 0 goes out as 1, index 2 as 3.
				s_slot_ids.Add(item.index + 1);
			}
		}
		for (var i = 0; i < abilis.Count; i++) {
			var item = abilis[i];
			if (item.isSelected && item.index >= 0) {
				a_slot_ids.Add(item.index + 1);
			}
		}
		// リクエスト生成
		var service = new ProtocolService.DefaultService();
		service.url = "card/booklize/";
		service.onRecieveResponse += this.OnReceiveExecuteResponse;
		// The request carries the character id plus separate skill and ability slot lists, either
		// of which may be empty.
		service.request.param.Add("cid", detailData.cid);
		service.request.param.Add("s_slot_ids", s_slot_ids);
		service.request.param.Add("a_slot_ids", a_slot_ids);
		service.isLoading = false;
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
		ProtocolManager.Request(service);
	}

	// レスポンスが来た書庫化結果の挙動を記述
	void OnReceiveExecuteResponse(ProtocolService.ProtocolServiceBase service)
	{
		// Earlier results are cleared, so a repeated run lists only this response's books.
		skillbooks.Clear();
		object p;
		if (service.responseObject.param.TryGetValue("books", out p)) {
			// books is read as an object array of dictionaries; each becomes a SkillBookInfo whose
			// icon data is copied from its mid, cid and master attr and rare.
			foreach (var obj in p as object[]) {
				var data = new CompositionData.SkillBookInfo(obj as IDictionary<string,object>);
				data.iconData = new CharacterIconBase.Data() {
					mid = data.mid,
					cid = data.cid,
					attr = data.master.attr,
					rare = data.master.rare,
				};
				skillbooks.Add(data);
			}
		}
		// The present label stays hidden unless present_desc is in the response.
		presentLabel.gameObject.SetActive(false);
		if (service.responseObject.param.TryGetValue("present_desc", out p)) {
			presentLabel.text = p.ToString();
			presentLabel.gameObject.SetActive(true);
		}
		loader.Clear();
		// スキル書のローディング設定
		foreach (var data in skillbooks) {
			// Books with mid 0 are still listed but queue no character icon.
			if (data.mid != 0) {
				charAsset.AddLoadMasterId(data.mid);
			}
		}
		// The callback is switched so that this load ends in OnLoadResultAsset rather than
		// OnLoadAsset.
		EventDelegate.Set(loader.onLoad, OnLoadResultAsset);
		loader.Load(true);
	}
	public void OnLoadResultAsset()
	{
		MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
		normalView.SetActive(false);
		resultView.SetActive(true);
		moveView.SetActive(false);
		// Close stays hidden while the result view is up; the next Show turns it back on.
		closeButton.gameObject.SetActive(false);
		// Old rows are destroyed first so repeated runs don't stack; each book then gets one row
		// that shares charAsset for its icon.
		NGUITools.DestroyChildren(grid.transform);
		foreach (var data in skillbooks) {
			var item = NGUITools.AddChild(grid.gameObject, itemPrefab).GetComponent<CompositionSkillBookItem>();
			item.asset = charAsset;
			item.data = data;
		}
		// Reposition lays out the new rows, and ResetPosition scrolls back to the start.
		grid.Reposition();
		scrollView.ResetPosition();
	}
	public void OnFinisheBooklize()
	{
		// Reloads the character detail scene for the same cid with god-up and skillbook creation
		// enabled.
		MonoSingleton<SceneManager>.instance.SwapCurrentScene(SceneId.CharacterDetail, new CharacterDetailData.BootParam {
			cid = detailData.cid,
			enableGodUp = true,
			enableCreateSkillbook = true,
		});
	}

	public void OnClosePopup()
	{
		// Only hides the panel; detailData is kept, and the marks are reset on the next load.
		gameObject.SetActive(false);
	}

}
