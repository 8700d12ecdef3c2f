/*
 * Shows one reward slot with its count and gotten mask. Data extends the bonus item with a gotten
 * flag read from the source dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

public class LoginBonusItem : MonoBehaviour
{
	public class Data : BonusData.Item
	{
		public bool isGotten;

		public Data(BonusData.Loaders loaders, IDictionary<string, object> data)
			: base(loaders, data)
		{
			// Only the value 1 counts as gotten; if the key is missing, the flag stays false.
			if (data.TryGetValue("is_gotten", out var value))
			{
				isGotten = (int.Parse(value.ToString()) == 1);
			}
		}
	}

	[SerializeField]
	private MultiTypeIcon icon;

	[SerializeField]
	private UILabel num;

	[SerializeField]
	private GameObject alreadyGetMask;

	[SerializeField]
	public TweenScale scale;

	[SerializeField]
	private GameObject backEffect;

	public Data data
	{
		get;
		protected set;
	}

	/// <summary>
	/// Returning the slot lets ResetIcons in LoginBonus yield this call directly.
	/// </summary>
	public LoginBonusItem Init(BonusData.Loaders loaders, Data data)
	{
		this.data = data;
		icon.Init(loaders, data);
		num.text = Localization.Format("CMN_NO_NAME_COUNT_FORMAT", data.num);
		alreadyGetMask.SetActive(data.isGotten);
		return this;
	}

	public void GetMaskShowWhenSkip()
	{
		alreadyGetMask.SetActive(value: true);
	}

	public void GetNow()
	{
		alreadyGetMask.SetActive(value: true);
		scale.enabled = true;
	}

	public void GetNext()
	{
		// Clears the flag on the same Data object that LoginBonus keeps in its list, so later
		// counts there change too.
		data.isGotten = false;
		alreadyGetMask.SetActive(value: false);
	}

	public void ShowBackEffect()
	{
		backEffect.SetActive(value: true);
	}
}
