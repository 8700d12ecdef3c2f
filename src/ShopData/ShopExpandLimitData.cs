/*
 * Holds the price and current limits for expanding card, accessory, book, friend and party
 * capacity, plus whether each expansion is allowed. UpdateData can be called again with a new
 * response: only keys present overwrite fields, so absent ones keep earlier values, and book_limit
 * starts at 100.
 */
using System.Collections.Generic;

namespace ShopData
{
	public class ShopExpandLimitData
	{
		public int price;

		public int card_limit;

		public int accs_limit;

		public int book_limit = 100;

		public int friend_limit;

		public int party_limit;

		public bool isEnableExpandCard;

		public bool isEnableExpandAccs;

		public bool isEnableExpandBook;

		public bool isEnableExpandFriend;

		public bool isEnableExpandParty;

		public ShopExpandLimitData(IDictionary<string, object> data)
		{
			// The constructor parses through UpdateData so both paths follow one set of rules.
			UpdateData(data);
		}

		public void UpdateData(IDictionary<string, object> data)
		{
			object ret;
			if ( data.TryGetValue("price", out ret) )
			{
				this.price = int.Parse( ret.ToString() );
			}

			if ( data.TryGetValue("card_limit", out ret) )
			{
				this.card_limit = int.Parse( ret.ToString() );
			}

			if ( data.TryGetValue("accs_limit", out ret) )
			{
				this.accs_limit = int.Parse( ret.ToString() );
			}
			if ( data.TryGetValue("book_limit", out ret) )
			{
				this.book_limit = int.Parse( ret.ToString() );
			}

			if ( data.TryGetValue("friend_limit", out ret) )
			{
				this.friend_limit = int.Parse( ret.ToString() );
			}

			if ( data.TryGetValue("party_limit", out ret) )
			{
				this.party_limit = int.Parse( ret.ToString() );
			}

			if ( data.TryGetValue("is_enable_expand_card", out ret) )
			{
				// Each flag is true only for the value 1; 0, 2 or any other number gives false,
				// and a non-numeric string throws.
				this.isEnableExpandCard = int.Parse( ret.ToString() ) == 1;
			}

			if ( data.TryGetValue("is_enable_expand_accs", out ret) )
			{
				this.isEnableExpandAccs = int.Parse( ret.ToString() ) == 1;
			}

			if ( data.TryGetValue("is_enable_expand_book", out ret) )
			{
				this.isEnableExpandBook = int.Parse( ret.ToString() ) == 1;
			}

			if ( data.TryGetValue("is_enable_expand_friend", out ret) )
			{
				this.isEnableExpandFriend = int.Parse( ret.ToString() ) == 1;
			}

			if ( data.TryGetValue("is_enable_expand_party", out ret) )
			{
				this.isEnableExpandParty = int.Parse( ret.ToString() ) == 1;
			}
		}
	}
}
