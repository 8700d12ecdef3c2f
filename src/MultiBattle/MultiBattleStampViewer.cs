/*
 * Shows a chat stamp bubble for one user for three seconds. Init binds the viewer to a uid and a
 * sound clip. ShowStamp ignores other uids, stops any running display and restarts it when the
 * sprite can be set, or hides the bubble otherwise. HideStamp stops the display and hides the
 * bubble.
 */
using System.Collections;
using UnityEngine;

namespace MultiBattle
{
	internal class MultiBattleStampViewer : MonoBehaviour
	{
		const float showingSecond = 3.0f;

		[SerializeField] private GameObject baseFukidashi;
		[SerializeField] private UISprite stampSprite;

		private AudioClip se;
		private Coroutine coroutine;

		internal string uid { get; private set; }

		private void Awake()
		{
			baseFukidashi.SetActive(false);
		}

		internal void Init(string uid, AudioClip se)
		{
			this.uid = uid;
			this.se = se;
		}

		internal void ShowStamp(Commons.ChatStampUtility utility, string uid, string rawText)
		{
			if (this.uid != uid)
			{
				return;
			}

			if (coroutine != null)
			{
				// Stopping the running coroutine gives a new stamp the full three seconds, instead
				// of being hidden early by the old timer.
				StopCoroutine(coroutine);
			}

			if (utility.TryToSetStampSprite(rawText, stampSprite))
			{
				coroutine = StartCoroutine(ShowStamp());
			}
			else
			{
				// Text that yields no stamp hides the bubble instead of leaving the previous stamp
				// on screen.
				baseFukidashi.SetActive(false);
			}
		}

		internal void HideStamp()
		{
			if (coroutine != null)
			{
				StopCoroutine(coroutine);
				coroutine = null;
			}

			baseFukidashi.SetActive(false);
		}

		private IEnumerator ShowStamp()
		{
			baseFukidashi.SetActive(true);
			stampSprite.MakePixelPerfect();

			MonoSingleton<SoundManager>.instance.PlaySE(se);

			yield return new WaitForSeconds(showingSecond);

			baseFukidashi.SetActive(false);
			// The field is cleared so a later HideStamp does not try to stop a finished coroutine.
			coroutine = null;
		}
	}
}
