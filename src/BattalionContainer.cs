/*
 * Shows one battalion as a fixed row of platoon views. Init hands each party to the platoon view
 * at the same position, status requests go to every platoon view, and the bpt total is the sum
 * over all of them.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattalionContainer :MonoBehaviour{
	
	[SerializeField]
	List<PlatoonContainer> pnContainer;
	
	QuestData.BattalionData data;
	[HideInInspector]
	public int index;
	
	public void Init(CharacterIconAsset asset, QuestData.BattalionData _data)
	{
		data = _data;

		// Parties beyond the number of platoon views are dropped. Views with no party keep no data
		// and add 0 to GetBpt.
		int i = 0;
		foreach (QuestData.Party party in data.parties) {
			if (i >= pnContainer.Count) {
				break;
			}
			
			pnContainer [i].Init (asset, party);
			++i;
		}
	}

	public void requestChangeStatus()
	{
		foreach( PlatoonContainer container in pnContainer )
		{
			container.requestChangeStatus();
		}
	}
	
	public QuestData.BattalionData GetData()
	{
		return data;
	}

	public string GetName()
	{
		return data != null ? data.name : string.Empty;
	}

	public int GetBpt()
	{
		int result = 0;

		foreach( PlatoonContainer con in pnContainer )
		{
			result += con.GetBpt();
		}
		return result;
	}
}
