using System;
using UnityEngine;

/// <summary>
/// The special login bonus screen that My Page opens first when the home/ reply has
/// "sp_loginbonus" set: the bonus's notice picture ("common/notice/sp_loginbonus", as the other
/// notices of common/notice), then My Page's chain of login popups goes on when it is closed.
/// </summary>
public class SpecialLoginBonus : MonoBehaviour
{
	private const string assetName = "common/notice/sp_loginbonus";

	public class BootParam
	{
		/// <summary>Continues My Page's chain of login popups once this screen is done.</summary>
		public Action onClose;

		public BootParam(Action onClose)
		{
			this.onClose = onClose;
		}
	}

	[SerializeField]
	private AssetBundleLoader loader;
	[SerializeField]
	private UITexture texture;

	private BootParam bootParam;

	public void OnStartScene(object param)
	{
		this.bootParam = param as BootParam;
		this.loader.Add(assetName);
		EventDelegate.Set(this.loader.onLoad, this.OnLoadAsset);
		this.loader.Load();
	}

	public void OnLoadAsset()
	{
		this.texture.mainTexture = this.loader.LoadObject(assetName, "sp_loginbonus.png") as Texture;
	}

	public void OnClickClose()
	{
		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.SpecialLoginBonus);
		this.bootParam.onClose();
	}
}
