/*
 * Parses guild entry settings from a decoded key-to-object dictionary: a scout count, a navigator
 * id, and navigator actions that each hold a voice id and animation names. VoiceData loads a clip
 * in two steps: AddAsset queues the "voice/" plus id bundle, and LoadAsset pulls the clip out once
 * the loader has it.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GuildData {
	/**
	 * NaviAction
	 **/
	public class NaviAction {
		public string voice;
		public List<string> anims = new List<string>();
		
		public NaviAction() {
		}
		
		/// <summary>
		/// Missing keys leave the defaults. "anims" is cast to object[], and elements that are not
		/// strings are added as null.
		/// </summary>
		public NaviAction(IDictionary<string, object> data) {
			object obj;
			if( data.TryGetValue("voice", out obj)) { 
				voice = obj.ToString();;
			}
			if (data.TryGetValue("anims", out obj))
            {
                foreach (var item in (obj as object[]))
                {
                    anims.Add(item as string);
                }
            }
		}
	}
	
	public class VoiceData
	{
		// ID
		public string	id;
		
		// Voice
		public AudioClip clip;
		
		public VoiceData(string	id) {
			this.id = id;
			this.clip = null;
		}
		

		public void AddAsset(AssetBundleLoader loader) {
			loader.Add("voice/" + id);
		}
		
		public void LoadAsset(AssetBundleLoader loader) {
			// The as cast leaves clip null when the loaded object is not an AudioClip.
			this.clip = loader.LoadObject("voice/" + id, id) as AudioClip;
		}
	}
	
	
	/**
	 * GuildEntryData
	 **/
	public class GuildEntryData {

        public int scoutCount;
		public int naviId;
		public List<NaviAction> naviActions = new List<NaviAction>();
		/// <summary>
		/// The constructor does not fill this dictionary.
		/// </summary>
		public Dictionary<string, VoiceData> voice = new Dictionary<string, VoiceData>();
		
		/**
		 * コンストラクタ
		 **/
		public GuildEntryData(IDictionary<string, object> data) {
			object obj;
			
	        // 回数
	        if (data.TryGetValue("scoutcnt", out obj)) {
	            // Values are read through ToString and then int.Parse, so both 3 and "3" work,
	            // while non-numeric text throws.
	            scoutCount = int.Parse(obj.ToString());
	        }
			
			// ID
			if( data.TryGetValue("naviid", out obj)) { 
            	naviId = int.Parse( obj.ToString() ); 
			}

            if (data.TryGetValue("naviact", out obj))
            {
                foreach (var item in (obj as object[]))
                {
                    naviActions.Add(new NaviAction(item as IDictionary<string, object>));
                }
            }
		}
	}
}
