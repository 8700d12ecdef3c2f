/*
 * Shows one area marker on the quest map: a Spine cursor chosen by area type, the area name, a
 * background for each type, a badge, an optional route sprite and a cleared-stamp count. AddAssets
 * queues the cursor bundles on a loader, and once they are loaded CreateCursorResource builds the
 * resource that Init reads by type. The surprise pair loads only the normal cursor and returns it
 * for every type. Pressing the marker plays a tap animation and hands the stored area to onClick.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Class:QuestAreaMark
/// </summary>
public class QuestAreaMark : MonoBehaviour
{
	[SerializeField] private UILabel _name;

	[SerializeField] private GameObject _bgNormal;
	[SerializeField] private GameObject _bgSub;
	[SerializeField] private GameObject _bgSecret;

	[SerializeField] UITable _stampGroup;
	[SerializeField] UILabel _stampStatus;
	[SerializeField] private UISprite _routeSprite;
	[SerializeField] private SpineUtility _spineCursor;
	[SerializeField] private GameObject _newMarkGroup;
	[SerializeField] private GameObject _newMarkSprite;
	[SerializeField] private GameObject _nextMarkSprite;

	[SerializeField] private UILabel _eventMarkLabel;

	public delegate void OnClickCallback(QuestData.Area area);
    public OnClickCallback onClick = null;

    private QuestData.Area data;

	/// <summary>
	/// Holds one cursor asset per area type, indexed by the TYPE value, so the list order must stay
	/// normal, sub, secret.
	/// </summary>
	public class AreaCursorResource
	{
		public enum TYPE
		{
			NORMAL,
			SUB,
			SECRET,
		}
		public List<SpineUtility.SpineAsset> cursorAssets = new List<SpineUtility.SpineAsset>();

		public virtual SpineUtility.SpineAsset Get(AreaCursorResource.TYPE type)
		{
			// An index past the end of the list throws, e.g. asking for SECRET (index 2) on an
			// empty list.
			return cursorAssets[(int)type]; 
		}
	}

	public class AreaCursorResourceSingle : AreaCursorResource
	{
		public SpineUtility.SpineAsset cursorAsset;

		public override SpineUtility.SpineAsset Get(AreaCursorResource.TYPE type)
		{
			return cursorAsset; 
		}
	}

	public static void AddAssets(AssetBundleLoader loader)
	{
		loader.Add("quest/area_cursor/area");
		loader.Add("quest/area_cursor/sub");
		loader.Add("quest/area_cursor/secret");
	}

	public static void AddSurpriseAssets(AssetBundleLoader loader)
	{
		loader.Add("quest/area_cursor/area");
	}


	/// <summary>
	/// Reads the bundles that AddAssets queued on the same loader. The order they are added in
	/// matches the TYPE indexes that Get uses.
	/// </summary>
	public static AreaCursorResource CreateCursorResource(AssetBundleLoader loader)
	{
		AreaCursorResource res = new AreaCursorResource();
		{		
			SpineUtility.SpineAssetDirect spineData = new SpineUtility.SpineAssetDirect("quest/area_cursor/area", "motion");
			SpineUtility.SpineAsset spineAsset = SpineUtility.Load(spineData, loader);
			res.cursorAssets.Add(spineAsset);
		}
		{		
			SpineUtility.SpineAssetDirect spineData = new SpineUtility.SpineAssetDirect("quest/area_cursor/sub", "motion");
			SpineUtility.SpineAsset spineAsset = SpineUtility.Load(spineData, loader);
			res.cursorAssets.Add(spineAsset);
		}
		{		
			SpineUtility.SpineAssetDirect spineData = new SpineUtility.SpineAssetDirect("quest/area_cursor/secret", "motion");
			SpineUtility.SpineAsset spineAsset = SpineUtility.Load(spineData, loader);
			res.cursorAssets.Add(spineAsset);
		}
	    return res;
	}

	public static AreaCursorResource CreateSurpriseCursorResource(AssetBundleLoader loader)
	{
		AreaCursorResourceSingle res = new AreaCursorResourceSingle();
		{		
			SpineUtility.SpineAssetDirect spineData = new SpineUtility.SpineAssetDirect("quest/area_cursor/area", "motion");
			SpineUtility.SpineAsset spineAsset = SpineUtility.Load(spineData, loader);
			res.cursorAsset = spineAsset;
		}
	    return res;
	}

    public void Init(QuestData.Area area, UIAtlas atlas, AreaCursorResource resource)
	{
		data = area;
		// The integer type is cast straight to TYPE, so only 0, 1 and 2 pick a background. Any
		// other value also falls outside the three-entry cursor list.
		AreaCursorResource.TYPE type = (AreaCursorResource.TYPE)area.type;

		_spineCursor.Create(resource.Get(type), string.Empty, null, -1);
		_spineCursor.SetAnimation("quest_cursor_area", true);
		_name.text = area.name;
		_name.fontSize = type == AreaCursorResource.TYPE.NORMAL ? 28 : 21;
		_bgNormal.SetActive(type == AreaCursorResource.TYPE.NORMAL);
		_bgSub.SetActive(type == AreaCursorResource.TYPE.SUB);
		_bgSecret.SetActive(type == AreaCursorResource.TYPE.SECRET);

		// Without campaign text, the badge shows only on uncleared areas, using the next sprite on
		// normal areas and the new sprite on the others. With campaign text, the badge always
		// shows and displays that text instead of either sprite.
		if(string.IsNullOrEmpty(data.campaignText))
		{
			_newMarkGroup.SetActive(!data.isclear);
			_nextMarkSprite.SetActive(type == AreaCursorResource.TYPE.NORMAL);
			_newMarkSprite.SetActive(type != AreaCursorResource.TYPE.NORMAL);
			_eventMarkLabel.gameObject.SetActive(false);
		}
		else
		{
			_newMarkGroup.SetActive(true);
			_nextMarkSprite.SetActive(false);
			_newMarkSprite.SetActive(false);
			_eventMarkLabel.gameObject.SetActive(true);
			_eventMarkLabel.text = data.campaignText;
		}

		// With no atlas, the route sprite is left as it is. If the route name is missing from the
		// atlas the sprite is hidden; otherwise it takes the atlas sprite's size and the area's
		// offset.
		if (atlas != null)
        {
            _routeSprite.atlas = atlas;
            _routeSprite.spriteName = area.routename;
            UISpriteData sprite = _routeSprite.GetAtlasSprite();
            if (sprite != null)
            {
                UIRect r = _routeSprite.GetComponent<UIRect>();
                r.SetRect(0, 0, sprite.width, sprite.height);
                _routeSprite.transform.localPosition = area.routeoffset;
            }
            else
            {
                _routeSprite.gameObject.SetActive(false);
            }
        }

		// Counts every stamp of every quest and how many are cleared, e.g. quests with 3 and 2
		// stamps, 4 of them cleared, give 4 of 5. An area with no stamps gives 0 of 0, which
		// counts as complete and turns the label yellow.
		int numStep = 0;
		int numClear = 0;
		foreach(QuestData.Quest quest in area.quests)
		{
			foreach(QuestData.Stamp stamp in quest.stamp)
		    {
				++numStep;

				if(stamp.clear)
					++numClear;
		    }
		}

		_stampStatus.text = Localization.Format("QST_STAMP_NUM_FORMAT", numClear, numStep);
		Color c = new Color();
		if(ColorUtility.TryParseHtmlString(numClear == numStep ? "#FFCC00" : "#FFFFFF", out c))
		{
			_stampStatus.gradientBottom = c;
		}

		_stampGroup.Reposition();
	}
	
	public void OnPressMark()
	{
		// Plays the tap animation once, then queues the looping idle animation to follow it.
		_spineCursor.SetAnimation("quest_cursor_area_tap", false);
		_spineCursor.AddAnimation("quest_cursor_area", true, 0);

        if (onClick != null)
            onClick(data);
	}

	private string CenterMarkSpriteName()
	{
		string name = string.Empty;
		if(data.type == (int)AreaCursorResource.TYPE.NORMAL)
		{
			name = data.isclear ? "common_icon_point64_yellow" : "common_icon_point64_pink";		
		}
		else
		{
			name = data.isclear ? "common_icon_point54_yellow" : "common_icon_point54_pink";		
		}
		return name;
	}
}
