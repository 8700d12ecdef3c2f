using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the fusion screen's steps (base select, material select, confirm, action, result...).
/// Composition calls Init once, AddAsset before its loader runs and Show once the assets are in;
/// a step hands its result back with OnFinish. The shared fusion data lives on Composition and is
/// reached through the properties below.
/// </summary>
public class CompositionContents : PopupParentInterface
{
	/// <summary>
	/// The kinds of step.
	/// </summary>
	public enum CONTENT
	{
		BASE,				// base select
		MATERIAL,			// material select
		CONFIRM,			// pay type choice
		SKILLCONFIRM,		// final check before executing
		ACCSCONFIRM,		// accessory fusion check
		AWAKECONFIRM,		// awakening check
		CHARACTION,			// character fusion animation
		ACCSACTION,			// accessory fusion animation
		AWAKECHARACTION,	// character awakening animation
		AWAKEACCSACTION,	// accessory awakening animation
		CHARRESULT,			// character result
		ACCSRESULT,			// accessory result
	}

	public delegate void OnFinishCallback(object obj);

	/// <summary>
	/// Which step this is (set on the scene object).
	/// </summary>
	[SerializeField]
	private CONTENT content;

	private Composition composition;
	private OnFinishCallback onFinishCallback;

	/// <summary>
	/// Sound ids queued by AddSE, and their clips once LoadSE has read them from the loader.
	/// </summary>
	private List<int> seids = new List<int>();
	private Dictionary<int, AudioClip> seList = new Dictionary<int, AudioClip>();

	/// <summary>
	/// Composition finds its steps by their kind: (CompositionContents.CONTENT)content.
	/// </summary>
	public static explicit operator CONTENT(CompositionContents contents)
	{
		return contents.content;
	}

	public virtual void Init(Composition comp)
	{
		this.composition = comp;
	}

	public virtual void AddAsset(AssetBundleLoader loader)
	{
	}

	public virtual void Show(AssetBundleLoader loader, OnFinishCallback callback)
	{
		this.onFinishCallback = callback;
		gameObject.SetActive(true);
	}

	public virtual void Hide()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Hands the step's result to Composition (OnFinshContent), which decides the next step.
	/// </summary>
	protected void OnFinish(object obj = null)
	{
		if (this.onFinishCallback != null)
		{
			this.onFinishCallback(obj);
		}
	}

	/// <summary>
	/// Back button: Composition goes to the previous step.
	/// </summary>
	public void OnPressReturn()
	{
		this.composition.OnClickReturn();
	}

	#region SE

	/// <summary>
	/// Queues the sound bundles "se/&lt;id&gt;" on the loader.
	/// </summary>
	protected void AddSE(AssetBundleLoader loader, List<int> ids)
	{
		this.seids = new List<int>(ids);
		this.seList.Clear();
		foreach (int id in this.seids)
		{
			loader.Add("se/" + id);
		}
	}

	/// <summary>
	/// Takes the clips queued by AddSE out of the loaded bundles.
	/// </summary>
	protected void LoadSE(AssetBundleLoader loader)
	{
		foreach (int id in this.seids)
		{
			this.seList[id] = loader.LoadObject("se/" + id, id.ToString()) as AudioClip;
		}
	}

	/// <summary>
	/// Plays a clip read by LoadSE; an id that was not loaded plays nothing.
	/// </summary>
	protected void PlaySE(int id)
	{
		AudioClip clip;
		if (this.seList.TryGetValue(id, out clip) && clip != null)
		{
			MonoSingleton<SoundManager>.instance.PlaySE(clip);
		}
	}

	#endregion

	#region Fusion data held by Composition

	public CompositionData.Composition compData
	{
		get { return this.composition.compData; }
	}

	public CompositionData.CompositionConfirm confirmData
	{
		get { return this.composition.confirmData; }
	}

	public CompositionData.CompositionAccsConfirm accsConfirmData
	{
		get { return this.composition.accsConfirmData; }
	}

	public CompositionData.CompositionExecute exeData
	{
		get { return this.composition.exeData; }
	}

	public CompositionData.CompositionAccsExecute accExeData
	{
		get { return this.composition.accExeData; }
	}

	public CharacterIconAsset charaAsset
	{
		get { return this.composition.GetCharacterIconAsset(); }
	}

	public AccessoryIconAsset accsAsset
	{
		get { return this.composition.accsAsset; }
	}

	public Composition.MODE cmpMode
	{
		get { return this.composition.cmpMode; }
		set { this.composition.cmpMode = value; }
	}

	public Composition.AWAKE awakeMode
	{
		get { return this.composition.awakeMode; }
	}

	public Composition.MATTYPE matType
	{
		get { return this.composition.matType; }
		set { this.composition.matType = value; }
	}

	public Composition.COMPTYPE cmpType
	{
		get { return this.composition.cmpType; }
	}

	public bool resetFilter
	{
		get { return this.composition.resetFilter; }
		set { this.composition.resetFilter = value; }
	}

	public bool skillSetContinue
	{
		get { return this.composition.skillSetContinue; }
		set { this.composition.skillSetContinue = value; }
	}

	#endregion
}
