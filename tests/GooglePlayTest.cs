using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using GooglePlayGames;
using GooglePlayGames.Android;
using UnityEngine;
using Xunit;

public class GooglePlayTest : IDisposable {
	// the other copy of the game: its end of the stand-in's link, speaking gpRtpListener's messages
	class Peer {
		public int port;
		public ConcurrentQueue<string> heard = new ConcurrentQueue<string>();
		public volatile bool inRoom, left;
		TcpListener server;
		StreamWriter writer;

		public Peer() {
			server = new TcpListener(IPAddress.Loopback, 0);
			server.Start();
			port = ((IPEndPoint)server.LocalEndpoint).Port;
			AndroidRtmpClient.port = port;
		}

		// a quick game waiting for the copy to join
		public void WaitQuick() {
			Task.Run(() => {
				while (!inRoom) {
					TcpClient c = server.AcceptTcpClient();
					StreamReader r = Open(c);
					writer.WriteLine("quick room1 peer");
					string[] w = (r.ReadLine() ?? "").Split(' ');
					if (w[0] == "join") Listen(r);
					else c.Close();
				}
			});
		}

		// joins the copy's waiting room of this kind ("quick" or "invite"), or declines its invitation
		public void Join(string kind, bool accept = true) {
			server.Stop();
			Task.Run(() => {
				var c = new TcpClient();
				c.Connect(IPAddress.Loopback, port);
				StreamReader r = Open(c);
				string[] w = r.ReadLine().Split(' ');
				Assert.Equal(kind, w[0]);
				writer.WriteLine((kind == "quick" ? "join " : accept ? "accept " : "decline ") + w[1] + " peer");
				if (accept) Listen(r);
			});
		}

		StreamReader Open(TcpClient c) {
			writer = new StreamWriter(c.GetStream()) { AutoFlush = true, NewLine = "\n" };
			return new StreamReader(c.GetStream());
		}

		void Listen(StreamReader r) {
			inRoom = true;
			for (string line; (line = r.ReadLine()) != null; ) heard.Enqueue(Encoding.UTF8.GetString(Convert.FromBase64String(line.Substring(4))));
			left = true;
		}

		public bool Heard(string start) { return heard.Any(m => m.StartsWith(start)); }
		public void Send(string msg) { writer.WriteLine("msg " + Convert.ToBase64String(Encoding.UTF8.GetBytes(msg))); }
		public void Leave() { writer.Close(); }
	}

	public void Dispose() {
		gpRtpListener.getInstance().LeaveRoom();
		PlayGamesPlatform.Instance.RegisterInvitationDelegate(null);
	}

	// frames until it holds, giving the link time; at most 10 s
	static void Until(Func<bool> done) {
		var clock = Stopwatch.StartNew();
		while (!done()) {
			Assert.True(clock.Elapsed.TotalSeconds < 10, "timed out");
			Thread.Sleep(2);
			Game.Run("wait 0.02");
		}
	}

	static MusicSelect Select() { return Camera.main.GetComponent<MusicSelect>(); }

	[Fact]
	public void GooglePlayBoxSignsInShowsBoardsAndAchievementsAndSignsOut() {
		Game.Start("MusicSelect");
		Game.Run("wait 0.1");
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
}
