/*
 * Wraps the AdMob plug-in with one banner and one interstitial. RequestBanner destroys any
 * previous banner before loading a new one at the given position. ShowInterstitial shows the
 * interstitial only once it has loaded and then starts loading the next one.
 */
using UnityEngine;
using GoogleMobileAds.Api;

public class GoogleMobileAdsScript : MonoBehaviour
{
    private const string CSTR_BANNER_ID = "YOUR_ADMOB_BANNER_ID";
    private const string CSTR_INTERSTITIAL_ID = "YOUR_ADMOB_INTERSTITIAL_ID";

    private BannerView bannerView;
    private InterstitialAd interstitial;

    public void RequestBanner(AdPosition position)
    {
        if (bannerView != null)
        {
            bannerView.Destroy();
        }
        bannerView = new BannerView(CSTR_BANNER_ID, AdSize.Banner, position);
        bannerView.LoadAd(new AdRequest.Builder().Build());
    }

    public void HideBanner()
    {
        if (bannerView != null)
        {
            bannerView.Hide();
        }
    }

    public void RequestInterstitial()
    {
        if (interstitial != null)
        {
            interstitial.Destroy();
        }
        interstitial = new InterstitialAd(CSTR_INTERSTITIAL_ID);
        interstitial.LoadAd(new AdRequest.Builder().Build());
    }

    public void ShowInterstitial()
    {
        if (interstitial == null)
        {
            RequestInterstitial();
        }
        // If the ad has not finished loading, nothing is shown and a later call tries again. After
        // showing, the field is nulled so that RequestInterstitial loads a fresh ad without
        // destroying the one just shown.
        if (interstitial.IsLoaded())
        {
            interstitial.Show();
            interstitial = null;
            RequestInterstitial();
        }
    }
}
