/*
 * Fills one labelled horizontal strip of character icons. Init sets the text and adds one prefab
 * child per data entry, each with the shared click callback. It then lays out the grid and rewinds
 * the scroll view and slider.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillDetailHorizontalScrollViewPrefab : MonoBehaviour
{
	// description
	[SerializeField]
	UILabel descLabel = null;

	/// <summary>
	/// Initialize view.
	/// </summary>
	internal void Init(string descText,List<CharacterIconBase.Data> data,CharacterIconAsset iconAsset,CharacterIconBase.OnClickCallback del){

		descLabel.text = descText;
		for(int iter = 0; iter < data.Count; iter++){
			var icon = NGUITools.AddChild( grid.gameObject, prefab ).GetComponent<CharacterIconBase>();
			icon.Init(data[ iter ], iconAsset, null);
			icon.onClickCallback = del;
		}
		// Reposition runs after every child exists, so ResetPosition measures the final content.
		grid.Reposition();
		scrollView.ResetPosition();
		slider.value = 0;	// rewind

	}

	// ScrollView which has all data.
	[SerializeField]
	UIScrollView scrollView = null;
	[SerializeField]
	UIGrid grid = null;
	[SerializeField]
	UISlider slider = null;
	[SerializeField]
	GameObject prefab = null;
}
