// Stand-in of the Google Play Games plug-in: the platform that Social.Active becomes, going through the client
// that the game's PlayGamesClientFactory hands out.
using System;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames {
	public class PlayGamesPlatform : ISocialPlatform, ILocalUser {
		static PlayGamesPlatform instance;
		IPlayGamesClient client;

		PlayGamesPlatform(IPlayGamesClient client) { this.client = client; }

		public static PlayGamesPlatform Instance {
			get { return instance ?? (instance = new PlayGamesPlatform(PlayGamesClientFactory.GetPlatformPlayGamesClient())); }
		}

		public static PlayGamesPlatform Activate() {
			UnityEngine.Social.Active = Instance;
			return Instance;
		}

		/// <summary>
		/// In this stub the platform is its own local user, whereas the plug-in returns a separate
		/// local-user object.
		/// </summary>
		public ILocalUser localUser { get { return this; } }
		public void Authenticate(Action<bool> callback) { client.Authenticate(callback, false); }
		public void SignOut() { client.SignOut(); }

		public void ReportScore(long score, string board, Action<bool> callback) { client.SubmitScore(board, score, callback); }
		public void ReportProgress(string achievementID, double progress, Action<bool> callback) {
			client.UnlockAchievement(achievementID, progress, callback);
		}
		public void ShowAchievementsUI() { client.ShowAchievementsUI(); }
		public void ShowLeaderboardUI() { client.ShowLeaderboardUI(); }

		public IRtmpClient RealTime { get { return client.GetRtmpClient(); } }
		public void RegisterInvitationDelegate(InvitationReceivedDelegate deleg) { client.RegisterInvitationDelegate(deleg); }
	}
}
