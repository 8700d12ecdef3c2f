/*
 * Scene controller for the top and favorite panels. Awake gives both panels this object and hides
 * the main and mask panels. OnStartScene shows the main panel and opens the top panel with no
 * source panel. Each panel switch raises the mask panel, which stays up until the panel's show
 * animation reports back through OnAnimationFinished.
 */
using UnityEngine;

namespace Shinkou
{
    public class Shinkou : MonoBehaviour, IShinkouPanel
    {
        [SerializeField]
        private GameObject mainPanel;
        [SerializeField]
        private ShinkouPanel topPanel;
        [SerializeField]
        private ShinkouPanel favoritePanel;
        [SerializeField]
        private GameObject maskPanel;
        void Awake()
        {
            topPanel.Init(this);
            favoritePanel.Init(this);

            mainPanel.gameObject.SetActive(false);
            maskPanel.gameObject.SetActive(false);
        }
        public void OnStartScene(object param)
        {
            //フッター変更
            MonoSingleton<SceneManager>.instance.GetFooter().SetActiveButton(Footer.TYPE.HOME);

            mainPanel.gameObject.SetActive(true);

            SetTop(null);
        }
        public void SetTop(ShinkouPanel from)
        {
            // The mask is shown before the transition starts and hidden only by
            // OnAnimationFinished.
            maskPanel.gameObject.SetActive(true);
            topPanel.Show(from, OnAnimationFinished);
        }
        public void SetFavorite(ShinkouPanel from)
        {
            maskPanel.gameObject.SetActive(true);
            favoritePanel.Show(from, OnAnimationFinished);
        }

        private void OnAnimationFinished(ShinkouPanel panel)
        {
            maskPanel.gameObject.SetActive(false);
        }
        public void OnPressReturn()
        {
            MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.MyPage, null);
        }
        /// <summary>
        /// Stops any playing voice through SoundManager.
        /// </summary>
        private void OnRemoveScene()
        {
            MonoSingleton<SoundManager>.instance.StopVoice();
        }
    }
}
