using UnityEngine;

namespace Commons {
	/// <summary>
	/// Basic認証のログイン: the popup that asks for the pass phrase of the file host's Basic
	/// authentication.
	/// </summary>
	public class BasicAuthorization : MonoBehaviour {

		/// <summary>
		/// After a refused download: the pass phrase is asked for again, so the popup opens.
		/// </summary>
		public void ResetPassPhrase() {
			gameObject.SetActive(true);
		}
	}
}
