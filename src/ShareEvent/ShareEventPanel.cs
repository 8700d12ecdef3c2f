/*
 * Base for the share event panels. The parent ShareEvent holds the event data and switches panels
 * through SetContent. Show stores the caller, callback and parameter and asks IsReady. When it is
 * true, the panel opens at once. Otherwise a subclass loads first, and OnLoadAsset then resumes
 * with OnShowReady. OnShowReady hides the previous panel, which calls back into the private
 * OnHide. That deactivates the old panel, activates this one, runs OnActive and invokes onOpen.
 */
namespace ShareEvent
{
	/// <summary>
	/// 暗躍の基本画面
	/// </summary>
	public class ShareEventPanel : UnityEngine.MonoBehaviour
	{
		public enum CONTENT
		{
			TOP,		// トップページ
			LIST,		// 暗躍リスト
			GUILD,		// ギルド共有.
		}

		public delegate void Callbak(ShareEventPanel panel);

		public CONTENT content;

		[UnityEngine.SerializeField]
		protected UIAnimation anim;
		
		[UnityEngine.SerializeField]
		protected AssetBundleLoader loader;

		[UnityEngine.SerializeField]
		protected UIScrollView scrollView;

		[UnityEngine.SerializeField]
		protected UISlider scrollBar;
		
		protected ShareEvent parent;

		protected object fparam = null;

		protected Callbak onOpen = null;

		protected Callbak onClose = null;

		protected ShareEventPanel from = null;

		private bool initialized = false;

		/// <summary>
		/// Reads through parent, so Init must have run before this is used.
		/// </summary>
		public ShareEventData eventData { get { return parent.eventData; } }

		public virtual bool IsReady() { return true; }

		public virtual void OnActive() {}

		public virtual void OnBattleData() {}

		public virtual void OnHide() {}

		public virtual string title{ get{ return string.Empty;} }

		public void Init(ShareEvent panel)
		{
			gameObject.SetActive(false);
			parent = panel;
		}
		
		public void Show(ShareEventPanel from, Callbak callback, object param)
		{
			fparam = param;
			this.from = from;
			onOpen = callback;
			if(IsReady()) {
				OnShowReady();
			}
		}
		
		public void SetContent(ShareEventPanel cont, object param = null)
		{
			parent.SetContent(this, cont, param);
		}

		public void SetContent(CONTENT cont, object param = null)
		{
			parent.SetContent(this, cont, param);
		}
		
		public void OnShowReady()
		{
			if(from != null && from != this) {
				from.Hide(OnHide);
			} else {
				OnHide(null);
			}
		}

		public bool IsReload() {
			// True until the first activation, or whenever Show was given the string "reload".
			return !initialized || fparam as string == "reload";
		}
		
		/// <summary>
		/// This is the callback for the previous panel's Hide, distinct from the virtual OnHide().
		/// It deactivates the old panel and runs its own OnHide hook before activating this one.
		/// </summary>
		private void OnHide(ShareEventPanel from)
		{
			if(from != null && from != this) {
				from.gameObject.SetActive(false);
				from.OnHide();
			}
			if(!gameObject.activeSelf) {
				gameObject.SetActive(true);
				// OnFinished branches on forward, so setting it to true picks the onOpen callback.
				anim.forward = true;
				OnActive();
				// Set after OnActive, so IsReload still reports true during the first activation.
				initialized = true;
				OnFinished();
				
			} else {
				// Already visible, as when a panel reloads itself, so only the contents are
				// refreshed and onOpen runs.
				OnActive();
				if(onOpen != null) {
					onOpen(this);
				}
			}
		}

		private void Hide(Callbak callback)
		{
			if(gameObject.activeSelf) {
				onClose = callback;
				// Setting forward to false makes OnFinished call onClose, which is the new panel's
				// OnHide.
				anim.forward = false;
				OnFinished();
			}
		}
		
		private void OnFinished()
		{
			if(anim.forward) {
				if(onOpen != null) {
					onOpen(this);
				}
			} else {
				if(onClose != null) {
					onClose(this);
				}
			}
		}
		
		/// <summary>
		/// アセットのロードが完了したタイミングで呼ばれる.
		/// </summary>
		public virtual void OnLoadAsset()
		{
			// Hides the loading indicator that subclasses show before sending their requests.
			SceneManager.instance.HideLoading(0, false);
			OnShowReady();
		}
		
		public void OnPressHelp()
		{
		}
	}
}
