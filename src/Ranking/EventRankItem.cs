/*
 * A tappable event banner row. Setting data loads the banner into texture. When a banner URL
 * exists and imageLoader is set, the image comes from that URL; otherwise it comes from an asset
 * bundle named from sub_type through loader. OnPressButton hands the row itself to onTap.
 */
using UnityEngine;
using Commons;

namespace Ranking
{
    public class EventRankItem : MonoBehaviour
    {
        public System.Action<EventRankItem> onTap;

        [HideInInspector]
        internal AssetBundleLoader loader;
        [HideInInspector]
        internal ImageLoader imageLoader;
        [SerializeField]
        public UITexture texture;

        private EventTypeListData _data;
        internal EventTypeListData data
        {
            get
            {
                return _data;
            }
            set
            {
                _data = value;
                // Null data is stored but loads nothing, so the texture keeps whatever it showed
                // before.
                if (_data == null)
                {
                    return;
                }

                if (!string.IsNullOrEmpty(value.banner.url) && imageLoader != null)
                {
                    imageLoader.LoadTexture(texture, _data.banner.url);
                }
                else if (loader != null)
                {
                    // sub_type must parse as an int. It picks the bundle name and, as a string,
                    // names the asset inside that bundle.
                    string bundleName = AssetBundleNameUtility.GetEventLargeBanner(int.Parse(data.sub_type), 0);
                    texture.mainTexture = loader.LoadObject(bundleName, data.sub_type.ToString()) as Texture2D;
                    texture.MakePixelPerfect();
                }
            }
        }

        //Call form editor.
        public void OnPressButton()
        {
            if (onTap != null)
            {
                onTap(this);
            }
        }
    }
}
