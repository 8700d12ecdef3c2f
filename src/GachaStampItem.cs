/*
 * Represents one stamp-card slot. Data reads the bonus item, the checked flag and the number text
 * from a server dictionary. Init either shows those values or hides the slot when data is null.
 * The category switch is first run with exec false to decide whether the icon is interactable, and
 * a tap runs it again with exec true to open the matching detail scene.
 */
using System.Collections.Generic;
using UnityEngine;

public class GachaStampItem : MonoBehaviour
{
	public class Data
	{
		public BonusData.Item bonus;

		public bool isChecked;

		public string numstr;

		public Data(BonusData.Loaders loaders, IDictionary<string, object> data)
		{
			object value;
			if (data.TryGetValue("bonus", out value))
			{
				// Each key is optional; a missing key leaves its field at the default value.
				bonus = new BonusData.Item(loaders, value as IDictionary<string, object>);
			}
			if (data.TryGetValue("checked", out value))
			{
				// Only text that parses to 1 counts as checked, so "0" or "2" give false.
				// Non-numeric text throws a FormatException.
				isChecked = int.Parse(value.ToString()) == 1;
			}
			if (data.TryGetValue("numstr", out value))
			{
				numstr = value.ToString();
			}
		}
	}

	[SerializeField]
	private MultiTypeIcon multiIcon;

	[SerializeField]
	private UILabel numLabel;

	[SerializeField]
	private UISprite getMark;

	public void Init(BonusData.Loaders loaders, Data data)
	{
		// GachaStamp passes null for slots past its stamp count, so those slots are hidden.
		if (data == null)
		{
			gameObject.SetActive(false);
			return;
		}
		// This is a dry run with exec false: the result only says whether the category has a
		// detail scene.
		bool interactable = IconTapHandler(data.bonus, false);
		multiIcon.Init(loaders, data.bonus, interactable);
		multiIcon.onTapIcon = OnTapIcon;
		numLabel.text = data.numstr;
		getMark.gameObject.SetActive(data.isChecked);
		gameObject.SetActive(true);
	}

	/// <summary>
	/// Toggles the get mark only and leaves the icon and label as they are. GachaStamp uses it to
	/// clear marks after a reset that sends no new stamps.
	/// </summary>
	public void Mark(bool on)
	{
		getMark.gameObject.SetActive(on);
	}

	private void OnTapIcon(BonusData.Item data)
	{
		IconTapHandler(data, true);
	}

	private bool IconTapHandler(BonusData.Item item, bool exec)
	{
		bool result = true;
		switch (item.category)
		{
		case BonusData.ITEMCATEGORY.ITEM:
			if (exec)
			{
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.ItemDetail, new ItemDetail.BootParam((int)item.mid, false));
			}
			break;
		case BonusData.ITEMCATEGORY.CARD:
			// A CARD with type 1 opens the skill book detail by skillid, not the character detail.
			if (item.type == 1)
			{
				if (exec)
				{
					MonoSingleton<SceneManager>.instance.AddScene(SceneId.SkillBookDetail, new SkillBookDetail.Param(item.skillid, null, false, false));
				}
				break;
			}
			if (exec)
			{
				CharacterDetailData.BootParam bootParam = new CharacterDetailData.BootParam();
				bootParam.mid = item.mid;
				bootParam.isMaster = true;
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterDetail, bootParam);
			}
			break;
		case BonusData.ITEMCATEGORY.EQUIPMENT:
			if (exec)
			{
				AcceDetail.BootParam acceBootParam = new AcceDetail.BootParam();
				acceBootParam.mid = item.mid;
				acceBootParam.isMaster = true;
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.AcceDetail, acceBootParam);
			}
			break;
		case BonusData.ITEMCATEGORY.SKILL:
			if (exec)
			{
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.SkillBookDetail, new SkillBookDetail.Param(item.skillid, null, false, false));
			}
			break;
		case BonusData.ITEMCATEGORY.CHATSTAMP:
			if (exec)
			{
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.ChatStampDetail, new ChatStampDetail.BootParam(item.mid));
			}
			break;
		// Unlisted categories return false, so their icons are not interactable.
		default:
			result = false;
			break;
		}
		return result;
	}
}
