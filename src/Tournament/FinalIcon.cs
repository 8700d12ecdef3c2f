/*
 * Shows a finalist's favorite character icon and, when enabled, a win or lose mark; all the work
 * happens when data is assigned.
 */
using UnityEngine;

namespace Tournament
{
	public class FinalIcon : MonoBehaviour
	{
		[SerializeField]
		private CharacterIconBase icon;

		[SerializeField]
		private UISprite result;

		[HideInInspector]
		public CharacterIconAsset asset;
		private FinalistData _data;

		[HideInInspector]
		public bool enableResult = true;

		public FinalistData data
		{
			get
			{
				return _data;
			}

			// asset must be set first, because Init uses it. Null is stored without touching the
			// display, and any result other than WIN, EXCELENT or LOSE clears the sprite name.
			set
			{
				_data = value;
				if(_data != null)
				{
					icon.Init(_data.favorite, asset);
					if(!string.IsNullOrEmpty(_data.favorite.uid))
					{
						icon.profile = CharacterIconBase.PROFILE.TAP;
						icon.userID = _data.favorite.uid;
					}

					if(enableResult)
					{
						result.gameObject.SetActive(true);
						if(_data.result == RESULTTYPE.LOSE)
						{
							result.spriteName = "tournament_text_lose";
						}
						else if(_data.result == RESULTTYPE.WIN || _data.result == RESULTTYPE.EXCELENT)
						{
							result.spriteName = "tournament_text_win";
						}
						else
						{
							result.spriteName = string.Empty;
						}
					}
					else
					{
						result.gameObject.SetActive(false);
					}
				}
			}
		}
	}
}
