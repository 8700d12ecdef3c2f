/*
 * Represents one treasure box in the drop-bonus list. AddAssets only stores the item. OnLoadAssets
 * builds the icon, count label and long-tap hook, picks the closed-box sprite and spine animation
 * prefix from rarity, and hides the spine until opening. Open, optionally delayed through Invoke,
 * plays the open sound and then either runs the box animation, reporting back through onOpened, or
 * reveals the content directly when no callback is given. QuickOpen collapses a pending delay so
 * every box can be opened at once.
 */
using Commons;
using Spine;
using UnityEngine;

public class QuestResultDropBonus : MonoBehaviour
{
	public delegate void OnTapCallback(BonusData.Item item);
	public OnTapCallback onTap;

	public delegate void OnOpenedCallback(QuestResultDropBonus bonus, BonusData.Item item, string animName);
	/// <summary>
	/// Normal boxes call this with (this, null, null) at the "UI_in" animation event. Rare boxes
	/// call it with the item and the rare2 animation name after the first clip completes.
	/// </summary>
	private OnOpenedCallback onOpened;

	public UISprite treasureBox;
	public SpineUtility tboxSpine;

	public GameObject content;
	[SerializeField]
	private MultiTypeIcon icon;
	[SerializeField]
	private UILabel numLabel;

	private BonusData.Item item;
	private string animTypeName;

	[HideInInspector]
	public bool skipOpen = false;

	[HideInInspector]
	public bool isHighRarity
	{
		get;
		protected set;
	}

	public BonusData.Item bonusItem
	{
		get
		{
			return this.item;
		}
	}

	public void AddAssets(QuestData.Loaders loaders, BonusData.Item item)
	{
		this.item = item;
	}

	public void OnLoadAssets(QuestData.Loaders loaders, SpineUtility.SpineAsset spineAsset, bool enableTap)
	{
		this.icon.Init(new BonusData.Loaders(loaders.loader), this.item, false);

		if (enableTap)
		{
			var longTap = this.icon.gameObject.GetComponent<LongTap>();
			// During the tutorial, long tap is disabled and no tap handler is attached.
			if (MonoSingleton<ProtocolManager>.instance.isTutorial)
			{
				longTap.enabled = false;
			}
			else
			{
				longTap.enabled = true;
				EventDelegate.Set(longTap.onTap, this.OnTap);
			}
		}

		// The count label is only activated for two or more items; single items leave it in its
		// serialized state.
		if (1 < this.item.num)
		{
			this.numLabel.text = this.item.num.ToString();
			this.numLabel.gameObject.SetActive(true);
		}

		this.animTypeName = this.GetAnimationTypeName(this.item.rarity);
		// The rare flow is chosen by item.open, not by rarity, so a rarity-4 box without
		// ITEMOPEN.RARE plays the normal animation.
		this.isHighRarity = (this.item.open == BonusData.ITEMOPEN.RARE);

		this.tboxSpine.Create(spineAsset);
		this.tboxSpine.gameObject.SetActive(false);
		this.treasureBox.spriteName = this.GetSpriteName(this.item.rarity);
		this.treasureBox.gameObject.SetActive(true);
	}

	private void OnTap()
	{
		if (this.onTap != null)
		{
			this.onTap(this.item);
		}
	}
	public void Open(OnOpenedCallback callback, float delay = 0)
	{
		this.onOpened = callback;

		if (0 < delay)
		{
			// The string-based Invoke pairs with IsInvoking and CancelInvoke("OnOpen") in
			// QuickOpen, so the method name must not change.
			this.Invoke("OnOpen", delay);
		}
		else
		{
			this.OnOpen();
		}
	}

	public void OnOpen()
	{
		MonoSingleton<SoundManager>.instance.PlaySE(this.GetOpenSoundId(this.item.rarity));
		this.treasureBox.gameObject.SetActive(false);
		if (this.onOpened != null)
		{
			this.tboxSpine.gameObject.SetActive(true);
			if (this.isHighRarity)
			{
				// Rarity 3 gives "t-box_C_rare1"; completion leads to OnCompleteAnimation.
				var animName = string.Format("t-box_{0}_rare1", this.animTypeName);
				var ANIM_ENTRY = this.tboxSpine.SetAnimation(animName, false);
				ANIM_ENTRY.Complete += this.OnCompleteAnimation;
			}
			else
			{
				var animName = string.Format("t-box_{0}_normal", this.animTypeName);
				var ANIM_ENTRY = this.tboxSpine.SetAnimation(animName, false);
				ANIM_ENTRY.Event += this.OnEventAnimation;
			}
		}
		else
		{
			this.ShowBoxContent();
		}
	}

	public void QuickOpen()
	{
		// Acts only while a delayed open is pending. Boxes that are already open, or that opened
		// without a delay, are untouched, so calling this on every box does not replay anything.
		if (this.IsInvoking("OnOpen"))
		{
			this.CancelInvoke("OnOpen");
			this.OnOpen();
		}
	}

	private void OnEventAnimation(Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
		// Matches the event by its string form against "UI_in".
		if (e.ToString() == "UI_in" && this.onOpened != null)
		{
			this.onOpened(this, null, null);
		}
	}

	private void OnCompleteAnimation(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		if (this.onOpened != null)
		{
			// Rarity 3 passes "t-box_C_rare2" along with the item to the callback.
			var animName = string.Format("t-box_{0}_rare2", this.animTypeName);
			this.onOpened(this, this.item, animName);
		}
	}

	public void ShowBoxContent()
	{
		this.content.SetActive(true);
	}

	/// <summary>
	/// Rarity 1 to 4 map to "A" through "D"; any other value, such as 0 or 5, falls back to "A".
	/// </summary>
	private string GetAnimationTypeName(int rarity)
	{
		var result = "A";

		switch (rarity)
		{
			case 1:
				result = "A";
				break;
			case 2:
				result = "B";
				break;
			case 3:
				result = "C";
				break;
			case 4:
				result = "D";
				break;
			default:
				break;
		}
		return result;
	}

	/// <summary>
	/// Uses the same 1–4 mapping; other rarities use "icon_treasure1".
	/// </summary>
	private string GetSpriteName(int rarity)
	{
		var result = "icon_treasure1";

		switch (rarity)
		{
			case 1:
				result = "icon_treasure1";
				break;
			case 2:
				result = "icon_treasure2";
				break;
			case 3:
				result = "icon_treasure3";
				break;
			case 4:
				result = "icon_treasure4";
				break;
		}

		return result;
	}

	/// <summary>
	/// Rarity 3 and 4 get their own sound ids; every other rarity uses "88".
	/// </summary>
	private string GetOpenSoundId(int rarity)
	{
		var result = "88";

		switch (rarity)
		{
			case 3:
				result = "87";
				break;
			case 4:
				result = "86";
				break;
		}

		return result;
	}
}
