/*
 * Tournament help popup with two pages that slide horizontally. Show loads both page backgrounds
 * behind a loading indicator and opens the popup only after they arrive. OnPressRight and
 * OnPressLeft then tween the pages 640 units past each other.
 */
using UnityEngine;

namespace Tournament
{
	public class Help : TournamentPopup
	{
		[SerializeField]
		private AssetBundleLoader loader;

		[SerializeField]
		private TweenPosition page1;

		[SerializeField]
		private TweenPosition page2;

		[SerializeField]
		private UITexture page1BG;

		[SerializeField]
		private UITexture page2BG;

		[SerializeField]
		private Reward rewardPopup;

		[SerializeField]
		private UIButton entryButton;

		[SerializeField]
		private UIButton rewardButton;

		private UIPopup.Callback callback;
		private bool entry;

		[System.Obsolete("cannot use this function.", true)]
		public override void Show(TournamentData data, UIPopup.Callback callback)
		{
		}

		/// <summary>
		/// The stored data and callback are handed to base.Show later, in OnLoadAsset; page 1
		/// starts out as the only visible page, at the origin.
		/// </summary>
		public virtual void Show(TournamentData data, UIPopup.Callback callback, bool entry)
		{
			this.tdata = data;
			this.callback = callback;
			this.entry = entry;

			page1.gameObject.SetActive(true);
			page2.gameObject.SetActive(false);

			page1.transform.localPosition = Vector3.zero;
			page2.transform.localPosition = Vector3.zero;

			loader.Clear();
			loader.Add("tournament/helpbg/1");
			loader.Add("tournament/helpbg/2");
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
			EventDelegate.Set(loader.onLoad, OnLoadAsset);
			loader.Load();
		}

		public void OnLoadAsset()
		{
			MonoSingleton<SceneManager>.instance.HideLoading();

			// With entry true, the reward button replaces the entry button.
			entryButton.gameObject.SetActive(!entry);
			rewardButton.gameObject.SetActive(entry);

			page1BG.mainTexture = loader.LoadObject("tournament/helpbg/1", "tex") as Texture2D;
			page2BG.mainTexture = loader.LoadObject("tournament/helpbg/2", "tex") as Texture2D;

			base.Show(tdata, callback);
		}

		/// <summary>
		/// Page 1 slides from 0 to -640 while page 2 comes in from 640, and page 1 is hidden when
		/// its tween finishes. Page 2's finish handler is cleared so that one set by OnPressLeft
		/// does not hide page 2.
		/// </summary>
		public void OnPressRight()
		{
			page1.gameObject.SetActive(true);
			page2.gameObject.SetActive(true);

			EventDelegate.Set(page1.onFinished, OnRightFinish);
			page2.onFinished.Clear();

			page1.from = Vector3.zero;
			page1.to = new Vector3(-640f, 0f, 0f);
			page1.ResetToBeginning();

			page2.from = new Vector3(640f, 0f, 0f);
			page2.to = Vector3.zero;
			page2.ResetToBeginning();

			page1.PlayForward();
			page2.PlayForward();
		}

		/// <summary>
		/// Mirror of OnPressRight: page 2 leaves toward 640 and is hidden on finish, while page 1
		/// returns to the origin.
		/// </summary>
		public void OnPressLeft()
		{
			page1.gameObject.SetActive(true);
			page2.gameObject.SetActive(true);

			page1.onFinished.Clear();
			EventDelegate.Set(page2.onFinished, OnLeftFinish);

			page1.from = new Vector3(-640f, 0f, 0f);
			page1.to = Vector3.zero;
			page1.ResetToBeginning();

			page2.from = Vector3.zero;
			page2.to = new Vector3(640f, 0f, 0f);
			page2.ResetToBeginning();

			page1.PlayForward();
			page2.PlayForward();
		}

		public void OnPressReward()
		{
			// Opens the reward popup for the same tournament data, with no callback.
			rewardPopup.Show(tdata, null);
		}

		private void OnRightFinish()
		{
			page1.gameObject.SetActive(false);
		}

		private void OnLeftFinish()
		{
			page2.gameObject.SetActive(false);
		}
	}
}
