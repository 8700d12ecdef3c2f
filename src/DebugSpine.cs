/*
 * Runs a debug viewer that loads a Spine skeleton chosen from a menu and plays its animations over
 * a battle background, where the user can scale and move it. The menu starts with built-in entries
 * and gains more from a server response when the scene starts. Bundle entries load through an
 * AssetBundleLoader, while entries with raw files are fetched as text files and put into the
 * shared SpineUtility asset. Both paths end in OnFinishSpineLoad, which fills the animation and
 * option popups from the skeleton and its SpineInfo. Play then passes the chosen animation and
 * options to that SpineInfo, and pinch, drag and slider input all write the same transform.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Spine;

public class DebugSpine : MonoBehaviour {
	/// <summary>
	/// File names of a Spine export that is served as plain files; each field stays null when its
	/// key is missing, and scale names a file holding the base scale rather than the number itself.
	/// </summary>
	class RawFiles {
		public string			atlas;
		public string			json;
		public string			scale;
		public List<string>		texs = new List<string>();

		/// <summary>
		/// Reads the keys atlas, json, scale and texs from a parsed JSON object; texs must be an
		/// array, and each element is kept as its ToString text.
		/// </summary>
		public RawFiles(IDictionary<string, object> data) {
			object	obj;
			if (data.TryGetValue("atlas", out obj)) {
				atlas = obj.ToString();
			}
			if (data.TryGetValue("json", out obj)) {
				json = obj.ToString();
			}
			if (data.TryGetValue("scale", out obj)) {
				scale = obj.ToString();
			}
			if (data.TryGetValue("texs", out obj)) {
				foreach (var t in obj as object[]) {
					texs.Add(t.ToString());
				}
			}
		}
	} // RawFiles

	/// <summary>
	/// One menu entry: which bundle and object hold the skeleton, and where and how large to show
	/// it. It also holds virtual hooks that subclasses override to add extra bundles, swap
	/// attachments and offer option popups.
	/// </summary>
	class SpineInfo {
		public	string				assetName;
		public	string				objName;
		public	Vector3				pos;
		public	float				scale;
		public	bool				autoStart;
		public	string				name;
		public	RawFiles			raw;

		public SpineInfo(string asset, string name, Vector3 pos, float scale = 1.0f, bool autoStart = false) {
			this.assetName  = asset;
			this.objName    = name;
			this.pos        = pos;
			this.scale      = scale;
			this.autoStart  = autoStart;
		}

		/// <summary>
		/// Builds an entry from one element of the server list; name becomes the menu key, and when
		/// raw is present, assetName becomes the folder under web/spine/ that the raw files are
		/// read from.
		/// </summary>
		public SpineInfo(AssetBundleLoader loader, IDictionary<string, object> data) {
			object	obj;
			if (data.TryGetValue("name", out obj)) {
				name = obj.ToString();
			}
			if (data.TryGetValue("asset", out obj)) {
				assetName = obj.ToString();
			}
			if (data.TryGetValue("objname", out obj)) {
				objName = obj.ToString();
			}
			if (data.TryGetValue("raw", out obj)) {
				raw = new RawFiles(obj as IDictionary<string, object>);
			}

			// Raw entries are centred at scale 1; bundle entries sit at defPos, 400 units down, at
			// scale 0.6, which puts the scale slider at 0.3.
			if (raw != null) {
				this.pos       = Vector3.zero;
				this.scale     = 1.0f;
				this.autoStart = false;
			} else {
				this.pos       = DebugSpine.defPos;
				this.scale     = 0.6f;
				this.autoStart = false;
			}
		}

		public virtual void AddAsset(AssetBundleLoader loader) {
			loader.Add(this.assetName);
		}

		/// <summary>
		/// Builds the skeleton from object objName in bundle assetName; the loader must already
		/// have finished loading that bundle.
		/// </summary>
		public virtual void Create(AssetBundleLoader loader, SpineUtility spine) {
			SpineUtility.SpineAssetDirect sad = new SpineUtility.SpineAssetDirect(this.assetName, this.objName);
			spine.Create(SpineUtility.Load(sad, loader), string.Empty);
		}

		/// <summary>
		/// Plays the animation once without looping; the option popups are not used here.
		/// </summary>
		public virtual TrackEntry StartAnimation(AssetBundleLoader loader, SpineUtility spine, string anim, List<UIScrollablePopupList> optionLists) {
			return spine.SetAnimation(anim, false);
		}

		/// <summary>
		/// Returning null hides the option popup at index idx.
		/// </summary>
		public virtual List<string> OptionList(int idx) {
			return null;
		}

		public virtual int DefaultOptionIndex(int idx) {
			return 0;
		}
	}

	/// <summary>
	/// Battle cut-in entry: one character illustration, picked in option popup 0, is placed into
	/// the cut-in skeleton.
	/// </summary>
	class SpineCutinInfo : SpineInfo {
		/// <summary>
		/// Character IDs offered by SpineBattleStart; each is loaded only if its cutin_char bundle
		/// exists.
		/// </summary>
		public static readonly List<string>	chars = new List<string>(){
			"211000010",
			"211000020",
			"212000030",
			"212000040",
			"213000050",
			"213000060",
			"251000010",

		};

		/// <summary>
		/// Character IDs that have an existing cutin_char bundle, in numeric order; refilled on
		/// each AddAsset and shown in option popup 0.
		/// </summary>
		public List<string>				sortedList = new List<string>();

		public SpineCutinInfo(string asset, string name, Vector3 pos, float scale = 1.0f) : 
			base(asset, name, pos, scale, false) {
		}

		public override void AddAsset(AssetBundleLoader loader) {
			base.AddAsset(loader);

			// IDs are ordered by integer value, so "9" comes before "10"; a bundle length of 0
			// marks a missing bundle, and that ID is left out of both the list and the load.
			sortedList.Clear();
			var keys = from x in MonoSingleton<DataManager>.instance.AllCharacterMIds() orderby int.Parse(x) select x;
			foreach (var k in keys) {
				var assetName = "cutin_char/" + k;
				var length    = MonoSingleton<AssetBundleManager>.instance.GetAssetBundleLength(assetName);
				if (length == 0) {
					continue;
				}
				sortedList.Add(k);
				loader.Add(assetName);
			}
		}

		/// <summary>
		/// Recreates the skeleton on each play so attachments from the previous run are dropped. It
		/// then builds a region attachment from the chosen character's char.png, pivoted at bottom
		/// centre, and puts that one attachment into both illust slots.
		/// </summary>
		public override TrackEntry StartAnimation(AssetBundleLoader loader, SpineUtility spine, string anim, List<UIScrollablePopupList> optionLists) {
			var char1    = optionLists[0].value;

			SpineUtility.SpineAssetDirect sad = new SpineUtility.SpineAssetDirect(this.assetName, this.objName);
			spine.Create(SpineUtility.Load(sad, loader), string.Empty);

			var tex1     = loader.LoadObject("cutin_char/" + char1, "char.png") as Texture2D;
			var sp1      = Sprite.Create(tex1, new Rect(0,0,tex1.width, tex1.height), new Vector2(0.5f, 0.0f));
			var sal1     = new SpriteAttachmentLoader(sp1, Shader.Find("Spine/SkeletonGhost"));
			var attach1  = sal1.NewRegionAttachment(null, sp1.name, string.Empty);

			spine.skeletonAnimation.skeleton.FindSlot("illust").Attachment     = attach1;
			spine.skeletonAnimation.skeleton.FindSlot("illust_add").Attachment = attach1;

			return spine.SetAnimation(anim, false);
		}

		public override List<string> OptionList(int idx) {
			if (idx == 0) {
				return this.sortedList;
			}
			return null;
		}
	}


	/// <summary>
	/// Battle start entry: two characters, chosen in option popups 0 and 1, go into slots
	/// illust/illust_1 and illust/illust_2.
	/// </summary>
	class SpineBattleStart : SpineCutinInfo {

		public SpineBattleStart(string asset, string name, Vector3 pos, float scale = 1.0f) : 
			base(asset, name, pos, scale) {
		}

		/// <summary>
		/// Adds bundles from the fixed chars list that the base pass did not already add, again
		/// skipping any whose bundle length is 0.
		/// </summary>
		public override void AddAsset(AssetBundleLoader loader) {
			base.AddAsset(loader);

			foreach (var c in SpineCutinInfo.chars) {
				if (!sortedList.Contains(c) && MonoSingleton<AssetBundleManager>.instance.GetAssetBundleLength("cutin_char/" + c) != 0) {
					loader.Add("cutin_char/" + c);
				}
			}
		}

		/// <summary>
		/// Same steps as the cut-in, but with a centred pivot and a separate sprite and attachment
		/// for each of the two slots.
		/// </summary>
		public override TrackEntry StartAnimation(AssetBundleLoader loader, SpineUtility spine, string anim, List<UIScrollablePopupList> optionLists) {
			var char1    = optionLists[0].value;


			SpineUtility.SpineAssetDirect sad = new SpineUtility.SpineAssetDirect(this.assetName, this.objName);
			spine.Create(SpineUtility.Load(sad, loader), string.Empty);

			var tex1     = loader.LoadObject("cutin_char/" + char1, "char.png") as Texture2D;
			var sp1      = Sprite.Create(tex1, new Rect(0,0,tex1.width, tex1.height), new Vector2(0.5f, 0.5f));
			var sal1     = new SpriteAttachmentLoader(sp1, Shader.Find("Spine/SkeletonGhost"));
			var attach1  = sal1.NewRegionAttachment(null, sp1.name, string.Empty);

			spine.skeletonAnimation.skeleton.FindSlot("illust/illust_1").Attachment = attach1;

			var char2    = optionLists[1].value;

			var tex2     = loader.LoadObject("cutin_char/" + char2, "char.png") as Texture2D;
			var sp2      = Sprite.Create(tex2, new Rect(0,0,tex2.width, tex2.height), new Vector2(0.5f, 0.5f));
			var sal2     = new SpriteAttachmentLoader(sp2, Shader.Find("Spine/SkeletonGhost"));
			var attach2  = sal2.NewRegionAttachment(null, sp2.name, string.Empty);

			spine.skeletonAnimation.skeleton.FindSlot("illust/illust_2").Attachment = attach2;

			return spine.SetAnimation(anim, false);
		}

		/// <summary>
		/// Both popups offer the fixed chars list rather than the sorted list.
		/// </summary>
		public override List<string> OptionList(int idx) {
			if (idx == 0 || idx == 1) {
				return SpineCutinInfo.chars;
			}
			return null;
		}
		/// <summary>
		/// Popup 1 starts on the second ID, so the two slots show different characters by default.
		/// </summary>
		public override int DefaultOptionIndex(int idx) {
			switch (idx) {
				case 0:
					return 0;
				case 1:
					return 1;
			}
			return 0;
		}
	}



	public	AssetBundleLoader			loader;
	public	GameObject					main;
	public	UITexture					bgTexture;

	public	UIScrollablePopupList		spineList;
	public	UIScrollablePopupList		animationList;

	public	SpineUtility				spine;
	public	UIButton					button;

	public	UICatcher					uiCatcher;
	public	UILabel						scaleLabel;
	public	UILabel						debugLabel;
	public	UIToggle					easyTouchSwitch;
	public	UISlider					scaleSlider;

	/// <summary>
	/// Option popups by index; entry i is filled from SpineInfo.OptionList(i) and passed to
	/// StartAnimation in this order.
	/// </summary>
	public	List<UIScrollablePopupList>	optionLists = new List<UIScrollablePopupList>();

	public TextLoader					textLoader;

	/// <summary>
	/// Entry whose skeleton was loaded last.
	/// </summary>
	SpineInfo							currentSpineInfo;

	/// <summary>
	/// Limits for the skeleton scale, applied to both pinch and slider changes.
	/// </summary>
	float								scaleMin = 0.1f;
	float								scaleMax = 3.0f;


	/// <summary>
	/// Built-in menu entries keyed by label; server entries are added to this same dictionary, so
	/// their names must not repeat these keys.
	/// </summary>
	Dictionary<string, SpineInfo> listMenu = new Dictionary<string, SpineInfo> {
		{ "Battle Cutin",        new SpineCutinInfo  ("cutin_motion/1", "skeleton", Vector3.zero, 1.0f) },
		{ "QuestCursor",         new SpineInfo       ("quest/play_cursor_1", "motion", Vector3.zero, 1.0f, false) },
		{ "CharacterDetailBg",   new SpineInfo       ("common/char_bg_effect_1", "motion", Vector3.zero, 1.0f, false) },
		{ "QuestClear",          new SpineInfo       ("quest/result/clear", "motion", Vector3.zero, 1.0f, false) },
		{ "ClassUp",             new SpineInfo       ("battle/result/classup", "classup", Vector3.zero, 1.0f, false) },
		{ "RankUp",              new SpineInfo       ("common/rankup", "rankup", Vector3.zero, 1.0f, false) },
		{ "Battle Start",        new SpineBattleStart("battle_start/1", "skeleton", Vector3.zero, 1.0f) },
		{ "Battle Win",          new SpineInfo       ("battle/result/win_1", "skeleton", Vector3.zero, 1.0f, false) },
		{ "Battle Lose",         new SpineInfo       ("battle/result/lose_1", "skeleton", Vector3.zero, 1.0f, false) },
		{ "ShopDarknessEffect",  new SpineInfo       ("home_bg/shop_dr_effect", "motion", Vector3.zero, 1.0f, false) },
	};

	/// <summary>
	/// The main panel stays hidden until the background has loaded in OnLoadAsset.
	/// </summary>
	void Awake() {
		main.gameObject.SetActive(false);
		uiCatcher.onPinch = OnPinch;
		uiCatcher.onDrag  = OnDrag;
		debugLabel.text   = string.Format("{0} x {1} {2}dpi", Screen.width, Screen.height, Screen.dpi);
	}


	/// <summary>
	/// Starts the load chain: the server list request leads to OnReceiveResponse, which loads the
	/// background, which leads to OnLoadAsset.
	/// </summary>
	void OnStartScene(object param) {
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "debug/storyspine/";
		service.onRecieveResponse += OnReceiveResponse;
		service.isLoading = false;
		ProtocolManager.Request(service);
		SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}

	public void OnReceiveResponse (ProtocolService.ProtocolServiceBase service)
	{
		var param = service.responseObject.param;
		object jsonList;
		if (param.TryGetValue("list", out jsonList)) {
			foreach (var j in jsonList as object[]) {
				// Dictionary.Add throws on a name that is already a key, including the built-in
				// labels.
				var info = new SpineInfo(this.loader, j as IDictionary<string, object>);
				this.listMenu.Add(info.name, info);
			}
		}

		// Menu labels are shown sorted by label, whatever order the dictionary holds them in.
		foreach(var pair in this.listMenu.OrderBy(x=> x.Key)) {
			spineList.items.Add(pair.Key);
		}

		loader.Clear();
		loader.Add("battle_bg/battle_bg_1");
		// EventDelegate.Set replaces any earlier onLoad callback, so the shared loader calls only
		// OnLoadAsset here and only OnLoadSpineAsset after a menu change.
		EventDelegate.Set(loader.onLoad, OnLoadAsset);
		loader.Load(true);
	}

	public void OnLoadAsset() {
		bgTexture.mainTexture = loader.LoadObject("battle_bg/battle_bg_1", "bg.png") as Texture2D;
		main.gameObject.SetActive(true);
		SceneManager.instance.HideLoading();
	}

	/// <summary>
	/// Hides the old skeleton and shows the loading indicator; both load paths end in
	/// OnFinishSpineLoad, which hides it again.
	/// </summary>
	public void OnChangeSpineList() {
		var info = this.listMenu[spineList.value];
		spine.gameObject.SetActive(false);
		SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);

		if (info.raw == null) {
			loader.Clear();
			info.AddAsset(loader);
			EventDelegate.Set(loader.onLoad, OnLoadSpineAsset);
			loader.Load(true);
		} else {
			// Files are requested in the order atlas, json, optional scale file, then textures,
			// all relative to web/spine/ plus assetName.
			var list = new List<string>();
			list.Add(info.raw.atlas);
			list.Add(info.raw.json);
			if (!string.IsNullOrEmpty(info.raw.scale)) {
				list.Add(info.raw.scale);
			}
			foreach (var t in info.raw.texs) {
				list.Add(t);
			}
			EventDelegate.Set(textLoader.onLoad, OnLoadTextAsset);
			textLoader.LoadTextFiles("web/spine/" + info.assetName + "/", list, null);
		}
	}

	public void OnChangeVSpineList() {
		
	}

	public void OnLoadTextAsset() {
		var info = this.listMenu[spineList.value];

		// Resets the shared asset first so nothing from the previous entry survives; an atlas or
		// json that did not load simply stays null.
		spine.asset.textures.Clear();
		spine.asset.atlas = null;
		spine.asset.json  = null;
		spine.asset.enable = false;
		spine.asset.baseScale = 1.0f;

		TextAssetEx taex = textLoader.LoadObject(info.raw.atlas);
		if (taex != null) {
			spine.asset.atlas = taex;
		}
		taex = textLoader.LoadObject(info.raw.json);
		if (taex != null) {
			spine.asset.json  = taex;
		}
		foreach (var t in info.raw.texs) {
			var pattern = new [] { '.' };
			// The texture name is the text before the first dot, so "body.png" and "body.v2.png"
			// both become "body".
			var ex      = t.Split(pattern);
			taex = textLoader.LoadObject(t);
			if (taex != null) {
				var tex = new Texture2D(1, 1, TextureFormat.ARGB32, false);
				// LoadImage resizes the 1x1 texture to the decoded image's size.
				tex.LoadImage(taex.bytes);
				tex.name = ex[0];
				spine.asset.textures.Add(tex);
			}
		}
		if (!string.IsNullOrEmpty(info.raw.scale)) {
			taex = textLoader.LoadObject(info.raw.scale);
			if (taex != null) {
				// The scale file is parsed with invariant culture, so "0.5" reads as 0.5 on any
				// locale; text that cannot be parsed leaves baseScale at 1.0.
				try {
					spine.asset.baseScale = float.Parse(taex.text, System.Globalization.CultureInfo.InvariantCulture);
				} catch(Exception) {
				}
			}
		}

		spine.Create(string.Empty);

		OnFinishSpineLoad(info);
	}

	/// <summary>
	/// Bundle path: the loader has finished, so the entry can build its skeleton.
	/// </summary>
	public void OnLoadSpineAsset() {
		var info = this.listMenu[spineList.value];
		info.Create(loader, spine);

		OnFinishSpineLoad(info);
	}

	void OnFinishSpineLoad(SpineInfo info) {
		animationList.items.Clear();
		// The animation popup lists every animation of the loaded skeleton, and the first one is
		// selected.
		foreach (var anim in spine.skeletonAnimation.skeleton.Data.Animations) {
			animationList.items.Add(anim.Name);
		}
		animationList.value = animationList.items[0];

		for (int i = 0; i < optionLists.Count; ++i) {
			var options = info.OptionList(i);
			if (options != null) {
				optionLists[i].items = options;
				// DefaultOptionIndex picks the first selected item and must lie within the list
				// returned for the same index.
				optionLists[i].value = optionLists[i].items[info.DefaultOptionIndex(i)];
				optionLists[i].gameObject.SetActive(true);
			} else {
				optionLists[i].gameObject.SetActive(false);
			}
		}

		spine.transform.localPosition         = info.pos;
		spine.transform.localScale            = new Vector3(info.scale, info.scale, 1.0f);
		// The slider covers scale 0 to 2, so scale 0.6 becomes slider value 0.3.
		scaleSlider.value = info.scale / 2;
		scaleLabel.text = info.scale.ToString();

		this.currentSpineInfo = info;

		SceneManager.instance.HideLoading();
		// Without autoStart, the Play button is enabled and playback waits for OnPlay.
		if (info.autoStart) {
			StartSpineAnimation(info);
		} else {
			button.isEnabled = true;
		}
	}
	
	/// <summary>
	/// A tap on Play while a popup is open only closes the popups.
	/// </summary>
	public void OnPlay() {
		if (UIScrollablePopupList.isOpen) {
			ClosePopups();
			return;
		}
		StartSpineAnimation(listMenu[spineList.value]);
	}

	/// <summary>
	/// The button stays disabled until the returned track entry fires Complete, which re-enables it
	/// through OnComplete.
	/// </summary>
	void StartSpineAnimation(SpineInfo info) {
		button.isEnabled = false;
		spine.gameObject.SetActive(true);
		var entry = info.StartAnimation(this.loader, this.spine, this.animationList.value, this.optionLists);
		entry.Complete += OnComplete;
	}

	public void OnComplete(AnimationState state, int trackIndex, int loopCount) {
		button.isEnabled = true;
	}

	/// <summary>
	/// Picking another animation makes Play usable again even if the current one has not completed.
	/// </summary>
	public void OnChangeAnimationList() {
		button.isEnabled = true;
	}

	public void OnPinch(float scaleRate) {
		var          st = spine.gameObject.transform;
		// scaleRate from UICatcher is damped by 0.05 and clamped to 0.1..3.0; from scale 1.0, a
		// rate of 4 gives 1.2, and the slider moves to 0.6 to match.
		float			s  = st.localScale.x + scaleRate * 0.05f;
		if (s < scaleMin) {
			s = scaleMin;
		} else if (scaleMax < s) {
			s = scaleMax;
		}
		st.localScale	= new Vector3(s, s, 1.0f);
		this.scaleSlider.value = s / 2.0f;
		this.scaleLabel.text = s.ToString();
	}

	public void OnChangeScale() {
		// Slider 0..1 maps to scale 0..2 before the same clamp, so slider 0.02 gives 0.04, which
		// is raised to 0.1.
		float			s   = this.scaleSlider.value * 2.0f;
		var st = spine.gameObject.transform;
		if (s < scaleMin) {
			s = scaleMin;
		} else if (scaleMax < s) {
			s = scaleMax;
		}
		st.localScale	= new Vector3(s, s, 1.0f);
		scaleLabel.text = s.ToString();
	}

	public void OnDrag(Vector2 delta) {
		var st = spine.gameObject.transform;
		// The drag delta is multiplied by the current scale; at scale 2, a delta of (10, 5) moves
		// the skeleton by (20, 10).
		float s  = st.localScale.x;
		var pos = st.localPosition;
		pos.x += delta.x * s;
		pos.y += delta.y * s;
		st.localPosition = pos;
	}

	public void OnChangeEasyTouch() {
		this.uiCatcher.EnableEasyTouch(this.easyTouchSwitch.value);
	}

	/// <summary>
	/// As the UICamera fall-through target, this object receives input that hits no other collider,
	/// so OnPress below fires on taps on empty space.
	/// </summary>
	void OnEnable() {
		UICamera.fallThrough = this.gameObject;
	}

	void OnDisable() {
		UICamera.fallThrough = null;
	}

	/// <summary>
	/// A press on empty space closes every open popup.
	/// </summary>
	void OnPress(bool isDown) {
		if (isDown) {
			ClosePopups();
		}
	}

	void ClosePopups() {
		spineList.CloseSelf();
		animationList.CloseSelf();
		foreach (var options in optionLists) {
			options.CloseSelf();
		}
	}

	/// <summary>
	/// Start position for bundle entries from the server list.
	/// </summary>
	static readonly Vector3	defPos =  new Vector3(0, -400, 0);
}
