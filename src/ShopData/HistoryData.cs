using System.Collections.Generic;

namespace ShopData
{
	///////////////////////////////////////////
	//履歴情報
	///////////////////////////////////////////
	public class HistoryData
	{
		//有料魔法石所持数
		public int numPaid;

		//無料魔法石所持数
		public int numFree;

		//約定済み情報
		public List<HistoryItem> histories = new List<HistoryItem>();

        //コンストラクタ
        public HistoryData()
        {
        }
    }
}
