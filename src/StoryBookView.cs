using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Base view: with a null request, no bundle and close not handled, the parent closes the whole
/// book.
/// </summary>
public class StoryBookView : MonoBehaviour {
	public StoryBook storyBook;
	[HideInInspector]
	public string viewTitle;

	/// <summary>
	/// Creates the request.
	/// </summary>
	/// <returns>The request.</returns>
	public virtual ProtocolService.DefaultService CreateRequest() {
		return null;
	}

	/// <summary>
	/// Raises the receive event.
	/// </summary>
	/// <param name="loader">Loader.</param>
	/// <param name="data">service response data</param>
	public virtual bool OnReceive(AssetBundleLoader loader, IDictionary<string,object> data) {
		return false;
	}

	/// <summary>
	/// Raises the load asset event.
	/// </summary>
	/// <param name="loader">Loader.</param>
	public virtual void OnLoadAsset(AssetBundleLoader loader) { }

	/// <summary>
	/// Raises the active event.
	/// </summary>
	public virtual void OnActive() { }

	/// <summary>
	/// Raises the close event return for vew return.
	/// </summary>
	/// <returns>If this event is used, it should be <c>true</c>.</returns>
	public virtual bool OnClose() {
		return false;
	}
}
