/*
 * Shows one reward item as a character, accessory or generic item icon, chosen by the item's
 * category, and fills the optional name label from master data. The second Init builds an Item
 * from raw values and sets the quantity label before calling the first. A tap goes to onTapIcon
 * when it is set; otherwise it goes to the handler for whichever child icon is active.
 * AddOnTapToShowDetail installs those per-type handlers to open detail scenes, and decides whether
 * the icon is tappable at all.
 */
using UnityEngine;
using System;
using Commons;

public class MultiTypeIcon : MonoBehaviour {
	[SerializeField]
	CharacterIconBase charIcon;
	[SerializeField]
	AccessoryIconBase accsIcon;
	[SerializeField]
	ItemIcon itemIcon;
	[SerializeField]
	UILabel quantity;
	[SerializeField]
	UILabel name;

	internal BonusData.Item data;
	/// <summary>
	/// Gates both OnTap and OnLongTap and is mirrored into the LongTap component's enabled state.
	/// </summary>
	bool isTapable = false;

	public Action<BonusData.Item> onTapCharIcon;
	public Action<BonusData.Item> onTapAccsIcon;
	public Action<BonusData.Item> onTapItemIcon;
	public Action<BonusData.Item> onTapIcon;
	public Action<BonusData.Item> onLongTapIcon;

	public void Init(BonusData.Loaders loaders, BonusData.Item data, bool isTapable = false)
	{
		this.data = data;
		this.isTapable = isTapable;
		// Expects a LongTap component on the same object.
		this.GetComponent<LongTap>().enabled = isTapable;

		// 全部閉じる
		charIcon.gameObject.SetActive(false);
		accsIcon.gameObject.SetActive(false);
		itemIcon.gameObject.SetActive(false);
		
		// 切り替え
		switch(data.category)
		{
		case BonusData.ITEMCATEGORY.CARD:
		{
			var charMaster = MonoSingleton<DataManager>.instance.GetCharacter(data.mid);
			if(null != name && null != charMaster)
			{
				name.text = charMaster.name;
			}
			// The icon is shown even when the master lookup fails; it is only initialised when the
			// master exists. Skill-type characters take rarity from the item's skill_rare, other
			// characters from the master.
			charIcon.gameObject.SetActive(true);
			if(null != charMaster)
			{
				charIcon.Init(new CharacterIconBase.Data{
					mid = data.mid, attr = charMaster.attr, rare = charMaster.type == MasterData.Character.TYPE.SKILL ? (int)data.skill_rare : charMaster.rare, awake = 0,
				}, loaders.iconAsset);
			}
		}
			break;
		case BonusData.ITEMCATEGORY.EQUIPMENT:
		{
			var accsMaster = MonoSingleton<DataManager>.instance.GetEquipment(data.mid);
			if(null != name && null != accsMaster)
			{		
				name.text = accsMaster.name;	
			}
			accsIcon.gameObject.SetActive(true);
			if(null != accsMaster)
			{
				accsIcon.Init(new AccessoryIconBase.Data{
					mid = data.mid, rare = accsMaster.rare, awake = 0,
				}, loaders.accsAsset);
			}
		}
			break;
		// Every other category uses the generic item icon, which is initialised from category,
		// type and mid even when there is no name label.
		default:
		{
			if(null != name)
			{
				switch(data.category)
				{
				case BonusData.ITEMCATEGORY.COIN:
					name.text = Localization.Get("CMN_COIN");
					break;
				case BonusData.ITEMCATEGORY.GRAN:
					name.text = Localization.Get("CMN_GRAN");
					break;
				case BonusData.ITEMCATEGORY.TITLE:
					var title = MonoSingleton<DataManager>.instance.GetTitleMaster((int)data.mid);
					name.text = title.name;
					break;
				case BonusData.ITEMCATEGORY.CHATSTAMP:
					var stamp = MonoSingleton<DataManager>.instance.GetChatStamp(data.mid);
					name.text = stamp.name;
					break;
				case BonusData.ITEMCATEGORY.MULTISKILL:
					var multiMaster = MonoSingleton<DataManager>.instance.GetMultiMaster(data.mid);
					name.text = multiMaster.name;
					break;
				case BonusData.ITEMCATEGORY.ITEM:
					var itemMaster = MonoSingleton<DataManager>.instance.getItemData(data.mid);
					// Only ITEM falls back to an empty name when its master is missing.
					name.text = itemMaster != null ? itemMaster.name : string.Empty;
					break;
				}
			}
			itemIcon.gameObject.SetActive(true);
			itemIcon.Init(loaders.itemAsset, data.category, data.type, (int)data.mid);
		}
			break;
		}
	}

	public void Init(BonusData.Loaders a_Loaders, BonusData.ITEMCATEGORY a_Category, int a_ItemType, int a_ItemID, int a_Quantity, bool isTapable = false)
	{
		if ( null != quantity )
			quantity.text = a_Quantity.ToString();

		// skill_rare 0 is used because this overload has no skill rarity to pass.
		var item = new BonusData.Item();
		item.category = a_Category;
		item.type     = a_ItemType;
		item.mid      = a_ItemID;
		item.skill_rare = 0;

		Init(a_Loaders, item, isTapable);
	}
	
	public void OnTap()
	{
		if(!isTapable){ return; }
		// onTapIcon takes priority; the per-type handlers run only while it is null.
		if(onTapIcon != null)
		{
			onTapIcon(data);
		}
		else
		{
			if(charIcon.gameObject.activeSelf && onTapCharIcon != null)
			{
				onTapCharIcon(data);
			}
			else if(accsIcon.gameObject.activeSelf && onTapAccsIcon != null)
			{
				onTapAccsIcon(data);
			}
			else if(itemIcon.gameObject.activeSelf && onTapItemIcon != null)
			{
				onTapItemIcon(data);
			}
		}
	}

	public void OnLongTap()
	{
		if(!isTapable){ return; }
		// A long tap fires only when both onTapIcon and onLongTapIcon are set.
		if(onTapIcon != null && onLongTapIcon != null)
		{
			onLongTapIcon(data);
		}
	}

	// 詳細画面に居る場合はタップで示される詳細の仕様を無効にする
	// 例. イベント管理画面でステージ報酬のアイコンを長押しした時アイテム詳細でなく報酬詳細を表示する場合等
	public void AddOnTapToShowDetail(bool isDisableToTap = false)
	{
		// ゴールド・石・称号・チャットスタンプは詳細がないのでタップ無効
		var nonActiveCategoryList = new BonusData.ITEMCATEGORY[]
		{
			BonusData.ITEMCATEGORY.COIN,
			BonusData.ITEMCATEGORY.GRAN,
			BonusData.ITEMCATEGORY.TITLE,
			BonusData.ITEMCATEGORY.CHATSTAMP
		};
		// Must run after Init because it reads data.category. For example COIN is never tappable,
		// while ITEM is tappable unless isDisableToTap is true.
		isTapable = !isDisableToTap && Array.IndexOf(nonActiveCategoryList, data.category) == -1;
		this.GetComponent<LongTap>().enabled = isTapable;

		// These handlers only fire while onTapIcon is null.
		onTapCharIcon = delegate(BonusData.Item iconData) {
			var m = MonoSingleton<DataManager>.instance.GetCharacter(iconData.mid);
			// Skill books open the skill book detail by skillid; other characters open master
			// character detail by mid.
			if(m.type == MasterData.Character.TYPE.SKILL) // スキル書
			{
				SceneManager.instance.AddScene(SceneId.SkillBookDetail, new SkillBookDetail.Param(iconData.skillid));
			}
			else
			{
				SceneManager.instance.AddScene(SceneId.CharacterDetail, new CharacterDetailData.BootParam{
					mid = iconData.mid,
					isMaster = true,
				});
			}
		};
		onTapAccsIcon =delegate(BonusData.Item iconData) {
			SceneManager.instance.AddScene(SceneId.AcceDetail, new AcceDetail.BootParam{
				mid = iconData.mid,
				isMaster = true,
			});
		};
		onTapItemIcon = delegate(BonusData.Item iconData) {
			// MULTISKILL passes the raw mid as the scene parameter.
			if(iconData.category == BonusData.ITEMCATEGORY.MULTISKILL)
			{
				SceneManager.instance.AddScene(SceneId.MultiSkillDetail, iconData.mid);
			}
			else
			{
				SceneManager.instance.AddScene(SceneId.ItemDetail, new ItemDetail.BootParam((int)iconData.mid, iconData.announce_flg));
			}
		};
	}
}
