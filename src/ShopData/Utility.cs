/*
 * isPurchaseType is true only for COIN, ITEM, PACK and DARKNESS, and false for every other shop
 * type.
 */
namespace ShopData
{
    ///////////////////////////////////////////
    //ショップ拡張クラス
    ///////////////////////////////////////////
    public static class Utility
    {
        public static bool isPurchaseType(SHOPTYPE shopType)
        {
            return System.Array.IndexOf(new SHOPTYPE[] { SHOPTYPE.COIN, SHOPTYPE.ITEM, SHOPTYPE.PACK, SHOPTYPE.DARKNESS }, shopType) != -1;
        }
    }
}
