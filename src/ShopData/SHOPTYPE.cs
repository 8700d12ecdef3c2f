namespace ShopData
{
	///////////////////////////////////////////
	//ショップの種類 (sent to the server as shop_type)
	///////////////////////////////////////////
	public enum SHOPTYPE
	{
		COIN = 1,		// stone charge (real-money purchase)
		ITEM = 2,		// item shop, paid in coin
		GEM,
		MAGIC_ORE,
		MEDAL,
		PIECE,
		PACK,
		EVENT,
		DARKNESS,
	}
}
