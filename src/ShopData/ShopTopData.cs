/*
 * Parses the shop top response into unlock and premium flags, banner urls, texts, and a mark
 * status and announcement url per shop. Every key is optional: string fields stay empty and
 * numbers stay 0 when absent. GetStatusOf and GetAnnounceUrlOf map a SHOPTYPE to its field,
 * falling back to 0 or an empty string for types that have none.
 */
using System.Collections.Generic;

namespace ShopData
{
    public class ShopTopData
    {
        #region data.
        public bool isUnlockGemShop;// ジェムショップが解放されているか
        public string packBannerUrl = string.Empty;

        public bool isRemainPremium;
        public int remainPrice;
        public string eventRemainTxt = string.Empty;
        public string eventBannerUrl = string.Empty;

        /// <summary>
        /// Raw per-shop mark statuses; the shown code only stores and returns them, e.g.
        /// coin_status 2 makes GetStatusOf(COIN) return 2.
        /// </summary>
        public int statusOfItemMark;
        public int statusOfCoinMark;
        public int statusOfGemMark;
        public int statusOfOreMark;
        public int statusOfMedalMark;
        public int statusOfPieceMark;
        public int statusOfPackMark;
        /// <summary>
        /// Announcement urls exist only for the gem, ore, medal and piece shops; GetAnnounceUrlOf
        /// returns empty for every other type.
        /// </summary>
        public string announceUrlOfGemMark = string.Empty;
        public string announceUrlOfOreMark = string.Empty;
        public string announceUrlOfMedalMark = string.Empty;
        public string announceUrlOfPieceMark = string.Empty;
        public string chargeCpText = string.Empty;
        #endregion

        public ShopTopData(IDictionary<string, object> data)
        {
            object ret;
            #region initialize.
            if (data.TryGetValue("unlock_gemshop", out ret))
            {
                // Only the value 1 unlocks the gem shop; any other number leaves it false.
                this.isUnlockGemShop = 1 == int.Parse(ret.ToString());
            }

            if (data.TryGetValue("already_premium", out ret))
            {
                // The flag is inverted: already_premium 0 sets isRemainPremium true, and any other
                // value sets it false.
                this.isRemainPremium = 0 == int.Parse(ret.ToString());
            }
            if (data.TryGetValue("remain_price", out ret))
            {
                this.remainPrice = int.Parse(ret.ToString());
            }
            if (data.TryGetValue("pack_banner_url", out ret))
            {
                this.packBannerUrl = ret.ToString();
            }
            if (data.TryGetValue("event_remain", out ret))
            {
                this.eventRemainTxt = ret.ToString();
            }
            if (data.TryGetValue("event_banner_url", out ret))
            {
                this.eventBannerUrl = ret.ToString();
            }

            if (data.TryGetValue("item_status", out ret))
            {
                // Statuses go through int.Parse, so a non-numeric value throws instead of falling
                // back to 0.
                this.statusOfItemMark = int.Parse(ret.ToString());
            }
            if (data.TryGetValue("coin_status", out ret))
            {
                this.statusOfCoinMark = int.Parse(ret.ToString());
            }
            if (data.TryGetValue("gem_status", out ret))
            {
                this.statusOfGemMark = int.Parse(ret.ToString());
            }
            if (data.TryGetValue("ore_status", out ret))
            {
                this.statusOfOreMark = int.Parse(ret.ToString());
            }
            if (data.TryGetValue("medal_status", out ret))
            {
                this.statusOfMedalMark = int.Parse(ret.ToString());
            }
            if (data.TryGetValue("piece_status", out ret))
            {
                this.statusOfPieceMark = int.Parse(ret.ToString());
            }
            if (data.TryGetValue("pack_status", out ret))
            {
                this.statusOfPackMark = int.Parse(ret.ToString());
            }

            if (data.TryGetValue("gem_announce_url", out ret))
            {
                this.announceUrlOfGemMark = ret.ToString();
            }
            if (data.TryGetValue("ore_announce_url", out ret))
            {
                this.announceUrlOfOreMark = ret.ToString();
            }
            if (data.TryGetValue("medal_announce_url", out ret))
            {
                this.announceUrlOfMedalMark = ret.ToString();
            }
            if (data.TryGetValue("piece_announce_url", out ret))
            {
                this.announceUrlOfPieceMark = ret.ToString();
            }

            if (data.TryGetValue("charge_cp_text", out ret))
            {
                this.chargeCpText = ret.ToString();
            }
            #endregion
        }

        /// <summary>
        /// ITEM, COIN, GEM, MAGIC_ORE, MEDAL, PIECE and PACK each have a status field; any other
        /// type, such as EVENT, yields 0.
        /// </summary>
        internal int GetStatusOf(SHOPTYPE shopType)
        {
            int status;
            switch (shopType)
            {
                case SHOPTYPE.ITEM:
                    status = this.statusOfItemMark;
                    break;
                case SHOPTYPE.COIN:
                    status = this.statusOfCoinMark;
                    break;
                case SHOPTYPE.GEM:
                    status = this.statusOfGemMark;
                    break;
                case SHOPTYPE.MAGIC_ORE:
                    status = this.statusOfOreMark;
                    break;
                case SHOPTYPE.MEDAL:
                    status = this.statusOfMedalMark;
                    break;
                case SHOPTYPE.PIECE:
                    status = this.statusOfPieceMark;
                    break;
                case SHOPTYPE.PACK:
                    status = this.statusOfPackMark;
                    break;
                default:
                    status = 0;
                    break;
            }

            return status;
        }

        /// <summary>
        /// Only four types map to a url, so e.g. SHOPTYPE.PACK returns string.Empty even though it
        /// has a status.
        /// </summary>
        internal string GetAnnounceUrlOf(SHOPTYPE shopType)
        {
            string url;
            switch (shopType)
            {
                case SHOPTYPE.GEM:
                    url = this.announceUrlOfGemMark;
                    break;
                case SHOPTYPE.MAGIC_ORE:
                    url = this.announceUrlOfOreMark;
                    break;
                case SHOPTYPE.MEDAL:
                    url = this.announceUrlOfMedalMark;
                    break;
                case SHOPTYPE.PIECE:
                    url = this.announceUrlOfPieceMark;
                    break;
                default:
                    url = string.Empty;
                    break;
            }

            return url;
        }
    }
}
