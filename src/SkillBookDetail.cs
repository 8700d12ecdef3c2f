/*
 * Skill book detail scene. Started with a Param, it requests the skill's detail from the server,
 * queues the linked character icon for loading and fills the view once assets load. The lock
 * button sends the toggled lock state, rebuilds the detail from the reply and reports it to the
 * parent. Pressing collection opens the skill detail scene, replacing scenes when reenter is set.
 * Without a Param the scene closes itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SkillBookDetail : MonoBehaviour {
    /// <summary>
    /// Start options: parent receives lock changes and is needed for the lock button, and isMaster
    /// hides that button. reenter changes how the collection button navigates, and useButton shows
    /// or hides the button panel.
    /// </summary>
    public class Param {
        public int skillid;
        public PopupParentInterface parent;
        public bool isMaster;
        public bool reenter;
        public bool useButton = true;

        public Param(int skillid, PopupParentInterface parent = null, bool master = false, bool reenter = false) {
            this.skillid = skillid;
            this.parent = parent;
            this.isMaster = master;
            this.reenter = reenter;
        }
    }

    private class SkillDetailData {
        public long mid;
        public int skillid;
        public int num;
        public bool flock;
        public MasterData.Skill master;

        /// <summary>
        /// Each value is read through ToString and parsed, so a missing key leaves 0 or false, and
        /// a non-numeric value makes Parse throw.
        /// </summary>
        public SkillDetailData(IDictionary<string, object> data) {
            object output;

            if (data.TryGetValue("mid", out output)) {
                mid = long.Parse(output.ToString());
            }
            if (data.TryGetValue("skillid", out output)) {
                skillid = int.Parse(output.ToString());
            }
            if (data.TryGetValue("num", out output)) {
                num = int.Parse(output.ToString());
            }
            if (data.TryGetValue("flock", out output)) {
                // Any nonzero flock means locked.
                flock = int.Parse(output.ToString()) == 0 ? false : true;
            }
            // A skillid of 0 leaves master null, which skips all the skill fields in OnLoadAsset.
            if (skillid != 0) {
                master = DataManager.instance.GetSkill(skillid);
            }
        }
    }

    [SerializeField]
    AssetBundleLoader loader;
    [SerializeField]
    GameObject main;
    [SerializeField]
    CharacterIconBase icon;
    [SerializeField]
    UISprite bgSprite;
    [SerializeField]
    UISprite typeSprite;
    [SerializeField]
    UISprite rareSprite;
    [SerializeField]
    UISprite attrSprite;
    [SerializeField]
    UILabel nameLabel;
    [SerializeField]
    UILabel descLabel;
    [SerializeField]
    UILabel attrLabel;
    [SerializeField]
    UISprite lockBase;
    [SerializeField]
    UISprite lockMark;
    [SerializeField]
    GameObject buttonPanel;

    [SerializeField]
    UITable table;

    CharacterIconAsset charaAsset;
    SkillDetailData detailData;
    Param param;

    void Awake() {
        main.gameObject.SetActive(false);
        // The icon asset is created once per component and reused on later responses.
        if (charaAsset == null) {
            charaAsset = new CharacterIconAsset(loader);
        }
    }

    public void OnStartScene(object obj) {
        param = obj as Param;
        if (param != null) {
            ProtocolService.DefaultService service = new ProtocolService.DefaultService();
            service.url = "card/skilldetail/";
            service.onRecieveResponse += new ProtocolService.ProtocolServiceBase.OnRecieveResponse(OnReceiveSkillBook);
            service.request.param.Add("skillid", param.skillid);
            service.isLoading = false;
            SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);
            ProtocolManager.Request(service);
        } else {
            // With no Param the scene removes itself, deferred through Invoke rather than called
            // during OnStartScene.
            Invoke("OnPressClose", 0.0f);
        }
    }

    void OnReceiveSkillBook(ProtocolService.ProtocolServiceBase service) {
        detailData = new SkillDetailData(service.responseObject.param);
        
        // A mid of 0 means no character icon is queued for loading.
        if (detailData.mid != 0) {
            charaAsset.AddLoadMasterId(detailData.mid);
        }
        SetLockState();

        // Set replaces the onLoad handlers with OnLoadAsset before Load starts.
        EventDelegate.Set(loader.onLoad, OnLoadAsset);
        loader.Load(true);
    }

    public void OnLoadAsset() {
        SceneManager.instance.HideLoading();
        main.gameObject.SetActive(true);

        if (detailData.master != null) {
            CharacterIconBase.Data iconData = new CharacterIconBase.Data() {
                mid = detailData.mid,
                attr = detailData.master.attr,
                rare = detailData.master.rare,
            };
            // The icon shows only when a character id is known.
            if (iconData.mid != 0) {
                icon.gameObject.SetActive(true);
                icon.Init(iconData, charaAsset);
            } else {
                icon.gameObject.SetActive(false);
            }

            CommonAtlasSprite.AttrInfo info = CommonAtlasSprite.GetAttrInfo(detailData.master.attr);
            bgSprite.color = info.col;
            rareSprite.spriteName = CommonAtlasSprite.SkillRareSpriteName(detailData.master.rare, false);
            attrSprite.spriteName = CommonAtlasSprite.GetAttrMarkSpriteName(detailData.master.attr);
            nameLabel.text = detailData.master.name;
            // Colour channels are written as two-digit hex for the tag. For example, 255, 128 and
            // 0 give "ff8000".
            attrLabel.text = Localization.Format("CMPS_ATTR_COLOR_TAG_FORMAT", 
                                                 string.Format("{0:x2}{1:x2}{2:x2}", info.col.r, info.col.g, info.col.b),
                                                 info.name.ToString());
            descLabel.text = detailData.master.info;
            // Type 2 selects the ability sprite, and every other type selects the skill sprite.
            typeSprite.spriteName = detailData.master.type == 2 ? "common_ability_info_name" : "common_skill_info_name";
            typeSprite.MakePixelPerfect();
        }

        // The lock button needs a parent to notify, a non-master view and an active icon.
        lockBase.gameObject.SetActive((param.parent != null) && !param.isMaster && icon.gameObject.activeSelf);

        buttonPanel.SetActive(param.useButton);

        table.Reposition();
    }

    void SetLock(bool flock) {
        ProtocolService.DefaultService service = new ProtocolService.DefaultService();
        service.url = "card/skilllock/";
        service.onRecieveResponse += new ProtocolService.ProtocolServiceBase.OnRecieveResponse(OnReceiveLock);
        service.request.param.Add("skillid", detailData.skillid);
        // The lock state is sent as "1" or "0".
        service.request.param.Add("flock", flock ? "1" : "0");
        service.isLoading = false;
        SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);
        ProtocolManager.Request(service);
    }

    void OnReceiveLock(ProtocolService.ProtocolServiceBase service) {
        SceneManager.instance.HideLoading();

        // The reply replaces detailData as a whole, so every field, including mid and master,
        // follows the server's latest values.
        detailData = new SkillDetailData(service.responseObject.param);
        SetLockState();

        if (param.parent != null) {
            param.parent.OnChangeBookLockState(detailData.skillid, detailData.flock);
        }
    }

    void SetLockState() {
        if (detailData.flock) {
            lockBase.spriteName = "help_btn_bg";
            lockMark.spriteName = "mark_lock";
        } else {
            lockBase.spriteName = "help_btn_bg_off";
            lockMark.spriteName = "mark_lock_off";
        }
    }

    public void OnPressLockButton() {
        SetLock(!detailData.flock);
    }

    public void OnPressCollection() {
        // This local param shadows the field, and this.param below is the scene's Param.
        SkillDetail.BootParam param = new SkillDetail.BootParam();
        param.skillId = detailData.skillid;

        // When reentering, this scene and the SkillDetail scene are removed before a new
        // SkillDetail scene is added. Otherwise SkillDetail is added first and this scene then
        // closes.
        if (this.param.reenter) {
            SceneManager.instance.RemoveScene(SceneId.SkillBookDetail);

            SceneManager.instance.RemoveScene(SceneId.SkillDetail);
            SceneManager.instance.AddScene(SceneId.SkillDetail, param);
        } else {
            SceneManager.instance.AddScene(SceneId.SkillDetail, param);
            OnPressClose();
        }
    }

    public void OnPressClose() {
        SceneManager.instance.RemoveScene(SceneId.SkillBookDetail);
    }
}
