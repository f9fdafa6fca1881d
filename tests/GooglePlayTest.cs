/*
 * Drives Google Play sign-in and two-player matches against a Peer, which plays the other copy of
 * the game over a loopback TCP socket. The game's client is set to the Peer's port. The Peer then
 * waits for a quick-match join or connects to accept an invitation. After that it queues each
 * message it hears from the game, decoded from base64, and sends its own messages as base64 lines.
 * Helpers step frames until a condition holds, play song 45's runner to its end, and read labels
 * and textures. Leave runs before each quick match and on Dispose, so no room or invitation
 * delegate carries over.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using GooglePlayGames;
using GooglePlayGames.Android;
using UnityEngine;
using Xunit;

public class GooglePlayTest : IDisposable {
	// the other copy of the game: its end of the stand-in's link, speaking gpRtpListener's messages
	class Peer {
		/// <summary>
		/// Messages from the game, decoded, in arrival order; the listener thread adds to this
		/// queue while the test thread reads it.
		/// </summary>
		public ConcurrentQueue<string> heard = new ConcurrentQueue<string>();
		/// <summary>
		/// inRoom is set once a connection is being listened to; left is set once that connection
		/// has closed or failed on read.
		/// </summary>
		public volatile bool inRoom, left;
		int port;
		StreamWriter writer;

		// on a free port, which the copy is set to
		public Peer() {
			// Port 0 lets the system pick a free port, and the listener is stopped at once so the
			// port can be bound again by WaitQuick or connected to by Accept.
			var l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			AndroidRtmpClient.port = port;
		}

		// a quick game waiting for the copy to join
		public void WaitQuick() {
			var server = new TcpListener(IPAddress.Loopback, port);
			server.Start();
			new Thread(() => {
				// A connection that does not answer with a join for room1 is closed, and the next
				// one is accepted.
				while (!inRoom) {
					TcpClient c = server.AcceptTcpClient();
					StreamReader r = Open(c);
					try {
						// The offer is written before anything is read; if the game has already
						// dropped the connection, the IOException is ignored and the loop goes on.
						writer.WriteLine("quick room1 peer");
					} catch (IOException) {
					}
					if ((Line(r) ?? "").StartsWith("join room1 ")) {
						// After the join the server stops taking connections, and this thread
						// reads messages until the game hangs up.
						server.Stop();
						Listen(r);
					} else {
						c.Close();
					}
				}
			}) { IsBackground = true }.Start();
		}

		// accepts the invitation of the copy waiting on the port, once it listens
		public void Accept() {
			new Thread(() => {
				var c = new TcpClient();
				// Retries every 10 ms, up to 500 times, until the game listens on the port.
				for (int n = 0; n < 500 && !c.Connected; n++) {
					try {
						c.Connect(IPAddress.Loopback, port);
					} catch (SocketException) {
						Thread.Sleep(10);
					}
				}
				StreamReader r = Open(c);
				// The second word of the game's first line is sent back in the accept reply.
				writer.WriteLine("accept " + Line(r).Split(' ')[1] + " peer");
				Listen(r);
			}) { IsBackground = true }.Start();
		}

		StreamReader Open(TcpClient c) {
			// Each new connection replaces the writer, so Send and Leave use the latest
			// connection; lines end in \n.
			writer = new StreamWriter(c.GetStream()) { AutoFlush = true, NewLine = "\n" };
			return new StreamReader(c.GetStream());
		}

		void Listen(StreamReader r) {
			inRoom = true;
			// The first four characters of each line, such as "msg ", are dropped, and the rest is
			// decoded from base64 as UTF-8.
			for (string line; (line = Line(r)) != null; ) heard.Enqueue(Encoding.UTF8.GetString(Convert.FromBase64String(line.Substring(4))));
			left = true;
		}

		// the next line; none once either side hung up
		static string Line(StreamReader r) {
			try {
				return r.ReadLine();
			} catch (IOException) {
			} catch (ObjectDisposedException) {
			}
			return null;
		}

		public bool Heard(string start) { return heard.Any(m => m.StartsWith(start)); }

		// until a message that the copy has sent arrives; at most 10 s
		public void Wait(string start) {
			var clock = Stopwatch.StartNew();
			while (!Heard(start)) {
				Assert.True(clock.Elapsed.TotalSeconds < 10, "not heard: " + start);
				Thread.Sleep(2);
			}
		}
		public void Send(string msg) { writer.WriteLine("msg " + Convert.ToBase64String(Encoding.UTF8.GetBytes(msg))); }
		/// <summary>
		/// Closing the writer closes the shared network stream, so the game's end of the link ends.
		/// </summary>
		public void Leave() { writer.Close(); }
	}

	public void Dispose() { Leave(); }

	// the copy's room left and its look for invitations ended, as the end of its process ends them
	static void Leave() {
		gpRtpListener.getInstance().LeaveRoom();
		PlayGamesPlatform.Instance.RegisterInvitationDelegate(null);
	}

	// frames one at a time until it holds, giving the link time; at most 10 s
	static void Until(Func<bool> done) {
		var clock = Stopwatch.StartNew();
		while (!done()) {
			Assert.True(clock.Elapsed.TotalSeconds < 10, "timed out");
			// The short sleep gives the Peer's threads time to read and write between game frames.
			Thread.Sleep(2);
			Game.Run("wait 0.02");
		}
	}

	static MusicSelect Select() { return Camera.main.GetComponent<MusicSelect>(); }

	// frames until the music has played to this time (s)
	static void At(float time) {
		AudioSource music = GameObject.Find("Music").GetComponent<AudioSource>();
		// Steps of 1/60 s, at most 3600 of them (60 s of game time), so a time that is never
		// reached ends the loop instead of hanging.
		for (int n = 0; n < 3600 && !(music.isPlaying && music.time >= time); n++) Host.Step(1f / 60);
	}

	// the player of song 45's runner to its end: its single notes tapped, its long note let go
	static void PlaySong() {
		foreach (float t in new[] { 1, 1.5f, 2, 11, 12, 13, 14, 15, 16, 17, 18 }) {
			At(t);
			Game.Run("tap 400 240");
		}
		Game.Run("wait 3");
	}

	static string Text(string name) { return GameObject.Find(name).GetComponent<TextMesh>().text; }
	static string Texture(string name) { return GameObject.Find(name).GetComponent<Renderer>().material.mainTexture.name; }

	// a quick match from MusicSelect, first sign-in included, joining the peer, who picks song 45's runner
	static Peer QuickMatch() {
		// Ends any room from an earlier match before the scene starts again.
		Leave();
		Game.Start("MusicSelect");
		var peer = new Peer();
		peer.WaitQuick();
		Game.Run("wait 0.1");
		Game.Tap("button btnGoogleMulti");
		Game.Tap("button btnQuickMatch");
		Assert.True(Game.Logged("DialogBox:Finding opponent..."));
		Until(() => peer.inRoom);
		// The Peer picks the song with the same kind of "I" line the game sends as host in the
		// invitation test.
		peer.Send("I 1 1 45");
		Until(() => Host.scene == "MusicLoading");
		// PlayRun must be the scene 2.6 s after MusicLoading begins.
		Game.Run("wait 2.6");
		Assert.Equal("PlayRun", Host.scene);
		return peer;
	}

	[Fact]
	public void GooglePlayBoxSignsInShowsBoardsAndAchievementsAndSignsOut() {
		Game.Start("MusicSelect");
		Game.Run("wait 0.1");
		// With sign-in refused, the box stays hidden and a failure label shows; the dialog is
		// closed before the second try.
		AndroidClient.refuseSignIn = true;
		Game.Tap("button btnGooglePlay");
		Assert.True(Game.Logged("DialogBox:Sign-in Google Play now"));
		Assert.True(Game.Shown("label \"Sign-in failed\""));
		Assert.False(Select().gpbox.getIsShow());
		Game.Tap("button dialogClose");

		AndroidClient.refuseSignIn = false;
		Game.Tap("button btnGooglePlay");
		Assert.Equal(1, PlayerPrefs.GetInt("GPlayLogin", 0));
		Assert.True(Select().gpbox.getIsShow());
		// A 1200 score and nine heart uses are recorded, so the leaderboard and achievement
		// buttons have values to log.
		GooglePlayScript.getInstance().saveLeaderBoard(Global.getGooglePlay_LeaderboardId(1), 1200);
		for (int i = 0; i < 9; i++) Global.useHeart(0);
		Game.Tap("button btnLeaderboard");
		Assert.True(Game.Logged("  LEADERBOARD_ID_EZ 1200"));
		Game.Tap("button btnAchievement");
		Assert.True(Game.Logged("  ACHIEVEMENT_ID_101 100"));
		Game.Tap("button btnSignout");
		Assert.False(Select().gpbox.getIsShow());
		Assert.True(Game.Shown("label \"Sign-out completed\""));
		Assert.Equal(0, PlayerPrefs.GetInt("GPlayLogin", 1));
	}

	[Fact]
	public void InvitedFriendPlaysTheHostsSongWithLiveScoresAndResults() {
		Game.Start("Title");
		var peer = new Peer();
		Game.Run("wait 2.1");
		UnityEngine.Random.seed = 1;
		Game.Tap("button btnGoogleMulti");
		Game.Tap("button btnInvite");
		Assert.True(Game.Shown("label \"Inviting Friend...\""));
		peer.Accept();
		Until(() => Host.scene == "MusicLoading");
		peer.Wait("I ");
		// The first message the game sends is its song choice.
		Assert.Equal("I 1 1 45", peer.heard.First());
		Game.Run("wait 2.5");
		Assert.Equal("PlayRun", Host.scene);
		Assert.Equal("peer", Text("VsName"));
		// An "S" line from the Peer updates the opponent score shown in VsScore.
		peer.Send("S 300");
		Until(() => Text("VsScore") == "300");
		PlaySong();
		// After the song the game sends its result line and has also sent 1100 as a live score.
		peer.Wait("R 1100 11 0 1");
		Assert.True(peer.Heard("S 1100"));
		// The Peer's lower 900 makes this a win: texture winner0, the opponent's score under
		// BestScore, and one stored win.
		peer.Send("R 900 8 1 2");
		Until(() => Host.scene == "Result");
		Game.Run("wait 0.1");
		Assert.Equal("winner0", Texture("Rank"));
		Assert.Equal("VS 900", Text("BestScore"));
		Assert.Equal(1, PlayerPrefs.GetInt("multi_win", 0));
		Until(() => peer.left);

		Game.Tap("button btnList");
		Game.Run("wait 1.1");
		Assert.Equal("MusicSelect", Host.scene);
		// Leaving the result for the list clears the multiplayer flag.
		Assert.False(Global.mMultiplayResult);
	}

	[Fact]
	public void WinLoseAndDrawAreDecidedTheSameWhicheverFinishesFirst() {
		// Each Peer score of 1000, 1200 and 1100 is played against the game's 1100 twice: once
		// with the Peer's result arriving before the song ends and once after.
		foreach (bool peerFirst in new[] { true, false }) {
			foreach (int vs in new[] { 1000, 1200, 1100 }) {
				Peer peer = QuickMatch();
				if (peerFirst) {
					peer.Send("R " + vs + " 9 0 2");
					// Waits until the game has taken in the early result before the song is
					// played.
					Until(() => gpRtpListener.getInstance().recvResult);
				}
				PlaySong();
				if (!peerFirst) {
					// When the game finishes first, it stays in PlayRun until the Peer answers.
					Assert.Equal("PlayRun", Host.scene);
					peer.Wait("R ");
					peer.Send("R " + vs + " 9 0 2");
					Until(() => Host.scene == "Result");
				}
				Game.Run("wait 0.1");
				peer.Wait("R 1100 11 0 1");
				// A lower Peer score is a win (winner0); an equal or higher one shows winner1.
				// Exactly one count is 1, for example vs 1000 gives {1,0,0}, 1100 gives {0,1,0}
				// and 1200 gives {0,0,1}.
				Assert.Equal(vs < 1100 ? "winner0" : "winner1", Texture("Rank"));
				Assert.Equal("VS " + vs, Text("BestScore"));
				Assert.Equal(new[] { vs < 1100 ? 1 : 0, vs == 1100 ? 1 : 0, vs > 1100 ? 1 : 0 },
					new[] { "multi_win", "multi_draw", "multi_lose" }.Select(k => PlayerPrefs.GetInt(k, 0)));
			}
		}
	}

	[Fact]
	public void AnOpponentThatLeavesOrFailsGivesAWin() {
		// Four cases: the Peer hangs up or sends an all-zero result, either before or after the
		// game's song has ended.
		foreach (bool finished in new[] { false, true }) {
			foreach (bool leaves in new[] { false, true }) {
				Peer peer = QuickMatch();
				if (finished) {
					PlaySong();
					peer.Wait("R ");
				}
				if (leaves) peer.Leave();
				else peer.Send("R 0 0 0 0");
				// Both kinds of departure make the game leave the room.
				Until(() => !gpRtpListener.getInstance().getIsInRoom());
				if (!finished) PlaySong();
				Game.Run("wait 0.1");
				Assert.Equal("winner0", Texture("Rank"));
				Assert.Equal(new[] { 1, 0, 0 }, new[] { "multi_win", "multi_draw", "multi_lose" }.Select(k => PlayerPrefs.GetInt(k, 0)));
			}
		}

		// the copy that fails loses and tells the other
		Peer other = QuickMatch();
		// With no taps, the game's life runs out within 20 s, and it reports an all-zero result to
		// the Peer.
		Game.Run("wait 20");
		Assert.Equal("Failure", Host.scene);
		other.Wait("R 0 0 0 0");
		Assert.Equal(1, PlayerPrefs.GetInt("multi_lose", 0));

		// and so does the copy that goes to the background, leaving the room
		other = QuickMatch();
		// "pause" sends the app to the background.
		Game.Run("pause");
		other.Wait("R 0 0 0 0");
		Assert.Equal(1, PlayerPrefs.GetInt("multi_lose", 0));
		Assert.False(gpRtpListener.getInstance().getIsInRoom());
		Until(() => other.left);
	}

	[Fact]
	public void MultiPlayWinsReportTheWinAchievementsAndLeaderboard() {
		Game.Start("MusicSelect");
		Game.Run("wait 0.1");
		GooglePlayScript.getInstance().Init();
		foreach (int wins in new[] { 10, 11, 20, 50, 100, 200, 500, 1000 }) {
			// The stored wins are one below each count, so the win from endMultiplayMode brings
			// them to that count, which is logged as the leaderboard score.
			PlayerPrefs.SetInt("multi_win", wins - 1);
			Global.readMultiplayMode();
			Global.endMultiplayMode(1);
			Assert.True(Game.Logged("Google Play score LEADERBOARD_ID_MULTI " + wins));
		}
		// The eight counts together log seven achievements, 201 to 207, in this order.
		Assert.Equal(new[] { "201", "202", "203", "204", "205", "206", "207" },
			Host.log.Where(l => l.StartsWith("Google Play achievement ")).Select(l => l.Split(' ')[3].Substring("ACHIEVEMENT_ID_".Length)));
	}
}
