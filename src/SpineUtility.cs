using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Spine;
using Spine.Unity;

/// <summary>
/// Builds and plays a Spine skeleton from the raw files of an asset bundle: the atlas text, the
/// skeleton json and the page textures. A SpineAsset names the bundle and the object in it, Load
/// reads the files, and Create builds the skeleton on this object's SkeletonAnimation.
/// </summary>
public class SpineUtility : MonoBehaviour
{
	/// <summary>
	/// The files of one skeleton. assetName is the bundle, objName the file name in it
	/// ("motion" reads "motion.atlas.txt", "motion.json" and the pages the atlas names).
	/// </summary>
	[System.Serializable]
	public class SpineAsset
	{
		public string assetName;
		public string objName;
		public TextAssetEx atlas;
		public TextAssetEx json;
		public List<Texture2D> textures = new List<Texture2D>();
		public float baseScale = 1.0f;
		/// <summary>True once Load found the atlas and the json in the bundle.</summary>
		public bool enable;

		public SpineAsset()
		{
		}

		/// <summary>
		/// The bundle is name + id, e.g. ("effect/", "12", "effect") reads bundle "effect/12".
		/// </summary>
		public SpineAsset(string name, string id, string objName)
		{
			this.assetName = name + id;
			this.objName = objName;
		}

		/// <summary>
		/// The bundle is name/id, e.g. ("char", 1001, "motion") reads bundle "char/1001".
		/// </summary>
		public SpineAsset(string name, long id, string objName)
		{
			this.assetName = name + "/" + id.ToString();
			this.objName = objName;
		}
	}

	/// <summary>
	/// A SpineAsset given by the full bundle name.
	/// </summary>
	[System.Serializable]
	public class SpineAssetDirect : SpineAsset
	{
		public SpineAssetDirect(string assetName, string objName = "skeleton")
		{
			this.assetName = assetName;
			this.objName = objName;
		}
	}

	/// <summary>Shader of a skeleton drawn inside a stencil mask (Create's shader, with the stencil number).</summary>
	public const string spineShaderame = "Spine/SkeletonStencil";
	/// <summary>Shader of the sprite that writes the stencil mask ("stencilNumber").</summary>
	public const string spriteMaskShaderame = "Spine/SpriteStencilMask";

	const string defaultShaderName = "Spine/Skeleton";

	[SerializeField]
	private SkeletonAnimation _skeletonAnimation;

	/// <summary>
	/// The asset that Create builds without one given (SetAsset, LoadAsset, Create(string)).
	/// </summary>
	public SpineAsset asset = new SpineAsset();

	private bool _created;

	#region 読み込み

	/// <summary>
	/// Reads the asset's files from its loaded bundle and returns the same asset. enable stays
	/// false when the bundle is not loaded.
	/// </summary>
	public static SpineAsset Load(SpineAsset asset, AssetBundleLoader loader)
	{
		asset.atlas = LoadText(loader, asset.assetName, asset.objName + ".atlas.txt");
		asset.json = LoadText(loader, asset.assetName, asset.objName + ".json");
		asset.textures.Clear();
		if (asset.atlas != null)
		{
			// One texture per atlas page, named as the page up to its first dot.
			foreach (AtlasPage page in new Atlas(new StringReader(asset.atlas.text ?? string.Empty), string.Empty, null).Pages)
			{
				Texture2D texture = loader.LoadObject(asset.assetName, page.name) as Texture2D;
				if (texture != null)
				{
					asset.textures.Add(texture);
				}
			}
		}
		asset.enable = asset.atlas != null && asset.json != null;
		return asset;
	}

	static TextAssetEx LoadText(AssetBundleLoader loader, string bundleName, string fileName)
	{
		TextAsset text = loader.LoadObject(bundleName, fileName) as TextAsset;
		if (text == null)
		{
			return null;
		}
		TextAssetEx ret = TextAssetEx.Create(fileName);
		ret.bytes = text.bytes;
		ret.text = text.text;
		return ret;
	}

	public void SetAsset(SpineAsset asset)
	{
		this.asset = asset;
	}

	public void SetAsset(string name, long id, string objName)
	{
		this.asset = new SpineAsset(name, id, objName);
	}

	public void SetAsset(string name, string id, string objName)
	{
		this.asset = new SpineAsset(name, id, objName);
	}

	/// <summary>Reads the files of the asset set by SetAsset.</summary>
	public void LoadAsset(AssetBundleLoader loader)
	{
		Load(this.asset, loader);
	}

	#endregion

	#region 生成

	/// <summary>
	/// Builds the skeleton of the current asset. A non-empty animationName starts looping at once.
	/// </summary>
	public bool Create(string animationName = "")
	{
		return Build(animationName, null, -1);
	}

	/// <summary>Loads the current asset from the loader, then builds it (see Create(SpineAsset, ...)).</summary>
	public bool Create(AssetBundleLoader loader, string animationName, string shaderName = null, int number = -1)
	{
		LoadAsset(loader);
		return Build(animationName, shaderName, number);
	}

	/// <summary>
	/// Builds the skeleton of the asset on this object's SkeletonAnimation, drawn with the named
	/// shader (null: the default one); a number of 0 or more is the stencil number of its
	/// materials. A non-empty animationName starts looping at once. False, and nothing shown,
	/// when the asset has no atlas or json.
	/// </summary>
	public bool Create(SpineAsset asset, string animationName = "", string shaderName = null, int number = -1)
	{
		this.asset = asset;
		return Build(animationName, shaderName, number);
	}

	/// <summary>Loads the asset from the loader, builds it and sets its mix duration.</summary>
	public bool Create(SpineAsset asset, AssetBundleLoader loader, float defaultMix, string animationName = "")
	{
		Load(asset, loader);
		this.asset = asset;
		if (!Build(null, null, -1))
		{
			return false;
		}
		this.defaultMix = defaultMix;
		if (!string.IsNullOrEmpty(animationName))
		{
			SetAnimation(animationName, true);
		}
		return true;
	}

	private bool Build(string animationName, string shaderName, int number)
	{
		_created = false;
		SkeletonAnimation sa = skeletonAnimation;
		if (asset == null || asset.atlas == null || asset.json == null)
		{
			sa.skeletonDataAsset = null;
			sa.Initialize(true);
			return false;
		}

		// One material per atlas page, with the page's texture.
		Shader shader = Shader.Find(string.IsNullOrEmpty(shaderName) ? defaultShaderName : shaderName);
		List<Material> materials = new List<Material>();
		foreach (AtlasPage page in new Atlas(new StringReader(asset.atlas.text ?? string.Empty), string.Empty, null).Pages)
		{
			Material material = new Material(shader);
			material.name = page.name;
			string textureName = page.name.Split('.')[0];
			Texture2D texture = asset.textures.Find(t => t != null && t.name == textureName);
			if (texture != null)
			{
				material.SetTexture("_MainTex", texture);
			}
			if (number >= 0)
			{
				material.SetInt("stencilNumber", number);
			}
			materials.Add(material);
		}

		AtlasAsset atlasAsset = new AtlasAsset();
		atlasAsset.name = asset.objName + "_Atlas";
		atlasAsset.atlasFile = new TextAsset(asset.atlas.text ?? string.Empty);
		atlasAsset.materials = materials.ToArray();

		SkeletonDataAsset dataAsset = new SkeletonDataAsset();
		dataAsset.name = asset.objName;
		dataAsset.atlasAssets = new AtlasAsset[] { atlasAsset };
		dataAsset.skeletonJSON = new TextAsset(asset.json.text ?? string.Empty);
		dataAsset.scale = asset.baseScale;

		sa.skeletonDataAsset = dataAsset;
		sa.Initialize(true);
		if (!sa.valid)
		{
			return false;
		}
		_created = true;

		if (!string.IsNullOrEmpty(animationName))
		{
			SetAnimation(animationName, true);
		}
		return true;
	}

	/// <summary>Stops the animations and drops the skeleton; created turns false.</summary>
	public void Reset()
	{
		SkeletonAnimation sa = skeletonAnimation;
		if (sa.state != null)
		{
			sa.state.ClearTracks();
		}
		sa.skeletonDataAsset = null;
		sa.Initialize(true);
		_created = false;
	}

	#endregion

	#region 再生

	/// <summary>
	/// Plays the animation on track 0 at once. Null without a skeleton or when the skeleton has no
	/// such animation.
	/// </summary>
	public TrackEntry SetAnimation(string animationName, bool loop = true)
	{
		Spine.Animation animation = FindAnimation(animationName);
		return (animation != null) ? skeletonAnimation.state.SetAnimation(0, animation, loop) : null;
	}

	/// <summary>Plays the INV_ version of the animation when inv and the skeleton has it.</summary>
	public TrackEntry SetAnimation(string animationName, bool loop, bool inv)
	{
		string name = CharaAnimAttribute.GetName(animationName, inv);
		return SetAnimation(Contains(name) ? name : animationName, loop);
	}

	public TrackEntry SetAnimation(CHRANIM anim, bool loop)
	{
		return SetAnimation(GetAnimationName(anim), loop);
	}

	/// <summary>
	/// Queues the animation on track 0 after the last one (delay 0: when that one ends). Null
	/// without a skeleton or when the skeleton has no such animation.
	/// </summary>
	public TrackEntry AddAnimation(string animationName, bool loop, float delay = 0f)
	{
		Spine.Animation animation = FindAnimation(animationName);
		return (animation != null) ? skeletonAnimation.state.AddAnimation(0, animation, loop, delay) : null;
	}

	/// <summary>
	/// The skeleton's animation of that name; null without a skeleton or when it has no such
	/// animation.
	/// </summary>
	private Spine.Animation FindAnimation(string animationName)
	{
		SkeletonAnimation sa = skeletonAnimation;
		return sa.valid ? sa.skeleton.Data.FindAnimation(animationName) : null;
	}

	public TrackEntry AddAnimation(CHRANIM anim, bool loop, float delay = 0f)
	{
		return AddAnimation(GetAnimationName(anim), loop, delay);
	}

	/// <summary>
	/// The animation played for a character motion: the INV_ version while flipped, when the
	/// skeleton has it.
	/// </summary>
	protected virtual string GetAnimationName(CHRANIM anim)
	{
		string name = anim.ToText();
		string inv = CharaAnimAttribute.GetName(name, FlipX);
		return Contains(inv) ? inv : name;
	}

	/// <summary>True when the skeleton's data holds an animation of that name.</summary>
	protected bool Contains(string animationName)
	{
		SkeletonAnimation sa = skeletonAnimation;
		if (!sa.valid)
		{
			return false;
		}
		foreach (Spine.Animation animation in sa.skeleton.Data.Animations)
		{
			if (animation.Name == animationName)
			{
				return true;
			}
		}
		return false;
	}

	#endregion

	#region プロパティ

	/// <summary>
	/// The SkeletonAnimation the skeleton is built on: the one set on this object, else one added.
	/// </summary>
	public SkeletonAnimation skeletonAnimation
	{
		get
		{
			if (_skeletonAnimation == null)
			{
				_skeletonAnimation = GetComponent<SkeletonAnimation>();
				if (_skeletonAnimation == null)
				{
					_skeletonAnimation = gameObject.AddComponent<SkeletonAnimation>();
				}
			}
			return _skeletonAnimation;
		}
	}

	public Spine.AnimationState state
	{
		get { return skeletonAnimation.state; }
	}

	public MeshRenderer renderer
	{
		get { return skeletonAnimation.GetComponent<MeshRenderer>(); }
	}

	/// <summary>True after a successful Create, until Reset.</summary>
	public bool created
	{
		get { return _created; }
	}

	/// <summary>True while a skeleton is built.</summary>
	public bool isValid
	{
		get { return skeletonAnimation.valid; }
	}

	public float timeScale
	{
		get { return skeletonAnimation.timeScale; }
		set { skeletonAnimation.timeScale = value; }
	}

	public int sortingOrder
	{
		get { return renderer.sortingOrder; }
		set { renderer.sortingOrder = value; }
	}

	/// <summary>Mix duration between the skeleton's animations; kept until the next Create.</summary>
	public float defaultMix
	{
		get
		{
			SkeletonAnimation sa = skeletonAnimation;
			return sa.valid ? sa.state.Data.DefaultMix : 0f;
		}
		set
		{
			SkeletonAnimation sa = skeletonAnimation;
			if (sa.valid)
			{
				sa.state.Data.DefaultMix = value;
			}
		}
	}

	/// <summary>The skeleton's tint (white without a skeleton).</summary>
	public Color color
	{
		get
		{
			Skeleton skeleton = skeletonAnimation.skeleton;
			return skeleton != null ? new Color(skeleton.r, skeleton.g, skeleton.b, skeleton.a) : Color.white;
		}
		set
		{
			Skeleton skeleton = skeletonAnimation.skeleton;
			if (skeleton != null)
			{
				skeleton.SetColor(value);
			}
		}
	}

	public bool FlipX
	{
		get
		{
			Skeleton skeleton = skeletonAnimation.skeleton;
			return skeleton != null && skeleton.flipX;
		}
		set
		{
			Skeleton skeleton = skeletonAnimation.skeleton;
			if (skeleton != null)
			{
				skeleton.flipX = value;
			}
		}
	}

	#endregion
}
