/*
 * Reports Google Play Games achievements and keeps a per-achievement count in PlayerPrefs, keyed
 * by EnumExtention.ToText of the type. CountPlus maps a type to an achievement ID and a target
 * count and stops when the active social platform is not Play Games. It sends a report only while
 * the stored count is below the target. One-shot types are reported at full progress, counted
 * types are incremented by one, and the stored count rises only in a success callback. CARD_LV_MAX
 * also needs the static flag set beforehand, and the flag is cleared at the end of any call for
 * that type that passes the login check.
 */
using UnityEngine;
using GooglePlayGames;
using UnityEngine.SocialPlatforms;

/// <summary>
/// GooglePlayServiceの実績処理
/// </summary>
public class GPGSAchievement : MonoBehaviour {

	//達成可能判定フラグ(カードLVMAX)
    public static bool getAcheieve_of_CardLvMax = false;
	
	//実績達成タイプ
	public enum AchieveType{
		[CharaAnim("CARD_LV_MAX")]CARD_LV_MAX = 1,		//カードがLVMAX
        [CharaAnim("COLOSSEUM_JOIN")]COLOSSEUM_JOIN = 2,		        //コロシアムに出場
        [CharaAnim("COLOSSEUM_WIN_TOTAL_10")]COLOSSEUM_WIN_TOTAL_10 = 3,	        //コロシアムで10回勝利
        [CharaAnim("COLOSSEUM_WIN_STREAM_10")]COLOSSEUM_WIN_STREAM_10 = 4,       //コロシアムで10連勝する
        [CharaAnim("COMPOSITE_CARD_3_TIMES")]COMPOSITE_CARD_3_TIMES = 5     //カードを3回合成
	}
	
	/// <summary>
	/// 実績達成
	/// </summary>
	/// <param name="achieveType">Achieve type.</param>
	public static void CountPlus(AchieveType achieveType){
        //カードLVMAX確定でない場合は以降の処理を行わない
        if (achieveType == AchieveType.CARD_LV_MAX && !getAcheieve_of_CardLvMax) { return; }

        //ログイン状態が切れている場合は以降の処理を行わない
        if (!(Social.Active is PlayGamesPlatform)) 
        {
            CommonDebugWindow.instance.AddMessage(string.Format("No Login GPGS."));
            return;
        }

		CommonDebugWindow.instance.AddMessage (string.Format ("Come achieve execute"));

        string achieveID = string.Empty;            //実績ID
        int nextCount = 0;                                    //実績達成に必要な実行回数

		switch (achieveType) {
		case AchieveType.CARD_LV_MAX:					//カードがLVMAX
			achieveID = "CgkIjuD2p6AeEAIQAg";
            nextCount = 1;
			break;

        case AchieveType.COLOSSEUM_JOIN:		        //コロシアムに出場
            achieveID = "CgkIjuD2p6AeEAIQAw";
            nextCount = 1;
            break;
		
        case AchieveType.COLOSSEUM_WIN_TOTAL_10:	        //コロシアムで10回勝利
            achieveID = "CgkIjuD2p6AeEAIQBA";
            // Counted achievement: after ten successful increments the stored count is 10, which
            // equals nextCount, so later wins send nothing.
            nextCount = 10;
			break;

        case AchieveType.COLOSSEUM_WIN_STREAM_10:       //コロシアムで10連勝する
            achieveID = "CgkIjuD2p6AeEAIQBQ";
            // Target 1 with a one-shot report: the ten-win streak is not tallied here, so one call
            // unlocks it.
            nextCount = 1;
            break;

        case AchieveType.COMPOSITE_CARD_3_TIMES:     //カードを3回合成
			achieveID = "CgkIjuD2p6AeEAIQAQ";
            nextCount = 3;
			break;

		default:
			// Reached only by a value outside the five defined members.
			CommonDebugWindow.instance.AddMessage (string.Format ("GPGSAcheive Invalid Access"));
			return;
		}
		
		// The stored count defaults to 0 for an achievement never reported successfully.
		int count = PlayerPrefs.GetInt(EnumExtention.ToText(achieveType), 0);
        CommonDebugWindow.instance.AddMessage(string.Format("GPGSAcheive:{0} {1}/{2}", EnumExtention.ToText(achieveType), count, nextCount));

        if (count < nextCount) { 
            switch (achieveType)
		    {
		    case AchieveType.CARD_LV_MAX:					//カードがLVMAX
            case AchieveType.COLOSSEUM_JOIN:                //コロシアムに出場
            case AchieveType.COLOSSEUM_WIN_STREAM_10:       //コロシアムで10連勝する

                // A progress of 100 unlocks the achievement in a single report.
                Social.ReportProgress(achieveID, 100, success =>
			    {
					if(success)
					{
						CommonDebugWindow.instance.AddMessage(string.Format("Success:{0}",EnumExtention.ToText(achieveType)));
						PlayerPrefs.SetInt(EnumExtention.ToText(achieveType), count+1);
					}
					else
					{
						// A failed report leaves the stored count as it was, so the next call
						// tries again.
						CommonDebugWindow.instance.AddMessage(string.Format("Failure:{0}",EnumExtention.ToText(achieveType)));
					}
			    });
                
                break;

            // Incremental achievements advance one step per call, and the local count mirrors the
            // successful steps.
            case AchieveType.COLOSSEUM_WIN_TOTAL_10:	        //コロシアムで10回勝利
            case AchieveType.COMPOSITE_CARD_3_TIMES:     //カードを3回合成

                ((PlayGamesPlatform)Social.Active).IncrementAchievement(achieveID, 1, success =>
				{
					if(success)
					{
						CommonDebugWindow.instance.AddMessage(string.Format("Success:{0}",EnumExtention.ToText(achieveType)));
						PlayerPrefs.SetInt(EnumExtention.ToText(achieveType), count+1);
					}
					else
					{
						CommonDebugWindow.instance.AddMessage(string.Format("Failure:{0}",EnumExtention.ToText(achieveType)));
					}
				});

                break;
		    }
        }

        //カードLVMAXの場合は、実行後にフラグをOFFにする
        if (achieveType == AchieveType.CARD_LV_MAX) { getAcheieve_of_CardLvMax = false; }
	}
}
