// Stand-in for the Google Play Games plugin (outside code, sign-in and achievements): calls are logged, nobody signs in, answers are false.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
	public struct PlayGamesClientConfiguration
	{
		public class Builder
		{
			public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(); }
		}
	}
}

namespace GooglePlayGames
{
	using GooglePlayGames.BasicApi;

	public class PlayGamesPlatform : ISocialPlatform
	{
		static PlayGamesPlatform instance;
		readonly User user = new User();

		public static bool DebugLogEnabled { get; set; }
		public static PlayGamesPlatform Instance { get { return instance ?? (instance = new PlayGamesPlatform()); } }
		public static void InitializeInstance(PlayGamesClientConfiguration configuration) { instance = new PlayGamesPlatform(); Log("InitializeInstance"); }
		/// <summary>Makes this platform Social.Active.</summary>
		public static PlayGamesPlatform Activate() { Social.Active = Instance; Log("Activate"); return Instance; }

		public ILocalUser localUser { get { return user; } }
		/// <summary>
		/// No sign-in UI opens and the callback gets false at once, unlike the real plugin, which
		/// signs the player in to Google Play Games.
		/// </summary>
		public void Authenticate(ILocalUser unused, Action<bool> callback) { Log("Authenticate: not signed in"); callback?.Invoke(false); }
		/// <summary>
		/// Progress is only logged and the callback gets false, as it does for
		/// IncrementAchievement.
		/// </summary>
		public void ReportProgress(string achievementID, double progress, Action<bool> callback) { Log("ReportProgress " + achievementID + " " + progress); callback?.Invoke(false); }
		public void IncrementAchievement(string achievementID, int steps, Action<bool> callback) { Log("IncrementAchievement " + achievementID + " " + steps); callback?.Invoke(false); }
		public void ShowAchievementsUI() { Log("ShowAchievementsUI"); }

		static void Log(string what) { Debug.Log("PlayGamesPlatform " + what); }

		/// <summary>The local player, never signed in; Authenticate asks the platform.</summary>
		sealed class User : ILocalUser
		{
			public bool authenticated { get { return false; } }
			public void Authenticate(Action<bool> callback) { Instance.Authenticate(this, callback); }
		}
	}
}
