using System.Collections.Generic;

namespace ShopData
{
	///////////////////////////////////////////
	//魔法石チャージ情報
	///////////////////////////////////////////
	public class ChargeData
	{
		//魔法石データ
		public List<StoneLineupItem> lineup = new List<StoneLineupItem>() ;

        //コンストラクタ
        public ChargeData()
        {
        }
    }
}
