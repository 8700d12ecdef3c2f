/*
 * Builds and refreshes the 25-cell link field. AddAsset registers the background spine and grid
 * atlas bundles, collects member icons by uid and hides the object. OnLoadAsset then shows the
 * object, starts the looping background animation, tries the atlas once and creates the cells on
 * its first run. Reload re-initialises every cell from a status snapshot, or from the initial grid
 * when there is none. UpdateSingleGrid re-initialises one cell from an effect, and the bonus spark
 * button forwards a tap to the centre cell.
 */
using Commons;
using static LinkField.Spark;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LinkField
{
	public class LinkFieldGridParent : MonoBehaviour
	{
		[SerializeField] UITable gridItemTable;
		[SerializeField] GameObject gridItemPrefab;
		[SerializeField] List<UISprite> frameSprites = new List<UISprite>();
		[SerializeField] SpineUtility spineBgEffect;
		[SerializeField] GameObject bonusSparkObject;

		const string bgSpineAssetName = "linkfield/spine/bg";

		AssetBundleLoader loader;
		[HideInInspector] UIAtlas gridAtlas;
		bool isTryToLoadGridAtlas;
		string atlasAssetName = string.Empty;

		[HideInInspector]List<LinkFieldGridChildPrefab> linkList = new List<LinkFieldGridChildPrefab>();
		[HideInInspector]LinkFieldGridChildPrefab centerGrid;

		Dictionary<string, CharacterIconBase.Data> memberIconDict = new Dictionary<string, CharacterIconBase.Data>();

		internal void AddAsset(AssetBundleLoader loader, LinkFieldData data)
		{
			this.loader = loader;
			loader.Add(bgSpineAssetName);
			// Keeps the first icon seen for each uid and ignores later duplicates.
			foreach (var m in data.memberList.Select(m => new object[] { m.uid, m.iconData }))
			{
				if (!memberIconDict.ContainsKey(m[0] as string))
				{
					memberIconDict.Add(m[0] as string, m[1] as CharacterIconBase.Data);
				}
			}
			// With collaboId 3 the path is "collabo/3/linkfield/atlas"; otherwise it is
			// "linkfield/atlas/" followed by atlasNo.
			if(data.collaboId > 0)
			{
				atlasAssetName = string.Format("collabo/{0}/linkfield/atlas", data.collaboId);
			}
			else
			{
				atlasAssetName = string.Format("linkfield/atlas/{0}", data.atlasNo);
			}
			loader.Add(atlasAssetName);
			this.gameObject.SetActive(false);
		}

		internal void OnLoadAsset()
		{
			this.gameObject.SetActive(true);

			var spineAssetData = new SpineUtility.SpineAssetDirect(bgSpineAssetName, "motion");
			spineBgEffect.Create(SpineUtility.Load(spineAssetData, loader));
			spineBgEffect.SetAnimation("ef", true);

			// The atlas is attempted at most once, even when loading fails. gridAtlas then stays
			// null and the cells keep the atlas they were built with.
			if (!isTryToLoadGridAtlas && !string.IsNullOrEmpty(atlasAssetName))
			{
				var go = loader.LoadObject(atlasAssetName, "atlas.prefab") as GameObject;
				if (go != null)
				{
					gridAtlas = go.GetComponent<UIAtlas>();
				}
				isTryToLoadGridAtlas = true;
			}

			// Cells are created only while the list does not hold 25, so a repeated OnLoadAsset
			// call does not duplicate them. Index 12 is the middle of a 5 by 5 grid, which is cell
			// number 13.
			if (linkList.Count != 25)
			{
				for (int i = 0; i < 25; i++)
				{
					var prefab = NGUITools.AddChild(gridItemTable.gameObject, this.gridItemPrefab);
					var child = prefab.GetComponent<LinkFieldGridChildPrefab>();
					if (child != null)
					{
						linkList.Add(child);
						child.Init(i + 1, loader, Grid.INITIAL, null, memberIconDict, gridAtlas);
						if (i == 12)
						{
							centerGrid = child;
						}
					}
				}
				gridItemTable.Reposition();
			}
		}

		internal void Reload(int fieldNo, LinkFieldData.Status data, System.Action<LinkFieldGridChildPrefab> OnTapPrefab)
		{
			foreach(var frameSprite in frameSprites)
			{
				// Frame number: fieldNo 1 to 5 gives 1, 6 to 10 gives 2, and so on up to 21 to 25,
				// which gives 5. Above 25, the expression becomes 5 % 5 + 1 = 1.
				frameSprite.spriteName = string.Format("linkfield_battleflame0{0}", (((fieldNo > 25) ? 5 : (fieldNo - 1) / 5) % 5) + 1);
				frameSprite.MakePixelPerfect();
			}
			var isBronusSparkVisible = data != null && data.bonusSparkData != null;
			var i = 0;
			foreach (var child in linkList)
			{
				Grid grid = Grid.INITIAL;
				if (data != null)
				{
					// The grid list is indexed by cell position, so it needs at least as many
					// entries as there are cells.
					grid = data.gridItemDataList[i];
				}
				// No atlas is passed here, so the atlas assigned when the cells were created stays
				// in place.
				child.Init(i + 1, loader, grid, OnTapPrefab, memberIconDict);
				i++;
			}
			bonusSparkObject.SetActive(isBronusSparkVisible);
		}

		internal void UpdateSingleGrid(Effect data, LinkFieldData parentData, System.Action<LinkFieldGridChildPrefab> OnTapPrefab)
		{
			// Cells are matched by their 1-based number, not by list index.
			var child = linkList.FirstOrDefault(item => item.no == data.gridNo);

			child.Init(data.gridNo, loader, data.convertGridData(parentData), OnTapPrefab, memberIconDict);
		}

		#region onTap
		public void OnClickBonusSparkButton()
		{
			if (centerGrid != null)
			{
				centerGrid.OnTapThis();
			}
		}
		#endregion

		#region
		internal void HideBonusSparkObject()
		{
			bonusSparkObject.SetActive(false);
		}
		#endregion 
	}
}
