// Stand-in of the AdMob plug-in (GoogleMobileAds.Api): no ads are served; a load succeeds at once,
// and loading, showing and hiding are printed with the ad's kind and position.
using UnityEngine;

namespace GoogleMobileAds.Api {
	public enum AdPosition { Bottom = 1 }

	public class AdSize {
		public static readonly AdSize Banner = new AdSize();
	}

	public class AdRequest {
		public class Builder {
			public AdRequest Build() { return new AdRequest(); }
		}
	}

	public class BannerView {
		AdPosition position;
		public BannerView(string adUnitId, AdSize adSize, AdPosition position) { this.position = position; }
		public void LoadAd(AdRequest request) { Show(); }
		public void Show() { Debug.Log("Ad banner shown " + position); }
		public void Hide() { Debug.Log("Ad banner hidden " + position); }
		public void Destroy() { }
	}

	public class InterstitialAd {
		bool loaded;
		public InterstitialAd(string adUnitId) { }
		public void LoadAd(AdRequest request) {
			// Loaded at once here; the real plug-in loads asynchronously.
			loaded = true;
			Debug.Log("Ad interstitial loaded");
		}
		public bool IsLoaded() { return loaded; }
		public void Show() {
			if (!loaded) return;
			loaded = false;
			Debug.Log("Ad interstitial shown");
		}
		public void Destroy() { loaded = false; }
	}
}
