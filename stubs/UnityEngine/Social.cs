// Stand-in of the Unity engine (UnityEngine.dll): the Social API. Until a platform is activated, a local one prints what it is given.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms {
	public interface ILocalUser {
		void Authenticate(Action<bool> callback);
	}

	public interface ISocialPlatform {
		ILocalUser localUser { get; }
		void ReportScore(long score, string board, Action<bool> callback);
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
		void ShowAchievementsUI();
		void ShowLeaderboardUI();
	}

	public class Local : ISocialPlatform, ILocalUser {
		public ILocalUser localUser { get { return this; } }
		public void Authenticate(Action<bool> callback) {
			Debug.Log("Social: Authenticate");
			callback(true);
		}
		/// <summary>
		/// Every report calls back true, even before Authenticate; Unity's Local platform first
		/// requires an authenticated user.
		/// </summary>
		public void ReportScore(long score, string board, Action<bool> callback) {
			Debug.Log("Social: ReportScore " + board + " " + score);
			callback(true);
		}
		public void ReportProgress(string achievementID, double progress, Action<bool> callback) {
			Debug.Log("Social: ReportProgress " + achievementID + " " + progress);
			callback(true);
		}
		public void ShowAchievementsUI() { Debug.Log("Social: ShowAchievementsUI"); }
		public void ShowLeaderboardUI() { Debug.Log("Social: ShowLeaderboardUI"); }
	}
}

namespace UnityEngine {
	public static class Social {
		static ISocialPlatform active;
		public static ISocialPlatform Active { get { return active ?? (active = new Local()); } set { active = value; } }
		public static ILocalUser localUser { get { return Active.localUser; } }
		public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
		public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
		public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
	}
}
