/*
 * Carries the shop type and an optional event id, default 0, to the history scene.
 */
namespace ShopData
{
    public class HistoryBootParam
    {
        public SHOPTYPE type;
        public int evid;

        public HistoryBootParam(SHOPTYPE type, int evid = 0)
        {
            this.type = type;
            this.evid = evid;
        }
    }
}
