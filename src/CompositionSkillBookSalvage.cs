/*
 * Shows a confirmation popup listing the skills and abilities about to be used as composition
 * material, in one of two layouts depending on whether any item has isSalvage set. With salvage
 * items, it shows owned and remaining blank-book counts and asks the server whether the blank
 * books are enough. The reply either enables the yes button or shows a buy button backed by the
 * nested purchase popup. A successful purchase writes the new owned count into exeData and calls
 * Show again, which repeats the server check. The yes button reports the salvaged skill ids
 * through onSetSkills, and any other button hides the popup.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using Commons;

public class CompositionSkillBookSalvage : MonoBehaviour 
{
	[SerializeField]
	private AssetBundleLoader loader;
	[SerializeField]
	private BuyBlankBookPopup		buyPopup;
	
	[SerializeField]
	private UIScrollView 		scrollView;
	
	[SerializeField]
	private GameObject 			prefab;

	[SerializeField]
	private GameObject			salvageGroup;
	[SerializeField]
	private GameObject			noneGroup;

	[SerializeField]
	private UILabel 			salvageMsgLabel;
	[SerializeField]
	private UITable				counterTable;
	[SerializeField]
	private BlankBookCounter	skillCounter;
	[SerializeField]
	private BlankBookCounter	abilityCounter;
	[SerializeField]
	private UILabel				noneMsgLabel;
	[SerializeField]
	private	GameObject			buyBlankbookButton;
	[SerializeField]
	private	LongTap				yesButton;

	/// <summary>
	/// Created on the first shortage reply and reused by later checks, so the same loader set is
	/// handed to the purchase popup each time.
	/// </summary>
	private BonusData.Loaders		loaders;
	private CompositionData.CompositionExecute					exeData;
	private	List<CompositionSkillBookWarning.SkillItem>			allItemData;
	private	List<CompositionSkillBookWarning.SkillItem>			salvageItemData;
	private	Action<bool, int[]>									onSetSkills;



	internal void Show(
				CompositionData.CompositionExecute					exeData,
				List<CompositionSkillBookWarning.SkillItem>			allItemData,
				 Action<bool, int[]>								onSetSkills )
	{
		//libido回避ボタンが効かなかったので、ここで対応。
		yesButton.isEnabled	= false;
		gameObject.SetActive(true);
		// Reset on every Show so that OnInitializeItem and OnPressButton treat null as meaning no
		// item is salvaged.
		salvageItemData = null;
		this.exeData		= exeData;
		this.allItemData	= allItemData;
		this.onSetSkills	= onSetSkills;

		string	skillLabel  = string.Empty;
		// The wording covers whichever kinds are present: both gives CMPS_SKILL_AND_ABILITY, only
		// skills gives CMN_SKILL, only abilities gives CMN_ABILITY, and an empty list gives an
		// empty label.
		bool	hasAbility	= allItemData.Any( i => i.type == Composition.TYPE.ABILITY );
		if( allItemData.Any( i => i.type == Composition.TYPE.SKILL ) )
		{
			skillLabel	= hasAbility ? Localization.Get( "CMPS_SKILL_AND_ABILITY" ) : Localization.Get( "CMN_SKILL" );
		}
		else
		{
			skillLabel	= hasAbility ? Localization.Get( "CMN_ABILITY" ) : string.Empty;
		}
		
		if( allItemData.Count( i => i.data.isSalvage ) > 0 )
		{
			salvageItemData		= allItemData.Where( i => i.data.isSalvage ).ToList();
			salvageGroup.SetActive( true );
			noneGroup.SetActive( false );
			salvageMsgLabel.text = Localization.Format( "CMPS_CONFIRM_SALVAGE", skillLabel );
			// Each counter shows the owned count and the owned count minus the matching salvage
			// items. For example, owning 3 skill blank books with 2 salvaged skills shows 3 then
			// 1.
			skillCounter.Init( exeData.num_sk_blankbook
							 , salvageItemData.Count( i => i.type == Composition.TYPE.SKILL ) );
			abilityCounter.Init( exeData.num_ab_blankbook
							 , salvageItemData.Count( i => i.type == Composition.TYPE.ABILITY ) );
			counterTable.Reposition();

			ScrollViewUtility.SetScrollView( scrollView, prefab, salvageItemData, OnInitializeItem, 7 );

			// The yes button stays disabled from the top of Show until the server reply allows it.
			UpdateBuyButton();
		}
		else
		{
			salvageGroup.SetActive( false );
			noneGroup.SetActive( true );
			noneMsgLabel.text = Localization.Format( "CMPS_CONFIRM_NO_SALVAGE", skillLabel );

			ScrollViewUtility.SetScrollView( scrollView, prefab, allItemData, OnInitializeItem, 7 );

			//libido回避ボタンが効かなかったので、ここで対応
			yesButton.isEnabled = true;

			buyBlankbookButton.SetActive( false );
		}
	}

	public void OnInitializeItem( GameObject obj, int wrapIndex, int realIndex )
	{
		CompositionResultSkillItem	item	= obj.GetComponent<CompositionResultSkillItem>();
		item.useButton		= false;
		item.onClickThis	= ( MasterData.Skill master ) => 
		{
			MonoSingleton<SceneManager>.instance.AddScene( SceneId.SkillBookDetail, new SkillBookDetail.Param( master.id ) );
		};
		
		// Row indices follow whichever list was given to the scroll view in Show, so the lookup
		// has to pick the same list.
		CompositionSkillBookWarning.SkillItem	data	= ( salvageItemData == null ? allItemData[ realIndex ] : salvageItemData[ realIndex ] );
		item.type			= data.type;
		item.data			= data.data;
		item.isSelectable	= false;
	}

	private void UpdateBuyButton()
	{
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "card/booklize/some/precheck/";
		// Only the ids of the salvage items are sent for the check.
		service.requestObject.param.Add( "skillids", salvageItemData.Select( i => i.data.master.id ).ToArray() );
		service.onRecieveResponse += ( response ) => 
		{
			Dictionary<string, object> param = response.responseObject.param;
			object o;
			if( param.TryGetValue( "status", out o ) )
			{
				// The loading indicator shown after the request is hidden on every status path,
				// including unknown ones.
				int status = int.Parse( o.ToString() );
				switch( status )
				{
					//パターン①
					case 0:
						//素材数OK、所持石OK
						//確認ポップアップ：素材を使用を確定する(通常表示)
						buyBlankbookButton.SetActive( false );
						yesButton.isEnabled = true;
						MonoSingleton<SceneManager>.instance.HideLoading();
						break;
					//パターン②パターン③
					case 1:
					case 2:
						//素材数OK、所持石NG
						//NG → ポップアップ：白紙の素材を購入して、保証を使用しますか？
						//1. [保証を確定して合成を実行する]ボタンを無効化する
						//2. [白紙の素材を購入する]ボタンを表示して、ボタンを表示する
						//3. ボタン押下時、詳細ポップアップがそのまま表示される
						yesButton.isEnabled = false;
						// The status value is passed on as the purchase type, which OnBuyBlankbook
						// reads as 1 for skill and 2 for ability blank books.
						buyBlankbookButton.SetActive( true );

						if( loaders == null )
						{
							loaders = new BonusData.Loaders( loader );
						}
						buyPopup.Init( loaders, param, status, OnBuyBlankbook );
						loader.onLoad.Add( new EventDelegate( () => 
						{
							// The handler removes itself, so each Load hides the loading indicator
							// once and stale handlers do not pile up across repeated checks.
							loader.onLoad.Clear();
							MonoSingleton<SceneManager>.instance.HideLoading();
						} ) );
						loader.Load();
						break;
					default:
						Debug.LogError( string.Format( "Status Error!:{0}", o ) );
						MonoSingleton<SceneManager>.instance.HideLoading();
						break;
				}
			}
		};
		// Loading is shown here by hand after the request is queued, and the response handler
		// hides it.
		service.isLoading = false;
		ProtocolManager.Request( service );
		MonoSingleton<SceneManager>.instance.ShowLoading( false, Loading.TYPE.CONNECT );
	}

	public void OnPressButton( GameObject go )
	{
		if( "yes" == go.name )
		{
			if( onSetSkills != null )
			{
				if( salvageItemData != null )
				{
					// This re-filters allItemData by isSalvage, which yields the same items as
					// salvageItemData.
					onSetSkills( true, allItemData
							.Where( i => i.data.isSalvage )
							.Select( i => i.data.master.id )
							.ToArray() );
				}
				else
				{
					// A null id array tells the receiver that nothing is salvaged.
					onSetSkills( true, null );
				}
			}
		}
		else
		{
			Hide();
		}
	}

	internal void Hide()
	{
		gameObject.SetActive( false );
	}

	public void OnClickBuyBlankbookButton()
	{
		buyPopup.Show();
	}

	public void OnClickBuyBlankbookPopupCloseButton()
	{
		buyPopup.Hide();
	}

	[Serializable]
	private class BlankBookCounter
	{
		[SerializeField]
		private	GameObject		baseObject;
		[SerializeField]
		private	ShopCurrency	beforeCount;
		[SerializeField]
		private	ShopCurrency	afterCount;

		internal void Init( int own, int consume)
		{
			// The row hides when this kind of book is not used. The remaining count is not
			// clamped, so owning 1 and using 2 shows -1.
			baseObject.SetActive( consume > 0 );
			beforeCount.num	= own;
			afterCount.num	= own - consume;
		}
	}

	[Serializable]
	private class BuyBlankBookPopup
	{
		[SerializeField]
		private GameObject							baseObject;
		[SerializeField]
		private	CharacterDetailBrankBookBuyConfirmPopup	confirm;
		[SerializeField]
		private	GameObject							result;
		[SerializeField]
		private	UILabel								resultLabel;

		private	BonusData.Loaders					loaders;
		private	Action< int, IDictionary<string, object> >	callback;
		
		private	BonusData.Item	buyItem;
		private	int				shortType;
		private	int				price;
		/// <summary>
		/// Defaults to 1 when the reply has no num. Fields are only overwritten when their key is
		/// present, so values from an earlier Init can remain.
		/// </summary>
		private	int				num	= 1;

		internal void Init(	BonusData.Loaders loaders,
							Dictionary<string, object> data,
							int	shortType,
							Action< int, IDictionary<string, object> > callback )
		{
			this.loaders		= loaders;
			this.shortType		= shortType;
			this.callback		= callback;

			object	o;
			if( data.TryGetValue( "item", out o ) )
			{
				buyItem		= new BonusData.Item( loaders, o as IDictionary<string, object> );
			}
			if( data.TryGetValue( "price", out o ) )
			{
				price	= int.Parse( o.ToString() );
			}
			if( data.TryGetValue( "num", out o ) )
			{
				num	= int.Parse( o.ToString() );
			}

			// Cancel and no both just close the popup, and only yes sends the purchase.
			confirm.onClickCancel	= Hide;
			confirm.onClickNo		= Hide;
			confirm.onClickYes		= ExecuteBuy;
		}

		internal void Show()
		{
			baseObject.SetActive( true );
			confirm.IconInitPopup( loaders, buyItem, price, num );
			result.SetActive( false );
		}

		internal void ShowResult()
		{
			confirm.gameObject.SetActive( false );
			result.SetActive( true );
			// The plural format is used when more than one book is bought. Type 1 names the skill
			// blank book, and any other type names the ability one.
			resultLabel.text	= Localization.Format( num > 1 ? "BOOK_CREATE_BUY_FORMAT_ANY" : "BOOK_CREATE_BUY_FORMAT"
													 , Localization.Get( shortType == 1 ? "CMN_SKILL_BOOKLIZE_ITEM" : "CMN_ABILITY_BOOKLIZE_ITEM" )
													 , num );
		}

		internal void Hide()
		{
			baseObject.SetActive( false );
			confirm.gameObject.SetActive( false );
			result.SetActive( false );
		}

		private void ExecuteBuy()
		{
			ProtocolService.DefaultService service = new ProtocolService.DefaultService();
			service.url = "card/buyblank/";
			// The response goes untouched to the owner's callback together with the type, and the
			// owner decides what the status means.
			service.requestObject.param.Add( "type", shortType );
			service.requestObject.param.Add( "num", num );

			service.onRecieveResponse += ( response ) => 
			{
				if( callback != null )
				{
					callback( shortType, response.responseObject.param );
				}
			};

			service.isLoading = false;
			ProtocolManager.Request( service );
		}
	}

	private void OnBuyBlankbook( int shortType, IDictionary<string, object> data )
	{
		object o;
		if( data.TryGetValue( "status", out o ) )
		{
			switch( int.Parse( o.ToString() ) )
			{
				// A successful purchase updates the owned count for the matching type, shows the
				// result, then calls Show again, which clears the salvage list and repeats the
				// server check with the new count.
				case 0:
					if( data.TryGetValue( "owned", out o ) )
					{
						if( 1 == shortType )
						{
							exeData.num_sk_blankbook	= int.Parse( o.ToString() );
						}
						else if( 2 == shortType )
						{
							exeData.num_ab_blankbook	= int.Parse( o.ToString() );
						}
						else
						{
							Debug.LogError( string.Format( "Invalid short item type!:{0}", shortType ) );
						}
					}
					buyPopup.ShowResult();
					Show( exeData,  allItemData, onSetSkills );
					break;
				// Status 1 closes the purchase popup and opens the shop. When the shop reports a
				// stone reload, the purchase popup opens again. Other statuses are ignored.
				case 1:
					buyPopup.Hide();
					MonoSingleton<ApplicationManager>.instance.gotoShopPopup.onReloadStone = buyPopup.Show;
					MonoSingleton<ApplicationManager>.instance.gotoShopPopup.Show(string.Empty);
					break;
			}
		}

	}
}
