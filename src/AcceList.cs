/*
 * Shows the player's accessories as a scrollable icon grid, with a sort menu and a count of owned
 * versus allowed items. OnStartScene restores the saved sort choice and requests the equipment
 * data. OnReceiveAccessory builds an AccessoryList from the response, which queues each item's
 * icon id, and then starts the asset loader. The loader's onLoad callback, OnLoadAccessoryAsset,
 * shows the panel and fills the grid through OnSelectedSort. listData and sortStatus are shared
 * across these steps, so the grid can only be filled once the response has been received.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class AcceList : PopupParentInterface{

	[SerializeField]
	AssetBundleLoader loader;
	[SerializeField]
	GameObject main;
	[SerializeField]
	UIScrollAccessoryIcon scrollIcon;
	[SerializeField]
	UILabel charCount;
	[SerializeField]
	UILabel sortButtonLabel;

	AccessoryIconAsset iconAsset;
	AcceListData.AccessoryList listData;

	/// <summary>
	/// Number of icon slots passed to scrollIcon.Setup each time the grid is rebuilt.
	/// </summary>
	int numCacheItem = 12;

	void Awake(){
		// Stays hidden until the icon assets finish loading in OnLoadAccessoryAsset.
		main.gameObject.SetActive(false);

		// Built on the same loader, so icon ids that AccessoryList queues here are fetched when
		// loader.Load runs; the grid later receives this same instance.
		iconAsset = new AccessoryIconAsset(loader);
	}

	public void OnStartScene(object param){
		LoadSortParam();

		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "equipment/";
		service.onRecieveResponse += this.OnReceiveAccessory;
		service.isLoading = false;
		ProtocolManager.Request(service);
		
		// The overlay stays up until OnLoadAccessoryAsset hides it, after both the response and
		// the assets have arrived.
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}

	public void OnReceiveAccessory(ProtocolService.ProtocolServiceBase service){

		// Cleared before AccessoryList queues this response's icon ids into iconAsset, which
		// shares this loader.
		loader.Clear();

		IDictionary<string, object> data = service.responseObject.param;
		this.listData = new AcceListData.AccessoryList(data, iconAsset);

		// EventDelegate.Set replaces any earlier callback instead of adding one, so repeated
		// responses don't stack handlers.
		EventDelegate.Set(loader.onLoad, this.OnLoadAccessoryAsset);
		loader.Load();
	}

	public void OnLoadAccessoryAsset(){

		main.gameObject.SetActive(true);

		// Sorts and fills the grid with the restored settings; this call also asks SceneManager to
		// remove the SortMenu scene.
		OnSelectedSort(this.sortStatus);
		
		// For example, 37 owned items with a cap of 100 shows "37/100".
		this.charCount.text = string.Format("{0}/{1}", listData.acceList.Count, listData.maxAccessory);

		MonoSingleton<SceneManager>.instance.HideLoading();
	}

	#region SortParam

	/// <summary>
	/// Keys carry the hosting scene's id as a prefix, so each scene that embeds this list keeps its
	/// own saved sort.
	/// </summary>
	string sortKey{
		get{
			return GetComponentInParent<SceneRoot>().sceneId.ToString() + ":AccessorySort";
		}
	}

	string orderKey{
		get{
			return GetComponentInParent<SceneRoot>().sceneId.ToString() + ":AccessoryOrder";
		}
	}

	SortMenu.Result sortStatus;
	/// <summary>
	/// An existing sortStatus is reused and overwritten; rarity in descending order is the default
	/// when nothing has been saved.
	/// </summary>
	public void LoadSortParam(){
		if(sortStatus == null)
			sortStatus = new SortMenu.Result(SortMenu.MODE.EQUIPMENT);
		
		sortStatus.sortType = (SortMenu.TYPE)PlayerPrefs.GetInt(this.sortKey, (int)SortMenu.TYPE.RARE);
		sortStatus.orderType = (SortMenu.ORDER_TYPE)PlayerPrefs.GetInt(this.orderKey, (int)SortMenu.ORDER_TYPE.DESC);
	}

	public void SaveSortParam(){
		if(sortStatus != null){
			PlayerPrefs.SetInt(this.sortKey, (int)sortStatus.sortType);
			PlayerPrefs.SetInt(this.orderKey, (int)sortStatus.orderType);
		}
	}

	#endregion

	public void OnClickCancel(){

		SceneId sceneId = GetComponent<SceneRoot>().sceneId;
		MonoSingleton<SceneManager>.instance.RemoveScene(sceneId);
	}

	public void OnSelect(AccessoryIcon icon){

		var param = new AcceDetail.BootParam();
		param.eid = icon.data.eid;
		param.parent = this;

		MonoSingleton<SceneManager>.instance.AddScene(SceneId.AcceDetail, param);
	}

	public void OnClickSortMenu(){
		var param = new SortMenu.BootParam();

		param.onSelected = OnSelectedSort;
		param.initStatus = sortStatus;

		MonoSingleton<SceneManager>.instance.AddScene(SceneId.SortMenu, param);
	}

	/// <summary>
	/// Last applied sort and order, substituted when LEVEL is chosen; they start at the same
	/// RARE/DESC default that LoadSortParam uses.
	/// </summary>
	SortMenu.TYPE beforeSortType = SortMenu.TYPE.RARE;
	SortMenu.ORDER_TYPE beforeOrderType = SortMenu.ORDER_TYPE.DESC;
	public void OnSelectedSort(SortMenu.Result result){
		if(result != null){
			// A LEVEL choice is replaced by the previous sort and order, so this list never sorts
			// by level from here; note that the caller's result object itself is modified.
			if(result.sortType == SortMenu.TYPE.LEVEL){
				result.sortType = beforeSortType;
				result.orderType = beforeOrderType;
			}

			// Sort first, then empty the grid and refill it in the new order, giving each icon a
			// caption for the value it was sorted on.
			this.listData.Sort(result);
			this.scrollIcon.ClearAll();
			foreach(var acce in this.listData.acceList){
				acce.sortDispParam = acce.getSecondName(result.sortType);
				this.scrollIcon.AddIconData(acce);
			}

			this.scrollIcon.scrollContent.ResetAll();
			this.scrollIcon.Setup(this.numCacheItem, iconAsset, 0);
			this.scrollIcon.SetupButtons();
			this.scrollIcon.onSelect = this.OnSelect;
			this.scrollIcon.ResetPosition();

			// Stored and saved only after a refill; a null result keeps the previous sort but
			// still closes the menu below.
			this.sortStatus = result;
			beforeSortType = result.sortType;
			beforeOrderType = result.orderType;

			this.sortButtonLabel.text = SortMenu.Utility.getSortString(result);
			SaveSortParam();
		}

		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.SortMenu);
	}

	public override void OnOpenPopup(){
	}

	public override void OnClosePopup(){
	}

	/// <summary>
	/// Sets flock on the first model entry with this eid, then updates the lock mark on matching
	/// icons. Inactive containers are included, and the break only leaves the inner loop, so every
	/// container is searched.
	/// </summary>
	public override void OnChangeLockState(string eid, bool lockState){

		foreach(var data in this.listData.acceList){
			if(data.eid == eid){
				data.flock = lockState ? 1 : 0;
				break;
			}
		}

		var list = scrollIcon.scrollView.GetComponentsInChildren<AccessoryIconContainer>(true);
		foreach(var container in list){
			foreach(var icon in container.icons){
				if(icon.data != null && icon.data.eid == eid){
					icon.LockMark(lockState);
					break;
				}
			}
		}
	}
}


public class AcceListData : MonoBehaviour {

	public class Accessory : AccessoryIcon.Data{
		public int hp;
		public int offense;
		public int defense;
		public int agility;
		public int created;
		public long id;
		public int level;
		public string name;
		public int maxlevel;

		public MasterData.Equipment.CORRECTION_TYPE hp_type;
		public MasterData.Equipment.CORRECTION_TYPE offense_type;
		public MasterData.Equipment.CORRECTION_TYPE defense_type;
		public MasterData.Equipment.CORRECTION_TYPE agility_type;

		public int sort_key_hp;
		public int sort_key_offense;
		public int sort_key_defense;
		public int sort_key_agility;

		bool isBookData;

		/// <summary>
		/// A field is set only if its key is present, so a missing key leaves zero or null; a
		/// present value must parse as a number or int.Parse/long.Parse throws. Name and rarity
		/// come from master data looked up by mid, and only when mid was present.
		/// </summary>
		public Accessory(IDictionary<string, object> data){

			object tmpData;
			if(data.TryGetValue("eid", out tmpData))
				eid = tmpData.ToString();
			if(data.TryGetValue("mid", out tmpData))
				mid = long.Parse(tmpData.ToString());
			if(data.TryGetValue("hp", out tmpData))
				hp = int.Parse(tmpData.ToString());
			if(data.TryGetValue("offense", out tmpData))
				offense = int.Parse(tmpData.ToString());
			if(data.TryGetValue("defense", out tmpData))
				defense = int.Parse(tmpData.ToString());
			if(data.TryGetValue("agility", out tmpData))
				agility = int.Parse(tmpData.ToString());
			if(data.TryGetValue("flock", out tmpData))
				flock = int.Parse(tmpData.ToString());
			if(data.TryGetValue("party", out tmpData))
				party = int.Parse(tmpData.ToString());
			if(data.TryGetValue("price", out tmpData))
				price = int.Parse(tmpData.ToString());
			if(data.TryGetValue("created", out tmpData))
				created = int.Parse(tmpData.ToString());
			if(data.TryGetValue("id", out tmpData))
				id = long.Parse(tmpData.ToString());
			if(data.TryGetValue("awake_cnt", out tmpData))
				awake = int.Parse(tmpData.ToString());
			if(data.TryGetValue("level", out tmpData))
				level = int.Parse(tmpData.ToString());
			if(data.TryGetValue("maxlevel", out tmpData))
				maxlevel = int.Parse(tmpData.ToString());

			if(data.TryGetValue("mid", out tmpData)){
				var masterData = MonoSingleton<DataManager>.instance.GetEquipment(mid);
				this.name = masterData.name;
				this.rare = masterData.rare;
			}

			UpdateState();
		}

		/// <summary>
		/// Builds display data from master data at its max level; isBookData switches the default
		/// caption to the "MaxLv" form.
		/// </summary>
		public Accessory(MasterData.Equipment ma){

			this.mid = ma.id;
			this.level = ma.maxlv;
			this.hp = ma.hp;
			this.offense = ma.atk;
			this.defense = ma.def;
			this.agility = ma.agi;

			this.isBookData = true;
		}

		/// <summary>
		/// Ranks correction types: PLUS 1, PERCENT 2, FIX 3, NONE 4; any other value gives 0.
		/// </summary>
		int GetSortKey(MasterData.Equipment.CORRECTION_TYPE type){
			int key = 0;

			switch(type){
			case MasterData.Equipment.CORRECTION_TYPE.NONE:		key = 4;	break;
			case MasterData.Equipment.CORRECTION_TYPE.PLUS:		key = 1;	break;
			case MasterData.Equipment.CORRECTION_TYPE.FIX:		key = 3;	break;
			case MasterData.Equipment.CORRECTION_TYPE.PERCENT:	key = 2;	break;
			}
			return key;
		}

		public string getSecondName(SortMenu.TYPE sortType){
			string strReturn = null;

			switch(sortType)
			{
			case SortMenu.TYPE.OFFENSE:
				strReturn = Localization.Get("CMN_ATK") + " " + offense.ToString();
				break;
			case SortMenu.TYPE.DEFENSE:
				strReturn = Localization.Get("CMN_DEF") + " " + defense.ToString();
				break;
			
			case SortMenu.TYPE.HP:
				strReturn = Localization.Get("CMN_HP") + " " + hp.ToString();
				break;
			case SortMenu.TYPE.AGILITY:
				strReturn = Localization.Get("CMN_AGI") + " " + agility.ToString();
				break;
			case SortMenu.TYPE.NAME:
				strReturn = name;
				break;

			// Covers RARE, CREATED and any other type not listed above. For example, level 5 of 20
			// gives "Lv 5/20", and book data at level 50 gives "MaxLv 50".
			default:
				strReturn = isBookData ? "MaxLv " + level.ToString() : "Lv " + level.ToString() + "/" + maxlevel.ToString();
				break;
			}

			return strReturn;
		}
	}

	public class AccessoryList{
		public List<Accessory> acceList = new List<Accessory>();
		public int maxAccessory;

		public AccessoryList(){}

		/// <summary>
		/// Expects "equipments" to be an object array of dictionaries. Each item's mid is queued on
		/// iconAsset so that its icon loads on the next loader run, and maxAccessory stays 0 if
		/// "maxequipments" is absent.
		/// </summary>
		public AccessoryList(IDictionary<string, object> data, AccessoryIconAsset iconAsset){

			object tmpData;
			if(data.TryGetValue("equipments", out tmpData)){
				foreach(var _item in tmpData as object[]){
					var acce = new Accessory(_item as IDictionary<string, object>);
					iconAsset.AddLoadMasterId(acce.mid);
					acceList.Add( acce );
				}
			}
			if(data.TryGetValue("maxequipments", out tmpData))
				maxAccessory = int.Parse(tmpData.ToString());
		}

		/// <summary>
		/// Re-queues every item's icon id without rebuilding the list.
		/// </summary>
		public void reload(AccessoryIconAsset iconAsset){
			foreach(var acc in acceList){
				iconAsset.AddLoadMasterId(acc.mid);
			}
		}

		/// <summary>
		/// Type is always the primary key, highest first, whatever the order choice; only the
		/// chosen key follows ASC or DESC. For example, two items of the same type with rare 3 and
		/// 5 come out as 3 then 5 in ASC, and 5 then 3 in DESC.
		/// </summary>
		IOrderedEnumerable<Accessory> GetList<TKey>(SortMenu.Result result, Func<Accessory, TKey> func)
		{ 
			if(result.orderType == SortMenu.ORDER_TYPE.ASC) 
				return acceList.OrderByDescending(c=>c.type).ThenBy(func);
			else							
				return acceList.OrderByDescending(c=>c.type).ThenByDescending(func);
		}

		/// <summary>
		/// Replaces acceList with a newly sorted list. Ties on the chosen key fall back to mid,
		/// level and id, all descending; LEVEL skips the level tie-break because level is already
		/// the key. A type not handled here leaves the order unchanged.
		/// </summary>
		public void Sort(SortMenu.Result result){
			switch(result.sortType){
			case SortMenu.TYPE.RARE:
				acceList = this.GetList(result, c=>c.rare).ThenByDescending(c=>c.mid).ThenByDescending(c=>c.level).ThenByDescending(c=>c.id).ToList();
				break;
			case SortMenu.TYPE.LEVEL:
				acceList = this.GetList(result, c=>c.level).ThenByDescending(c=>c.mid).ThenByDescending(c=>c.id).ToList();
				break;
			case SortMenu.TYPE.HP:
				acceList = this.GetList(result, c=>c.hp).ThenByDescending(c=>c.mid).ThenByDescending(c=>c.level).ThenByDescending(c=>c.id).ToList();
				break;
			case SortMenu.TYPE.OFFENSE:
				acceList = this.GetList(result, c=>c.offense).ThenByDescending(c=>c.mid).ThenByDescending(c=>c.level).ThenByDescending(c=>c.id).ToList();
				break;
			case SortMenu.TYPE.DEFENSE:
				acceList = this.GetList(result, c=>c.defense).ThenByDescending(c=>c.mid).ThenByDescending(c=>c.level).ThenByDescending(c=>c.id).ToList();
				break;
			case SortMenu.TYPE.AGILITY:
				acceList = this.GetList(result, c=>c.agility).ThenByDescending(c=>c.mid).ThenByDescending(c=>c.level).ThenByDescending(c=>c.id).ToList();
				break;
			case SortMenu.TYPE.AWAKE:
				acceList = this.GetList(result, c=>c.awake).ThenByDescending(c=>c.mid).ThenByDescending(c=>c.level).ThenByDescending(c=>c.id).ToList();
				break;
			case SortMenu.TYPE.CREATED:
				acceList = this.GetList(result, c=>c.created).ThenByDescending(c=>c.mid).ThenByDescending(c=>c.level).ThenByDescending(c=>c.id).ToList();
				break;
			case SortMenu.TYPE.NAME:
				acceList = this.GetList(result, c=>c.name).ThenByDescending(c=>c.mid).ThenByDescending(c=>c.level).ThenByDescending(c=>c.id).ToList();
				break;
			}
		}
	}

	public class Loaders{
		public AssetBundleLoader loader;

		public AccessoryIconAsset equipmentAsset;


		public Loaders(AssetBundleLoader loader){

			this.loader = loader;
			
			this.equipmentAsset = new AccessoryIconAsset(loader);
		}
	}
}
