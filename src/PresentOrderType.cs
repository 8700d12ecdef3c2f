/*
 * Marks one order toggle with its ORDER value; Set checks that toggle only when the given order
 * matches.
 */
using UnityEngine;

public class PresentOrderType : MonoBehaviour
{
    public enum ORDER
    {
        DESC,
        ASCENDING,
    }
    [SerializeField] private ORDER _value;
    public ORDER Value { get => _value; private set => _value = value; }

    [SerializeField] private UIToggle toggle;

    public void Set(ORDER order)
    {
        if (this.toggle)
        {
            this.toggle.Set(order == this.Value, true);
        }
    }
}
