/*
 * Builds the home screen background from a server dictionary in two phases. Init reads the
 * background id, the cloud and effect flags and the object settings, and registers each needed
 * asset bundle name with the loader. Show then pulls the background atlas, the object atlas and
 * the Spine effect out of those bundles and applies them. The nested HomeObjeSprites owns four
 * object sprites (front and back, left and right): their visibility, scaling and position come
 * from parsed Data, and its own Show picks their sprite names and mirroring. Init must run before
 * Show, because Show reads the loader and settings that Init stores.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MyPageBgObjeSetting : MonoBehaviour
{
	[Serializable]
	private class HomeObjeSprites
	{
		/// <summary>
		/// Parsed object settings. A key absent from the dictionary leaves its member at the
		/// default (zero, false or null), and a present value that is not an integer makes
		/// int.Parse throw.
		/// </summary>
		private class Data
		{
			public class ObjectData
			{
				public bool isVisible { get; private set; }

				public bool isScaleble { get; private set; }

				public int x { get; private set; }

				public int y { get; private set; }

				/// <summary>
				/// Flags arrive as integers where exactly 1 means true, so a value such as 2 reads
				/// as false.
				/// </summary>
				public ObjectData(IDictionary<string, object> data)
				{
					object value;
					if (data.TryGetValue("is_visible", out value))
					{
						isVisible = int.Parse(value.ToString()) == 1;
					}
					if (data.TryGetValue("is_scaleble", out value))
					{
						isScaleble = int.Parse(value.ToString()) == 1;
					}
					if (data.TryGetValue("x", out value))
					{
						x = int.Parse(value.ToString());
					}
					if (data.TryGetValue("y", out value))
					{
						y = int.Parse(value.ToString());
					}
				}
			}

			public string atlasAssetBundleName { get; private set; }

			public ObjectData frontLeftData { get; private set; }

			public ObjectData frontRightData { get; private set; }

			public bool isFrontSymmetry { get; private set; }

			public ObjectData backLeftData { get; private set; }

			public ObjectData backRightData { get; private set; }

			public bool isBackSymmetry { get; private set; }

			public Data(IDictionary<string, object> data)
			{
				object value;
				int atlasNo = 0;
				int collaboId = 0;
				if (data.TryGetValue("atlas_no", out value))
				{
					atlasNo = int.Parse(value.ToString());
				}
				if (data.TryGetValue("collabo_id", out value))
				{
					collaboId = int.Parse(value.ToString());
				}
				// The default path has no {0}, so collaboId only matters when it is positive.
				// Example: atlas_no 3 with no collabo gives home_bg/objatlas/3, and with
				// collabo_id 12 it gives collabo/12/home/bg/objatlas/3.
				string format = "home_bg/objatlas/{1}";
				if (collaboId > 0)
				{
					format = "collabo/{0}/home/bg/objatlas/{1}";
				}
				atlasAssetBundleName = string.Format(format, collaboId, atlasNo);
				if (data.TryGetValue("front_left", out value))
				{
					frontLeftData = new ObjectData(value as IDictionary<string, object>);
				}
				if (data.TryGetValue("front_right", out value))
				{
					frontRightData = new ObjectData(value as IDictionary<string, object>);
				}
				// When the symmetry flag is set, Show mirrors the left image into the right slot
				// instead of using a separate right image.
				if (data.TryGetValue("front_symmetry", out value))
				{
					isFrontSymmetry = int.Parse(value.ToString()) == 1;
				}
				if (data.TryGetValue("back_left", out value))
				{
					backLeftData = new ObjectData(value as IDictionary<string, object>);
				}
				if (data.TryGetValue("back_right", out value))
				{
					backRightData = new ObjectData(value as IDictionary<string, object>);
				}
				if (data.TryGetValue("back_symmetry", out value))
				{
					isBackSymmetry = int.Parse(value.ToString()) == 1;
				}
			}
		}

		[SerializeField]
		private UISprite frontLeftSprite;

		[SerializeField]
		private UISprite frontRightSprite;

		[SerializeField]
		private UISprite backLeftSprite;

		[SerializeField]
		private UISprite backRightSprite;

		/// <summary>
		/// Null until Init runs, and Show does nothing while it is null.
		/// </summary>
		private Data data;

		[HideInInspector]
		private AssetBundleLoader loader;

		/// <summary>
		/// Registers the object atlas bundle so Show can later read atlas.prefab from it.
		/// Visibility and layout are applied to each sprite right away, before any atlas is
		/// assigned.
		/// </summary>
		internal void Init(AssetBundleLoader loader, IDictionary<string, object> datadict)
		{
			data = new Data(datadict);
			this.loader = loader;
			if (data != null)
			{
				loader.Add(data.atlasAssetBundleName);
				InitSingleSprite(frontLeftSprite, data.frontLeftData);
				InitSingleSprite(frontRightSprite, data.frontRightData);
				InitSingleSprite(backLeftSprite, data.backLeftData);
				InitSingleSprite(backRightSprite, data.backRightData);
			}
		}

		/// <summary>
		/// Missing settings (null) hide the sprite outright; otherwise the is_visible flag decides.
		/// The Vector2 converts to a Vector3 with z set to 0, so any earlier local z is replaced.
		/// </summary>
		private void InitSingleSprite(UISprite sprite, Data.ObjectData data = null)
		{
			if (data == null)
			{
				sprite.gameObject.SetActive(false);
				return;
			}
			sprite.gameObject.SetActive(data.isVisible);
			// The scaler is optional, and when present it is switched on only for objects marked
			// scaleble.
			UIPositionScaler scaler = sprite.GetComponent<UIPositionScaler>();
			if (scaler != null)
			{
				scaler.enabled = data.isScaleble;
			}
			sprite.transform.localPosition = new Vector2(data.x, data.y);
		}

		/// <summary>
		/// Assigns the single object atlas to all four sprites and picks their names. A symmetric
		/// side reuses the left image flipped horizontally; otherwise the side uses its own right
		/// image with the flip reset. MakePixelPerfect runs after the names are set, so each sprite
		/// takes its image's size.
		/// </summary>
		internal void Show()
		{
			if (data != null)
			{
				GameObject atlasObject = loader.LoadObject(data.atlasAssetBundleName, "atlas.prefab") as GameObject;
				if (atlasObject != null)
				{
					UIAtlas atlas;
					if ((atlas = atlasObject.GetComponent<UIAtlas>()) != null)
					{
						frontLeftSprite.atlas = atlas;
						backLeftSprite.atlas = atlas;
						backRightSprite.atlas = atlas;
						frontRightSprite.atlas = atlas;
						frontLeftSprite.spriteName = "front_L";
						if (data.isFrontSymmetry)
						{
							frontRightSprite.spriteName = "front_L";
							frontRightSprite.flip = UIBasicSprite.Flip.Horizontally;
						}
						else
						{
							frontRightSprite.spriteName = "front_R";
							frontRightSprite.flip = UIBasicSprite.Flip.Nothing;
						}
						backLeftSprite.spriteName = "back_L";
						if (data.isBackSymmetry)
						{
							backRightSprite.spriteName = "back_L";
							backRightSprite.flip = UIBasicSprite.Flip.Horizontally;
						}
						else
						{
							backRightSprite.spriteName = "back_R";
							backRightSprite.flip = UIBasicSprite.Flip.Nothing;
						}
						frontLeftSprite.MakePixelPerfect();
						frontRightSprite.MakePixelPerfect();
						backLeftSprite.MakePixelPerfect();
						backRightSprite.MakePixelPerfect();
					}
					else
					{
						// The bundle object has no UIAtlas, so all four sprites are hidden by
						// calling InitSingleSprite without settings.
						InitSingleSprite(frontLeftSprite);
						InitSingleSprite(frontRightSprite);
						InitSingleSprite(backLeftSprite);
						InitSingleSprite(backRightSprite);
					}
				}
				else
				{
					// No atlas prefab came back from the bundle, so the sprites are hidden the
					// same way.
					InitSingleSprite(frontLeftSprite);
					InitSingleSprite(frontRightSprite);
					InitSingleSprite(backLeftSprite);
					InitSingleSprite(backRightSprite);
				}
			}
		}
	}

	[SerializeField]
	private SpineUtility effectSpine;

	[SerializeField]
	private GameObject cloudPanel;

	[SerializeField]
	private List<UISprite> _bgSprites = new List<UISprite>();

	[SerializeField]
	private HomeObjeSprites sprites;

	[SerializeField]
	private bool backgroundDebug;

	private BackgroundSchedule bgSchedule = new BackgroundSchedule();

	/// <summary>
	/// Background id, 1 unless bgid supplies another. It selects both the bundle name and the
	/// prefab name in Show.
	/// </summary>
	private int background = 1;

	private string spineAssetName = "home_bg_effect";

	private AssetBundleLoader loader;

	/// <summary>
	/// Keys absent from data leave the fields as they were, so a later Init with fewer keys keeps
	/// the earlier background, effect name and panel states.
	/// </summary>
	internal void Init(AssetBundleLoader loader, IDictionary<string, object> data)
	{
		this.loader = loader;
		if (bgSchedule == null)
		{
			bgSchedule = new BackgroundSchedule();
		}
		bgSchedule.Update(data);
		object value;
		if (data.TryGetValue("bgid", out value))
		{
			background = int.Parse(value.ToString());
		}
		if (data.TryGetValue("cloud", out value))
		{
			cloudPanel.SetActive(int.Parse(value.ToString()) == 1);
		}
		if (data.TryGetValue("spine", out value))
		{
			effectSpine.gameObject.SetActive(int.Parse(value.ToString()) == 1);
		}
		if (data.TryGetValue("spine_name", out value))
		{
			spineAssetName = value.ToString();
		}
		// Both bundles are added even when the spine flag turned the effect off.
		loader.Add(string.Format("home_bg/home_bg_{0}", background));
		loader.Add(string.Format("home_bg/{0}", spineAssetName));
		if (data.TryGetValue("obje_settings", out value))
		{
			sprites.Init(loader, (value as IDictionary<string, object>));
		}
	}

	internal void Show()
	{
		// Example: background 4 loads HomeBg4.prefab from home_bg/home_bg_4.
		GameObject bgObject = loader.LoadObject("home_bg/home_bg_" + background, string.Format("HomeBg{0}.prefab", background)) as GameObject;
		if (bgObject != null)
		{
			UIAtlas atlas = bgObject.GetComponent<UIAtlas>();
			// Each listed sprite gets the image for the current schedule id and its own index, so
			// id 2 names them 2_0, 2_1 and so on. The list order must therefore match the image
			// numbering.
			int scheduleId = bgSchedule.NowId(backgroundDebug);
			for (int i = 0; i < _bgSprites.Count; i++)
			{
				UISprite bgSprite = _bgSprites[i];
				bgSprite.atlas = atlas;
				bgSprite.spriteName = string.Format("{0}_{1}", scheduleId, i);
			}
		}
		sprites.Show();
		// Uses the same bundle name that Init registered, and the effect's loop animation plays on
		// repeat.
		SpineUtility.SpineAssetDirect request = new SpineUtility.SpineAssetDirect(string.Format("home_bg/{0}", spineAssetName), "motion");
		effectSpine.Create(SpineUtility.Load(request, loader), string.Empty, null, -1);
		effectSpine.SetAnimation("sekaiju_loop", true);
	}
}
