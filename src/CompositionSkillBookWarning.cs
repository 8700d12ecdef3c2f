/*
 * Shows a first warning listing the skills and abilities that will be consumed, together with the
 * owned skill and ability blank-book counts. Show rebuilds the item list, scroll view and counters
 * from the passed data each time. Yes hands the same item list and callback to the salvage popup,
 * and any other button closes both popups and reports cancellation.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Commons;

public class CompositionSkillBookWarning : MonoBehaviour
{
	internal class SkillItem
	{
		public	CompositionData.CompositionExecute.Skill_and_New	data;
		public 	Composition.TYPE									type	= Composition.TYPE.SKILL;

		public SkillItem( Composition.TYPE type, CompositionData.CompositionExecute.Skill_and_New data )
		{
			this.type	= type;
			this.data	= data;
		}
	}

	[SerializeField]
	private UIScrollView				scrollView;
	
	[SerializeField]
	private GameObject					itemPrefab;

	[SerializeField]
	private UITable						counterTable;
	[SerializeField]
	private	GameObject					skCountGroup;
	[SerializeField]
	private	GameObject					abCountGroup;
	[SerializeField]
	private	ShopCurrency				skillBooklizeItemCount;
	[SerializeField]
	private	ShopCurrency				abilityBooklizeItemCount;

	[SerializeField]
	private CompositionSkillBookSalvage	salvagePopup;

	private CompositionData.CompositionExecute	exeData;
	private	Action< bool, int[] >				onSetSkills;

	/// <summary>
	/// Reused across calls and cleared in Show. Skills come first, then abilities, so row indices
	/// follow that order.
	/// </summary>
	private List<SkillItem>						itemData	= new List<SkillItem>();


	void Awake()
	{
		// Saves the scroll position once at startup.
		scrollView.GetComponent<UIScrollContent>().SaveCurrentPosition();
	}

	internal void Show( CompositionData.CompositionExecute exeData, List<CompositionData.CompositionExecute.Skill_and_New> abilities, List<CompositionData.CompositionExecute.Skill_and_New> skills, Action<bool, int[]> onSetSkills )
	{
		this.exeData		= exeData;
		this.onSetSkills	= onSetSkills;

		itemData.Clear();
		skills.ForEach( ( data ) =>
		{
			// The list holds the result of Clone() rather than the objects passed in, and the type
			// reset below is applied to those.
			itemData.Add( new SkillItem( Composition.TYPE.SKILL, data.Clone() ) );
		});
		abilities.ForEach( ( data ) =>
		{
			itemData.Add( new SkillItem( Composition.TYPE.ABILITY, data.Clone() ) );
		});
		itemData.ForEach( ( i ) =>
		{
			//合成素材には保証はないので、常に0
			i.data.type = 0;
		});
		gameObject.SetActive(true);

		// Each counter group is shown only when at least one item of that kind is listed.
		skCountGroup.SetActive( itemData.Any( (i) => ( i.type == Composition.TYPE.SKILL ) ) );
		abCountGroup.SetActive( itemData.Any( (i) => ( i.type == Composition.TYPE.ABILITY ) ) );

		skillBooklizeItemCount.num		= exeData.num_sk_blankbook;
		abilityBooklizeItemCount.num	= exeData.num_ab_blankbook;

		counterTable.Reposition();

		ScrollViewUtility.SetScrollView( scrollView, itemPrefab, itemData, OnInitializeItem, 10 );
	}

	public void OnInitializeItem( GameObject obj, int wrapIndex, int realIndex )
	{
		CompositionResultSkillItem	item	= obj.GetComponent<CompositionResultSkillItem>();
		item.useButton		= false;
		item.isSelectable	= true;

		SkillItem	data	= itemData[realIndex];
		item.type			= data.type;
		item.data			= data.data;
	}
	public void OnPressButton( GameObject go )
	{
		if( "yes" == go.name )
		{
			// The popup stays open underneath while the salvage popup is shown.
			salvagePopup.Show( exeData, itemData, onSetSkills );
		}
		else
		{
			Hide();
			if( onSetSkills != null )
			{
				// False with null ids tells the caller the composition was declined.
				onSetSkills( false, null );
			}
		}
	}
	
	internal void Hide()
	{
		gameObject.SetActive(false);
		salvagePopup.Hide();
	}
}
