/*
 * Marks the root of a loaded scene and carries its layout, BGM and lifecycle settings. On Awake it
 * registers with SceneManager, which makes it current, and if it manages its own activation it
 * deactivates itself until boot reactivates it. BGM ids recorded on it are unregistered when the
 * scene is removed.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Scene/SceneRoot")]
public class SceneRoot : MonoBehaviour
{
	public enum Restrict
	{
		None,
		Change,
		Add,
	}
	
	[SerializeField]
	private SceneId _sceneId;

	public SceneOperation   bg;
	public SceneOperation   header;
	public SceneOperation   footer;
	public SceneOperation   navi;
	[SerializeField]
	private BackGrouundID   _backgroundId;
	[SerializeField]
	private BgmId           _bgmId;
	public Restrict         restrict = Restrict.None;

	public bool isAutoLogin = true;

	public bool isDestroyOnRemove = true;
	public bool isAutoActivationManage = true;
	public bool isRemoveOnSceneChange = true;
	public bool isUnloadAssetOnRemove = true;

	private List<string> bgmIds = new List<string>();

	/// <summary>
	/// シーンID.
	/// </summary>
	public SceneId  sceneId
	{
		get { return _sceneId; }
	}
	public BackGrouundID backgroundId
	{
		get { return _backgroundId; }
	}
	public BgmId   bgmId {
		get { return _bgmId; }
	}
	/// <summary>
	/// The numeric value of the id as text; an id whose value is 12 gives "12".
	/// </summary>
	public string  bgmName {
		get { return ((int)_bgmId).ToString(); }
	}

	void Awake()
	{
		SceneManager.instance.RegistScene(_sceneId, this);
		// Deactivated right after registering; CoBootScene reactivates it just before broadcasting
		// OnStartScene.
		if( isAutoActivationManage )
		{
			gameObject.SetActive(false);
			enabled = false;
		}
	}

	public void RegistSceneBgm(AssetBundleLoader loader, string id)
	{
		SoundManager.instance.RegistLoadedBGM (loader, id);
		AddSceneBgm (id);
	}

	public void AddSceneBgm(string id)
	{
		bgmIds.Add(id);
	}

	/// <summary>
	/// Called by SceneManager when the scene is removed; unregisters every BGM id recorded through
	/// AddSceneBgm.
	/// </summary>
	public void OnRemoveScene()
	{
		foreach(var item in bgmIds)
		{
			SoundManager.instance.UnRegistBGM(item);
		}
	}
}
