/*
 * Drives the latent-skill unlock popup through two server round trips. Show sends the character's
 * cid to the unlock endpoint. The reply's material list is stored, and the material icons, the
 * character icon and the "common/latent" bundle are queued on the shared loader; OnLoadAsset then
 * fills the material slots, the character panel and the skill panel. OnClickExecute sends the
 * execute request; on success the listed sound effects are loaded, OnLoadSE plays the
 * "senzaikaihou" Spine animation with one clip per "se" event, and OnComplete hides the popup and
 * reports through onClose.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterDetailUnlock : MonoBehaviour {

    public delegate void OnCloseCallback(bool done);
    /// <summary>
    /// Invoked only from OnComplete with execData.success; closing through OnClickClose does not
    /// call it.
    /// </summary>
    public OnCloseCallback onClose;

    #region EditorParams

    [SerializeField] AssetBundleLoader loader;
    [SerializeField] SpineUtility spine;
    [SerializeField] UIGrid grid;
    [SerializeField] Commons.LongTap button;

    [SerializeField] CharacterIconBase charIcon;
    [SerializeField] UILabel charLevel;
    [SerializeField] UILabel charName;

    [SerializeField] UISprite bgSprite;
    [SerializeField] UISprite attrSprite;
    [SerializeField] UISprite rareSprite;
    [SerializeField] UILabel nameLabel;
    [SerializeField] UILabel attrLabel;
    [SerializeField] UILabel descLabel;

    [SerializeField] List<LatentSkillItem> items = new List<LatentSkillItem>();

    #endregion

    /// <summary>
    /// Set by Show and read by every later step, so Show must run before the other handlers.
    /// </summary>
    CharacterDetailData.Detail detailData;
    /// <summary>
    /// Both icon helpers are created on the first unlock response and reused on later opens, and
    /// both are built over the same loader.
    /// </summary>
    CharacterIconAsset iconAsset;
    ItemIconAsset itemAsset;

    /// <summary>
    /// Refilled on each unlock response and read by OnLoadAsset, both to fill the slots and to
    /// decide whether the unlock button is enabled.
    /// </summary>
    List<LatentSkillItem.Material> materials = new List<LatentSkillItem.Material>();

    public void Show(
		CharacterDetailData.Detail data,
		OnCloseCallback callback)
    {
		detailData = data;
	    onClose = callback;

		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "card/uskill/unlock/";
        service.request.param.Add("cid", detailData.cid);
		service.onRecieveResponse += OnReceiveUnlock;
        // The connect indicator shown here stays up through both the request and the asset load;
        // OnLoadAsset hides it.
        service.isLoading = false;
        SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);
		ProtocolManager.Request(service);
    }

	void OnReceiveUnlock(ProtocolService.ProtocolServiceBase service)
	{
        if (iconAsset == null)
        {
            iconAsset = new CharacterIconAsset(loader);
        }

        if (itemAsset == null)
        {
            itemAsset = new ItemIconAsset(loader);
        }

        // Drops whatever the loader held from an earlier load, such as sound effects from a
        // previous execute, before this popup's assets are queued.
        loader.Clear();

        materials.Clear();
		object obj;
        if (service.responseObject.param.TryGetValue("materials", out obj))
		{
            // The materials value is read as an object array whose rows are dictionaries, and each
            // row becomes one Material.
            foreach (object row in obj as object[])
            {
                materials.Add(new LatentSkillItem.Material(row as IDictionary<string, object>));
            }
        }

        foreach (var mt in materials)
        {
            itemAsset.AddLoadMasterId(mt.category, mt.type, mt.mid);
        }

        iconAsset.AddLoadMasterId(detailData.mid);
        loader.Add("common/latent");

        // Set replaces the onLoad handlers, so only OnLoadAsset runs when this load finishes, even
        // if OnLoadSE was attached by an earlier execute.
        EventDelegate.Set(loader.onLoad, OnLoadAsset);
        loader.Load(true);
	}

    public void OnLoadAsset()
    {
        SceneManager.instance.HideLoading();
        gameObject.SetActive(true);

        // The slot count is fixed by the items list, so extra slots get null. For example, with 3
        // slots and 2 materials the third slot gets Init(itemAsset, null), and any materials
        // beyond the slot count are not shown.
        for (int i = 0; i < items.Count; ++i)
        {
            if (i < materials.Count)
            {
                items[i].Init(itemAsset, materials[i]);
            }
            else
            {
                items[i].Init(itemAsset, null);
            }
        }
        grid.Reposition();

        // The button is enabled only when every material has owned >= need; owned 2 against need 3
        // disables it. With no materials it stays enabled.
        bool enable = true;
        foreach (var mt in materials)
        {
            if (mt.owned < mt.need)
            {
                enable = false;
                break;
            }
        }
        button.isEnabled = enable;

        charIcon.Init(detailData, iconAsset, loader);

        MasterData.Character master = DataManager.instance.GetCharacter(detailData.mid);
        if (master != null)
        {
            charName.text = master.name;
            // A master-type detail shows only the max-level text; any other detail shows both the
            // current and the max level.
            if (detailData.isMaster)
            {
                charLevel.text = Localization.Format("POP_CHARA_MAXLV_FORMAT", detailData.maxlevel);
            }
            else
            {

                charLevel.text = Localization.Format("POP_CHARA_LV_FORMAT", detailData.level, detailData.maxlevel);
            }
        }
        else
        {
            charName.text = string.Empty;
            charLevel.text = string.Empty;
        }

        // If the latent skill has no master, the skill panel keeps whatever it showed before.
        MasterData.Skill skill = detailData.latentSkill.master;
        if (skill != null)
        {
            bgSprite.color = CommonAtlasSprite.GetAttrColor(skill.attr);
            attrSprite.spriteName = CommonAtlasSprite.GetAttrMarkSpriteName(skill.attr);
            attrSprite.MakePixelPerfect();
            rareSprite.spriteName = CommonAtlasSprite.SkillRareSpriteName(skill.rare, false);
            nameLabel.text = skill.name;
            descLabel.text = skill.info;
            // An attr outside 1–6 leaves "-" in the attribute label.
            string attrName = "-";
            switch (skill.attr)
            {
                case 1: attrName = Localization.Get("CMN_ATTR_FIRE_COLOR"); break;
                case 2: attrName = Localization.Get("CMN_ATTR_WATER_COLOR"); break;
                case 3: attrName = Localization.Get("CMN_ATTR_TREE_COLOR"); break;
                case 4: attrName = Localization.Get("CMN_ATTR_LIGHT_COLOR"); break;
                case 5: attrName = Localization.Get("CMN_ATTR_DRAK_COLOR"); break;
                case 6: attrName = Localization.Get("CMN_ATTR_GOD_COLOR"); break;
            }
            attrLabel.text = Localization.Format("CHR_DETAIL_ATTR_FORMAT", attrName);
        }
    }
    
    /// <summary>
    /// 解放するボタン
    /// </summary>
    public void OnClickExecute()
	{
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "card/uskill/unlock/execute/";
        service.request.param.Add("cid", detailData.cid);
		service.onRecieveResponse += OnReceiveUnlockExec;
        service.isLoading = false;
        SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);
		ProtocolManager.Request(service);
	}
    
    ExecData execData;
    void OnReceiveUnlockExec(ProtocolService.ProtocolServiceBase service)
	{
        // Success means the status value reads as "0"; any other status, or none at all, leaves
        // success false.
        execData = new ExecData(service.responseObject.param);
        if (execData.success)
        {
            loader.Clear();
            foreach (int id in execData.seids)
            {
                loader.Add("se/" + id);
            }
            EventDelegate.Set(loader.onLoad, OnLoadSE);
            loader.Load(true);
	    }
        else
        {
            // On failure only the indicator is hidden; the popup stays open and onClose is not
            // called.
            SceneManager.instance.HideLoading();
        }
	}

    /// <summary>
    /// Parses the execute response. With null data it keeps success false and both lists empty;
    /// clips is filled later by OnLoadSE.
    /// </summary>
    public class ExecData
    {
	    public bool success;
	    public List<int> seids = new List<int>();
        public List<AudioClip> clips = new List<AudioClip>();
        public ExecData(IDictionary<string, object> data)
        {
            if (data == null)
            {
                return;
            }

            object obj;
            if (data.TryGetValue("status", out obj))
            {
                // The status is compared through ToString, so both a numeric 0 and the string "0"
                // count as success.
                success = obj.ToString() == "0";
            }

            if (data.TryGetValue("seids", out obj))
            {
                foreach (object row in obj as object[])
                {
                    // Each id is read through ToString and int.Parse, so numeric and string
                    // entries are both accepted.
                    seids.Add(int.Parse(row.ToString()));
                }
            }
        }
    }

    /// <summary>
    /// Counts how many clips OnEvent has played in the current animation; OnLoadSE resets it.
    /// </summary>
    int seIndex;
    public void OnLoadSE()
    {
        SceneManager.instance.HideLoading();

        seIndex = 0;
        execData.clips.Clear();
        foreach (int id in execData.seids)
        {
            // Each clip is loaded from path "se/<id>" under the asset name <id>, in seids order,
            // so the nth "se" event plays the nth clip.
            execData.clips.Add(loader.LoadObject("se/" + id, id.ToString()) as AudioClip);
        }

        spine.gameObject.SetActive(true);
        spine.Create(
            SpineUtility.Load(new SpineUtility.SpineAssetDirect("common/latent", "motion"), loader)
            );
        spine.sortingOrder = 10;
        Spine.TrackEntry entry = spine.SetAnimation("senzaikaihou", false);
        if (entry != null)
        {
            entry.Event += OnEvent;
            entry.Complete += OnComplete;
        }
        else
        {
            // If the animation cannot start, completion runs at once with a null state, so the
            // popup still closes and reports the result.
            OnComplete(null, 0, 0);
        }
    }

    void OnEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        // Events with other names are ignored. "se" events after the clips run out play nothing;
        // with 2 clips and 3 events, the third is silent.
        if (e.ToString() == "se")
        {
            // SE再生
            if (seIndex < execData.clips.Count)
            {
                SoundManager.instance.PlaySE(execData.clips[seIndex++]);
            }
        }
    }
    void OnComplete(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        // The popup is hidden before the callback, so the receiver sees it already closed.
        gameObject.SetActive(false);
        if (onClose != null)
        {
            onClose(execData.success);
        }
    }
    public void OnClickClose()
    {
        // Closes without invoking onClose.
        gameObject.SetActive(false);
    }

    public void OnItemClick(LatentSkillItem item)
    {
        // Opens the item detail scene for the tapped material's mid.
        SceneManager.instance.AddScene(SceneId.ItemDetail, new ItemDetail.BootParam(item.matelial.mid));
    }
}
