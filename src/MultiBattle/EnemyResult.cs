/*
 * One opponent row in the result list. Assigning data shows the npc's icon and turns on the
 * long-tap replay button only when a battle direction exists. The replay delegate receives the row
 * itself, so the listener can read its data.
 */
using UnityEngine;
using Commons;

namespace MultiBattle
{
	public class EnemyResult : MonoBehaviour
	{
		public delegate void OnPressReplay(EnemyResult item);

		public OnPressReplay	onPressReplay;

		[SerializeField] private MultiCharaIcon icon;
		[SerializeField] private LongTap	button;
		[SerializeField] private UISprite	enemySprite;
		
		[HideInInspector]
		public CharacterIconAsset	chAsset;
		[HideInInspector]
		public MonsterIconAsset		mnAsset;
		
		private ResultData	_data;
		public ResultData data
		{
			get { return this._data; }
			set
			{
				this._data = value;
				
				if(this._data != null)
				{
					this.icon.Init(this._data.npc.favorite,this.chAsset,this.mnAsset);
					this.icon.onClickCallback = this.OnClickIcon;
					// The replay button shows only when the result carries a battle direction to
					// play back.
					this.button.gameObject.SetActive(this._data.direct != null);
					this.enemySprite.gameObject.SetActive(true);
				}
				else
                {
					this.icon.Init(null,this.chAsset,this.mnAsset);
					this.icon.onClickCallback = null;
					// With no data the button is hidden, so OnPressButton cannot be reached from
					// it.
					this.button.gameObject.SetActive(false);

					this.enemySprite.gameObject.SetActive(false);
				}
			}
		}

		public void OnPressButton()
		{
			if(this.onPressReplay != null)
				this.onPressReplay(this);
		}
		
		public void OnClickIcon(MultiCharaIcon icon)
		{
			// The profile opened is the npc's, and only when that npc is enabled.
			if (this._data != null && this._data.npc.isEnable)
			{
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterProfile, this._data.npc.uid);
			}
		}
	}
}
