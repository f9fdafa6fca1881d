// Stand-in of the Google Play Games plug-in: the Android client. Sign-in answers yes (only a test's own call makes it
// refuse); scores and achievements are recorded and printed, and the leaderboard and achievement screens print them.
// Its rooms for two-player matches are AndroidRtmpClient's.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;
using UnityEngine;

namespace GooglePlayGames.Android {
	public class AndroidClient : IPlayGamesClient {
		public static bool refuseSignIn;

		bool authenticated;
		Dictionary<string, long> scores = new Dictionary<string, long>();
		Dictionary<string, double> achievements = new Dictionary<string, double>();
		AndroidRtmpClient rtmp = new AndroidRtmpClient();

		public void Authenticate(Action<bool> callback, bool silent) {
			authenticated = !refuseSignIn;
			Debug.Log("Google Play sign-in: " + (authenticated ? "signed in" : "refused"));
			// Answers within this call; the real client answers after its sign-in flow completes.
			if (callback != null) callback(authenticated);
		}
		public void SignOut() {
			authenticated = false;
			Debug.Log("Google Play signed out");
		}

		public void SubmitScore(string leaderboardId, long score, Action<bool> callback) {
			long best;
			if (!scores.TryGetValue(leaderboardId, out best) || score > best) scores[leaderboardId] = score;
			Debug.Log("Google Play score " + leaderboardId + " " + score);
			if (callback != null) callback(authenticated);
		}
		public void UnlockAchievement(string achievementId, double progress, Action<bool> callback) {
			achievements[achievementId] = progress;
			Debug.Log("Google Play achievement " + achievementId + " " + progress);
			if (callback != null) callback(authenticated);
		}
		public void ShowAchievementsUI() {
			Debug.Log("Google Play achievements:");
			foreach (var kv in achievements) Debug.Log("  " + kv.Key + " " + kv.Value);
		}
		public void ShowLeaderboardUI() {
			Debug.Log("Google Play leaderboards:");
			foreach (var kv in scores) Debug.Log("  " + kv.Key + " " + kv.Value);
		}

		public void RegisterInvitationDelegate(InvitationReceivedDelegate deleg) { rtmp.RegisterInvitationDelegate(deleg); }
		public IRtmpClient GetRtmpClient() { return rtmp; }
	}
}
