/*
 * Fills a fixed list of character slots from one party and reports the party's bpt, or 0 before
 * Init.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlatoonContainer : MonoBehaviour
{
	[SerializeField]
	List<PlatoonContainerItem> party;

	QuestData.Party data;

	public void Init(CharacterIconAsset asset, QuestData.Party _data)
	{
		data = _data;

		// Slot i shows character i, so there must be at least as many slots as data.chars. A null
		// character or mid 0 shows an empty slot.
		for (int i = 0; i < data.chars.Count; ++i) {
			QuestData.Char charData = this.data.GetChar(i);

			if (charData == null || charData.mid == 0) {
				party[i].setup(null, asset);
			} else {
				party[i].setup(charData, asset);
			}
		}
	}

	public void requestChangeStatus()
	{
		foreach( PlatoonContainerItem container in party )
		{
			container.changeStatus( true );
		}
	}

	public int GetBpt()
	{
		return data != null ? data.bpt : 0;
	}
}
