/*
 * Tests that drive the game through the Game and Host helpers and read state from MusicSelect,
 * Global and PlayerPrefs. StartAs starts at Intro, optionally sets the Android package name, then
 * loads MusicSelect. Each store package name is run in turn: shop taps start a payment that an
 * unpaid answer clears, and purchase messages sent to IapDelegate set the item flags. The last
 * test counts interstitial log lines.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ShopTest {
	/// <summary>
	/// Looked up on every call, so after StartAs reloads the scene the assertions read the current
	/// main camera's MusicSelect.
	/// </summary>
	static MusicSelect Select() { return Camera.main.GetComponent<MusicSelect>(); }

	static void StartAs(string package) {
		Game.Start("Intro");
		// A null package keeps the default name, which the first test expects to start no billing.
		if (package != null) Android.UnityPlayerActivity.current.packageName = package;
		Host.Load("MusicSelect");
		Game.Run("wait 0.1");
	}

	[Fact]
	public void ShopItemsGoToTheStoreBillingWhichAnswersUnpaid() {
		StartAs(null);
		Game.Tap("button btnItemShop");
		Assert.True(Select().shopbox.getIsShow());
		// A tap at this point is expected to close the shop.
		Game.Run("tap 580 300");
		Assert.False(Select().shopbox.getIsShow());
		Game.Tap("button btnItemShop");
		// Without a store package, buying item 1 closes the shop and starts no payment or billing
		// log.
		Game.Tap("button itemList", 1);
		Assert.False(Select().shopbox.getIsShow());
		Assert.False(Select().mPaying);
		Assert.False(Game.Logged("Billing"));

		foreach (string package in new[] { "com.calbebex.beathero_GooglePlay", "com.calbebex.beathero_Tstore", "com.calbebex.beathero3d" }) {
			StartAs(package);
			Game.Tap("button btnItemShop");
			Rect r = Game.Find("button itemList", 1);
			// Taps one pixel inside the corner of the rect that Game.Find returns.
			Game.Run(string.Format("tap {0} {1}", r.x + 1, r.y + 1));
			Assert.True(Select().mPaying, package);
			Game.Run("wait 0.1");
			// After the wait the store has answered unpaid, so mPaying is cleared and no item flag
			// or pref is stored.
			Assert.True(Game.Logged(": not paid"), package);
			Assert.False(Select().mPaying, package);
			Assert.False(Global.mBuyItemAllOpen);
			Assert.Equal(0, PlayerPrefs.GetInt("BuyItemOpen", 0));
			Game.Tap("button btnLanes0");
			Assert.False(Select().mModeSelect, package);
		}
	}

	[Fact]
	public void PurchaseHandlersSetTheItemsOnceAndFreeTheScreen() {
		// Each row holds the package, the message prefix, then the ids for the time item, all-open
		// and album 2. For example, "play" + "PurchaseItemCheck" names the handler.
		var stores = new[] {
			new[] { "com.calbebex.beathero_GooglePlay", "play", "beat1", "beat2", "beat3" },
			new[] { "com.calbebex.beathero_Tstore", "skt", "0910017922", "0910017923", "0910018714" },
			new[] { "com.calbebex.beathero3d", "lgu", "Q02D11117190", "Q02D11117191", "Q02D11155645" } };
		foreach (string[] s in stores) {
			StartAs(s[0]);
			Game.Tap("button btnLanes0");
			Game.Run("wait 1");
			Game.Tap("toggle btnCates1");
			GameObject iap = GameObject.Find("IapDelegate");
			DialogBox dialog = Select().dialogbox;

			// time item: checked by the store at start, told once
			iap.SendMessage(s[1] + "PurchaseItemCheck", s[2]);
			Assert.True(Global.mBuyItemTime && PlayerPrefs.GetInt("BuyItemTime", 0) == 1, s[0]);
			Assert.True(dialog.getIsShow());
			dialog.hide();
			// A second check of the same item must not show the dialog again.
			iap.SendMessage(s[1] + "PurchaseItemCheck", s[2]);
			Assert.False(dialog.getIsShow());

			// Set by hand so the test can see that the handler clears it.
			Select().mPaying = true;
			iap.SendMessage(s[1] + "PurchaseItemComplete", s[3]);
			Assert.True(Global.mBuyItemAllOpen && PlayerPrefs.GetInt("BuyItemOpen", 0) == 1, s[0]);
			Assert.Equal("Success Purchase item", dialog.content);
			Assert.False(Select().mPaying);
			dialog.hide();

			// album 2, restored: the list is read again with the song open
			iap.SendMessage(s[1] + "PurchaseItemAlready", s[4]);
			Assert.True(Global.mBuyItemAlbum2 && PlayerPrefs.GetInt("BuyItemAlbum2", 0) == 1, s[0]);
			Assert.Equal("Purchased item is recovered!\n(No extra charges)", dialog.content);
			dialog.hide();
			Game.Tap("button btnList");
			Game.Run("wait 0.1");
			Assert.False(Host.Show().Any(l => l.Contains("To get Album 2")), s[0]);

			foreach (string fail in new[] { "PurchaseItemCancel", "OnError" }) {
				Select().mPaying = true;
				// Both failure handlers are called with an empty argument.
				iap.SendMessage(s[1] + fail, "");
				Assert.False(Select().mPaying, s[1] + fail);
			}
		}
	}

	/// <summary>
	/// Test three expects this count to start from zero after each Game.Start.
	/// </summary>
	static int Shown() { return Host.log.Count(l => l == "Ad interstitial shown"); }

	[Fact]
	public void InterstitialsOnFirstOpenWithTheExitDialogAndAtTheOddsOfResultAndFailure() {
		StartAs(null);
		Host.Load("MusicSelect");
		Game.Run("wait 0.1");
		// MusicSelect has now been loaded twice, yet only one interstitial is shown.
		Assert.Equal(1, Shown());
		Game.Run("key Escape\nwait 0.1");
		Assert.Equal(2, Shown());

		// the list buttons of Result and Failure draw 0..9 and show one above 3: seed 0 draws 7, seed 1 draws 2
		foreach (string scene in new[] { "Result", "Failure" }) {
			foreach (int seed in new[] { 0, 1 }) {
				Game.Start(scene);
				Game.Run("wait 0.1");
				Assert.True(Game.Logged("Ad interstitial loaded"));
				// Seeded after the load and before the tap, so only the tap handler's draw uses
				// this seed.
				UnityEngine.Random.seed = seed;
				Game.Tap(scene == "Result" ? "button btnList" : "button btns0");
				Assert.Equal(seed == 0 ? 1 : 0, Shown());
			}
		}
	}
}
