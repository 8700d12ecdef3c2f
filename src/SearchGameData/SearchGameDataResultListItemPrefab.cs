/*
 * Fills one row of search results: each of the five slots has both a character icon and an
 * accessory icon, and the exact runtime type of the slot's data decides which one is shown while
 * the other is hidden. Tapping an icon opens the matching detail scene.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SearchGameData {
  public class SearchGameDataResultListItemPrefab : MonoBehaviour {
    CharacterIconAsset charAsset;
    AccessoryIconAsset accsAsset;
    [SerializeField] List<CharacterIconBase> charIcons = new List<CharacterIconBase>();
    [SerializeField] List<AccessoryIconBase> accsIcons = new List<AccessoryIconBase>();

    /// <summary>
    /// The asset holders are created once per instance and reused whenever the scroll view recycles
    /// this row. Slots at or beyond datas.Length are left as they were; rows built by
    /// SearchGameData always have five.
    /// </summary>
    internal void Init(AssetBundleLoader loader, object[] datas) {
      if (charAsset == null) {
        charAsset = new CharacterIconAsset(loader);
      }
      if (accsAsset == null) {
        accsAsset = new AccessoryIconAsset(loader);
      }
      for(int i=0; i<5; i++) {
        if (i < datas.Length) {
          var data = datas[i];
          if (data != null) {
            // This is an exact type match, so a subclass of either data type falls through to the
            // branch that hides both icons.
            if (data.GetType() == typeof(CharacterIconBase.Data)) {
              var charIcon = charIcons[i];
              charIcon.gameObject.SetActive(true);
              charIcon.Init(data as CharacterIconBase.Data, charAsset);
              charIcon.onClickCallback = (CharacterIconBase icon) => {
                // Skill-type cards open the skill detail for the entry's skillid; other cards open
                // the character detail, as master data when the entry has no cid.
                if (MonoSingleton<DataManager>.instance.GetCharacter(icon.data.mid).type == MasterData.Character.TYPE.SKILL) {
                  MonoSingleton<SceneManager>.instance.AddScene(SceneId.SkillBookDetail, new SkillBookDetail.Param(icon.data.skillid));
                } else {
                  MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterDetail,
                  new CharacterDetailData.BootParam {
                    mid = icon.data.mid,
                    cid = icon.data.cid,
                    isMaster = string.IsNullOrEmpty(icon.data.cid),
                  });
                }
              };
              accsIcons[i].gameObject.SetActive(false);
            } else if (data.GetType() == typeof(AccessoryIconBase.Data)) {
              charIcons[i].gameObject.SetActive(false);
              var accsIcon = accsIcons[i];
              accsIcon.gameObject.SetActive(true);
              accsIcon.Init(data as AccessoryIconBase.Data, accsAsset);
              accsIcon.onClickCallback = (AccessoryIconBase icon) => {
                // An entry with no eid opens as master data.
                MonoSingleton<SceneManager>.instance.AddScene(SceneId.AcceDetail,
                new AcceDetail.BootParam {
                  mid = icon.data.mid,
                  eid = icon.data.eid,
                  isMaster = string.IsNullOrEmpty(icon.data.eid),
                });
              };
            } else {
              charIcons[i].gameObject.SetActive(false);
              accsIcons[i].gameObject.SetActive(false);
            }
          } else {
            charIcons[i].gameObject.SetActive(false);
            accsIcons[i].gameObject.SetActive(false);
          }
        }
      }
    }
  }
}
