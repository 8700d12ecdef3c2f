/*
 * Fills a fixed set of material slots from a list, passing null to any extra slot, lays the slots
 * out in the grid, and opens the item detail scene when one is clicked.
 */
using UnityEngine;
using System.Collections.Generic;

public class ReleaseMaterials : MonoBehaviour {

	[SerializeField]
	UIGrid grid;
	[SerializeField]
	List<LatentSkillItem> items = new List<LatentSkillItem>();

	public void Init(ItemIconAsset itemAsset, List<LatentSkillItem.Material> materials)
	{
		for( int i  = 0; i < items.Count; i++ )
		{
			items[i].Init( itemAsset, i<materials.Count ? materials[i] : null );
		}
		grid.Reposition();
	}

	public void OnItemClick(LatentSkillItem item)
	{
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.ItemDetail, new ItemDetail.BootParam(item.matelial.mid, false));	
	}
}
