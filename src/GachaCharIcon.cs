/*
 * Shows one gacha result as either a character icon or an accessory icon, with an optional new
 * mark, and opens the matching detail scene when tapped. Data parses the result dictionary and
 * fills rarity and attribute from DataManager. Init then picks the icon by category and wires the
 * click handler.
 */
using UnityEngine;
using System.Collections.Generic;

public class GachaCharIcon : MonoBehaviour
{
	public class Data : CharacterIconBase.Data
	{
		public bool newMark;
		public int seed;
		public int seedChg;
		public int frame;
		public BonusData.ITEMCATEGORY category = BonusData.ITEMCATEGORY.CARD;

		/// <summary>
		/// The dictionary must not be null. category and mid are read before the DataManager
		/// lookup, which depends on both. If the lookup finds nothing, rare and attr keep their
		/// base values.
		/// </summary>
		public Data (IDictionary<string, object> data) : base()
		{
			object obj;
			if (data.TryGetValue("category", out obj))
				category = (BonusData.ITEMCATEGORY)(int.Parse(obj.ToString()));
			if (data.TryGetValue("mid", out obj))
				mid = long.Parse(obj.ToString());
			if (data.TryGetValue("cid", out obj))
				cid = obj.ToString();
			// Any nonzero fnew value turns the mark on.
			if (data.TryGetValue("fnew", out obj))
				newMark = (int.Parse(obj.ToString()) != 0);
			if (data.TryGetValue("seed", out obj))
				seed = int.Parse(obj.ToString());
			if (data.TryGetValue("seedchg", out obj))
				seedChg = int.Parse(obj.ToString());
			if (data.TryGetValue("frame", out obj))
				frame = int.Parse(obj.ToString());

			// Equipment supplies only rarity; characters supply both attribute and rarity.
			if (category == BonusData.ITEMCATEGORY.EQUIPMENT)
			{
				var e = MonoSingleton<DataManager>.instance.GetEquipment(mid);
				if (e != null)
					rare = e.rare;

			}
			else
			{
				var d = MonoSingleton<DataManager>.instance.GetCharacter(mid);
				if (d != null)
				{
					attr = d.attr;
					rare = d.rare;
				}
			}
		}
	}
	
	[SerializeField] private CharacterIconBase	charIcon;
	[SerializeField] private AccessoryIconBase	acceIcon;
	[SerializeField] private UILabel			newMark;
	
	public void Init(Data data, BonusData.Loaders loaders)
	{
		if (data.category == BonusData.ITEMCATEGORY.EQUIPMENT)
		{
			acceIcon.gameObject.SetActive(true);
			charIcon.gameObject.SetActive(false);

			// The accessory icon gets its own data with awake fixed at 0. The character icon takes
			// this Data directly, since Data derives from CharacterIconBase.Data.
			var d = new AccessoryIconBase.Data();
			d.mid = data.mid;
			d.rare = data.rare;
			d.awake = 0;
			
			acceIcon.Init(d, loaders.accsAsset, null);
			acceIcon.onClickCallback = OnClickAccessory;
		}
		else
		{
			charIcon.gameObject.SetActive(true);
			acceIcon.gameObject.SetActive(false);
			
			charIcon.Init(data, loaders.iconAsset, null);
			charIcon.onClickCallback = OnClickCharacter;
		}
		
		newMark.gameObject.SetActive(data.newMark);
		
	}
	
	#region click
	
	/// <summary>
	/// Both handlers pass the icon's mid with isMaster set to AddScene for the matching detail
	/// scene.
	/// </summary>
	public void OnClickCharacter(CharacterIconBase icon)
	{
		CharacterDetailData.BootParam param = new CharacterDetailData.BootParam();
		param.mid = icon.data.mid;
		param.isMaster = true;

		MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterDetail, (object)param);
	}

	public void OnClickAccessory(AccessoryIconBase icon)
	{
		AcceDetail.BootParam param = new AcceDetail.BootParam();
		param.mid = icon.data.mid;
		param.isMaster = true;
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.AcceDetail, (object)param);
	}
	
	#endregion
}
