/*
 * Base popup for ranking screens that have a month pager. InitPager builds a de-duplicated list of
 * entries; the arrow buttons and the pager list then move currentIndex, and each real change calls
 * the overridable Reload. UpdatePager mirrors the index in the buttons and the label. Index 0 is
 * the first entry of the given list, and the left arrow moves toward higher indexes.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

namespace Ranking
{
	/// <summary>
	/// Day entry that also carries a term type. Only year and month reach the base constructor; the
	/// day argument is not stored.
	/// </summary>
	public class TermInfoData : DayInfoData
	{
		public TERMTYPE term;
		
		public TermInfoData( TERMTYPE term, int year, int month, int day ) : base( year, month )
		{
			this.term = term;
		}
	}
	
	public class RankingPopup : UIPopup
	{
		[Serializable]
		public class PagerInfo
		{
			public CommonPagerPopup pagerPopup;
			public Commons.LongTap pagerButton;
			public UILabel pagerLabel;
			public Commons.LongTap leftButton;
			public Commons.LongTap rightButton;
		}
		[SerializeField] PagerInfo pagerInfo;

		List<DayInfoData> pagerItems;
		
		int currentIndex;
		
		/// <summary>
		/// pagerItems is either null or holds at least one entry, so index 0 exists whenever the
		/// list is non-null.
		/// </summary>
		protected DayInfoData firstDay {
			get {
				return (pagerItems != null) ? pagerItems[0] : null;
			}
		}
		
		protected DayInfoData currentDay {
			get {
				return (pagerItems != null) ? pagerItems[currentIndex] : null;
			}
		}
		
		protected virtual void Reload()
		{
		}
		
		/// <summary>
		/// pager一覧をInit
		/// </summary>
		protected virtual void InitPager(List<DayInfoData> term_list)
		{
			pagerItems = null;
			// The index is reset on every init, so a rebuilt pager always starts at the first
			// entry.
			currentIndex = 0;
			
			if(term_list == null || term_list.Count <= 0)
				return;
			
			pagerItems = new List<DayInfoData> ();
			
			var flgs = new HashSet<string>();
			
			foreach (var term in term_list)
			{
				// Entries are keyed by their formatted year-month label, so two entries in the
				// same month keep only the first. The label is still written onto every input
				// entry, including the ones that are dropped.
				term.label = Localization.Format("CMN_YEAR_MONTH_FORMAT", term.year, term.month);
				if (!flgs.Contains(term.label))
				{
					pagerItems.Add(term);
					flgs.Add(term.label);
				}
			}
		}
		
		protected virtual void OnPressArrow(GameObject go)
		{
			if(pagerItems == null)
				return;
			
			// The arrow is identified by its GameObject name. Left steps to a higher index and
			// right to a lower one, and each stops at the ends without reloading.
			if(go.name == "left") {
				if(currentIndex < pagerItems.Count-1)
				{
					currentIndex++;
					Reload();
				}
			}
			else if(go.name == "right") {
				if(currentIndex > 0)
				{
					currentIndex--;
					Reload();
				}
			}
		}
		
		protected virtual void OnPressPager()
		{
			if(pagerItems == null)
				return;
			
			pagerInfo.pagerPopup.Show(pagerItems.Select(a => a.label).ToList(), OnPagerCallback);
		}

		protected virtual void OnPagerCallback(object obj)
		{
			if(pagerItems == null || obj == null)
				return;
			
			// The chosen label is matched against the entries. Reload runs only when a different
			// entry is picked, and an unknown label changes nothing.
			var label = obj.ToString();
			for(var i = 0; i < pagerItems.Count; i++)
			{
				if(pagerItems[i].label == label)
				{
					if(this.currentIndex != i)
					{
						this.currentIndex = i;
						Reload();
					}
					break;
				}
			}
		}

		protected virtual void UpdatePager()
		{
			if(pagerItems != null)
			{
				pagerInfo.pagerButton.isEnabled = pagerItems.Count > 0;
				pagerInfo.pagerLabel.text = pagerItems.Count > 0 ? pagerItems[currentIndex].label : string.Empty;
				pagerInfo.leftButton.isEnabled = currentIndex < pagerItems.Count-1;
				pagerInfo.rightButton.isEnabled = currentIndex > 0;
			}
			else
			{
				pagerInfo.pagerButton.isEnabled = false;
				pagerInfo.pagerLabel.text = string.Empty;
				pagerInfo.leftButton.isEnabled = false;
				pagerInfo.rightButton.isEnabled = false;
			}
		}
	}
}
