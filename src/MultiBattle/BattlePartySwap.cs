/*
 * Two-tap slot picker over the selectMark objects. The first tap marks a slot. A second tap on a
 * different slot closes the panel and reports the two indices to the callback. Tapping the marked
 * slot again unmarks it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MultiBattle
{
	public class BattlePartySwap : MonoBehaviour
	{
		public delegate void Callback(int prev,int next);
		private Callback onFinished = null;
	
		[SerializeField] private List<GameObject>	selectMark = new List<GameObject>();
		private int currentSelect = -1;
		
		public void Show(Callback callback)
		{
			// Clears the selection and every mark so that each Show starts fresh.
			this.currentSelect = -1;
			this.onFinished = callback;

			foreach(GameObject go in this.selectMark)
				go.SetActive(false);

			this.gameObject.SetActive(true);
		}

		public void HideSwap()
		{
			this.gameObject.SetActive(false);
		}

		public void OnClosePanel()
		{
			this.gameObject.SetActive(false);
		}

		public void OnSelect(GameObject go)
		{
			int nextSelect = -1;
			
			// The slot index comes from the tapped object's name, so those names must be integers;
			// an index outside the list is ignored.
			int index = int.Parse(go.name);

			if(0 <= index && index < this.selectMark.Count)
            {
                for (int i = 0; i < this.selectMark.Count; i++)
                {
                    // Example: slot 1 is marked and currentSelect is 1. Tapping 1 turns it off,
                    // nextSelect stays -1 and the selection clears. Tapping 2 turns mark 2 on and
                    // mark 1 off, nextSelect becomes 2, and the callback gets (1, 2).
                    if (this.selectMark[i].activeSelf && i == index)
                        this.selectMark[i].SetActive(false);
                    else
                        this.selectMark[i].SetActive(i == index);

                    if (this.selectMark[i].activeSelf && i == index)
                        nextSelect = index;
                }

                // currentSelect is not cleared here; the next Show resets it.
                if (this.currentSelect >= 0 && nextSelect >= 0) {
					
					this.gameObject.SetActive(false);

                    if (this.onFinished != null)
                        this.onFinished(this.currentSelect, nextSelect);
                }
                else {
                    this.currentSelect = nextSelect;
                }
            }
		}
	}
}
