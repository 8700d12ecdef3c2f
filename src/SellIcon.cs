/*
 * Character icon with an extra count label assigned in the Inspector.
 */
using UnityEngine;

public class SellIcon : CharacterIconBase {

    [SerializeField]
    public UILabel countLabel;
}
