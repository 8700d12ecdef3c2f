using UnityEngine;

namespace Ranking
{
	/// <summary>
	/// The Ranking scene (My Page's ranking menu): opens the ranking top and closes the scene when
	/// the top closes.
	/// </summary>
	public class Ranking : MonoBehaviour
	{
		[SerializeField] RankingTop topPopup;

		public void OnStartScene(object param)
		{
			topPopup.Show(OnClose);
		}

		public void OnClose(object obj)
		{
			MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.Ranking);
		}
	}
}
