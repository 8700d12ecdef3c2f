/*
 * Shows the outcome of changing an accessory's rarity. Show sends the id to the server, and the
 * response handler either reports an error to the owner or queues the illustration and icon
 * assets. Once those load, the view fills its labels and sprites and plays an effect. Show,
 * OnReceiveResponse and OnLoadAsset must run in that order, because the later steps read the
 * stored result and asset name. The owner learns of each stage through the callback given to Init:
 * ERROR on a failed request, ACTIVATE when the view appears, and COMPLETE when the user closes it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ChangeRarityAccsResult : PopupParentInterface
{
	[SerializeField] AssetBundleLoader		loader;
	[SerializeField] UITexture				accsTexture;
	[SerializeField] UILabel                titleName;
	[SerializeField] UILabel				accsName;
	[SerializeField] AccessoryIconBase      accsIcon;
	[SerializeField] UILabel                hp;
	[SerializeField] UILabel                atk;
	[SerializeField] UILabel                def;
	[SerializeField] UILabel                agi;
	[SerializeField] UILabel                lv;
	[SerializeField] UILabel                maxLv;
	[SerializeField] UISprite               awakeSprite;
	[SerializeField] UISprite               plateSprite;
	[SerializeField] UISprite				rareSprite;
	[SerializeField] UILabel                skillNameLabel;
	[SerializeField] UILabel                skillInfoLabel;
	[SerializeField] Animator				effectAnim;
	[SerializeField] GameObject				effectMask;                    
	/// <summary>
	/// Created on the first successful response and reused for later results, always over the same
	/// loader.
	/// </summary>
	AccessoryIconAsset				        accsAsset;
	ChangeRarity.OnViewEventCallback		eventCallback;
	ChangeRarityData.AccsResult             resultData;
	/// <summary>
	/// Stored by the response handler so OnLoadAsset fetches the texture from the same bundle it
	/// queued.
	/// </summary>
	string                                  accsTextureAssetName;

	public bool isActive{
		get{
			return gameObject.activeSelf;
		}
	}

	public void Awake () {}

	public void Init ( ChangeRarity.OnViewEventCallback callback ) {
		gameObject.SetActive( false );

		eventCallback = callback;
	}

	public void Hide () {
		gameObject.SetActive( false );
	}

	public void Show ( string id ) {
        // The scene's loading overlay is shown here. It is hidden again only by the error path of
        // the response handler or by OnLoadAsset.
        var service = new ProtocolService.DefaultService();
        service.url = "equipment/godup/";
        service.request.param.Add("eid", id);
        service.onRecieveResponse += OnReceiveResponse;
        service.isLoading = false;
        ProtocolManager.Request(service);

        MonoSingleton<SceneManager>.instance.ShowLoading( true, Loading.TYPE.CONNECT, 0.0f );
    }

    void OnReceiveResponse(ProtocolService.ProtocolServiceBase service){
        resultData = new ChangeRarityData.AccsResult(service.responseObject.param);

        // On failure the overlay is hidden and the message goes to the owner, which shows a popup.
        // This view stays inactive.
        if ( resultData.status != ProtocolStatus.NO_ERROR ){
            MonoSingleton<SceneManager>.instance.HideLoading();

			// コールバック
			if( eventCallback != null ) {
				eventCallback( ChangeRarity.VIEWEVENT.ERROR, resultData.message );
			}
            return;
        }

		if( accsAsset == null ) {
			accsAsset = new AccessoryIconAsset( loader );
		}

		// Clear drops earlier queued bundles before this accessory's assets are added. The path
		// comes from the master id, e.g. mid 1001 gives accs_illust/1001.
		loader.Clear();
		var assetCharaName = "accs_illust/" + resultData.accs.mid.ToString();
		this.accsTextureAssetName = assetCharaName;
		accsAsset.AddLoadMasterId(resultData.accs.mid);
		loader.Add( assetCharaName );
		EventDelegate.Set( loader.onLoad, OnLoadAsset );
		loader.Load( true );
    }

    public void OnLoadAsset () {
        MonoSingleton<SceneManager>.instance.HideLoading();
        // The view is activated before the callback, so the owner hides the confirm view and
        // common buttons while this view is already visible.
        gameObject.SetActive( true );

		// コールバック
		if( eventCallback != null ) {
			eventCallback( ChangeRarity.VIEWEVENT.ACTIVATE, null );
		}

		accsTexture.mainTexture = loader.LoadObject( accsTextureAssetName, "N.png" ) as Texture2D;

		accsIcon.Init(resultData.accs, accsAsset);


		// The name falls back to -- when the master table has no entry for the id. The title is
		// cleared either way.
		MasterData.Equipment beforeMaster = MonoSingleton<DataManager>.instance.GetEquipment( resultData.accs.mid );
		if( beforeMaster != null )
		{
			this.titleName.text = string.Empty;
			this.accsName.text = beforeMaster.name;
		}
		else
		{
			this.titleName.text = string.Empty;
			this.accsName.text = "--";
		}

        MasterData.Skill skillMaster = resultData.accs.skill; 

        // Without a skill only the plate and info label are hidden. The skill name label and rare
        // sprite are left unchanged.
        if( skillMaster != null )
        {
            this.plateSprite.gameObject.SetActive( true );
            this.skillInfoLabel.gameObject.SetActive( true );
            this.plateSprite.spriteName = CommonAtlasSprite.SkillPlateName( skillMaster.attr, true );
            this.rareSprite.spriteName = CommonAtlasSprite.SkillRareSpriteName( skillMaster.rare, true );
            this.skillNameLabel.text = skillMaster.name;
            this.skillInfoLabel.text = skillMaster.info;
        }
        else{
            this.plateSprite.gameObject.SetActive(false);
            this.skillInfoLabel.gameObject.SetActive(false);
        }

        this.hp.text = GetParamString(resultData.accs.hp);
        this.atk.text = GetParamString( resultData.accs.offense );
        this.def.text = GetParamString(resultData.accs.defense);
        this.agi.text = GetParamString(resultData.accs.agility);
        // Level and max level go to separate labels, e.g. level 3 of 10 shows Lv3/ and 10.
        this.lv.text = string.Format("Lv{0}/", resultData.accs.level);
        this.maxLv.text = resultData.accs.maxlevel.ToString();

        this.awakeSprite.spriteName = "revo_" + resultData.accs.awake.ToString();

		StartEffect();
	}

    /// <summary>
    /// Formats a stat change: 0 stays plain 0. 5 becomes +5 inside one NGUI color tag, and -3 keeps
    /// its own minus sign inside another color tag.
    /// </summary>
    string GetParamString(int param)
    {
        if( param == 0 ){
            return param.ToString();
        }
		return param > 0 ? string.Format("[FF0000]+{0}[-]", param) : string.Format("[BCF1FFFF]{0}[-]", param );
    }

	/// <summary>
	/// This only reports completion. The owner then shows the base view, whose ACTIVATE event hides
	/// this view.
	/// </summary>
	public void OnTapClose () {
		// コールバック
		if( eventCallback != null ) {
			eventCallback( ChangeRarity.VIEWEVENT.COMPLETE, null );
		}
	}

	/// <summary>
	/// The callback is optional, and OnLoadAsset starts the effect without one.
	/// </summary>
	void StartEffect ( OnFinishedEffectCallback callback = null ) {
		StartCoroutine( CoPlayEffect(callback) );
	}

	/// <summary>
	/// The mask and animator stay active until WaitForAnimation completes, then both are hidden
	/// before the optional callback runs.
	/// </summary>
	IEnumerator CoPlayEffect ( OnFinishedEffectCallback callback ) {
		effectMask.SetActive( true );
		effectAnim.gameObject.SetActive( true );
		MonoSingleton<SoundManager>.instance.PlaySE( "91" );

		yield return new WaitForAnimation( effectAnim, 0 );

		effectAnim.gameObject.SetActive( false );
		effectMask.SetActive( false );

		if( callback != null ) {
			callback();
		}
	}

	delegate void OnFinishedEffectCallback();
}
