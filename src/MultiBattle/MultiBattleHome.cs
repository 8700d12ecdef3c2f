/*
 * Runs the home panel of multi battle. It decides whether the panel is ready and shows the
 * matching and skill buttons from the inherited battleData. It plays queued multi-skill level-up
 * popups one at a time and sends button presses to room selection, history, skills or help.
 * roomType, parent and SetContent are also inherited.
 */
using UnityEngine;
using UniRx;

namespace MultiBattle
{
	public class MultiBattleHome : MultiBattlePanel
	{
		[SerializeField]
		AssetBundleLoader									loader;

		[SerializeField]
		Commons.LongTap										anyButton;

		[SerializeField]
		UILabel												anyLabel;

		[SerializeField]
		Commons.LongTap										friendButton;

		[SerializeField]
		Commons.LongTap										skillButton;

		[SerializeField]
		UILabel												friendLabel;

		[SerializeField]
		UIPopup												levelUpPopup;

		[SerializeField]
		UILabel												prevLevel;

		[SerializeField]
		UILabel												nextLevel;

		public override bool IsReady ()
		{
			// コンテンツ調整
			string mode = fparam as string;
			// "reload" asks the parent to fetch multi-battle data again and reports not ready. Any
			// other fparam, including null, counts as ready.
			if( mode == "reload" )
			{
				parent.RequestMultiBattle ();
				return false;
			}
			
			return true;
		}

		public override void OnLoadAsset ()
		{
			OnShowReady ();
		}

		public override void OnActive ()
		{
            // ロード画面が表示されている可能性がある
            SceneManager.instance.HideLoading(0);

            // ディスターブ発動の場合はスキルボタンを表示しない
            skillButton.gameObject.SetActive(!battleData.disableSkills);

            // When matching is allowed, the hint label is hidden. Otherwise the button is
            // disabled, and anyinfo is shown only when it has text.
            if ( battleData.isany )
			{
				anyButton.isEnabled = true;
				anyLabel.gameObject.SetActive( false );
			}
			else
			{
				anyButton.isEnabled = false;
				if( !string.IsNullOrEmpty( battleData.anyinfo ) )
				{
					anyLabel.gameObject.SetActive( true );
					anyLabel.text = battleData.anyinfo;
				}
				else
				{
					anyLabel.gameObject.SetActive( false );
				}

			}
			
			ShowLevelupPopup ();
		}


		// レベルアップポップアップを表示/非表示
		void ShowLevelupPopup()
		{
			// ロード画面が表示されている可能性がある
			SceneManager.instance.HideLoading (0);

			// Takes the front entry off the queue before showing it, so each level-up is shown
			// once. If either master is missing, the popup is skipped, and one frame later the
			// close handler moves on to the next entry.
			if (battleData.levelups.Count > 0) {
				// マルチスキル情報の生成
				MasterData.MultiSkill beforeSkill = DataManager.instance.GetMultiMaster (battleData.levelups[0].before);
				MasterData.MultiSkill afterSkill = DataManager.instance.GetMultiMaster (battleData.levelups[0].after);
				battleData.levelups.RemoveAt (0);

				// マルチ情報があるなずだけど、ないときは処理を飛ばしちゃう
				if (beforeSkill != null && afterSkill != null) {
					prevLevel.text = beforeSkill.name;
					nextLevel.text = afterSkill.name;
					levelUpPopup.Show (OnCloseLevelupPopup);
				} else {
					// １フレ空ける
					Observable.NextFrame ().Subscribe ( _ => {
						OnCloseLevelupPopup(null);
					});
				}
			}
		}

		// レベルアップポップアップを閉じた
		void OnCloseLevelupPopup(object obj )
		{
			// 次のレベルアップ演出が残ってたらもっかい出す
			if (battleData.levelups.Count > 0) {
				// Each later popup comes after the loading overlay and a 0.2 second delay, and
				// ShowLevelupPopup hides the overlay again. Invoke finds the method by name, so
				// renaming ShowLevelupPopup breaks the chain.
				SceneManager.instance.ShowLoading( true, Loading.TYPE.CONNECT );
				Invoke("ShowLevelupPopup", 0.2f);
			}
		}

		public void OnPressButton( GameObject go )
		{
			// Cases match the clicked GameObject's name, so the scene objects must keep these
			// names. "any" picks public rooms and "friend" picks private rooms; both then open
			// room selection.
			switch( go.name )
			{
			case "any":
				roomType = ROOMTYPE.PUBLIC;
				SetContent( CONTENT.ROOMSELECT, null );
				break;
			case "friend":
				roomType = ROOMTYPE.PRIVATE;
				SetContent( CONTENT.ROOMSELECT, null );
				break;
			case "history":
				MultiBattlePopup.ShowHistory( null );
				break;
			case "ability":
				MultiBattlePopup.ShowAbility( null );
				break;
			case "help":
				Tips.BootParam param = new Tips.BootParam( Tips.CONTENT.MULTIBATTLE, null, false );
				SceneManager.instance.AddScene( SceneId.Tips, param );
				break;
			}
		}

		public override void OnInActive ()
		{

		}
	}
}
