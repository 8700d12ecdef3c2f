using UnityEngine;

/// <summary>
/// 背景ID
/// </summary>
public enum BackGrouundID
{
	None 		        = 0,		// なし
	Sample				= 1,		// サンプル

	Title 		        = 100,		// タイトル
	MyPage 		        = 200,		// マイページ
	/// <summary>
	/// Each screen gets its own block of hundreds; the training backgrounds share the 300 block.
	/// </summary>
	Training_grass 		= 300,		// 草原
	Training_dirt 		= 301,		// 地面
	Training_wood 		= 302,		// 森
	Training_pool 		= 303,		// プール
	Race               	= 400,		// レース
	RaceBattle 		    = 401,		// レースバトル
	Transmigration      = 500,		// 転生
	EndTutorial			= 600,		// チュートリアル終了画面
	Learning			= 700,		// ラーニング
}
