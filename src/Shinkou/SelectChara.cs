/*
 * Drives one selectable character. Init stores the MikoInfo and loads its navigation character
 * assets and voice clips through loader, after which the Play methods run the select, profile or
 * heart actions. loader must be set before calling Init with non-null data. The active and zoom
 * properties change the separate chara spine's draw order, tint, scale and position, and the tint
 * follows release_flg of the stored data.
 */
using UnityEngine;

namespace Shinkou
{
    public class SelectChara : MonoBehaviour
    {
        [SerializeField]
        public ColosseumNavi naviChara;
        [SerializeField]
        public SpineUtility chara;

        public AssetBundleLoader loader
        {
            set;
            get;
        }

        public MikoInfo data
        {
            set;
            get;
        }

        /// <summary>
        /// Missing data, or release_flg 0, counts as not enabled.
        /// </summary>
        public bool isEnable
        {
            get { return data != null ? data.release_flg != 0 : false; }
        }

        public bool active
        {
            set
            {
                // The active character draws at order 2 and others at 0; unreleased characters are
                // tinted gray either way.
                chara.sortingOrder = value ? 2 : 0;

                chara.skeletonAnimation.skeleton.SetColor(isEnable ? Color.white : Color.gray);
            }
        }

        /// <summary>
        /// Zoomed in means full scale at y -1080; zoomed out means half scale at y -430. x and z
        /// position and z scale are kept.
        /// </summary>
        public bool zoom
        {
            set
            {
                Vector3 scale = chara.gameObject.transform.localScale;
                Vector3 position = chara.gameObject.transform.localPosition;
                if (value)
                {
                    scale.x = 1f;
                    scale.y = 1f;

                    position.y = -1080f;
                }
                else
                {
                    scale.x = 0.5f;
                    scale.y = 0.5f;

                    position.y = -430f;
                }

                chara.gameObject.transform.localScale = scale;
                chara.gameObject.transform.localPosition = position;
            }
        }

        public void Init(MikoInfo data,string layerName = "Back")
        {
            this.data = data;

            if (data != null)
            {
                // Unused assets are released before the new character's assets are loaded.
                Resources.UnloadUnusedAssets();

                // An unreleased character gets null instead of its navigation actions.
                naviChara.SetParam((int)data.mid, data.release_flg == 0 ? null : data.naviActions);

                naviChara.LoadAssets(loader, "001");
                // Each present action's voice clip is loaded from the bundle voice/ plus its name
                // and registered under that same name.
                if (data.selAction != null)
                {
                    AudioClip clip = loader.LoadObject("voice/" + data.selAction.voice, data.selAction.voice) as AudioClip;
                    naviChara.AddVoiceClip(data.selAction.voice, clip);
                }
                if (data.profAction != null)
                {
                    AudioClip clip = loader.LoadObject("voice/" + data.profAction.voice, data.profAction.voice) as AudioClip;
                    naviChara.AddVoiceClip(data.profAction.voice, clip);
                }
                if (data.heartAction != null)
                {
                    AudioClip clip = loader.LoadObject("voice/" + data.heartAction.voice, data.heartAction.voice) as AudioClip;
                    naviChara.AddVoiceClip(data.heartAction.voice, clip);
                }

                // The spine goes on the given layer, Back by default, at order 0.
                naviChara.spine.sortingLayerName = layerName;
                naviChara.spine.sortingOrder = 0;
            }
        }

        public void PopupAnimation()
        {
            if (chara.isValid)
            {
                // PopUp plays once, then 001 loops after it.
                chara.SetAnimation("PopUp", false);
                chara.AddAnimation("001", true, 0.0f);
            }
        }

        public void PlaySelectAction()
        {
            if(data != null && data.selAction != null)
            {
                naviChara.PlaySingleAction(data.selAction);
            }
        }

        public void PlayProfileAction()
        {
            if(data != null && data.profAction != null)
            {
                naviChara.PlaySingleAction(data.profAction);
            }
        }

        public void PlayHeartAction()
        {
            if (data != null && data.isHeartAction && data.heartAction != null)
            {
                naviChara.PlaySingleAction(data.heartAction);
                // Clearing the flag means the heart action plays at most once per MikoInfo until
                // isHeartAction is set again.
                data.isHeartAction = false;
            }
        }

        public void StopAction()
        {
            naviChara.StopAction();
        }
    }
}
