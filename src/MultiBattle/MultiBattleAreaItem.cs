/*
 * A banner button for one area. Assigning data shows the area's texture, and null clears it.
 * Pressing the button hands the item to onClick.
 */
using UnityEngine;

namespace MultiBattle {
    public class MultiBattleAreaItem : MonoBehaviour
    {
        [SerializeField] private UITexture texture;
        
        public delegate void OnClickItem(MultiBattleAreaItem item);

        public OnClickItem onClick;

        private AreaData _data = null;

        public AreaData data
        {
            get { return _data; }
            set
            {
                _data = value;

                if (_data != null)
                {
                    // Shows the texture already stored on the data; this item never loads one
                    // itself.
                    texture.mainTexture = _data.tex;
                }
                else
                {
                    texture.mainTexture = null;
                }
            }
        }

        public void OnPressButton()
        {
            if (onClick != null)
                onClick(this);
        }
    }
}
