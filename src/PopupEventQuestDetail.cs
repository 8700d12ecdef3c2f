/*
 * Fills the quest detail popup from one detail record, covering the quest row, banner, area bonus,
 * boss and monster icons, drop items and the reward list button, then makes the popup visible. The
 * boss and monster icons are fixed sets placed in the scene. Slots beyond the data are hidden, and
 * data beyond the slots is not shown. The loaders and the record are kept so that OnInitializeItem
 * and the banner tap can use them later.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupEventQuestDetail : MonoBehaviour
{
    [SerializeField] UIScrollView scrollView;
    [SerializeField] UIGrid grid;
    [SerializeField] GameObject dropItemIconPrefab;
    [SerializeField] List<MonsterIcon> bossIcons = new List<MonsterIcon>();
    [SerializeField] List<MonsterIcon> monsterIcons = new List<MonsterIcon>();

    [SerializeField] EventQuestBannerPrefab banner;
    [SerializeField] QuestAreaBonusPrefab areaBonus;
    [SerializeField] QuestSelectItem questSelectItem;
    [SerializeField] GameObject showRewardButton;
    
    QuestData.Loaders loaders;
    ImageLoader imgLoader;
    QuestData.DetailData detailData;

    public System.Action<QuestData.Monster> onClickMonsterIcon;

    public void Show(QuestData.Loaders loaders,ImageLoader imgLoader,  QuestData.DetailData detailData )
    {
        this.loaders = loaders;
        this.imgLoader = imgLoader;
        this.detailData = detailData;

        // クエスト詳細
        questSelectItem.Init(detailData.questData);
        questSelectItem.HideDetailButton();
        // The row is display only here: its detail button is hidden and its collider is turned
        // off, so it cannot be tapped.
        questSelectItem.GetComponent<BoxCollider>().enabled = false;

        // バナー
        if (!string.IsNullOrEmpty(detailData.banner_url) )
        {
            // With a banner URL, the image is loaded through imgLoader; without one, the banner is
            // drawn from bundle assets by chapter and area id.
            banner.Show(imgLoader, detailData.banner_url, true);
        }
        else
        {
            banner.Show(loaders.loader, detailData.chapter_id, detailData.area_id);
        }

        // エリアボーナス
        if (detailData.questData.campaignData == null)
        {
            // The area bonus is shown only when the quest has no campaign; during a campaign it is
            // initialised with null.
            areaBonus.Init(detailData.areaBonus);
        }
        else
        {
            areaBonus.Init(null);
        }

        // ボスアイコン
        for (int i = 0; i < bossIcons.Count; ++i)
        {
            var icon = bossIcons[i];
            // For example, three bosses and five boss slots show slots 0 to 2 and hide slots 3 and
            // 4.
            if ( i < detailData.boss.Count )
            {
                icon.gameObject.SetActive( true );
                icon.Init( loaders.monsterIconAsset, detailData.boss[i] );
                // The handler is read when Show runs, so onClickMonsterIcon must be set before
                // calling Show.
                icon.onClick = onClickMonsterIcon;
            }
            else
            {
                icon.gameObject.SetActive( false );
            }
        }

        // モンスターアイコン
        for (int i = 0; i < monsterIcons.Count; ++i)
        {
            var icon = monsterIcons[i];
            if (i < detailData.monsters.Count)
            {
                icon.gameObject.SetActive(true);
                icon.Init(loaders.monsterIconAsset, detailData.monsters[i]);
                icon.onClick = onClickMonsterIcon;
            }
            else
            {
                icon.gameObject.SetActive(false);
            }
        }

        if (scrollView != null)
        {
            if (grid != null)
            {
                // Old drop icons are removed first, so calling Show again does not stack icons.
                // Without a scroll view or grid, drops are left untouched.
                NGUITools.DestroyChildren(grid.transform);

                foreach (BonusData.Item item in detailData.drops)
                {
                    GameObject obj = NGUITools.AddChild(grid.gameObject, dropItemIconPrefab);
                    MultiTypeIcon icon = obj.GetComponent<MultiTypeIcon>();

                    icon.Init(new BonusData.Loaders(loaders.loader), item, false);
                    icon.AddOnTapToShowDetail(false);
                }

                grid.Reposition();
                scrollView.ResetPosition();
            }
        }

        // 報酬一覧ボタン
        if (showRewardButton != null)
        {
            // A missing button reference skips this step instead of hiding anything.
            showRewardButton.SetActive(detailData.isShowableRewards);
        }

        gameObject.SetActive(true);
    }

    public void OnInitializeItem(GameObject obj, int wrapIndex, int realIndex)
    {
        MultiTypeIcon icon = obj.GetComponent<MultiTypeIcon>();
        // realIndex must be within the drops list, or the indexer throws.
        icon.Init(new BonusData.Loaders(loaders.loader), detailData.drops[realIndex], false);
    }

    public void OnClickBanner()
    {
        // Without an announce URL, tapping the banner does nothing.
        if (!string.IsNullOrEmpty(detailData.announce_url))
        {
            AnnounceWebView.BootParam param = new AnnounceWebView.BootParam();
            param.url = detailData.announce_url;

            MonoSingleton<SceneManager>.instance.AddScene(SceneId.AnnounceWebView, param);
        }
    }
}
