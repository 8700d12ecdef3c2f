/*
 * UIRoot that, on enable, inserts itself at index 0 of the inherited list instead of running the
 * base OnEnable.
 */
using UnityEngine;


public class DummyUIRoot : UIRoot
{
    protected override void OnEnable()
    {
        list.Insert(0, this);
    }
}
