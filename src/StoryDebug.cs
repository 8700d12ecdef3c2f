/*
 * Runs a debug scenario picker. On scene start it requests the scenario list from the server
 * behind a loading screen, fills a scroll list with the returned names and starts the story scene
 * when one is tapped. When the story finishes, it removes that scene and replays the BGM of the
 * picker's own scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using StoryData;

public class StoryDebug : MonoBehaviour
{
	[SerializeField]
	AssetBundleLoader loader;

	[SerializeField]
	GameObject main;

	[SerializeField]
	UIScrollView scrollView;

	[SerializeField]
	GameObject itemPrefab;

	List<StoryDebugScenario.Data> dataList = new List<StoryDebugScenario.Data>();

	void Awake() {
		// Stays hidden until the list arrives in OnReceive.
		main.gameObject.SetActive( false );
	}

	void OnStartScene( object param ) {

		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "debug/scenario/";
		service.onRecieveResponse += OnReceive;
		service.isLoading = false;
		ProtocolManager.Request( service );

		MonoSingleton<SceneManager>.instance.ShowLoading( true, Loading.TYPE.CONNECT, 0f );
		
	}

	void OnReceive( ProtocolService.ProtocolServiceBase service ) {

		var param = service.responseObject.param;
		object obj;

		if( param.TryGetValue( "scenario", out obj ) ) {
			var array = (object[])obj;
			foreach( var param_ in array ) {
				// The index is taken before the sample_ filter, and Count grows only on add, so
				// shown entries are numbered 1, 2, 3 with no gaps.
				var data = new StoryDebugScenario.Data( param_ as IDictionary<string, object>, dataList.Count + 1 );
				if( data.name.StartsWith( "sample_" ) ) {
					continue;
				}
				dataList.Add( data );
			}
		}

		UIScrollContent content = scrollView.GetComponent<UIScrollContent>();
		content.onInitializeItem = OnInitializeItem;
		content.minIndex = 0;
		// With an empty list, maxIndex is -1.
		content.maxIndex = dataList.Count - 1;

		// At most 10 item objects are created; other rows are bound through OnInitializeItem with
		// their realIdx.
		int showCount = System.Math.Min( dataList.Count, 10 );
		for( int i = 0; i < showCount; i++ ) {

			var itemObj = NGUITools.AddChild( scrollView.gameObject, itemPrefab );
			OnInitializeItem( itemObj, 0, i );
		}

		main.gameObject.SetActive( true );

		content.SortBasedOnScrollMovement();
		scrollView.ResetPosition();
		MonoSingleton<SceneManager>.instance.HideLoading( 0f );
	}

	void OnInitializeItem( GameObject obj, int wrapIdx, int realIdx ) {

		var data = dataList[ realIdx ];
		var devsc = obj.GetComponent<StoryDebugScenario>();
		if( devsc != null ) {
			devsc.Init( data, OnTapScenario );
		}
	}

	void OnTapScenario( StoryDebugScenario scenario ) {
		var content = scrollView.GetComponent<UIScrollContent>();
		// Clears the mark on every item object before marking the tapped one.
		foreach( var t in content.childrens ) {
			var scDebug = t.GetComponent<StoryDebugScenario>();
			if( scDebug == null ) {
				continue;
			}
			scDebug.SelectMark( false );
		}

		scenario.SelectMark( true );

		StartStory( scenario.data );
	}

	void StartStory( StoryDebugScenario.Data data ) {
		var param = new BootParam();
		param.isNoNeedToCheckSkip = false;
		param.scenarioName = data.name;
		param.onFinished = OnFinishedStory;
		param.checkLoadData = true;
		MonoSingleton<SceneManager>.instance.AddScene( SceneId.Story, param );
	}

	void OnFinishedStory() {
		MonoSingleton<SceneManager>.instance.RemoveScene( SceneId.Story );

		var ownSceneRoot = GetComponentInParent<SceneRoot>();
		// Replays the BGM of the SceneRoot this picker sits under.
		MonoSingleton<SoundManager>.instance.PlayBGM( ownSceneRoot.bgmId, false );
	}
}
