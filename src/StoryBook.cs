using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Story encyclopedia popup that switches among top, caption and story views; each switch requests
/// data first and activates the view only after the response and any bundle load.
/// </summary>
public class StoryBook : PopupParentInterface {
	public enum MODE : int {
		NONE,
		MAINSTORY,
		EVENTSTORY
	}

	[SerializeField]
	AssetBundleLoader loader = null;
	[SerializeField]
	GameObject main = null;
	[SerializeField]
	UILabel titleLabel = null;
	[SerializeField]
	StoryBookTopView topView = null;
	[SerializeField]
	StoryBookCaptionView captionView = null;
	[SerializeField]
	StoryBookStoryView storyView = null;

	private PopupParentInterface popupParent = null;
	private StoryBookView currentView = null;
	private StoryBookView hideView = null;
	/// <summary>
	/// Starts at MAINSTORY until a caption view is chosen; a story view reuses whatever mode was
	/// last set.
	/// </summary>
	private MODE currentMode = MODE.MAINSTORY;

	public MODE Mode {
		get { return currentMode; }
	}

	/// <summary>
	/// Awake
	/// </summary>
	void Awake() {
		main.gameObject.SetActive(false);

		storyView.onStartStory = OnStartStory;
		storyView.onFinishedStory = OnFinishedStory;
	}

	/// <summary>
	/// On start scene.
	/// </summary>
	/// <param name="param">Parameter.</param>
	public void OnStartScene(object param) {
		popupParent = param as PopupParentInterface;
		currentView = topView;

		StartChangeView(null, currentView);
	}

	/// <summary>
	/// Sends the request.
	/// </summary>
	/// <param name="service">Service.</param>
	private void SendRequest(ProtocolService.DefaultService service) {
		// A view that needs no data returns a null request, and the response handler is called
		// straight away with null data.
		if (service == null) {
			OnReceive(null);
		}
		else {
			// Receive
			service.onRecieveResponse += OnReceive;
			service.isLoading = false;

			ProtocolManager.Request(service);
			// This loading screen is hidden in ActivateCurrentView, which runs either after the
			// response or after the bundle load.
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0);
		}
	}

	/// <summary>
	/// Raises the receive event.
	/// </summary>
	/// <param name="service">Service.</param>
	void OnReceive(ProtocolService.ProtocolServiceBase service) {
		IDictionary<string, object> data = null;

		// response data
		if (service != null) {
			data = service.responseObject.param;
		}

		// receive
		bool loadBundle = currentView.OnReceive(loader, data);

		// Views that return true wait for asset bundles; OnLoadAsset then finishes the activation.
		if (loadBundle == true) {
			EventDelegate.Set(loader.onLoad, OnLoadAsset);
			loader.Load(true);
		}
		else {
			// activate
			ActivateCurrentView();
		}
	}

	/// <summary>
	/// Raises the load asset event.
	/// </summary>
	private void OnLoadAsset() {
		// asset loading
		currentView.OnLoadAsset(loader);

		// activate
		ActivateCurrentView();
	}

	private void ActivateCurrentView() {
		// On the first view there is nothing to hide, so the whole main panel is made visible.
		if (hideView != null) hideView.gameObject.SetActive(false);
		else main.gameObject.SetActive(true);

		titleLabel.text = currentView.viewTitle;
		currentView.gameObject.SetActive(true);
		currentView.OnActive();

		MonoSingleton<SceneManager>.instance.HideLoading(0, false);
	}

	/// <summary>
	/// hideView stays visible until the new view is ready, so nothing goes blank while the request
	/// is pending.
	/// </summary>
	private void StartChangeView(StoryBookView hide, StoryBookView show) {
		hideView = hide;
		currentView = show;

		// start connect
		SendRequest(currentView.CreateRequest());
	}

	/// <summary>
	/// Raises the click cancel event.
	/// </summary>
	public void OnClickCancel() {
		if (popupParent != null) {
			// back to before popup.
			popupParent.OnCancelPopup();
		}

		// remove story book
		SceneId id = GetComponent<SceneRoot>().sceneId;
		MonoSingleton<SceneManager>.instance.RemoveScene(id);
	}

	/// <summary>
	/// Raises the click return event.
	/// </summary>
	public void OnClickReturn() {
		// check view.
		if (currentView.OnClose() == true) return;

		if (popupParent != null) {
			// back to before popup.
			popupParent.OnClosePopup();
		}

		// remove story book
		SceneId id = GetComponent<SceneRoot>().sceneId;
		MonoSingleton<SceneManager>.instance.RemoveScene(id);
	}

	/// <summary>
	/// Shows the caption view.
	/// </summary>
	public void ShowCaptionView(MODE mode) {
		// The mode must be set before the switch, because the caption view's CreateRequest reads
		// it.
		currentMode = mode;
		StartChangeView(currentView, captionView);
	}

	/// <summary>
	/// Shows the story view.
	/// </summary>
	/// <param name="id">Identifier.</param>
	/// <param name="name">Name.</param>
	public void ShowStoryView(string id, string name) {
		storyView.viewTitle = name;
		storyView.currentId = id;
		StartChangeView(currentView, storyView);
	}

	/// <summary>
	/// view change by name
	/// </summary>
	/// <param name="name">view name</param>
	public void ChangeView(string name) {
		// Unknown names are ignored.
		StoryBookView next = null;
		switch (name) {
			case "Top":  next = topView; break;
			case "Capt": next = captionView; break;
		}
		if (next != null) {
			StartChangeView(currentView, next);
		}
	}

	void OnStartStory() {
		main.gameObject.SetActive(false);
	}

	void OnFinishedStory() {
		main.gameObject.SetActive(true);
	}
}
