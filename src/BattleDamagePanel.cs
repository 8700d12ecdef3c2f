/*
 * Displays one row of a battle's maximum-damage ranking. Init fills in the skill plate, rank, name
 * and damage, and shows either a static character icon or a Spine character with its stencil mask.
 * StartAnimation then waits out a delay, reveals the row and plays its animation. Init must run
 * first, because the use_icon flag it sets tells the coroutine whether to drive the Spine
 * character. When OnFinished is called, it passes completion on to the owner's onFinished
 * delegate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattleDamagePanel : MonoBehaviour
{
    public delegate void OnAnimationFinished();

    /// <summary>
    /// Assigned by the owner. When it is null, OnFinished does nothing.
    /// </summary>
    public OnAnimationFinished onFinished;

    [SerializeField] UIAnimation animation;
    [SerializeField] UISprite bgSprite;
    [SerializeField] PlainCharacterIcon icon;
    [SerializeField] UISprite plateSprite;
    [SerializeField] UISprite rareSprite;
    [SerializeField] UILabel skillLabel;
    [SerializeField] UISprite rankSprite;
    [SerializeField] UILabel nameLabel;
    [SerializeField] UILabel dmgLabel;
    [SerializeField] SpineUtility spineChara;
    [SerializeField] UI2DSprite spineMask;
    /// <summary>
    /// Child objects that Init hides and that CoStart shows only after the delay has passed.
    /// </summary>
    [SerializeField] List<GameObject> panels = new List<GameObject>();
    /// <summary>
    /// For enemy rows, CoStart mirrors these transforms horizontally by negating their x scale.
    /// </summary>
    [SerializeField] List<Transform> inverts = new List<Transform>();

    UIWidget _widget;
    /// <summary>
    /// True when Init received an icon asset. It picks the icon path over the Spine path in both
    /// Init and CoStart.
    /// </summary>
    bool use_icon;
    public UIWidget widget
    {
        get
        {
            // Looks up the component on first access and caches it. The lookup runs again only
            // while the cache is null.
            return _widget ?? (_widget = GetComponent<UIWidget>());
        }
    }

    public void Init(BattleData.BattleParty chara, BattleData.MaxDamageRanking dmg, CharacterIconAsset asset, AssetBundleLoader loader, int number, int order)
    {
        //グロでパネル開いた場合に、遅延再生中に非アクティブ扱いにセットされるので、初期化時に強制的にアクティブにする
        gameObject.SetActive(true);

        use_icon = (asset != null);

        foreach (var p in panels)
        {
            p.SetActive(false);
        }

        // A row without a skill master falls back to the no-ability plate and leaves the rarity
        // and skill text blank.
        if (dmg.master != null)
        {
            plateSprite.spriteName = "type_" + CommonAtlasSprite.ConvertAttr(dmg.master.attr).ToString();
            rareSprite.spriteName = CommonAtlasSprite.SkillRareSpriteName(dmg.master.rare, true);
            skillLabel.text = dmg.master.name;
        }
        else
        {
            plateSprite.spriteName = "no_ability2";
            rareSprite.spriteName = string.Empty;
            skillLabel.text = string.Empty;
        }
        plateSprite.MakePixelPerfect();

        // The rank number becomes part of the sprite name, so rank 2 gives ranking_text_2.
        rankSprite.spriteName = string.Format("ranking_text_{0}", dmg.rank);
        rankSprite.MakePixelPerfect();

        nameLabel.text = chara.name;
        dmgLabel.text = dmg.damage.ToString();

        if (use_icon)
        {
            icon.gameObject.SetActive(true);
            spineChara.gameObject.SetActive(false);
            spineMask.gameObject.SetActive(false);
            icon.Init(chara, asset);
        }
        else
        {
            icon.gameObject.SetActive(false);
            spineChara.gameObject.SetActive(true);
            spineMask.gameObject.SetActive(true);
            spineChara.SetAsset("char", chara.mid, "motion");
            // The same number goes to Create here and to the mask's stencilNumber below, so the
            // character and its mask share one value. Order sets the Spine sorting order.
            spineChara.Create(loader, string.Empty, SpineUtility.spineShaderame, number);
            spineChara.sortingOrder = order;

            // Each row builds its own Material, so setting stencilNumber on it does not touch
            // other rows' masks.
            spineMask.material = new Material(Shader.Find(SpineUtility.spriteMaskShaderame));
            if (spineMask.material.HasProperty("stencilNumber"))
                spineMask.material.SetInt("stencilNumber", number);
        }
	}

    public void StartAnimation(bool is_player, float delay)
    {
        StartCoroutine(CoStart(is_player, delay));
    }

    IEnumerator CoStart(bool is_player, float delay)
    {
        if (delay > 0.0f)
        {
            yield return new WaitForSeconds(delay);
        }

        foreach (var p in panels)
        {
            p.SetActive(true);
        }

        if (!use_icon)
        {
            // Gives each Spine row its own playback speed between 0.8 and 1.2.
            spineChara.timeScale = UnityEngine.Random.Range(0.8f, 1.2f);
            spineChara.SetAnimation(CHRANIM.ABILITY.ToText(0), true, !is_player);
            // Waits one frame after starting the Spine animation, before the background is set and
            // the row animation plays.
            yield return 0;
        }

        if (is_player)
		{
			bgSprite.spriteName = "battle_frame_ranking_list_blue";
		}
		else
		{
			foreach (var t in inverts)
			{
				t.localScale = new Vector3(-t.localScale.x, t.localScale.y, t.localScale.z);
			}
			bgSprite.spriteName = "battle_frame_ranking_list_red";
		}
		// Plays only after the background is chosen and, for enemies, after the mirroring.
		animation.Play(true);
    }

    public void OnFinished()
    {
        if (onFinished != null)
        {
            onFinished();
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

}
