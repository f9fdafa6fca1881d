// Stand-in of the game's Android activity (UnityPlayer.currentActivity): the device, links, dialogs and the stores' billing.
// The billing owns nothing and answers every purchase unpaid, as a store answers a game, on a later frame.
using UnityEngine;

namespace Android {
	public class UnityPlayerActivity {
		public static UnityPlayerActivity current = new UnityPlayerActivity();

		public string packageName = "com.nordenia.RTapEnp";
		public string deviceId = "emulator-5554";

		public string getPackageName() { return packageName; }
		public string getDeviceId() { return deviceId; }
		public string getMdn() { return ""; }
		public void openURL(string url) { Debug.Log("OpenURL " + url); }
		public void openDialog(string title, string text, string yes, string no) { Debug.Log("Dialog " + title + ": " + text); }
		public void openToast(string msg) { Debug.Log("Toast " + msg); }
		public void exitGame() { Application.Quit(); }

		public void init() { }
		public void SktPurchaseInit(string appId, bool isRelease) { }
		public void playPurchasedItemCheck() { }
		public void sktPurchasedItemCheck() { }
		public void LguPurchasedItemCheck() { }
		public string chinaGetProductId(int coin) { return null; }

		public void playPurchaseItem(string pid) { Unpaid("playPurchaseItemCancel", pid); }
		public void SktPurchaseItem(string pid) { Unpaid("sktPurchaseItemCancel", pid); }
		public void lguPurchaseItem(string pid) { Unpaid("lguPurchaseItemCancel", pid); }
		public void chinaPurchaseItem(string pid) { Unpaid("chinaPurchaseItemCancel", pid); }

		void Unpaid(string message, string pid) {
			Debug.Log("Billing " + pid + ": not paid");
			Host.Post(() => {
				GameObject go = GameObject.Find("IapDelegate");
				if (go != null) go.SendMessage(message, pid);
			});
		}
	}
}
