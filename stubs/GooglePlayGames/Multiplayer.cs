// Stand-in of the Google Play Games plug-in: real-time multiplayer types.
namespace GooglePlayGames.BasicApi.Multiplayer {
	public class Participant {
		public string ParticipantId;
		public string DisplayName;
	}

	public class Invitation {
		public string InvitationId;
		public Participant Inviter;
	}
}
