using System.Collections.Generic;

/// <summary>
/// Popup with the player's colosseum record, filled from the colosseum/record/ reply: the shinou
/// record without its event rows (points, rank and win counts by result).
/// </summary>
public class ColosseumPopupRecord : ColosseumShinouRecord
{
	public ColosseumPopupRecord()
	{
		recInfo = new List<RecordInfo>()
		{
			new RecordInfo("win_rate",		new LocalizeText("CLSM_RECORD_WINRATE"),			new LocalizeText("CMN_PERCENT_UNIT")),
			new RecordInfo("swins_max",		new LocalizeText("CLSM_RECORD_MAX_STRAIGH"),		new LocalizeText("BTL_STRAIGH_UNIT")),
			new RecordInfo("dmg_max",			new LocalizeText("CLSM_RECORD_MAX_DAMAGE"),			new LocalizeText("CMN_EMPTY")),
			new RecordInfo("battle_num",		new LocalizeText("CLSM_RECORD_BATTLE_COUNT"),		new LocalizeText("CMN_TIMES_UNIT")),
			new RecordInfo("ultimate_wins",	new LocalizeText("CLSM_RECORD_ULTIMATE_WIN_COUNT"),	new LocalizeText("CMN_TIMES_UNIT")),
			new RecordInfo("perfect_wins",	new LocalizeText("CLSM_RECORD_PERFECT_WIN_COUNT"),	new LocalizeText("CMN_TIMES_UNIT")),
		};
	}
}
