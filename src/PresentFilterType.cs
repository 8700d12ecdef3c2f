/*
 * Marks one filter toggle with the FILTER value it stands for. Set checks the toggle only when the
 * given filter matches, and does nothing if no toggle is assigned.
 */
using System.Linq.Expressions;
using UnityEngine;

public class PresentFilterType : MonoBehaviour
{
    public enum FILTER
    {
        ALL = 0,
        CHARACTER,
        BOOK,
        ACCESSORY,
        ITEM,
        BATTLETICKET,
        OTHER,
        NONE = 10000,
    }
    
    [SerializeField] private FILTER _value;
    public FILTER Value { get => _value; private set => _value = value; }

    [SerializeField] private UIToggle toggle;

    public void Set(FILTER filter)
    {
        if (this.toggle)
        {
            this.toggle.Set(filter == this.Value, true);
        }
    }
}
