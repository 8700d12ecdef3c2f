/*
 * Runs a text search over the game's master data and shows the matches as a scrolling grid of
 * icons, five per row. OnStartScene wires up the input and the mode buttons, then requests a
 * precheck. The precheck response supplies ids to hide and reveals the panel. SearchMasterData
 * filters characters, accessories and skills so that every typed word must match. In master mode
 * it then builds icon data locally; otherwise it sends the ids to the server for the player's own
 * items. Both paths end in ConvertSetData, which packs results into contents and starts an asset
 * load; the loader's onLoad callback then rebuilds the scroll view from contents.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace SearchGameData {
  public class SearchGameData : MonoBehaviour {
    [SerializeField] AssetBundleLoader loader;
    [SerializeField] GameObject main;
    [SerializeField] UIInputEx input;
    [SerializeField] UILabel inputLabel;
    [SerializeField] UIScrollView scrollView;
    [SerializeField] GameObject prefab;
    [SerializeField] List<SearchGameDataTypeToggleButton> selectSearchModeButtons;

    CharacterIconAsset charAsset;
    AccessoryIconAsset accsAsset;

    /// <summary>
    /// Ids excluded from every search, filled from the precheck response; until that response
    /// arrives the arrays are empty, so nothing is hidden.
    /// </summary>
    long[] hideCharacterMids = new long[0];
    long[] hideAccessoryMids = new long[0];
    int[] hideSkillids = new int[0];
    /// <summary>
    /// Result rows shared with the scroll view: each array has five slots filled from the left, and
    /// trailing nulls can occur only in the last row.
    /// </summary>
    List<object[]> contents = new List<object[]>();
    
    SEARCH_TYPE selectedSearchType = SEARCH_TYPE.MASTER_DATA;
    /// <summary>
    /// Mode and text of the last search that ran, used to skip rerunning an identical query.
    /// </summary>
    SEARCH_TYPE beforeSearchType;
    string beforeInputText = string.Empty;

    void Awake() {
      // The panel stays hidden until the precheck response turns it on in OnStartScene.
      main.SetActive(false);
      inputLabel.text = Localization.Get("SRCH_INPUT_INIT_STR");
    }

    internal void OnStartScene(object param) {
      input.onSubmit.Add(new EventDelegate(() => {
        SearchMasterData(input.value);
      }));
      foreach(var selectSearchModeButton in selectSearchModeButtons) {
        // A tap stores the new mode, retints every button and reruns the current text; the rerun
        // goes ahead because the mode differs from the last run's, unless the same mode was tapped
        // again.
        selectSearchModeButton.onTapThisButton = (SEARCH_TYPE searchType) => {
          selectedSearchType = searchType;
          UpdateSearchModeButtons();
          SearchMasterData(input.value);
        };
      }
      // Every loader.Load call from ConvertSetData ends here: the grid is rebuilt from contents
      // and the loading overlay opened in SearchMasterData is closed.
      loader.onLoad.Add(new EventDelegate(() => {
        Commons.ScrollViewUtility.SetScrollView(scrollView, prefab, contents, OnInitializeItem, 10);
        MonoSingleton<SceneManager>.instance.HideLoading();
      }));
      // Both asset holders share the loader; the result builders register master ids on them
      // before ConvertSetData calls loader.Load.
      charAsset = new CharacterIconAsset(loader);
      accsAsset = new AccessoryIconAsset(loader);

      ProtocolService.DefaultService service = new ProtocolService.DefaultService();
      {
        service.url = "book/search/precheck/";
        service.onRecieveResponse += response => {
          var responseParam = response.responseObject.param;
          object postObject;
          if (responseParam.TryGetValue("hide_charmids", out postObject)) {
            // Each element is converted through ToString before parsing, so numeric and string ids
            // both parse; a non-numeric entry throws inside the handler.
            hideCharacterMids = (postObject as object[]).Select(p => long.Parse(p.ToString())).ToArray();
          }
          if (responseParam.TryGetValue("hide_accsmids", out postObject)) {
            hideAccessoryMids = (postObject as object[]).Select(p => long.Parse(p.ToString())).ToArray();
          }
          if (responseParam.TryGetValue("hide_skillids", out postObject)) {
            hideSkillids = (postObject as object[]).Select(p => int.Parse(p.ToString())).ToArray();
          }
          main.SetActive(true);
          // The buttons are tinted only now, once the panel is visible, so the initial selection
          // (MASTER_DATA) shows as selected.
          UpdateSearchModeButtons();
          MonoSingleton<SceneManager>.instance.HideLoading();
        };
        service.isLoading = false;
        ProtocolManager.Request(service);
      }
      // The loading overlay is shown after the request is queued and is hidden again by the
      // precheck handler.
      MonoSingleton<SceneManager>.instance.ShowLoading();
    }

    void UpdateSearchModeButtons() {
      foreach(var selectSearchModeButton in selectSearchModeButtons) { 
        selectSearchModeButton.OnResultTapThisButton(selectedSearchType);
      }
    }

    void SearchMasterData(string rawText) {
      // Same text and mode as the last run: the current results are kept. This check runs before
      // the empty check, and empty text also returns early, leaving both the results and the
      // remembered query unchanged.
      if (beforeSearchType == selectedSearchType && beforeInputText == rawText) {
        return;
      }
      if (string.IsNullOrEmpty(rawText)) {
        return;
      }
      beforeInputText = rawText;
      beforeSearchType = selectedSearchType;
      // Old rows are dropped immediately, even in user mode, where the new rows only arrive later
      // with the server response.
      contents.Clear();

      var charMidList = new List<long>();
      var accsMidList = new List<long>();
      var skillIdList = new List<int>();
      
      // Lowercased and split on ASCII and full-width spaces, with empty pieces dropped: "Fire
      // Sword" gives ["fire","sword"]. A record matches only if every piece is a substring of its
      // lowercased name.
      var texts = rawText.ToLower().Split(new string[]{" ", "　"}, System.StringSplitOptions.RemoveEmptyEntries);
      charMidList.AddRange(MonoSingleton<DataManager>.instance.AllCharacterList()
                                                             .Where(ch => {
                                                                      if (System.Array.IndexOf(hideCharacterMids, ch.id) != -1) return false;
                                                                      var checkText = ch.name.ToLower();
                                                                      foreach (var text in texts) {
                                                                        if (checkText.IndexOf(text) == -1) return false;
                                                                      }
                                                                      return true;
                                                                    })
                                                             .Select(ch => ch.id));
      accsMidList.AddRange(MonoSingleton<DataManager>.instance.AllEquipmentList()
                                                              .Where(ac => {
                                                                       if (System.Array.IndexOf(hideAccessoryMids, ac.id) != -1) return false;
                                                                       var checkText = ac.name.ToLower();
                                                                       foreach (var text in texts) {
                                                                         if (checkText.IndexOf(text) == -1) return false;
                                                                       }
                                                                       return true;
                                                                     })
                                                              .Select(ac => ac.id));
      // Skills tied to an accessory (nonzero acceMid) count as hits for that accessory; each word
      // must appear in either the skill's name or its description.
      accsMidList.AddRange(MonoSingleton<DataManager>.instance.AllSkillList()
                                                              .Where(sk => {
                                                                       if (sk.acceMid == 0) return false;
                                                                       if (System.Array.IndexOf(hideAccessoryMids, sk.acceMid) != -1) return false;
                                                                       var checkName = sk.name.ToLower();
                                                                       var checkInfo = sk.info.ToLower();
                                                                       foreach (var text in texts) {
                                                                         if (checkName.IndexOf(text) == -1 && checkInfo.IndexOf(text) == -1) return false;
                                                                       }
                                                                       return true;
                                                                     })
                                                              .Select(sk => sk.acceMid));
      // Without this, an accessory matched by its own name and through a skill, or through several
      // skills, would appear more than once.
      accsMidList = accsMidList.Distinct().ToList();
      // Standalone skills: not hidden, with an element other than Non, not tied to an accessory,
      // and not a level-0 ability; the words are matched against name or description as above.
      skillIdList.AddRange(MonoSingleton<DataManager>.instance.AllSkillList()
                                                              .Where(sk => {
                                                                       if (System.Array.IndexOf(hideSkillids, sk.id) != -1) return false;
                                                                       if (sk.attr == ElementAttribute.Non) return false;
                                                                       if (sk.acceMid != 0) return false;
                                                                       if (sk.type == (int)MasterData.Skill.Type.ABILITY && sk.level == 0) return false;
                                                                       var checkName = sk.name.ToLower();
                                                                       var checkInfo = sk.info.ToLower();
                                                                       foreach (var text in texts) {
                                                                         if (checkName.IndexOf(text) == -1 && checkInfo.IndexOf(text) == -1) return false;
                                                                       }
                                                                       return true;
                                                                     })
                                                              .Select(sk => sk.id));

      // The overlay stays up until the loader's onLoad callback hides it after ConvertSetData.
      MonoSingleton<SceneManager>.instance.ShowLoading(false);
      if (selectedSearchType == SEARCH_TYPE.MASTER_DATA) {
        ShowMasterData(charMidList, accsMidList, skillIdList);
      } else {
        LoadUserData(charMidList, accsMidList, skillIdList);
      }
    }

    /// <summary>
    /// Sends the matched ids to the server and turns the returned entries into icon data.
    /// Characters are sorted by rarity descending, then attribute; accessories by rarity
    /// descending; and skill holders by skill type, then rarity descending, then attribute.
    /// </summary>
    void LoadUserData(List<long> charMidList, List<long> accsMidList, List<int> skillIdList) {
      ProtocolService.DefaultService service = new ProtocolService.DefaultService();
      {
        service.url = "book/search/";
        service.request.param.Add("cmids", charMidList.ToArray());
        service.request.param.Add("amids", accsMidList.ToArray());
        service.request.param.Add("skids", skillIdList.ToArray());

        service.onRecieveResponse += response => {
          var showDataList = new List<object>();
          object postObject;
          // A key that is absent from the response simply contributes no entries, so an empty
          // reply yields an empty grid.
          var param = service.responseObject.param;
          if (param.TryGetValue("chars", out postObject)) {
            showDataList.AddRange((postObject as object[]).Select(p => {
              var data = new CharacterIconBase.Data(p as IDictionary<string, object>);
              // Registering each mid here lets the later loader.Load fetch the icons these entries
              // need.
              charAsset.AddLoadMasterId(data.mid);
              return data;
            })
            .OrderByDescending(ch => ch.rare)
            .ThenBy(ch => ch.attr)
            .Select(ch => (object)ch));
          }
          if (param.TryGetValue("accss", out postObject)) {
            showDataList.AddRange((postObject as object[]).Select(p => {
              var data = new AccessoryIconBase.Data(p as IDictionary<string, object>);
              accsAsset.AddLoadMasterId(data.mid);
              return data;
            })
            .OrderByDescending(ac => ac.rare)
            .Select(ac => (object)ac));
          }
          // Skill results come back as character icon data carrying a skillid, which the sort uses
          // to look up the skill's type.
          if (param.TryGetValue("skills", out postObject)) {
            showDataList.AddRange((postObject as object[]).Select(p => {
              var data = new CharacterIconBase.Data(p as IDictionary<string, object>);
              charAsset.AddLoadMasterId(data.mid);
              return data;
            })
            .OrderBy(ch => MonoSingleton<DataManager>.instance.GetSkill(ch.skillid).type)
            .ThenByDescending(ch => ch.rare)
            .ThenBy(ch => ch.attr)
            .Select(ch => (object)ch));
          } 
          ConvertSetData(showDataList);
        };
        service.isLoading = false;
        ProtocolManager.Request(service);
      }
    }

    /// <summary>
    /// Builds icon data from master records in the same dictionary form that server entries use,
    /// with numbers stored as strings. Each group is sorted like its counterpart in LoadUserData,
    /// and the groups are appended in the order characters, accessories, leader skills, abilities.
    /// </summary>
    void ShowMasterData(List<long> charMidList, List<long> accsMidList, List<int> skillIdList) {
      var showDataList = new List<object>();
      showDataList.AddRange(charMidList.Select(id => {
        MasterData.Character characterMaster = MonoSingleton<DataManager>.instance.GetCharacter(id);
        var data = new Dictionary<string, object>();
        data.Add("mid", id.ToString());
        data.Add("rare", characterMaster.rare.ToString());
        data.Add("attr", characterMaster.attr.ToString());
        charAsset.AddLoadMasterId(id);
        return new CharacterIconBase.Data(data);
      })
      .OrderByDescending(ch => ch.rare)
      .ThenBy(ch => ch.attr)
      .Select(ch => (object)ch));
      showDataList.AddRange(accsMidList.Select(id => {
        MasterData.Equipment equipmentMaster = MonoSingleton<DataManager>.instance.GetEquipment(id);
        var data = new Dictionary<string, object>();
        data.Add("mid", id.ToString());
        data.Add("rare", equipmentMaster.rare.ToString());
        accsAsset.AddLoadMasterId(id);
        return new AccessoryIconBase.Data(data);
      })
      .OrderByDescending(ac => ac.rare)
      .Select(ac => (object)ac));
      // This query is deferred, so each of the two AddRange calls below evaluates it again.
      var skills = skillIdList.Select(skid => MonoSingleton<DataManager>.instance.GetSkill(skid));
      // Leader skills are shown as the card linked to them, carrying the skill's rarity and id;
      // skills with no linked card are logged and removed by the null filter.
      showDataList.AddRange(skills.Where(sk => sk.type == (int)MasterData.Skill.Type.LEADER)
                                    .Select(sk => {
                                      MasterData.Character ch = MonoSingleton<DataManager>.instance.ConvertFromSkillToCard(sk);
                                      if (ch == null) {
                                        Debug.LogError(sk.id + ":" + sk.name);
                                        return null;
                                      }
                                      var data = new Dictionary<string, object>();
                                      data.Add("mid", ch.id.ToString());
                                      data.Add("attr", ch.attr.ToString());
                                      data.Add("rare", sk.rare);
                                      data.Add("skillid", sk.id.ToString());
                                      charAsset.AddLoadMasterId(ch.id);
                                      return new CharacterIconBase.Data(data);
                                    })
                                    .Where(ch => ch != null)
                                    .OrderByDescending(ch => ch.rare)
                                    .ThenBy(ch => ch.attr)
                                    .Select(ch => (object)ch));

      // Ability matches collapse to one entry per group: the group's first level-1 skill. An
      // ability found at level 3 is therefore shown in its level-1 form, and a group with no
      // level-1 skill is dropped.
      showDataList.AddRange(skills.Where(sk => sk.type == (int)MasterData.Skill.Type.ABILITY)
                                    .Select(ab => ab.group).Distinct()
                                    .Select(group => MonoSingleton<DataManager>.instance.GetGroupSkillList(group).Where(ab=>ab.level==1).ToArray()).Where(array => array != null && array.Length > 0).Select(array => array[0])
                                    .Select(ab => {
                                      MasterData.Character ch = MonoSingleton<DataManager>.instance.ConvertFromSkillToCard(ab);
                                      if (ch == null) {
                                        Debug.LogError(ab.id + ":" + ab.name);
                                        return null;
                                      }
                                      var data = new Dictionary<string, object>();
                                      data.Add("mid", ch.id.ToString());
                                      data.Add("attr", ch.attr.ToString());
                                      data.Add("rare", ab.rare);
                                      data.Add("skillid", ab.id.ToString());
                                      charAsset.AddLoadMasterId(ch.id);
                                      return new CharacterIconBase.Data(data);
                                    })
                                    .Where(ch => ch != null)
                                    .OrderByDescending(ch => ch.rare)
                                    .ThenBy(ch => ch.attr)
                                    .Select(ch => (object)ch));
      ConvertSetData(showDataList);
    }

    /// <summary>
    /// Packs items into five-slot rows. With 12 items, slots fill in order and a row is added the
    /// moment slot 4 is set, giving rows of 5 and 5. The leftover 2 items form a last row with 3
    /// nulls. With 10 items, the result is exactly 2 rows and no partial row.
    /// </summary>
    void ConvertSetData(List<object> showDataList) {
      object[] convert = new object[5];
      foreach(var item in showDataList) {
        if (convert[0] == null) convert[0] = item;
        else if (convert[1] == null) convert[1] = item;
        else if (convert[2] == null) convert[2] = item;
        else if (convert[3] == null) convert[3] = item;
        else if (convert[4] == null) {
          convert[4] = item;
          contents.Add(convert);
          convert = new object[5];
        }
      }
      // The partial last row is kept only if it holds at least one item; an empty search therefore
      // leaves contents empty.
      if (convert[0] != null) {
        contents.Add(convert);
      }
      // Loads the icon assets registered above; on completion the onLoad callback rebuilds the
      // grid.
      loader.Load(true);
    }

    /// <summary>
    /// Scroll view callback: realIndex picks the contents row shown by this recycled item.
    /// </summary>
    void OnInitializeItem(GameObject go, int wrapIndex, int realIndex) {
      var item = go.GetComponent<SearchGameDataResultListItemPrefab>();
      item.Init(loader, contents[realIndex]);
    }

    /// <summary>
    /// Same path as a submit, so pressing the button again with unchanged text and mode does
    /// nothing.
    /// </summary>
    public void OnTapSearchExecuteButton() {
      SearchMasterData(input.value);
    }

    public void OnClose() {
      MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.SearchGameData);
    }
  }
}
