/*
 * Shows one accessory as a plate: the picture from an asset bundle atlas, a rarity frame, an awake
 * mark and, for rarities 60 and 65, a flash effect. Init stores the ids and calls Setup. Setup
 * falls back to an empty-slot frame when there is no mid, no loader or no atlas. SetPositionInfo
 * is called separately to fill pid and pos, and OnTap hands them back with mid and eid to the
 * onTap delegate.
 */
using UnityEngine;

public class AccessaryPlate : MonoBehaviour {
    public delegate void OnTapCallback(int mid, string eid, int pid, int pos);
    public OnTapCallback onTap;

    [SerializeField]
    private UISprite imageSprite;
    [SerializeField]
    private UISprite frameSprite;
    [SerializeField]
    private FlashIcon flashIcon;
    [SerializeField]
    private UISprite awakeSprite;

    int mid;
    string eid;
    int awake;
    int pid;
    int pos;

    public void Init(
        int mid = 0, 
        string eid = null, 
        int awake = 0, 
        AssetBundleLoader loader = null,
        AccessaryPlateAsset.AtlasCache cache = null)
    {
        this.mid = mid;
        this.eid = eid;
        this.awake = awake;
        // Setup returns false in three cases, and here the frame switches to the empty-slot sprite
        // while the picture and flash are hidden. When only the atlas fails to load, the awake
        // mark that Setup already showed stays visible.
        if (!Setup(mid, awake, loader, cache))  // no accessory
        {
            frameSprite.spriteName = "frame_accessory_icon_noaccessory";
            imageSprite.gameObject.SetActive(false);
            EnableFlashIcon(false);
        }
    }

    bool Setup(int mid, int awake, AssetBundleLoader loader, AccessaryPlateAsset.AtlasCache cache)
    {
        if (mid == 0 || loader == null)
        {
            awakeSprite.gameObject.SetActive(false);
            return false;
        }
        awakeSprite.gameObject.SetActive(true);
        // The awake count goes into the sprite name as is, so awake 3 selects revo_3.
        awakeSprite.spriteName = "revo_" + awake.ToString();

        var atlas = AccessaryPlateAsset.LoadAtlas(loader, mid, cache);
        if (atlas == null)
        {
            return false;
        }

        imageSprite.atlas = atlas;
        imageSprite.spriteName = AccessaryPlateAsset.GetSpriteName(mid);
        imageSprite.gameObject.SetActive(true);
        var master = MonoSingleton<DataManager>.instance.GetEquipment(mid);
        if (master != null && (master.rare == 60 || master.rare == 65))
        {
            EnableFlashIcon(true, master.rare);
        }
        else
        {
            EnableFlashIcon(false);
        }

        // A missing master gives an empty rarity name, which leaves the bare prefix
        // common_aframe02_.
        frameSprite.spriteName = "common_aframe02_" + FrameRarityName(master);
        return true;
    }

    void EnableFlashIcon(bool enable, int rare = 60)
    {
        if(enable)
        {
            if(rare == 65)
            {
                // Rarity 65 uses the S110_ frame set, and every other enabled rarity uses the 110_
                // set.
                flashIcon.namePrefix = "S110_";
            }
            else
            {
                flashIcon.namePrefix = "110_";
            }
            flashIcon.gameObject.SetActive(true);
        }
        else
        {
            flashIcon.gameObject.SetActive(false);
        }
    }

    string FrameRarityName(MasterData.Equipment master)
    {
        if (master == null)
        {
            return string.Empty;
        }
        return CommonAtlasSprite.CharRarityName(master.rare);
    }

    public void SetPositionInfo(int pid, int pos)
    {
        this.pid = pid;
        this.pos = pos;
    }

    public void OnTap()
    {
        if (onTap != null)
        {
            onTap.Invoke(mid, eid, pid, pos);
        }
    }

    public bool enableCollider
    {
        get { return GetComponent<BoxCollider>().enabled; }
        set { GetComponent<BoxCollider>().enabled = value; }
    }
}
