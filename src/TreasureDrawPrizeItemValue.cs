/*
 * Sets one prize text and returns its widget height for the parent block's sizing.
 */
using UnityEngine;

public class TreasureDrawPrizeItemValue : MonoBehaviour
{
	[SerializeField] private UIWidget widget;
	[SerializeField] private UILabel valueLabel;

	public int Init(string value)
	{
		valueLabel.text = value;
		return widget.height;
	}
}
