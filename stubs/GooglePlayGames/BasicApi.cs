// Stand-in of the Google Play Games plug-in: the client interface and the editor's dummy client.
using System;
using GooglePlayGames.BasicApi.Multiplayer;
using UnityEngine;

namespace GooglePlayGames.BasicApi {
	public delegate void InvitationReceivedDelegate(Invitation invitation, bool shouldAutoAccept);

	/// <summary>
	/// This interface has only these members, unlike the plug-in's client interface, which also
	/// declares others such as IsAuthenticated.
	/// </summary>
	public interface IPlayGamesClient {
		void Authenticate(Action<bool> callback, bool silent);
		void SignOut();
		void SubmitScore(string leaderboardId, long score, Action<bool> callback);
		void UnlockAchievement(string achievementId, double progress, Action<bool> callback);
		void ShowAchievementsUI();
		void ShowLeaderboardUI();
		void RegisterInvitationDelegate(InvitationReceivedDelegate deleg);
		IRtmpClient GetRtmpClient();
	}

	public class DummyClient : IPlayGamesClient {
		public void Authenticate(Action<bool> callback, bool silent) {
			Debug.Log("DummyClient: Authenticate");
			if (callback != null) callback(false);
		}
		public void SignOut() { }
		public void SubmitScore(string leaderboardId, long score, Action<bool> callback) { if (callback != null) callback(false); }
		public void UnlockAchievement(string achievementId, double progress, Action<bool> callback) { if (callback != null) callback(false); }
		public void ShowAchievementsUI() { }
		public void ShowLeaderboardUI() { }
		public void RegisterInvitationDelegate(InvitationReceivedDelegate deleg) { }
		public IRtmpClient GetRtmpClient() { return null; }
	}
}
