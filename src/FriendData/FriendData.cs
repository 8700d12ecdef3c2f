/*
 * Parses friend-related server responses into objects. BaseFriendList reads the shared counts from
 * the response dictionary, then calls the virtual UserList, which each subclass overrides to build
 * its users from a different array key. FriendUser parses one entry and queues that user's icon on
 * the shared CharacterIconAsset. Missing keys leave fields at their defaults, while values that
 * are present are parsed from their string form and throw if they are not numeric.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace FriendData
{
	public class FriendUser : CharacterIconBase.Data
	{
		public long uid;
		public string name;
		public int level;
		public FriendType friendType;
		public int lastPlay;

		public int title1;
		public int title2;
		public TitleData titleData;

		public bool isEnableToCall;

		/// <summary>
		/// Each constructed user calls AddLoadMasterId on the shared asset, so one later
		/// loader.Load covers every parsed user.
		/// </summary>
		public FriendUser(CharacterIconAsset charIconAsset, IDictionary<string,object> data):base(data)
		{
			object val;
			if( data.TryGetValue("uid",out val) ){
				uid = long.Parse( val.ToString() );
			}

			if( data.TryGetValue("name",out val) ){
				name = val.ToString();
			}

			if( data.TryGetValue("level",out val) ){
				level = int.Parse( val.ToString() );
			}

			if( data.TryGetValue("friendtype",out val) ){
				friendType = (FriendType)int.Parse( val.ToString() );
			}

			if( data.TryGetValue("lastplay",out val) ){
				lastPlay = int.Parse( val.ToString() );
			}

			if( data.TryGetValue("title1",out val) ){
				title1 = int.Parse( val.ToString() );
			}
			if( data.TryGetValue("title2",out val) ){
				title2 = int.Parse( val.ToString() );
			}
			// The title is looked up even when neither title key is present, in which case both
			// ids are 0.
			titleData = TitleData.GetTitle (title1, title2);

			if( data.TryGetValue("callable",out val) ){
				// Only the value 1 counts as callable; any other number gives false.
				isEnableToCall = int.Parse( val.ToString() ) == 1;
			}

			charIconAsset.AddLoadMasterId (mid);
		}
	}

	public class BaseFriendList
	{
		public List<FriendUser> users;
		/// <summary>
		/// appNum holds the pending request count read from friendappnum.
		/// </summary>
		public int appNum;
		public int max;
		public int maxPlusNeed;
		public int maxPlusNum;

		public bool isMax;

		public BaseFriendList(CharacterIconAsset charIconAsset, IDictionary<string,object> data)
		{
			object val;

			if( data.TryGetValue("friendappnum",out val) ){
				appNum = int.Parse( val.ToString() );
			}

			if( data.TryGetValue("friendmax",out val) ){
				max = int.Parse( val.ToString() );
			}

			if( data.TryGetValue("maxplusneed",out val) ){
				maxPlusNeed = int.Parse( val.ToString() );
			}

			if( data.TryGetValue("maxplusnum",out val) ){
				maxPlusNum = int.Parse( val.ToString() );
			}

			if( data.TryGetValue("ismax",out val) ){
				isMax = int.Parse( val.ToString() ) == 1;
			}

			// UserList is a virtual call made from the base constructor, so subclass overrides run
			// before their own constructor bodies and depend only on their parameters.
			UserList(charIconAsset, data);
		}

		/// <summary>
		/// When the subclass's key is absent, users stays null.
		/// </summary>
		protected virtual void UserList(CharacterIconAsset charIconAsset,IDictionary<string,object> data)
		{
		}
	}

	public class FriendList : BaseFriendList
	{
		public FriendList(CharacterIconAsset charIconAsset, IDictionary<string,object> data):base(charIconAsset, data){}

		protected override void UserList (CharacterIconAsset charIconAsset,IDictionary<string, object> data)
		{
			object val;
			if( data.TryGetValue("friends",out val) ){
				// The key's value is expected to be an object array whose elements are
				// dictionaries, one per user.
				users = (val as object[]).Select (o => new FriendUser(charIconAsset, o as IDictionary<string,object>)).ToList ();
			}
		}
	}

	public class FriendAppRequestList : BaseFriendList
	{
		public FriendAppRequestList(CharacterIconAsset charIconAsset, IDictionary<string,object> data):base(charIconAsset, data){}
		protected override void UserList (CharacterIconAsset charIconAsset,IDictionary<string, object> data)
		{
			object val;
			if( data.TryGetValue("friendappreqs",out val) ){
				users = (val as object[]).Select (o => new FriendUser(charIconAsset, o as IDictionary<string,object>)).ToList ();
			}
		}
	}

	public class FriendAppRecieveList : BaseFriendList
	{
		public FriendAppRecieveList(CharacterIconAsset charIconAsset, IDictionary<string,object> data):base(charIconAsset, data){}
		protected override void UserList (CharacterIconAsset charIconAsset,IDictionary<string, object> data)
		{
			object val;
			if( data.TryGetValue("friendapps",out val) ){
				users = (val as object[]).Select (o => new FriendUser(charIconAsset, o as IDictionary<string,object>)).ToList ();
			}
		}
	}

	public class FriendSearchList : BaseFriendList
	{
		public FriendSearchList(CharacterIconAsset charIconAsset, IDictionary<string,object> data):base(charIconAsset, data){}
		protected override void UserList (CharacterIconAsset charIconAsset,IDictionary<string, object> data)
		{
			object val;
			if( data.TryGetValue("searchresults",out val) ){
				users = (val as object[]).Select (o => new FriendUser(charIconAsset, o as IDictionary<string,object>)).ToList ();
			}
		}
	}
}
