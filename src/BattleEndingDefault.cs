/*
 * Runs the default end-of-battle screen that lists the maximum-damage rankings. AddAssets stores
 * the battle direction and, when icons are in use, queues an icon load for each ranked character.
 * StartAnimation stores the callback and flags, then replays the main tween. OnFadeIn stacks and
 * initializes one row per ranking, up to the number of panels, and starts the rows 0.1 seconds
 * apart. Only the last row reports completion: that shows the touch sprite and, with autoSkip,
 * presses it after one second. OnPress then hides the screen and calls OnFinish. AddAssets must
 * run before OnFadeIn, which reads battleDirecttion and iconAsset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

public class BattleEndingDefault : BattleEnding
{
    [SerializeField] UITweener mainPanel;
    [SerializeField] GameObject touchSprite;
    [SerializeField] UILabel turnLabel;
    [SerializeField] List<BattleDamagePanel> panels = new List<BattleDamagePanel>();
    bool isRec;
    bool autoSkip;
    BattleData.BattleDirection battleDirecttion;

    /// <summary>
    /// Reused while the direction keeps using icons. Set to null when it does not, which sends
    /// every row down the Spine path in Init.
    /// </summary>
    CharacterIconAsset iconAsset;
    AssetBundleLoader loader;

    void Awake()
    {
        // Hides every row at startup so panels without a ranking are never shown.
        foreach (var p in panels)
        {
            p.gameObject.SetActive(false);
        }
    }

    public override void AddAssets(BattleData.BattleDirection direct, AssetBundleLoader loader)
	{
        battleDirecttion = direct;
        this.loader = loader;
        if (battleDirecttion.use_icon)
        {
            if (iconAsset == null)
                iconAsset = new CharacterIconAsset(loader);
        }
        else
        {
            iconAsset = null;
        }

        if(iconAsset != null)
        {
            foreach (var dmg in battleDirecttion.maxDamages)
            {
                // is_player decides which roster dmg.index indexes into.
                var chara = (dmg.is_player) ? battleDirecttion.players[dmg.index] : battleDirecttion.enemies[dmg.index];
                if (chara.mid != 0)
                {
                    iconAsset.AddLoadMasterId(chara.mid);
                }
            }
        }
        turnLabel.text = Localization.Format("BTL_TURN_FORMAT", direct.turnnum);
    }

    public override void LoadAssets(AssetBundleLoader loader)
    { }

    public override void StartAnimation(OnFinishDelegate onFinish, bool isRec, bool autoSkip)
    {
        this.onFinish = onFinish;
        this.isRec = isRec;
        this.autoSkip = autoSkip;
        gameObject.SetActive(true);
        mainPanel.ResetToBeginning();
        mainPanel.PlayForward();
    }

    public void OnFadeIn()
    {
        List<BattleDamagePanel> pnls = new List<BattleDamagePanel>();
        // Takes only the first maxDamages.Count panels. With 5 panels and 3 rankings, 3 rows are
        // used. Rankings beyond the panel count are not shown.
        for (int i = 0; i < panels.Count; i++)
        {
            if (i < battleDirecttion.maxDamages.Count)
            {
                pnls.Add(panels[i]);
            }
        }


		float maxheight = 0;
		foreach (var p in pnls)
		{
			maxheight += p.widget.height;
		}
		// Stacks the rows top-down, centred on y 0. Three rows of height 100 give maxheight 300
		// and startY 150, so the rows land at y 100, 0 and -100.
		float startY = maxheight/2;
		// Each row gets its own stencil number, starting at 1. Its sorting order starts at 200 and
		// rises by 10 per row.
		int addNumber = 1;
		int addDepth = 200;
        for (int i = 0; i < pnls.Count; i++)
        {
            var p = pnls[i];
            // Clears any callback left from an earlier run, so only the last row set below
            // reports.
            p.onFinished = null;
			p.transform.localPosition = new Vector3(0, startY - p.widget.height / 2, 0);

			var dmg = battleDirecttion.maxDamages[i];
            var chara = (dmg.is_player) ? battleDirecttion.players[dmg.index] : battleDirecttion.enemies[dmg.index];
			p.Init(chara, dmg, iconAsset, loader, addNumber, addDepth);
			addNumber++;
			addDepth += 10;
			startY -= p.widget.height;
		}

        float delay = 0.0f;
        BattleDamagePanel lastPanel = (pnls.Count > 0 ? pnls[pnls.Count - 1] : null);
        if (lastPanel != null)
        {
            lastPanel.onFinished = OnAnimationFinished;
        }
        for (int i = 0; i < pnls.Count; i++)
        {
            var p = pnls[i];
            var dmg = battleDirecttion.maxDamages[i];
            p.StartAnimation(dmg.is_player, delay);
            delay += 0.1f;
            // After the loop lastPanel is the final row, so the fallback below runs only when
            // there are no rows at all.
            lastPanel = p;
        }

        if (lastPanel == null)
        {
            // With no rows there is nothing to wait for, so completion runs at once.
            OnAnimationFinished();
        }
    }

    void OnAnimationFinished()
    {
        touchSprite.SetActive(true);
        // Defers StopCapture by one frame using UniRx.
        Observable.NextFrame().Subscribe(_ =>
        {
            StopCapture();
        });

        if (autoSkip)
        {
            // Invoke finds the method by name, so renaming OnAutoSkip breaks auto-skip without a
            // compile error.
            Invoke("OnAutoSkip", 1.0f);
        }
    }

    void StopCapture()
    {
        if (isRec)
        {
            isRec = false;
        }
    }

    void OnAutoSkip()
    {
        OnPress(true);
    }

    void OnPress(bool isDown)
    {
        // Acts only while the touch sprite is visible, which is after OnAnimationFinished. Hiding
        // the sprite turns a second press into a no-op.
        if (touchSprite.activeSelf && isDown)
        {
            StopCapture();

            gameObject.SetActive(false);
            touchSprite.SetActive(false);
            OnFinish();
        }
    }
}
