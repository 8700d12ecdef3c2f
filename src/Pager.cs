/*
 * Page navigation bar using 1-based page numbers. Setup hides the bar for fewer than two pages;
 * otherwise it shows the prev and next buttons by position and a "current/max" label. Every button
 * and the popup's choice pass through OnSelect.
 */
using UnityEngine;

public class Pager : MonoBehaviour {
	public delegate void OnSelectCallback(int page);
	public OnSelectCallback onSelect;

	[SerializeField]
	Commons.LongTap prevTermBtn;
	[SerializeField]
	Commons.LongTap prevBtn;
	[SerializeField]
	Commons.LongTap nextBtn;
	[SerializeField]
	Commons.LongTap nextTermBtn;
	[SerializeField]
	UILabel countLabel;
	[SerializeField]
	GameObject popupMask;
	[SerializeField]
	PagerPopup pagerPopup;

	int pageCurrent = 0;
	int pageMax = 0;

	public int Current { get {return pageCurrent;} }

	void Awake()
	{
		pagerPopup.onSelect = OnSelect;
	}

	public void Setup(int pageNum, int pageMax)
	{
		this.pageCurrent = pageNum;
		this.pageMax = pageMax;
		if(pageMax < 2)
		{
			gameObject.SetActive(false);
		}
		else
		{
			gameObject.SetActive(true);
			pagerPopup.Setup(pageNum, pageMax);

			// Page 1 of 5 gives isPrev false and isNext true; on page 5 only the prev buttons
			// show.
			bool isPrev = 0 < pageNum - 1;
			bool isNext = pageNum + 1 <= pageMax;
			prevTermBtn.gameObject.SetActive(isPrev);
			prevBtn.gameObject.SetActive(isPrev);
			nextBtn.gameObject.SetActive(isNext);
			nextTermBtn.gameObject.SetActive(isNext);

			countLabel.text = string.Format("{0}/{1}", pageNum, pageMax);
		}
	}

	public void OnTapPrev()
	{
		var page = pageCurrent - 1;
		if(0 < page)
		{
			OnSelect(page);
		}
	}
	
	public void OnTapPrevTerm()
	{
		// Jumps to page 1; OnSelect ignores the request when that page is already current.
		OnSelect(1);
	}

	public void OnTapNext()
	{
		var page = pageCurrent + 1;
		if(page <= pageMax)
		{
			OnSelect(page);
		}
	}
	
	public void OnTapNextTerm()
	{
		OnSelect(pageMax);
	}

	public void OnTapCenter()
	{
		popupMask.SetActive(true);
		pagerPopup.Show(pageCurrent, pageMax);
	}

	public void OnTapMask()
	{
		popupMask.SetActive(false);
		pagerPopup.Hide();
	}

	/// <summary>
	/// Raises onSelect only for a different page, then closes the popup. pageCurrent changes only
	/// in Setup.
	/// </summary>
	void OnSelect(int page)
	{
		if(page != pageCurrent && onSelect != null)
		{
			onSelect(page);
		}

		popupMask.SetActive(false);
		pagerPopup.Hide();
	}
}
