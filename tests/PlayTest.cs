/*
 * Tests the play scenes: MusicLoading picking the chart, PlayRun and PlayTap judging taps, holds
 * and slides, and the life bar, combo multiplier, fever, pause, Result and Failure. Times are
 * music times in seconds. At steps frames of 1/60 s until the music reaches a time, and the input
 * is then sent with Game.Run or Board. Hits, Score and Life read back the judge counts, the score
 * digits on screen and the last logged life value.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayTest {
	const float frame = 1f / 60;

	// frames until the music has played to this time (s)
	static void At(float time) {
		AudioSource music = GameObject.Find("Music").GetComponent<AudioSource>();
		// Stops half a frame early, so a time that falls between frames is taken at the nearest
		// frame; after 3600 frames the loop ends, and the check fails if the music is not playing.
		for (int n = 0; n < 3600 && !(music.isPlaying && music.time >= time - frame / 2); n++) Host.Step(frame);
		Assert.True(music.isPlaying, "music at " + time);
	}

	// a tap, down or move at the middle of a track's board
	static void Board(string command, int track) {
		// The collider numbered by the track among the Board colliders.
		Rect r = Game.Find("collider Board", track);
		Game.Run(string.Format(CultureInfo.InvariantCulture, "{0} {1} {2}", command, r.x + r.width / 2, r.y + r.height / 2));
	}

	// the score the Score digits show
	static int Score() {
		string s = "";
		foreach (Renderer r in ((Score)Object.FindObjectOfType(typeof(Score))).rens) {
			// Each digit texture's name ends in its digit, and 10 marks an unused place and is
			// skipped. Renderers run from the lowest digit up, so each digit goes in front; for
			// example textures 0, 2, 9, 10 read as 920.
			string d = r.material.mainTexture.name.Substring("Score.texs".Length);
			if (d != "10") s = d + s;
		}
		return int.Parse(s);
	}

	static string Texture(string name) { return GameObject.Find(name).GetComponent<Renderer>().material.mainTexture.name; }

	// miss, good, cool
	static int[] Hits() { return (int[])Global.hitCounts.Clone(); }

	static string Life() { return Host.log.Last(l => l.StartsWith("Hp Bar: ")); }

	static string[] Chart(string song, string name) {
		return File.ReadAllText(Path.Combine(Host.resourcesPath, "Musics", song, name + ".txt")).Split('\n');
	}

	// a play scene on these chart lines of 0.5 s, as MusicLoading leaves it, before its first frame
	static void Play(string scene, int lane, params string[] lines) {
		Game.Start(scene);
		Global.mMusicId = 45;
		Global.mLane = lane;
		Global.mAudioClip = new AudioClip { length = 25 };
		// The chart lines follow the two header lines for tempo and ticks.
		Global.mNotes = new[] { "#BPM:120;", "#TICKCOUNT:1;" }.Concat(lines).ToArray();
	}

	[Fact]
	public void MusicLoadingLoadsTheChosenSongAndMode() {
		Game.Start("MusicSelect");
		Game.Run("wait 0.1");
		Game.Tap("button btnLanes0");
		Game.Run("wait 1");
		Game.Tap("button btnList");
		Game.Tap("button btnPlay4");
		Assert.Equal("MusicLoading", Host.scene);
		Assert.True(Game.Shown("label \""));
		Assert.True(Game.Shown("texture texProgress0"));
		Game.Run("wait 1");
		Assert.True(Game.Shown("texture jacket 0,0,800,480"));
		Game.Run("wait 1.5");
		Assert.Equal("PlayRun", Host.scene);
		// Global.mNotes must hold exactly the lines of this chart file.
		Assert.Equal(Chart("45", "RREZ"), Global.mNotes);
		Assert.Equal(1, PlayerPrefs.GetInt("play45", 0));

		Game.Start("MusicLoading");
		// Song 902010008 with lane 6 and mode 3 opens PlayTap with the 6BHD chart.
		Global.mMusicId = 902010008;
		Global.mLane = 6;
		Global.mMode = 3;
		Game.Run("wait 2.5");
		Assert.Equal("PlayTap", Host.scene);
		Assert.Equal(Chart("902010008", "6BHD"), Global.mNotes);

		Game.Start("MusicLoading");
		// An id without a chart sends the game back to MusicSelect.
		Global.mMusicId = 1;
		Game.Run("wait 1");
		Assert.Equal("MusicSelect", Host.scene);
	}

	[Fact]
	public void RunnerPlaysTheSongToResult() {
		Game.Start("PlayRun");
		Game.Run("wait 3");
		Assert.Equal("PlayRun", Host.scene);
		// Started directly, PlayRun plays song 902010008.
		Assert.Equal(902010008, Global.mMusicId);
		Assert.Equal("jacket", GameObject.Find("Bg").GetComponent<GUITexture>().texture.name);
		Assert.True(Game.Shown("texture texStartCount0"));
		Animation character = ((CharRun)Object.FindObjectOfType(typeof(CharRun))).animation;
		At(3.5f);
		Game.Run("tap 400 240");
		Assert.Equal(new[] { 0, 0, 1 }, Hits());
		Assert.True(character.IsPlaying("attack_normal"));
		// 0.12 s late is judged good.
		At(4.5f + 0.12f);
		Game.Run("tap 400 240");
		Assert.Equal(new[] { 0, 1, 1 }, Hits());
		Texture bar = GameObject.Find("HpBar").GetComponent<Renderer>().material.mainTexture;
		At(6);
		// By 6 s a note has gone by untapped and counts as a miss.
		Assert.Equal(new[] { 1, 1, 1 }, Hits());
		// the life bar's texture made before the miss is let go
		Assert.True(bar == null);
		Assert.True(character.IsPlaying("run"));
		At(7);
		// Holding from 7 s to 8.6 s plays attack_quick over the long note.
		Game.Run("down 400 240");
		Assert.True(character.IsPlaying("attack_quick"));
		At(8.6f);
		Game.Run("up");
		foreach (float t in new[] { 10f, 11, 12 }) {
			At(t);
			Game.Run("tap 400 240");
		}
		At(13);
		Game.Run("down 400 240");
		At(13.2f);
		Game.Run("up");
		foreach (float t in new[] { 15f, 16 }) {
			At(t);
			Game.Run("tap 400 240");
		}
		Assert.Equal(new[] { 2, 1, 11 }, Hits());
		// The parts sum to 920, which VsMyScore shows and Result keeps.
		Assert.Equal(100 + 60 + 160 + 300 + 100 + 200, Score());
		Assert.True(Game.Shown("text VsMyScore \"920\""));
		Assert.Equal("Hp Bar: 0.7", Life());
		Game.Run("wait 5");
		Assert.Equal("Result", Host.scene);
		Assert.True(Game.Shown("text Score \"920\""));
		// The percent is (cool + good) over all notes, truncated: 12 of 14 is 85.7, shown as 85%.
		Assert.True(Game.Shown("text Percent \"85%\""));
	}

	[Fact]
	public void LinesPlayTheSongToResult() {
		Game.Start("PlayTap");
		Game.Run("wait 3");
		Assert.Equal("PlayTap", Host.scene);
		Assert.Equal(45, Global.mMusicId);
		At(3.5f);
		Board("tap", 0);
		Assert.Equal(new[] { 0, 0, 1 }, Hits());
		At(4.5f + 0.12f);
		Board("tap", 1);
		Assert.Equal(new[] { 0, 1, 1 }, Hits());
		At(6.5f);
		Board("tap", 3);
		// The tap on track 3 is cool, and a note before it has been missed.
		Assert.Equal(new[] { 1, 1, 2 }, Hits());
		// the long note, the hold and the multi-hit
		At(7.5f);
		Board("down", 1);
		At(8.6f);
		Game.Run("up");
		At(9.8f);
		Board("down", 0);
		At(10.1f);
		Game.Run("up");
		// The long note and the hold add four cools between them.
		Assert.Equal(new[] { 1, 1, 6 }, Hits());
		At(11.5f);
		Board("tap", 2);
		At(13);
		Board("tap", 0);
		At(14);
		Board("tap", 1);
		At(15);
		// Three taps on track 3 for the multi-hit.
		for (int i = 0; i < 3; i++) Board("tap", 3);
		At(16);
		Board("tap", 2);
		// the slide from track 0 to 1
		At(17);
		Board("down", 0);
		Board("move", 1);
		Game.Run("up");
		Assert.Equal(new[] { 1, 1, 14 }, Hits());
		// The parts sum to 1100.
		Assert.Equal(100 + 60 + 100 + 140 + 50 + 300 + 150 + 100 + 100, Score());
		Game.Run("wait 4");
		Assert.Equal("Result", Host.scene);

		// For 5 and 6 lanes, every board must fit the 800×480 screen, and the first tap is still
		// cool.
		foreach (int lane in new[] { 5, 6 }) {
			Game.Start("MusicLoading");
			Global.mMusicId = 45;
			Global.mLane = lane;
			Game.Run("wait 2.5");
			for (int track = 0; track < lane; track++) {
				Rect r = Game.Find("collider Board", track);
				Assert.True(r.x >= 0 && r.xMax <= 800 && r.y >= 0 && r.yMax <= 480, lane + " " + track);
			}
			At(3.5f);
			Board("tap", 0);
			Assert.Equal(new[] { 0, 0, 1 }, Hits());
		}
	}

	[Fact]
	public void PauseByKeyOrButtonThenResumeOrQuit() {
		Game.Start("PlayRun");
		Game.Run("wait 3");
		At(2);
		// Escape pauses the game: the music stops where it was, and the ad banner shows.
		Game.Run("key Escape");
		AudioSource music = GameObject.Find("Music").GetComponent<AudioSource>();
		float time = music.time;
		Game.Run("wait 2");
		Assert.True(Game.Shown("texture texPauseBg"));
		Assert.True(Game.Logged("Ad banner shown Bottom"));
		Assert.False(music.isPlaying);
		Assert.Equal(time, music.time);

		// btnPauses1 resumes: a countdown runs for just over 4 s, then the music restarts within
		// 0.2 s of where it stopped.
		Game.Tap("button btnPauses1");
		Assert.True(Game.Logged("Ad banner hidden Bottom"));
		Assert.True(Game.Shown("texture texStartCount0"));
		Game.Run("wait 4");
		Assert.False(music.isPlaying);
		Game.Run("wait 0.2");
		Assert.True(music.isPlaying);
		Assert.InRange(music.time, time, time + 0.2f);

		// the app that goes to the background and comes back is paused
		Game.Run("pause\nresume");
		Assert.False(music.isPlaying);
		// Back from the background, the pause screen has only these two buttons.
		Assert.Equal(new[] { "btnPauses0", "btnPauses1" }, Game.Names("button btnPauses"));
		Game.Tap("button btnPauses1");
		Game.Run("wait 4.2");

		// btnPauses2 pauses again, and btnPauses0 quits to the list through MusicLoading.
		Game.Tap("button btnPauses2");
		Assert.True(Game.Shown("texture texPauseBg"));
		Game.Tap("button btnPauses0");
		Assert.Equal("MusicLoading", Host.scene);
		Game.Run("wait 1.1");
		Assert.Equal("MusicSelect", Host.scene);
	}

	[Fact]
	public void ResultKeepsTheBestAndReportsThenGoesBackOrRetries() {
		Game.Start("Result");
		Global.mMusicId = 45;
		Global.score = 1500;
		Global.bestScore = 1200;
		// Fifteen cools and nothing else give 100% and rank 0.
		Global.hitCounts[2] = 15;
		Game.Run("wait 1.5");
		// The best shown is the earlier 1200, while the new 1500 is saved, counted and reported.
		Assert.True(Game.Shown("text BestScore \"1200\""));
		Assert.True(Game.Shown("text Score \"1500\""));
		Assert.True(Game.Shown("text Percent \"100%\""));
		Assert.Equal("texRanks0", Texture("Rank"));
		Assert.Equal(1500, PlayerPrefs.GetInt("score45_1REZ", 0));
		Assert.Equal(1, PlayerPrefs.GetInt("ranksscount", 0));
		Assert.True(Game.Logged("LEADERBOARD_ID_EZ 1500"));
		Assert.True(Game.Logged("ACHIEVEMENT_ID_1 100"));

		Game.Tap("button btnRetry");
		// Retry counts one use in totallifeuse.
		Assert.Equal(1, PlayerPrefs.GetInt("totallifeuse", 0));
		Assert.Equal("MusicLoading", Host.scene);
		Game.Run("wait 2.5");
		Assert.Equal("PlayRun", Host.scene);

		Host.Load("Result");
		Game.Run("wait 0.1");
		Game.Tap("button btnList");
		Assert.Equal("MusicLoading", Host.scene);
		Game.Run("wait 1.1");
		Assert.Equal("MusicSelect", Host.scene);
	}

	[Fact]
	public void FailureGoesBackToTheListOrRetries() {
		Game.Start("PlayRun");
		// With no input the life runs out within 20 s.
		Game.Run("wait 20");
		Assert.Equal("Failure", Host.scene);
		Assert.True(Game.Logged("Ad banner shown Bottom"));
		Game.Tap("button btns1");
		Assert.Equal(1, PlayerPrefs.GetInt("totallifeuse", 0));
		Game.Run("wait 2.5");
		Assert.Equal("PlayRun", Host.scene);

		Host.Load("Failure");
		Game.Run("wait 0.1");
		Game.Tap("button btns0");
		Assert.Equal("MusicLoading", Host.scene);
		Game.Run("wait 1.1");
		Assert.Equal("MusicSelect", Host.scene);
	}

	[Fact]
	public void JudgeWindowsCoolGoodMissAndDoubledForSlides() {
		// runner taps at 1, 2 and 3 s: 0.05 late is cool, 0.12 late good, 0.2 early a miss
		Play("PlayRun", 1, "00000", "00100", "00000", "00100", "00000", "00100");
		Game.Run("wait 4.2");
		float[] offsets = { 0.05f, 0.12f, -0.2f };
		for (int i = 0; i < 3; i++) {
			At(1 + i + offsets[i]);
			Game.Run("tap 400 240");
		}
		// By 3.5 s all three notes have been judged.
		At(3.5f);
		Assert.Equal(new[] { 1, 1, 1 }, Hits());

		// slides from track 0 to 1 at 1 and 2 s: 0.12 late is still cool, 0.22 late still good
		Play("PlayTap", 4, "0000000000000", "3007000000000", "0000000000000", "3007000000000");
		Game.Run("wait 4.2");
		foreach (float t in new[] { 1.12f, 2.22f }) {
			At(t - 0.02f);
			Board("down", 0);
			Board("move", 1);
			Game.Run("up");
		}
		// No miss: 0.12 s late was cool and 0.22 s late was good.
		Assert.Equal(new[] { 0, 1, 1 }, Hits());
	}

	[Fact]
	public void LifeMovesByJudgeAndFailsAtZero() {
		// taps at 0.5 s and then every second from 1 s
		Play("PlayRun", 1, "00100", "00100", "00000", "00100", "00000", "00100", "00000", "00100", "00000",
			"00100", "00000", "00100", "00000", "00100", "00000", "00100");
		Game.Run("wait 4.2");
		At(0.5f);
		Game.Run("tap 400 240");
		// A cool at full life leaves 1.
		Assert.Equal("Hp Bar: 1", Life());
		At(1.5f);
		// The note at 1 s, missed, costs 0.2.
		Assert.Equal("Hp Bar: 0.8", Life());
		At(2);
		Game.Run("tap 400 240");
		// A cool adds 0.01 and a good adds 0.005.
		Assert.Equal("Hp Bar: 0.81", Life());
		At(3.12f);
		Game.Run("tap 400 240");
		Assert.Equal("Hp Bar: 0.815", Life());
		At(7.5f);
		// The notes at 4, 5, 6 and 7 s are missed, costing 0.2 each: 0.815 − 0.8 = 0.015.
		Assert.Equal("Hp Bar: 0.015", Life());
		Assert.Equal("PlayRun", Host.scene);
		At(8);
		Game.Run("wait 0.2");
		// The miss at 8 s takes the life to 0, and the scene turns to Failure.
		Assert.Equal("Hp Bar: 0", Life());
		Assert.Equal("Failure", Host.scene);
	}

	[Fact]
	public void ComboRaisesTheMultiplierEvery20AndFeverEndsAfter10s() {
		// lines of 1/16 s: a long note of 100 notes from 0.5 s, taps at 7.5, 18 and 19 s
		Game.Start("PlayRun");
		Global.mMusicId = 45;
		Global.mLane = 1;
		Global.mAudioClip = new AudioClip { length = 25 };
		Global.mNotes = new[] { "#BPM:120;", "#TICKCOUNT:8;" }.Concat(Enumerable.Range(1, 320).Select(i =>
			i >= 8 && i < 108 ? "00400" : i == 120 || i == 288 || i == 304 ? "00100" : "00000")).ToArray();
		Game.Run("wait 4.2");
		At(0.5f);
		Game.Run("down 400 240");
		// After 20 long-note notes the multiplier rises one step; within the next 0.1 s one more
		// note scores 40 on top of 100 + 19 × 20.
		At(0.5f + 19 / 16f);
		Assert.Equal("ScoreMag.texs0", Texture("ScoreMag"));
		Game.Run("wait 0.1");
		Assert.Equal("ScoreMag.texs1", Texture("ScoreMag"));
		Assert.Equal(100 + 19 * 20 + 40, Score());
		At(6.8f);
		Game.Run("up");
		// Each further 20 notes score 40, 60, 80 and 100 apiece: 800, 1200, 1600 and 2000, so 6080
		// in all, with fever on and multiplier 5.
		Assert.Equal(100 + 380 + 800 + 1200 + 1600 + 2000, Score());
		Assert.True(Global.isFever);
		Assert.Equal("ScoreMag.texs5", Texture("ScoreMag"));
		At(7.5f);
		Game.Run("tap 400 240");
		// A tap during fever scores 1000.
		Assert.Equal(6080 + 1000, Score());
		At(16.5f);
		Assert.True(Global.isFever);
		// Fever is still on at 16.5 s and off by 17 s, with the multiplier back at 4.
		At(17);
		Assert.False(Global.isFever);
		Assert.Equal("ScoreMag.texs4", Texture("ScoreMag"));
		At(18);
		Game.Run("tap 400 240");
		// The tap at 18 s scores 500 at multiplier 4.
		Assert.Equal(7080 + 500, Score());
		At(19.5f);
		// The note at 19 s goes untapped, and the multiplier drops to 0.
		Assert.Equal("ScoreMag.texs0", Texture("ScoreMag"));
	}

	[Fact]
	public void ResultRanksByHitPercentAndGoodRatio() {
		// cool, good, miss -> rank (SS 0 .. F 6), hit percent
		int[,] table = {
			{ 100, 0, 0, 0, 100 }, { 90, 10, 0, 1, 100 }, { 97, 2, 1, 2, 99 }, { 90, 9, 1, 3, 99 },
			{ 90, 6, 4, 3, 96 }, { 80, 16, 4, 4, 96 }, { 90, 4, 6, 4, 94 }, { 70, 24, 6, 5, 94 },
			{ 80, 11, 9, 5, 91 }, { 80, 8, 12, 6, 88 }, { 0, 0, 10, 6, 0 },
		};
		for (int i = 0; i < table.GetLength(0); i++) {
			Game.Start("Result");
			// The table rows give cool, good and miss, while hitCounts holds them as miss, good
			// and cool.
			Global.hitCounts = new[] { table[i, 2], table[i, 1], table[i, 0] };
			Game.Run("wait 0.1");
			// For example, 97 cool, 2 good and 1 miss is 99% and rank 2, but 90, 9, 1 is also 99%
			// yet rank 3, because the share of goods counts too.
			Assert.Equal("texRanks" + table[i, 3], Texture("Rank"));
			Assert.True(Game.Shown("text Percent \"" + table[i, 4] + "%\""), "row " + i);
		}
	}

	[Fact]
	public void BestScoresAreKeptBySongLaneAndModeAndReadByTheList() {
		foreach (int score in new[] { 1234, 1000 }) {
			// The first run starts fresh; the second keeps the saved data, so its lower 1000
			// leaves the best at 1234.
			Game.Start("Result", score == 1234 ? null : Game.data);
			Global.mMusicId = 45;
			Global.mLane = 4;
			Global.mMode = 2;
			Global.score = score;
			Global.hitCounts[2] = 10;
			Game.Run("wait 0.1");
		}
		Assert.Equal(1234, PlayerPrefs.GetInt("score45_4BNM", 0));
		// Ten cools store rank 0.
		Assert.Equal(0, PlayerPrefs.GetInt("rank45_4BNM", 9));

		Game.Start("MusicSelect", Game.data);
		Game.Run("wait 0.1");
		Game.Tap("button btnLanes1");
		Game.Run("wait 1");
		Game.Tap("button btnList");
		Game.Run("wait 0.1");
		Assert.True(Game.Shown("label \"1234\""));
		Assert.Equal(new[] { "btnPlay0", "btnPlay1", "btnPlay2" }, Game.Names("button btnPlay"));
	}
}
