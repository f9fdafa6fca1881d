// Stand-in of the Google Play Games plug-in: real-time multiplayer types, the room calls and the listener they call back.
using System.Collections.Generic;

namespace GooglePlayGames.BasicApi.Multiplayer {
	/// <summary>
	/// Here a participant is bare public fields that any code can set; the plug-in's Participant
	/// exposes read-only properties filled in by the service.
	/// </summary>
	public class Participant {
		public string ParticipantId;
		public string DisplayName;
	}

	public class Invitation {
		public string InvitationId;
		public Participant Inviter;
	}

	public interface RealTimeMultiplayerListener {
		void OnRoomSetupProgress(float percent);
		void OnRoomConnected(bool success);
		void OnLeftRoom();
		void OnPeersDisconnected(string[] participantIds);
		void OnRealTimeMessageReceived(bool isReliable, string senderId, byte[] data);
	}

	public interface IRtmpClient {
		void CreateQuickGame(int minOpponents, int maxOpponents, int variant, RealTimeMultiplayerListener listener);
		void CreateWithInvitationScreen(int minOpponents, int maxOpponents, int variant, RealTimeMultiplayerListener listener);
		void AcceptInvitation(string invitationId, RealTimeMultiplayerListener listener);
		void DeclineInvitation(string invitationId);
		void SendMessageToAll(bool reliable, byte[] data);
		List<Participant> GetConnectedParticipants();
		Participant GetSelf();
		void LeaveRoom();
	}
}
