// Stand-in of the Google Play Games plug-in: the Android client's real-time rooms. The service's part is played by a link
// between two copies of the game on this machine: plain sockets on 127.0.0.1, on the port `port` (the example's --port).
// A copy waiting for an opponent listens and says to each copy that connects "quick ID NAME" or "invite ID NAME"; that copy
// answers "join ID NAME", "accept ID NAME" or "decline ID", or hangs up. In the room both say "msg BASE64"; hanging up
// leaves it. The waiting copy is the participant p_1, the other p_2; a player is named after the game's data folder.
// While it has no room, a copy with an invitation delegate looks for an invitation every 0.3 s.
// The listener and the delegate are called on the game's main thread, at the start of a frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;
using UnityEngine;

namespace GooglePlayGames.Android {
	public class AndroidRtmpClient : IRtmpClient {
		public static int port = 26760;

		Room room;
		InvitationReceivedDelegate invitationDelegate;
		bool polling;
		string lastInvitationId;

		class Room {
			public RealTimeMultiplayerListener listener;
			public string id = Guid.NewGuid().ToString("N");
			public TcpListener server;
			public Link link;
			public Participant self, opponent;
			public bool closed;
		}

		class Link {
			TcpClient client;
			StreamReader reader;
			StreamWriter writer;

			public Link(TcpClient client) {
				this.client = client;
				client.ReceiveTimeout = 2000;
				reader = new StreamReader(client.GetStream());
				writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\n" };
			}
			// the verb, the id and the rest of the next line; nulls when the other side hung up or is silent for 2 s
			public string[] Hear() {
				string line = null;
				try {
					line = reader.ReadLine();
				} catch (IOException) {
				} catch (ObjectDisposedException) {
				}
				string[] w = (line ?? "").Split(new[] { ' ' }, 3);
				Array.Resize(ref w, 3);
				return w;
			}
			public void Say(string line) {
				try {
					writer.WriteLine(line);
				} catch (IOException) {
				} catch (ObjectDisposedException) {
				}
			}
			public void Stay() { client.ReceiveTimeout = 0; }
			public void Close() { client.Close(); }
		}

		static string Name() { return new DirectoryInfo(Host.dataPath).Name; }

		// a thread of the link's own: its calls block
		static void Go(ThreadStart action) { new Thread(action) { IsBackground = true }.Start(); }

		static Link Dial() {
			var client = new TcpClient();
			try {
				client.Connect(IPAddress.Loopback, port);
			} catch (SocketException) {
				client.Close();
				return null;
			}
			return new Link(client);
		}

		public void CreateQuickGame(int minOpponents, int maxOpponents, int variant, RealTimeMultiplayerListener listener) {
			Room r = Open(listener);
			Run(r, () => {
				Link link = Dial();
				if (link == null) return Wait(r, "quick");
				string[] w = link.Hear();
				if (w[0] != "quick") {
					link.Close();
					return false;
				}
				link.Say("join " + w[1] + " " + Name());
				Connected(r, link, "p_2", "p_1", w[2]);
				return true;
			});
		}

		public void CreateWithInvitationScreen(int minOpponents, int maxOpponents, int variant, RealTimeMultiplayerListener listener) {
			Room r = Open(listener);
			Run(r, () => Wait(r, "invite"));
		}

		public void AcceptInvitation(string invitationId, RealTimeMultiplayerListener listener) {
			Room r = Open(listener);
			Run(r, () => {
				Link link = Dial();
				string[] w = link != null ? link.Hear() : new string[3];
				if (w[0] == "invite" && w[1] == invitationId) {
					link.Say("accept " + invitationId + " " + Name());
					Connected(r, link, "p_2", "p_1", w[2]);
				} else {
					if (link != null) link.Close();
					Fail(r);
				}
				return true;
			});
		}

		public void DeclineInvitation(string invitationId) {
			Go(() => {
				Link link = Dial();
				if (link == null) return;
				if (link.Hear()[1] == invitationId) link.Say("decline " + invitationId);
				link.Close();
			});
		}

		public void RegisterInvitationDelegate(InvitationReceivedDelegate deleg) {
			invitationDelegate = deleg;
			if (deleg == null || polling) return;
			polling = true;
			Go(() => {
				while (invitationDelegate != null) {
					Link link = room == null ? Dial() : null;
					if (link != null) {
						string[] w = link.Hear();
						link.Close();
						if (w[0] == "invite" && w[1] != lastInvitationId) {
							lastInvitationId = w[1];
							var inv = new Invitation { InvitationId = w[1], Inviter = new Participant { ParticipantId = "p_1", DisplayName = w[2] } };
							Host.Post(() => {
								if (invitationDelegate != null && room == null) invitationDelegate(inv, false);
							});
						}
					}
					Thread.Sleep(300);
				}
				polling = false;
			});
		}

		public void SendMessageToAll(bool reliable, byte[] data) {
			Room r = room;
			if (r != null && r.link != null) r.link.Say("msg " + Convert.ToBase64String(data));
		}

		public Participant GetSelf() { return room != null ? room.self : null; }

		public List<Participant> GetConnectedParticipants() {
			Room r = room;
			var list = new List<Participant>();
			if (r == null || r.link == null) return list;
			list.Add(r.self);
			list.Add(r.opponent);
			list.Sort((a, b) => string.CompareOrdinal(a.ParticipantId, b.ParticipantId));
			return list;
		}

		public void LeaveRoom() {
			Room r = room;
			if (r == null) return;
			room = null;
			Close(r);
			Host.Post(r.listener.OnLeftRoom);
		}

		Room Open(RealTimeMultiplayerListener listener) {
			LeaveRoom();
			var r = room = new Room { listener = listener };
			Post(r, () => listener.OnRoomSetupProgress(20f));
			return r;
		}

		// runs a step of setting up the room on its own thread until the step is done or the room left
		static void Run(Room r, Func<bool> step) {
			Go(() => {
				while (!r.closed) {
					try {
						if (step()) return;
					} catch (SocketException) {
					} catch (InvalidOperationException) {
					}
					Thread.Sleep(300);
				}
			});
		}

		// listens until a copy joins or accepts; a declined invitation fails the room
		bool Wait(Room r, string kind) {
			lock (r) {
				if (r.closed) return true;
				r.server = new TcpListener(IPAddress.Loopback, port);
				r.server.Start();
			}
			while (true) {
				var link = new Link(r.server.AcceptTcpClient());
				link.Say(kind + " " + r.id + " " + Name());
				string[] w = link.Hear();
				if (w[1] == r.id && (w[0] == "join" && kind == "quick" || w[0] == "accept" && kind == "invite")) {
					Connected(r, link, "p_1", "p_2", w[2]);
					return true;
				}
				link.Close();
				if (w[1] == r.id && w[0] == "decline") {
					Fail(r);
					return true;
				}
			}
		}

		// in the room: the other copy's messages until it hangs up
		void Connected(Room r, Link link, string selfId, string opponentId, string opponentName) {
			r.self = new Participant { ParticipantId = selfId, DisplayName = Name() };
			r.opponent = new Participant { ParticipantId = opponentId, DisplayName = opponentName };
			lock (r) {
				if (r.closed) {
					link.Close();
					return;
				}
				r.link = link;
				if (r.server != null) r.server.Stop();
			}
			link.Stay();
			Post(r, () => r.listener.OnRoomConnected(true));
			for (string[] w = link.Hear(); w[0] == "msg"; w = link.Hear()) {
				byte[] data = Convert.FromBase64String(w[1]);
				Post(r, () => r.listener.OnRealTimeMessageReceived(true, opponentId, data));
			}
			Post(r, () => r.listener.OnPeersDisconnected(new[] { opponentId }));
		}

		void Fail(Room r) {
			Close(r);
			Host.Post(() => {
				if (room != r) return;
				room = null;
				r.listener.OnRoomConnected(false);
			});
		}

		static void Close(Room r) {
			lock (r) {
				r.closed = true;
				if (r.server != null) r.server.Stop();
				if (r.link != null) r.link.Close();
			}
		}

		static void Post(Room r, Action action) {
			Host.Post(() => {
				if (!r.closed) action();
			});
		}
	}
}
