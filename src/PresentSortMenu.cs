/*
 * Sort popup for the present list. On enable it copies the active tab view's sort type, order and
 * filter onto its toggle groups. On confirm it reads the active toggle of each group, passes them
 * to presentRoot.ChangeSortSettings, and closes. Choosing the ITEM, BATTLETICKET or OTHER filter
 * disables the rarity sort button and turns the default sort toggle on.
 */
using System.Collections.Generic;
using UnityEngine;

public class PresentSortMenu : MonoBehaviour
{
	public enum TYPE
	{
		NONE,
		TIMELIMIT,
		RARE,
	};

	/// <summary>
	/// These are NGUI toggle group numbers; UIToggle.GetActiveToggle only finds a toggle whose
	/// group value matches.
	/// </summary>
	private const int ORDER_GROUP = (1 << 0);
	private const int TYPE_GROUP = (1 << 1);
	private const int FILTER_GROUP = 3;

	[SerializeField]
	private Present presentRoot;
	[SerializeField]
	private UILabel itemToggleLabel;
	[SerializeField]
	private UILabel cautionLabel;
	[SerializeField]
	private UIToggle defaultSortToggle;
	[SerializeField]
	private PresentSortButtonType raritySortButton;

	[SerializeField]
	private List<PresentSortButtonType> sortBtns = new List<PresentSortButtonType>();
	[SerializeField]
	private List<PresentOrderType> orderBtns = new List<PresentOrderType>();
	[SerializeField]
	private List<PresentFilterType> filterBtns = new List<PresentFilterType>();

	void OnEnable()
	{
		init();
	}

	public void init()
	{
		if (!presentRoot.ActiveTabView)
		{
			// With no active tab view there are no settings to show, so the menu hides itself at
			// once.
			gameObject.SetActive(false);

			return;
		}

		//----------- sort type -----------
		foreach (PresentSortButtonType typeObj in sortBtns)
		{
			typeObj.Set(presentRoot.ActiveTabView.SortType);
		}

		//----------- order group -----------
		foreach (PresentOrderType orderObj in orderBtns)
		{
			orderObj.Set(presentRoot.ActiveTabView.SortOrder);
		}

		//----------- filter group -----------
		foreach (PresentFilterType orderObj in filterBtns)
		{
			orderObj.Set(presentRoot.ActiveTabView.SortFilter);
		}
		// Applied after the filter toggles are set, so the rarity button's state matches the saved
		// filter.
		SetFilterStatus(presentRoot.ActiveTabView.SortFilter);
	}

	public void OnClickOk()
	{
		UIToggle toggle = UIToggle.GetActiveToggle(TYPE_GROUP);

		if (toggle != null)
		{
			PresentSortButtonType typeObj = toggle.GetComponent<PresentSortButtonType>();
			// The sort type comes from the button component on the active type toggle; if no type
			// toggle is active, nothing is applied and the popup stays open.
			OnClickType(typeObj.type);
		}
	}

	public void OnClickType(TYPE type)
	{
		// Expects both the order and the filter group to have an active toggle; a null toggle here
		// throws before any setting is changed.
		UIToggle toggle = UIToggle.GetActiveToggle(ORDER_GROUP);
		PresentOrderType orderObj = toggle.GetComponent<PresentOrderType>();
		PresentOrderType.ORDER order = orderObj.Value;

		toggle = UIToggle.GetActiveToggle(FILTER_GROUP);
		PresentFilterType filterObj = toggle.GetComponent<PresentFilterType>();
		PresentFilterType.FILTER filter = filterObj.Value;

		presentRoot.ChangeSortSettings(type, order, filter);
		presentRoot.closeSortPopup();
	}

	public void OnClickOuter()
	{
		presentRoot.closeSortPopup();
	}

	public void SetItemLabelText(PresentData.ItemFilter itemFilter)
	{
		itemToggleLabel.text = itemFilter.toggleName;
		// The caution text is built from a localized format string filled with the filter's name.
		cautionLabel.text = Localization.Format("PRESENT_ORDER_NOTE_FORMAT", itemFilter.name);
	}

	/// <summary>
	/// Runs when the filter selection changes, so the rarity button is enabled or disabled before
	/// OK is pressed.
	/// </summary>
	public void OnChangeFilter()
	{
		UIToggle toggle = UIToggle.GetActiveToggle(FILTER_GROUP);
		if (toggle == null)
		{
			return;
		}

		PresentFilterType filterObj = toggle.GetComponent<PresentFilterType>();
		SetFilterStatus(filterObj.Value);
	}

	private void SetFilterStatus(PresentFilterType.FILTER filter)
	{
		bool disableFilter = false;
		switch (filter)
		{
			case PresentFilterType.FILTER.ITEM:
			case PresentFilterType.FILTER.BATTLETICKET:
			case PresentFilterType.FILTER.OTHER:
				disableFilter = true;
				break;
		}

		this.raritySortButton.DisableButton(disableFilter);

		if (disableFilter)
		{
			// Moves the selection to the default sort, so a rarity sort is not left chosen while
			// its button is disabled.
			this.defaultSortToggle.value = true;
		}
	}
}
