/*
 * Tests the menu scenes: Title's sign-in and timed move on, Intro's tutorial, and MusicSelect's
 * mode buttons, settings, song list, locks, dialogs and help pages. Each test starts a scene with
 * Game.Start, advances time with "wait" or taps, and checks what Game.Shown, Game.Names and
 * Game.Logged report and the MusicSelect component on the main camera. Restarting with Game.data
 * is how the tests check what the preferences kept.
 */
using System.Globalization;
using UnityEngine;
using Xunit;

public class MenuTest {
	static MusicSelect Select() { return Camera.main.GetComponent<MusicSelect>(); }

	[Fact]
	public void TitleSignsInAndOpensMusicSelectAfterTwoSeconds() {
		Game.Start("Title");
		Game.Run("wait 0.1");
		Assert.True(Game.Logged("Google Play sign-in: signed in"));
		Assert.True(Game.Logged("Ad interstitial loaded"));
		Assert.True(Global.mLogin);
		// The move to MusicSelect comes between 1.9 s and 2.1 s after the start.
		Game.Run("wait 1.8");
		Assert.Equal("Title", Host.scene);
		Game.Run("wait 0.2");
		Assert.Equal("MusicSelect", Host.scene);
	}

	[Fact]
	public void TitleQuitsWithoutDeviceId() {
		Game.Start("Intro");
		// An empty device id makes Title quit before any sign-in is tried.
		Android.UnityPlayerActivity.current.deviceId = "";
		Host.Load("Title");
		Game.Run("wait 0.1");
		Assert.True(Host.quit);
		Assert.False(Game.Logged("Google Play sign-in"));
	}

	[Fact]
	public void IntroTutorialSwipesClosesAndStarts() {
		Game.Start("Intro");
		Game.Run("wait 0.1");
		Game.Tap("button btns1");
		Game.Run("wait 0.1");
		Assert.True(Game.Shown("texture pages0"));
		// A 300-pixel drag to the left moves to the next page, so the middle of three indicators
		// is lit.
		Game.Run("down 600 240\nmove 300 240\nup\nwait 1");
		Assert.Equal(new[] { "pageIndis0", "pageIndis1", "pageIndis0" }, Game.Names("texture pageIndis"));
		// the close corner: touch y 4/5 of the height up from the bottom, as Unity gives touches
		Game.Run("tap 790 10\nwait 0.1");
		Assert.False(Game.Shown("texture pages"));
		Game.Tap("button btns0");
		Assert.Equal("MusicSelect", Host.scene);
	}

	[Fact]
	public void ModeSelectCharacterTogglesLinksAndExit() {
		Game.Start("MusicSelect");
		Game.Run("wait 1");
		// a touch that ends under the exit dialog leaves no finger behind
		Rect c = Game.Find("collider Char1");
		Game.Run(string.Format(CultureInfo.InvariantCulture, "down {0} {1}\nkey Escape\nup", c.x + c.width / 2, c.y + c.height / 2));
		Game.Tap("button dialogClose");
		Game.Tap("collider Char2");
		// Tapping Char2 gives mChar 1, and Char1 was not left pressed.
		Assert.Equal(1, Select().mChar);
		// Speed goes from toggle 0 to toggle 1 and vibration is switched off; the restart below
		// checks that both were kept and that speed 1.5 applies.
		Game.Tap("button btnSpeedToggle0");
		Game.Tap("toggle btnVibrate");
		Game.Tap("button btnMoreGame");
		Assert.True(Game.Logged("OpenURL market://search?q=pub:WelreLin"));

		Game.Start("MusicSelect", Game.data);
		Game.Run("wait 0.1");
		Assert.True(Game.Shown("button btnSpeedToggle1"));
		Assert.True(Game.Shown("toggle btnVibrate off"));
		Assert.Equal(1.5f, Global.mSpeedRate);

		Game.Run("key Escape\nwait 0.1");
		Assert.True(Game.Shown("label \"Are you sure you want to quit the game?\""));
		// buttons1 answers the exit question and quits.
		Game.Tap("button buttons1");
		Assert.True(Host.quit);
	}

	[Fact]
	public void SpeedCyclesBackToOneAndIsKept() {
		Game.Start("MusicSelect");
		// A saved speed of 3 shows toggle 3; the next tap wraps it to 1 and saves that.
		PlayerPrefs.SetFloat("speed", 3);
		Game.Run("wait 0.1");
		Game.Tap("button btnSpeedToggle3");
		Assert.Equal(1f, Global.mSpeedRate);
		Assert.Equal(1f, PlayerPrefs.GetFloat("speed", 0));
	}

	[Fact]
	public void RunnerListDetailPlayUsesAGem() {
		Game.Start("MusicSelect");
		// Eight earlier uses are stored, so the use from playing is the ninth and logs achievement
		// 101 at 100.
		PlayerPrefs.SetInt("totallifeuse", 8);
		Game.Run("wait 0.1");
		Game.Tap("button btnLanes0");
		Game.Run("wait 1");
		Assert.True(Game.Shown("label \"Sample Song 1\""));
		Assert.True(Game.Shown("label \"Sample Song 2\""));
		Game.Tap("button btnDetails1");
		// mPopup is 11 while the detail is open and 0 after Back.
		Assert.Equal(11, Select().mPopup);
		Game.Tap("button btnBack");
		Assert.Equal(0, Select().mPopup);
		Game.Tap("button btnList");
		Game.Tap("button btnPlay4");
		Assert.Equal(9, Global.total_life_use);
		Assert.Equal(9, PlayerPrefs.GetInt("totallifeuse", 0));
		Assert.True(Game.Logged("ReportProgress ACHIEVEMENT_ID_101 100"));
		Assert.Equal(1, Global.mLane);
		Assert.Equal("MusicLoading", Host.scene);
	}

	[Fact]
	public void BackFromTheListByHomeBtnBackBtnAndBackKey() {
		// Each of the three ways back to mode select is tried from a fresh list.
		foreach (string back in new[] { "collider HomeBtn", "guitexture BackBtn", "key" }) {
			Game.Start("MusicSelect");
			Game.Run("wait 0.1");
			Game.Tap("button btnLanes2");
			Game.Run("wait 1");
			Assert.False(Select().mModeSelect);
			if (back == "collider HomeBtn") {
				// a touch dragged off the button does not press it
				Rect h = Game.Find(back);
				// Down in the middle of HomeBtn, moved off to 400,240, then up.
				Game.Run(string.Format(CultureInfo.InvariantCulture, "down {0} {1}\nmove 400 240\nup", h.x + h.width / 2, h.y + h.height / 2));
				Assert.False(Select().mModeSelect);
			}
			if (back == "key") Game.Run("key Escape");
			else Game.Tap(back);
			Assert.True(Select().mModeSelect, back);
		}
	}

	[Fact]
	public void LineModeLocksFollowTheClearedModes() {
		Game.Start("MusicSelect");
		Game.Run("wait 0.1");
		Game.Tap("button btnLanes1");
		Game.Run("wait 1");
		Game.Tap("button btnPlay3");
		// Before any runner score, the line mode's play is refused with this message.
		Assert.True(Game.Shown("label \"In order to proceed, please clear the RUNNER mode first.\""));
		Game.Tap("button dialogClose");

		// runner cleared: the detail opens, EASY plays, HARD waits for EASY, HELL for HARD
		PlayerPrefs.SetInt("score45_1REZ", 1000);
		Game.Tap("collider ModeBtn4");
		Game.Tap("button btnDetails1");
		Game.Run("wait 1");
		// Each locked entry is named btnPlay3; tapping the first or the second locked one names
		// the mode to clear first.
		Assert.Equal(new[] { "btnPlay0", "btnPlay3", "btnPlay3" }, Game.Names("button btnPlay"));
		Game.Tap("button btnPlay3", 0);
		Assert.True(Game.Shown("label \"In order to proceed, please clear the EASY mode first.\""));
		Game.Tap("button dialogClose");
		Game.Tap("button btnPlay3", 1);
		Assert.True(Game.Shown("label \"In order to proceed, please clear the HARD mode first.\""));
		Game.Tap("button dialogClose");

		// With this score too, only the last entry stays btnPlay3.
		PlayerPrefs.SetInt("score45_4BEZ", 1000);
		Game.Tap("button btnBack");
		Game.Tap("collider ModeBtn4");
		Game.Tap("button btnList");
		Game.Run("wait 1");
		Assert.Equal(new[] { "btnPlay0", "btnPlay1", "btnPlay3" }, Game.Names("button btnPlay"));
	}

	[Fact]
	public void AlbumTwoSongIsLockedUntilSRanksOrTheItem() {
		// The Album 2 lock text shows only when neither rankscount nor BuyItemAlbum2 is set; a
		// value of 9 for either opens it.
		foreach (string open in new[] { null, "rankscount", "BuyItemAlbum2" }) {
			Game.Start("MusicSelect");
			if (open != null) PlayerPrefs.SetInt(open, 9);
			Game.Start("MusicSelect", Game.data);
			Game.Run("wait 0.1");
			Game.Tap("button btnLanes0");
			Game.Run("wait 1");
			Game.Tap("toggle btnCates1");
			Game.Tap("button btnList");
			Game.Run("wait 1");
			Assert.Equal(open == null, Host.Show().Exists(l => l.Contains("To get Album 2")));
		}
	}

	[Fact]
	public void DialogTextsByLanguage() {
		Game.Start("MusicSelect");
		DialogBox d = Select().dialogbox;
		// setText picks its text by number in the current mLanguage; 999 is the exit question.
		Global.mLanguage = (int)Global.ELangType.KR;
		d.setText(2);
		Assert.Equal("EASY모드를 우선 클리어\n해야 할 수 있습니다.", d.content);
		d.setText(222);
		Assert.Equal("대기시간을 초과했습니다.\n세션을 종료합니다. 다음에 다시 시도해주세요.", d.content);
		Global.mLanguage = (int)Global.ELangType.EN;
		d.setText(2);
		Assert.Equal("In order to proceed, please clear the EASY mode first.", d.content);
		d.setText(999);
		Assert.Equal("Are you sure you want to quit the game?", d.content);

		// a message after an invitation's yes/no has only its close button
		d.show("invite", null, true);
		d.show(0);
		Game.Run("wait 0.02");
		Assert.True(Game.Shown("button dialogClose"));
		Assert.False(Game.Shown("button buttons"));
	}

	[Fact]
	public void HelpPagesSwipeAndGoBackThroughClear() {
		Game.Start("MusicSelect");
		Game.Run("wait 0.1");
		Game.Tap("button btnsTop0");
		Game.Run("wait 0.1");
		Assert.Equal("Help", Host.scene);
		Assert.True(Game.Shown("texture pages0"));
		// A 300-pixel drag to the left lights the middle page indicator, as in the Intro tutorial.
		Game.Run("down 600 240\nmove 300 240\nup\nwait 1");
		Assert.Equal(new[] { "pageIndis0", "pageIndis1", "pageIndis0" }, Game.Names("texture pageIndis"));
		Game.Tap("button btnBack");
		// Back from Help goes through MusicLoading and reaches MusicSelect within 1.1 s.
		Assert.Equal("MusicLoading", Host.scene);
		Game.Run("wait 1.1");
		Assert.Equal("MusicSelect", Host.scene);
	}
}
