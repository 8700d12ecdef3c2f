/*
 * Write-only property that forwards the given text to the serialized rate label.
 */
using UnityEngine;

public class CompositionArrowPrefab : MonoBehaviour
{
	[SerializeField]
	private UILabel rateLabel;

    public string rateText
    {
        set
        {
            this.rateLabel.text = value;
        }
    }
}
