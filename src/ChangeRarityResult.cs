/*
 * Shows the outcome of a card rarity change, and Init must run first because it sets the event
 * callback and the icon asset helper. Show sends a "card/cardgodup/" request for one card id. On
 * status 0 the response handler queues the background effect, the illustration and the icon parts
 * in the loader. Once they load, OnLoadAsset fills the labels and skill slots, shows the view,
 * sets up the background and plays an entry effect. Any other status reports ERROR with the
 * server's message through the callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ChangeRarityResult : PopupParentInterface {

	delegate void OnFinishedEffectCallback();

	// アセット読み込み用
	[SerializeField] private AssetBundleLoader loader;
	[SerializeField] private CharacterIconBase charIcon;
	[SerializeField] private SpineUtility bgSpine;
	[SerializeField] private UI2DSprite maskSprite;
	[SerializeField] private UITexture charTexture;
	// キャラ情報
	[SerializeField] private UILabel charWord;
	[SerializeField] private UILabel charName;
	[SerializeField] private UILabel lv;
	[SerializeField] private UILabel maxLv;
	[SerializeField] private UILabel hp;
	[SerializeField] private UILabel atk;
	[SerializeField] private UILabel def;
	[SerializeField] private UILabel agi;
	// アビリティ
	[SerializeField] private List< CompositionResultItem > abilities;
	// スキル
	[SerializeField] private List< CompositionResultItem > skills;
	
	[SerializeField] private Animator effectAnim;
	[SerializeField] private GameObject effectMask;
	
	private ChangeRarity.OnViewEventCallback eventCallback;
	private CharacterIconAsset charAsset;
	private ChangeRarityData.Result resultData;
	
	public bool isActive{
		get{ return( this.gameObject.activeSelf ); }
	}
	
	public void Awake(){	
		
	}
	
	/////////////////////////////////////////
	
	// 最初はついてる前提の作り
	public void Init( ChangeRarity.OnViewEventCallback callback )
	{
		// Starts hidden; only OnLoadAsset shows the view, after a successful response.
		this.gameObject.SetActive( false );
		eventCallback = callback;
		charAsset = new CharacterIconAsset( this.loader );
	}
	
	// 結果画面を非活性化
	public void Hide()
	{
		this.gameObject.SetActive( false );
	}
	
	/*	---------------------------------------------	*/
	// 結果画面を外部から呼ぶ場合にはこれを叩く
	public void Show( string id ){
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "card/cardgodup/";
		service.request.param.Add( "cid", id );//今から強化するカードのcid
		service.onRecieveResponse += this.OnReceiveResponse;
		service.isLoading = false;
		ProtocolManager.Request( service );		
		// The loading indicator stays up until OnReceiveResponse takes the error path or
		// OnLoadAsset finishes.
		MonoSingleton< SceneManager >.instance.ShowLoading( true, Loading.TYPE.CONNECT, 0 );
	}
	
	private void OnReceiveResponse( ProtocolService.ProtocolServiceBase service ){

		this.resultData = new ChangeRarityData.Result( service.responseObject.param );
		if( this.resultData.status != 0 ){
			MonoSingleton< SceneManager >.instance.HideLoading();
			if( this.eventCallback != null ){
				this.eventCallback( ChangeRarity.VIEWEVENT.ERROR, this.resultData.message );
			}
		}else{
			// Clearing first leaves only this card's assets in the loader. OnLoadAsset later reads
			// the background and illustration back under these same names.
			this.loader.Clear();
			
			// 背景エフェクト
			this.loader.Add( "common/char_bg_effect_1" );
			// 立ち絵
			this.loader.Add( "char_illust/" + this.resultData.card.mid.ToString() );
			
			// カードに表示されているパーツ
			this.charAsset.AddLoadMasterId( this.resultData.card.mid );
			
			// Set replaces any earlier handler rather than adding one, so repeated Show calls do
			// not stack OnLoadAsset.
			EventDelegate.Set( this.loader.onLoad, OnLoadAsset );
			this.loader.Load( true );
		}
	}
	
	public void OnLoadAsset(){
		this.charIcon.Init( this.resultData.card, this.charAsset );
		
		// プロフィール
		this.lv.text = string.Format( "Lv.{0}/", this.resultData.card.level );
		this.maxLv.text = this.resultData.card.maxlevel.ToString();
		this.hp.text = this.resultData.card.hp.ToString();
		this.atk.text = this.resultData.card.offense.ToString();
		this.def.text = this.resultData.card.defense.ToString();
		this.agi.text = this.resultData.card.agility.ToString();
		
		if( this.resultData.card.master != null ){
			this.charWord.text = this.resultData.card.master.byword;
			this.charName.text = this.resultData.card.master.name;
		}else{
			this.charWord.text = "--";
			this.charName.text = "--";
		}
		
		// スキル
		for( int i = 0; i < skills.Count; i++ ){
			if( i < this.resultData.card.skills.Count ){
				this.skills[ i ].gameObject.SetActive( true );
				this.skills[ i ].master = resultData.card.skills[ i ].master;
			}else{
				this.skills[ i ].gameObject.SetActive( false );
			}
		}
		// アビリティ
		for( int i = 0; i < abilities.Count; i++ ){
			if( i < this.resultData.card.abilities.Count ){
				this.abilities[ i ].gameObject.SetActive( true );
				this.abilities[ i ].master = resultData.card.abilities[ i ].master;
			}else{
				this.abilities[ i ].gameObject.SetActive( false );
			}
		}
		
		// ACTIVATE is reported before the view itself becomes active.
		if( this.eventCallback != null ){
			this.eventCallback( ChangeRarity.VIEWEVENT.ACTIVATE, null );
		}
		
		this.gameObject.SetActive( true );

		// 背景
		if( this.resultData.card.master != null && (int)this.resultData.card.master.type == 0 ){
			string attrValue = CommonAtlasSprite.AttrName( this.resultData.card.attr );
			// The flag is true when the card's rarity differs from its master rarity, and the
			// names then form the animation key detail_<attr>_<rarity>.
			string rarityName = CommonAtlasSprite.CharRarityName( this.resultData.card.rare , ( this.resultData.card.rare != this.resultData.card.master.rare ) );
			string motionKey = string.Format( "detail_{0}_{1}", attrValue, rarityName );
			
			this.bgSpine.gameObject.SetActive( true );
			this.bgSpine.Create( SpineUtility.Load( new SpineUtility.SpineAssetDirect( "common/char_bg_effect_1", "motion" ), this.loader ), string.Empty, SpineUtility.spineShaderame, 1 );
			this.bgSpine.sortingOrder = 3;
			this.bgSpine.SetAnimation( motionKey, true );
			
			// マスク
			this.maskSprite.gameObject.SetActive( true );
			// Builds a new mask material on every call and sets its stencil number to 1 when the
			// shader has that property.
			this.maskSprite.material = new Material( Shader.Find( SpineUtility.spriteMaskShaderame ) );
			if( this.maskSprite.material.HasProperty( "stencilNumber" ) ){
				this.maskSprite.material.SetInt( "stencilNumber", 1 );
			}
		}else{
			this.bgSpine.gameObject.SetActive( false );
			this.maskSprite.gameObject.SetActive( false );
		}
		
		// 立ち絵
		this.charTexture.mainTexture = ( this.loader.LoadObject( "char_illust/" + this.resultData.card.mid.ToString(), "N.png" ) as Texture2D );

		// ローディング消える
		MonoSingleton< SceneManager >.instance.HideLoading();

		this.StartEffect();
	}
	
	/// <summary>
	/// Only reports COMPLETE; the view stays active until Hide is called.
	/// </summary>
	public void OnTapClose(){
		if( this.eventCallback != null ){
			this.eventCallback( ChangeRarity.VIEWEVENT.COMPLETE, null );
		}
	}
	
	/// <summary>
	/// OnLoadAsset calls this without a callback, so nothing runs after the effect.
	/// </summary>
	private void StartEffect( OnFinishedEffectCallback callback = null ){
		this.StartCoroutine( this.CoPlayEffect( callback ) );
	}
	
	/// <summary>
	/// Covers the view with effectMask while the animator plays, waits for it to finish, then hides
	/// both and calls the callback if one is given.
	/// </summary>
	private IEnumerator CoPlayEffect( OnFinishedEffectCallback callback ){
		this.effectMask.SetActive( true );
		this.effectAnim.gameObject.SetActive( true );
		MonoSingleton< SoundManager >.instance.PlaySE( "91" );
		yield return new WaitForAnimation( this.effectAnim );
		this.effectAnim.gameObject.SetActive( false );
		this.effectMask.SetActive( false );
		if( callback != null ){
			callback();
		}
	}
}
