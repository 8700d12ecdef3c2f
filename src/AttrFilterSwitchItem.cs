/*
 * Pairs a serialized toggle with a fixed attribute value; Selected reads and writes the toggle's
 * value directly.
 */
using UnityEngine;

public class AttrFilterSwitchItem : MonoBehaviour {
	public enum ATTR
	{
		NONE = 0,
		FIRE,
		WATER,
		TREE,
		LIGHT,
		DARK,
		GOD
	}


	[SerializeField] private UIToggle toggle;
	[SerializeField]  private ATTR attr;

	public bool Selected {
		get { return toggle.value; }
		set { toggle.value = value; }
	}
	public ATTR Attr{ get {
			return attr;
		}
	}
}
