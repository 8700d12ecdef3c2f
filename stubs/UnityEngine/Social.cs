// Stand-in for UnityEngine.Social and UnityEngine.SocialPlatforms (Unity engine). The default
// platform is a sign-in service that is not here: its user never signs in and reports fail. An SDK
// stand-in (e.g. GooglePlayGames) can set Social.Active to its own ISocialPlatform.
using System;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		void Authenticate(Action<bool> callback);
		bool authenticated { get; }
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
		void ShowAchievementsUI();
	}

	/// <summary>The platform Social starts with: signing in fails, reports fail.</summary>
	internal sealed class LocalPlatform : ISocialPlatform
	{
		sealed class User : ILocalUser
		{
			public bool authenticated { get { return false; } }
			public void Authenticate(Action<bool> callback) { if (callback != null) callback(false); }
		}
		readonly User user = new User();
		public ILocalUser localUser { get { return user; } }
		public void ReportProgress(string achievementID, double progress, Action<bool> callback) { if (callback != null) callback(false); }
		public void ShowAchievementsUI() { Debug.Log("Social.ShowAchievementsUI"); }
	}
}

namespace UnityEngine
{
	using UnityEngine.SocialPlatforms;

	public static class Social
	{
		static ISocialPlatform active;
		public static ISocialPlatform Active { get { return active ?? (active = new LocalPlatform()); } set { active = value; } }
		public static ILocalUser localUser { get { return Active.localUser; } }
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
		public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
	}
}
