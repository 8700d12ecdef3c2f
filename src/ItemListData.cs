/*
 * Nested types turn server dictionaries into item-list entries and sending-user records, and pair
 * an asset bundle loader with an item icon queue. An Item either copies counts and flags from a
 * dictionary and display text from DataManager's master item data, or, when the dictionary is
 * null, becomes a coin entry built from the player's data. Either way it queues its icon through
 * the Loaders item asset, so a Loaders instance must exist before any Item is built. SendUser
 * fills inherited character icon fields plus profile fields.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ItemListData : MonoBehaviour {
	public class Item{
	 	public  long   	mid;
		public  int    	type;
		public  int    	sort;
		public  string 	name;
		public  string 	info;
		public  string 	desc;
		public  int    	num;
		public  int    	ef_val;
		public  bool   	is_enable;
		public	bool	is_coin;
		public	bool	is_gift;
		public	string	announceUrl;
		
	    /// <summary>
	    /// Missing keys leave fields at their defaults; numbers are parsed from the value's
	    /// ToString, so a non-numeric value throws.
	    /// </summary>
	    public Item(Loaders loaders, IDictionary<string, object> data){


	        if(data != null){
		        var temp_vol     = (object)null;
	            if(data.TryGetValue("mid",out temp_vol)){
            		mid      = long.Parse(temp_vol.ToString());
            		var mitem       = DataManager.instance.getItemData(mid);
            		// Without a master entry for this mid, type, sort, name, info and desc stay at
            		// their defaults.
            		if(mitem != null){
            			type     = mitem.type;
            			sort     = mitem.sort;
            			name     = mitem.name;
            			info     = mitem.info;
            			desc     = mitem.desc;
            		}
            	}
	            if(data.TryGetValue("num",out temp_vol)){
            		num      = int.Parse(temp_vol.ToString());
            	}
	            if(data.TryGetValue("ef_val",out temp_vol)){
            		ef_val   = int.Parse(temp_vol.ToString());
            	}
	            if(data.TryGetValue("is_enable",out temp_vol)){
            		// Only the value 1 counts as true, so "0" or "2" both give false; is_gift
            		// follows the same rule.
            		is_enable   = int.Parse(temp_vol.ToString()) == 1;
            	}
	            if(data.TryGetValue("is_gift",out temp_vol)){
            		is_gift   = int.Parse(temp_vol.ToString()) == 1;
            	}
	            if(data.TryGetValue("url",out temp_vol)){
            		announceUrl   = temp_vol.ToString();
            	}
            	is_coin  =  false;
            	// The icon is queued even when "mid" was absent, in which case mid is 0.
            	loaders.itemAsset.AddLoadMasterId(BonusData.ITEMCATEGORY.ITEM,0,(int)mid);
            }
            else{
            	// Null data means the coin entry, marked by mid -1.
            	mid      = -1;
            	num      = DataManager.instance.playerData.coin;
            	ef_val   = DataManager.instance.playerData.qptmax;
            	// At 99 coins this is false, at 100 true.
            	is_enable = DataManager.instance.playerData.coin >= 100;
            	is_coin		= true;
            	loaders.itemAsset.AddLoadMasterId(BonusData.ITEMCATEGORY.COIN,0,0);
            }
	    }

	}
	
	
	
	public class SendUser :  CharacterIconBase.Data {
		public int level;
		public int title1;
		public int title2;
		public int relation;
		public long lastplay;
		public string uid = string.Empty;
		public string name = string.Empty;
		public SendUser(IDictionary<string, object> data){
			
			// Null data leaves uid and name empty and every other field at its default.
			if(data == null){
				return ;
			}
	        var temp_vol = (object)null;

            if(data.TryGetValue("uid", out temp_vol)){
            	uid   	= temp_vol.ToString();
            }

            if(data.TryGetValue("name", out temp_vol)){
            	name   	= temp_vol.ToString();
            }
            
            if(data.TryGetValue("level", out temp_vol)){
            	level   	= int.Parse(temp_vol.ToString());
            }
            if(data.TryGetValue("title1", out temp_vol)){
            	title1   	= int.Parse(temp_vol.ToString());
            }
            if(data.TryGetValue("title2", out temp_vol)){
            	title2   	= int.Parse(temp_vol.ToString());
            }
            // cid, mid, attr, rare and awake are not declared here and come from
            // CharacterIconBase.Data.
            if(data.TryGetValue("cid", out temp_vol)){
            	cid   	= temp_vol.ToString();
            }
            if(data.TryGetValue("mid", out temp_vol)){
            	mid   	= long.Parse(temp_vol.ToString());
            }
            if(data.TryGetValue("attr", out temp_vol)){
            	attr   	= int.Parse(temp_vol.ToString());
            }
            if(data.TryGetValue("rare", out temp_vol)){
            	rare   	= int.Parse(temp_vol.ToString());
            }
            if(data.TryGetValue("awake", out temp_vol)){
            	awake   	= int.Parse(temp_vol.ToString());
            }
            if(data.TryGetValue("relation", out temp_vol)){
            	relation   	= int.Parse(temp_vol.ToString());
            }
            if(data.TryGetValue("lastplay", out temp_vol)){
            	lastplay   	= long.Parse(temp_vol.ToString());
            }
		}
	}

	public class Loaders{
		public AssetBundleLoader 		loader;
		public ItemIconAsset			itemAsset;
		
		public Loaders(AssetBundleLoader loader){
			this.loader = loader;
            // The icon asset is built on the same loader passed in.
            itemAsset   = new ItemIconAsset(loader);
		}
	}
}
