/*
 * Runs the rarity-change screen by chaining views through callbacks. The base select view reports
 * a chosen id, and the confirm view receives that id and reports it back once confirmed. One of
 * two result views, picked by the static mode, then shows the outcome. Each view raises ACTIVATE
 * when it appears, so this class can hide the previous view and toggle the shared buttons, and it
 * raises COMPLETE when it is done. On scene start the background bundle loads first, and the base
 * view is shown only once that load finishes.
 */
using UnityEngine;

public class ChangeRarity : MonoBehaviour {

	public enum MODE {
		CHARACTER = 0,
		ACCESSORY,
		CHAR = CHARACTER,	// the base select view's name for CHARACTER
	}
	/// <summary>
	/// Static, so every instance shares it. It is reset to CHARACTER on each scene start and read
	/// when the confirm view completes, to choose which result view opens.
	/// </summary>
	private static MODE _godMode = MODE.CHARACTER;
	public static MODE godMode{ get{ return _godMode; } set{ _godMode=value; } }

	public enum VIEWEVENT {
		NONE = 0,
		ACTIVATE,
		COMPLETE,
		ERROR,
	}
	public delegate void OnViewEventCallback(VIEWEVENT ev,object obj);

	[SerializeField] AssetBundleLoader		loader;
	[SerializeField] GameObject				main;
	[SerializeField] UITexture				bgTexture;
	[SerializeField] ChangeRarityBaseSelect		baseView;
	[SerializeField] ChangeRarityConfirm			confirmView;
	[SerializeField] ChangeRarityResult				resultView;
	[SerializeField] ChangeRarityAccsResult         accsResultView;
	[SerializeField] ChangeRarityMessagePopup				messagePop;

	[SerializeField] GameObject				commonButtons;

	/// <summary>
	/// Callbacks are wired here, before any view is shown. Both result views share one handler
	/// because they raise the same events.
	/// </summary>
	void Awake(){
		main.gameObject.SetActive(false);

		baseView.Init( OnBaseViewEvent );
		confirmView.Init( OnConfirmViewEvent );
		resultView.Init( OnResultViewEvent );
		accsResultView.Init( OnResultViewEvent );
	}

	public void OnStartScene ( object bootParam ) {
		MonoSingleton<SceneManager>.instance.ShowLoading( true, Loading.TYPE.CONNECT );

		_godMode = MODE.CHARACTER;
		loader.Clear();
		loader.Add( "common_bg/common_bg_1" );
		// Set replaces any earlier onLoad handler instead of adding one, so reusing the loader
		// does not also fire a previous callback.
		EventDelegate.Set( loader.onLoad, OnLoadAsset );
		loader.Load( true );
	}

	public void OnLoadAsset () {
		bgTexture.mainTexture = loader.LoadObject( "common_bg/common_bg_1", "bg.png" ) as Texture2D;

		baseView.Show( true );
	}

	public void OnSelected ( CharacterIcon.Data data ) {}

	/// <summary>
	/// Back steps from the confirm view to the base view. From any other state it leaves for the
	/// party scene.
	/// </summary>
	public void OnClickReturn ()
	{
		if( confirmView.isActive )
		{
			confirmView.Hide();
			baseView.Show( false );
		}
		else
		{
			OnClickCancel();
		}
	}

	public void OnClickCancel ()
	{
		MonoSingleton<SceneManager>.instance.ChangeScene( SceneId.Party );
	}

	void OnBaseViewEvent ( VIEWEVENT ev, object obj ) {
		switch( ev ){
		case VIEWEVENT.ACTIVATE:
			resultView.Hide();
			accsResultView.Hide();
			main.gameObject.SetActive(true);
			commonButtons.SetActive(true); 
			break;
		case VIEWEVENT.COMPLETE:
			// An empty or non-string payload is ignored, so the confirm view stays closed.
			var id = obj as string;
			if( !string.IsNullOrEmpty( id ) )
			{
				confirmView.Show( id );
			}
			break;
		}
	}

	void OnConfirmViewEvent ( VIEWEVENT ev, object obj ) {
		switch( ev ){
		case VIEWEVENT.ACTIVATE:
			baseView.Hide();
			break;
		case VIEWEVENT.COMPLETE:
			var id = obj as string;
			if( !string.IsNullOrEmpty( id ) )
			{
				if( godMode == MODE.ACCESSORY ){
					accsResultView.Show( id );
				}
				else{
					resultView.Show( id );
				}
			}
			break;
		}
	}

	void OnResultViewEvent ( VIEWEVENT ev, object obj ) {
		switch( ev ){
		case VIEWEVENT.ACTIVATE:
			confirmView.Hide();
			commonButtons.SetActive(false);
			break;
		case VIEWEVENT.COMPLETE:
			baseView.Show( true );
			break;
		// Errors from either result view appear as a popup. A payload that is not a message is
		// dropped without a popup.
		case VIEWEVENT.ERROR:
			var msg = obj as ChangeRarityData.Message;
			if( msg != null )
			{
				messagePop.Show( msg );
			}

			break;
		}
	}
}
