/*
 * Sets the link field background from the current field data; null data leaves everything
 * unchanged. The first call with non-null data tries once to load an event texture, from a
 * collaboration path when collaboId is above zero. It then shows either that texture or the two
 * sprite layers. While no texture is shown, each call picks the back sprite and the front gradient
 * colours from the field number.
 */
using UnityEngine;

namespace LinkField
{
    public class LinkFieldBgSprites : MonoBehaviour
    {
        [SerializeField]private UISprite bgFront;
        [SerializeField]private UISprite bgBack;
        [SerializeField]private UITexture eventTexture;     //  ÉRÉâÉ{èÍçá

        /// <summary>
        /// Set on the first non-null Reload, so the texture is loaded only once per component even
        /// when nothing is found.
        /// </summary>
        bool isTextureLoaded = false;

        internal void Reload(AssetBundleLoader loader, LinkFieldData data)
        {
            if (data == null)
            {
                return;
            }
            if(!isTextureLoaded){
                isTextureLoaded = true;

                string assetKey = string.Empty;
                if (data.collaboId > 0)
                {
                    assetKey = string.Format("collabo/{0}/linkfield/bg/{1}", data.collaboId, data.bgid);
                }
                else
                {
                    assetKey = string.Format("linkfield/bg/{0}", data.bgid);
                }

                this.eventTexture.mainTexture = loader.LoadObject(assetKey, "main.png") as Texture2D;
                this.eventTexture.MakePixelPerfect();

                bool textureExists = this.eventTexture.mainTexture != null;
                this.bgFront.gameObject.SetActive(!textureExists);
                this.bgBack.gameObject.SetActive(!textureExists);
                this.eventTexture.gameObject.SetActive(textureExists);
            }

            if (this.eventTexture.mainTexture == null)
            {
                // These defaults stay when status is null, so the back sprite becomes _05 but the
                // colours are the white-to-blue pair rather than the case 0 colours.
                int tmpStatus = 0;
                string frontTopColorCode = "#FFFFFF";
                string frontBottomColorCode = "#00A2FF";

                if (data != null && data.status != null)
                {
                    // Fields cycle every five. For example, nowField 7 gives 2, which selects
                    // sprite linkfield_bg_back_02 and the #04FFE4 to #E0FFE4 gradient. nowField 10
                    // gives 0, which selects sprite 05.
                    tmpStatus = data.status.nowField % 5;
                    switch (tmpStatus)
                    {
                        case 1:
                            frontTopColorCode = "#FFFFFF";
                            frontBottomColorCode = "#00A2FF";
                            break;
                        case 2:
                            frontTopColorCode = "#04FFE4";
                            frontBottomColorCode = "#E0FFE4";
                            break;
                        case 3:
                            frontTopColorCode = "#FF0000";
                            frontBottomColorCode = "#FFFD3A";
                            break;
                        case 4:
                            frontTopColorCode = "#FCFF00";
                            frontBottomColorCode = "#FFFFFF";
                            break;
                        case 0:
                            frontTopColorCode = "#FFFFFF";
                            frontBottomColorCode = "#F777FF";
                            break;
                    }
                }

                this.bgBack.spriteName = string.Format("linkfield_bg_back_0{0}", tmpStatus == 0 ? 5 : tmpStatus);
                //*--------------èCê≥ÅFBgFront ÇÃÉOÉâÉfÅ[ÉVÉáÉìï˚å¸ÇïœçX--------------
                bgFront.applyGradient = true;
                // If a colour code fails to parse, the sprite keeps its current gradient colour.
                Color tmpColor = bgFront.gradientTop;
                if (ColorUtility.TryParseHtmlString(frontTopColorCode, out tmpColor))
                {
                    bgFront.gradientTop = tmpColor;
                }
                tmpColor = bgFront.gradientBottom;
                if (ColorUtility.TryParseHtmlString(frontBottomColorCode, out tmpColor))
                {
                    bgFront.gradientBottom = tmpColor;
                }
            }
        }
    }
}
