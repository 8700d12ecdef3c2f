/*
 * Runs the party menu screen: it requests party data from the server, loads the background and any
 * campaign voice assets, then shows the menu and opens sub-screens through the scene manager.
 * Control runs through OnStartScene, then OnReceivePartyEdit when the response arrives, then
 * OnLoadAsset when the loader finishes. An optional StartupInfo given at scene start picks one
 * sub-screen to open automatically after loading. The click handlers read it to build that
 * screen's parameters, and it is cleared right afterwards, so later clicks open screens with
 * default parameters.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using ProtocolService;

public class Party : MonoBehaviour
{
	public enum MODE
	{
		SELL,
		AMULET,
		POSION,
		COMPOSITION,
		CHARLIST,
		CHARA_AWAKE,
		EQUIP_AWAKE,
	}
	
	/// <summary>
	/// Built either from a mode and a character id, or from a composition parameter; the second
	/// form forces COMPOSITION mode and leaves cid null.
	/// </summary>
	public class StartupInfo
	{
		public MODE   mode;
		public string cid;
		public Composition.Param compParam;
		
		public StartupInfo(MODE _mode, string _cid)
		{
			mode = _mode;
			cid  = _cid;
		}
		
		public StartupInfo(Composition.Param param)
		{
			mode = MODE.COMPOSITION;
			compParam = param;
		}
	}
	
	[SerializeField] private AssetBundleLoader loader;

	[SerializeField] private GameObject main;
	[SerializeField] private UITexture bgTexture;

	public GameObject menu;

	[SerializeField] private Commons.LongTap bnEditLock;
	[SerializeField] private UILabel bonusLabel;

	private StartupInfo startupInfo;	
	private CampaignVoice campaignVoice;

	//-----------------------------------------------------------------------
	// UNITY
	//-----------------------------------------------------------------------
	void Awake()
	{
		// The main content stays hidden until OnLoadAsset has the background ready.
		this.main.gameObject.SetActive(false);
	}
	
	//-----------------------------------------------------------------------
	// PUBLIC
	//-----------------------------------------------------------------------	
	void OnStartScene(object param)
	{
		SceneManager sceneManager = MonoSingleton<SceneManager>.instance;
        
        sceneManager.GetFooter().SetActiveButtonFast(Footer.TYPE.PARTY);
        
        // A parameter of any other type yields null, so no sub-screen opens automatically.
        this.startupInfo = param as StartupInfo;

		{
			DefaultService service = new DefaultService();
			service.url = "party/top/";
			service.onRecieveResponse += this.OnReceivePartyEdit;
			service.isLoading = false;

			ProtocolManager.Request(service);
		}

		sceneManager.ShowLoading(true, Loading.TYPE.CONNECT, 0.0f);
	}

	public void OnReceivePartyEdit(ProtocolServiceBase service)
	{
 		IDictionary<string, object> param = service.responseObject.param;

		object o;
		// A value of 1 disables the long tap button, any other integer enables it, and a missing
		// key leaves it as it was.
		if (param.TryGetValue("bnedit_lock", out o))
			bnEditLock.isEnabled = !(int.Parse(o.ToString()) == 1);	

		string comp_rate_info = null;
		if (param.TryGetValue("comp_rate_info", out o))			
			comp_rate_info = o.ToString();
		
		// A non-empty rate text shows the bonus label; a null or empty text hides it.
		if(!string.IsNullOrEmpty(comp_rate_info))
		{
			if(!bonusLabel.gameObject.activeSelf)
				bonusLabel.gameObject.SetActive(true);
			
 			bonusLabel.text = comp_rate_info;
		}
		else
		{
			if(bonusLabel.gameObject.activeSelf)
				bonusLabel.gameObject.SetActive(false);
		}

		this.loader.Clear();
		this.loader.Add("common_bg/common_bg_1");
		if (param.TryGetValue("cpvoice", out o)) 
			this.campaignVoice = new CampaignVoice(Footer.TYPE.PARTY, o as IDictionary<string, object>, this.loader);

		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0.0f);
		// Set, unlike Add, replaces any callbacks already on onLoad, so OnLoadAsset does not stack
		// up across repeated responses.
		EventDelegate.Set(this.loader.onLoad, new EventDelegate.Callback(OnLoadAsset));
		this.loader.Load();
	}
	
	public void OnLoadAsset()
	{
		this.bgTexture.mainTexture = this.loader.LoadObject(
			"common_bg/common_bg_1", "bg.png") as Texture2D;
	
		MonoSingleton<SceneManager>.instance.HideLoading(0.0f);
		
		this.main.gameObject.SetActive(true);
		
		if (this.startupInfo != null)
		{
			// The handlers read startupInfo to build their parameters, so it is cleared only after
			// the switch has run.
			switch (this.startupInfo.mode) 
			{
			case MODE.SELL:     OnClickCharacterDisposal(); break;
			case MODE.AMULET:   OnClickAccessory();         break;
			case MODE.POSION:   OnClickPosion();            break;
			case MODE.COMPOSITION: OnClickComposition();    break;
			case MODE.CHARLIST: OnClickCharacterList();     break;
			case MODE.CHARA_AWAKE: OnClickAwake(); 			break;
			case MODE.EQUIP_AWAKE: OnClickAwakeAccessory(); break;
			}
			
			this.startupInfo = null;
		}
		
		if (this.campaignVoice != null) 
			this.campaignVoice.OnLoadAsset(this.loader);
	}
	
	public void OnClickPartyEdit()
	{
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.PartyEdit, null);
	}
	
	public void OnClickPartyBnEdit()
	{
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.PartyBnEdit, null);
	}
	
	public void OnClickCharacterList()
	{
		// A character list boot parameter is passed only when a non-empty cid came with the
		// startup info.
		System.Object param = null;
		if (this.startupInfo != null && !string.IsNullOrEmpty(this.startupInfo.cid))
			param = new CharacterList.BootParam(this.startupInfo.cid);
	
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterList, param);
	}

	public void OnClickChangeRarity()
	{
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.ChangeRarity, null);
	}	
	
	public void OnClickCharacterDisposal()
	{	
		MonoSingleton<SceneManager>.instance.AddScene(
			SceneId.CharacterDisposal, 
			this.startupInfo != null ? this.startupInfo.cid : null);
	}
	
	public void OnClickAccessory()
	{
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.AcceList, null);
	}
	
	public void OnClickPosion()
	{
	}
	
	public void OnClickAlchemy()
	{
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alchemy, null);
	}

	public void OnClickComposition()
	{
		// Passes the composition parameter if one was given, otherwise the cid string, otherwise
		// null. The composition scene therefore receives one of three parameter shapes.
		System.Object param = null;
		if (this.startupInfo != null) 
		{
			if (this.startupInfo.compParam != null)
				param = this.startupInfo.compParam;
			else 
				param = this.startupInfo.cid;
		}
	
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.Composition, param);
	}
	
	public void OnClickAwake()
	{
		if (this.startupInfo != null) 
		{
			// An incoming composition parameter is changed in place to character mode with
			// awakening on, and then passed along.
			if (this.startupInfo.compParam != null) 
			{
				Composition.Param param = this.startupInfo.compParam;
				param.mode  = Composition.MODE.CHARACTER;
				param.awake = Composition.AWAKE.ON;
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.Composition, param);
			} else {
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.Composition, 
					new Composition.Param(this.startupInfo.cid, Composition.MODE.CHARACTER, Composition.AWAKE.ON));
			}
		} else {
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.Composition, 
				new Composition.Param(null, Composition.MODE.CHARACTER, Composition.AWAKE.ON));
		}
	}
	
	public void OnClickAwakeAccessory()
	{
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.Composition, 
			new Composition.Param(null, Composition.MODE.ACCESSORY, Composition.AWAKE.ON));

	}
	
	public void HideMenu()
	{
		this.menu.SetActive(false);
	}
	
	/// <summary>
	/// Counterpart of HideMenu: closes the given sub-scene and shows the menu again.
	/// </summary>
	public void ReturnMenu(SceneId id)
	{
		MonoSingleton<SceneManager>.instance.RemoveScene(id);			
		this.menu.SetActive(true);
	}
	
	public void OnBackKey()
	{
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.MyPage, null);
	}
}
