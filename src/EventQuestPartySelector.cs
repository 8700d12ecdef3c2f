/*
 * Builds a pick list of battalions under a UICenterOnChild. Init makes one BattalionContainer per
 * battalion and remembers which one should start centered. Centering a container makes it current,
 * updates the name and bpt labels, raises onChange and checks its toggle. When the spring settles,
 * onSelect fires, and the first settle jumps to the preselected party. The next and previous
 * buttons and the toggles move the centering by index.
 */
using System.Collections.Generic;
using UnityEngine;

public class EventQuestPartySelector : MonoBehaviour
{
	public UILabel currentName;
	public UILabel currentBpt;

	public GameObject partyPrefab;
	public UICenterOnChild centerOnChild;
	public UIScrollView scrollView;
	
	[HideInInspector]
	public List<UIToggle> partyToggles = new List<UIToggle> ();

	public delegate void SelectorCallback(QuestData.BattalionData battalion);

	public SelectorCallback onChange;
	public SelectorCallback onSelect;

	BattalionContainer currentParty = null;
	List<BattalionContainer> questParties = new List<BattalionContainer>();

	bool initialized = false;
	bool positionset = false;
	int positionindex = 0;

	void Awake()
	{
		centerOnChild.onCenter = new UICenterOnChild.OnCenterCallback( OnCenter );
		centerOnChild.onFinished = new SpringPanel.OnFinished( OnFinished );
	}
	
	public void Init( CharacterIconAsset asset, List<QuestData.BattalionData> bnDatas, QuestData.Area area, int selectedPid = 1 )
	{
		int i = 0;
		if( !initialized )
		{
			foreach (QuestData.BattalionData data in bnDatas) {
				CreateBattalionParty (asset, data);
				
				// The battalion whose pgid equals selectedPid sets the start index, and the last
				// match wins. With no match, or selectedPid 0, it stays 0.
				if (selectedPid != 0 && selectedPid == int.Parse (data.pgid)) {
					positionindex = i;
				}
				i += 1;
			}
			
			// Toggles with no matching party lose their collider, so they cannot be pressed.
			for (int idx = 0; idx < partyToggles.Count; idx++) {
				if (questParties.Count <= idx) {
					partyToggles [idx].gameObject.GetComponent<BoxCollider> ().enabled = false;
				}
			}
		
			// Later calls do nothing, so the list is built once per selector.
			initialized = true;
		}
	}

	void CreateBattalionParty( CharacterIconAsset asset, QuestData.BattalionData data )
	{
		GameObject obj = GameObject.Instantiate( partyPrefab ) as GameObject;

		// Parented under the centering object so that UICenterOnChild can center on it.
		obj.transform.parent = this.centerOnChild.gameObject.transform;

		obj.transform.localScale = Vector3.one;

		BattalionContainer container = obj.GetComponent<BattalionContainer>();
		container.Init( asset, data );

		// The index equals the container's position in questParties, which OnCenter uses to pick
		// its toggle.
		container.index = questParties.Count;
		questParties.Add( container );
		
		obj.SetActive( true );
	}

	//ボタン変更ボタン用
	public void OnClickChangeButton()
	{
		foreach( BattalionContainer container in questParties )
		{
			container.requestChangeStatus();
		}
	}
	
	//操作ボタン
	public void OnClickNextButton()
	{
		if( currentParty != null )
		{
			// The index is stepped, then undone if out of range. With 3 parties at index 2, next
			// gives 3, which fails the check and returns to 2.
			positionindex++;
			if( positionindex < questParties.Count )
			{
				centerOnChild.CenterOn( questParties[positionindex].gameObject.transform );
			}else{
				positionindex--;
			}
		}
	}
	
	public void OnClickPrevButton()
	{
		if( currentParty != null ){
			positionindex--;
			if( 0 <= positionindex )
			{
				centerOnChild.CenterOn( questParties[positionindex].gameObject.transform );
			}else{
				positionindex++;
			}
		}
	}

	//共通操作
	public void OnClickPartyToggle( GameObject obj )
	{
		// Toggle objects must be named by their party index, such as "0". int.Parse throws on any
		// other name.
		int index = int.Parse( obj.name );
		
		if( 0 <= index && index < questParties.Count )
		{
			centerOnChild.CenterOn( questParties[index].gameObject.transform );
		}
	}


	public void OnCenter( GameObject obj )
	{
		if( obj != null )
		{
			BattalionContainer container = obj.GetComponent<BattalionContainer>();
			
			currentParty = container;
			
			// Once the preselected party has been centered, positionindex follows the centered
			// container so that next/prev step from it.
			if( positionset )
				positionindex = currentParty.index;

			currentName.text = currentParty.GetName();
			currentBpt.text = currentParty.GetBpt().ToString();

			if( onChange != null )
				onChange( currentParty.GetData() );


			// There must be at least as many toggles as parties.
			partyToggles[currentParty.index].value = true;
		}
	}

	public void OnFinished()
	{
		if (onSelect != null && currentParty != null) {
			onSelect (currentParty.GetData ());
		}

		// The first settle after setup centers the party chosen in Init. Later settles only report
		// the selection.
		if (!positionset) {
			centerOnChild.CenterOn (questParties [positionindex].gameObject.transform);
			positionset = true;
		}
	}

	public QuestData.BattalionData GetSelected()
	{
		return currentParty != null ? currentParty.GetData () : null;
	}
}
