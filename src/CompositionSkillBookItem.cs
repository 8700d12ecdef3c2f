/*
 * Displays one skill-book row: assigning data draws the icon with the shared asset and fills the
 * name and description from the book's master, or blanks both labels when data or its master is
 * null.
 */
using UnityEngine;

public class CompositionSkillBookItem : MonoBehaviour {
    [SerializeField]
    private CharacterIconBase       _icon;
    [SerializeField]
    private UILabel                 _name;
    [SerializeField]
    private UILabel                 _desc;
    /// <summary>
    /// Must be assigned before data, because the data setter passes it to the icon's Init.
    /// </summary>
    [HideInInspector]
    public  CharacterIconAsset      asset;

    private CompositionData.SkillBookInfo       _data;
    public  CompositionData.SkillBookInfo       data
    {
        get
        {
            return _data;
        }
        set
        {
            _data = value;

            if(_data != null && _data.master != null)
            {
                _icon.Init(_data.iconData, asset, null);
                _desc.text = _data.master.info;
                _name.text = _data.master.name;
            }
            else
            {
                _name.text = string.Empty;
                _desc.text = string.Empty;
            }
        }
    }
}
