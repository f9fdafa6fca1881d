/*
 * Runs the failure screen. Start clears the song data, requests banner and interstitial ads and,
 * in multiplayer, reports a zero result and ends that mode. OnGUI draws a full-screen background
 * and buttons that lead to MusicLoading, often showing an interstitial first. After a multiplayer
 * result only a centred leave button appears. Otherwise a second button retries the song if the
 * selected hero still has hearts.
 */
using UnityEngine;

using GoogleMobileAds.Api;

public class Failure : BgBase
{
	public Texture2D texBg;
	public GUIStyle[] btns;
	public GoogleMobileAdsScript adsScript;
	public DialogBox dialogbox;
	
    void Start()
    {
		base.Start();
		
        Global.mAudioClip = null;
        Global.mNotes = null;
    
		adsScript = (GoogleMobileAdsScript) gameObject.GetComponent(typeof(GoogleMobileAdsScript));
		if (adsScript != null)
		{
			adsScript.RequestBanner(AdPosition.Bottom);
			adsScript.RequestInterstitial();
		}
		
		// --------------------------------------------
		// Code for Multiplay
		// --------------------------------------------
		if( Global.mMultiplayMode == true ){
			gpRtpListener.getInstance().sendResult(0, 0, 0, 0 );
		    Global.endMultiplayMode( 0 );
		}

    }
    	
	void Update()
	{
        base.Update();
	}
	
	void OnGUI()
	{
		Rect rect = new Rect(0, 0, scrWidth, scrHeight);
		GUI.DrawTexture(rect, texBg);
		float btnAdjY;
		
		GUI.depth = 20;
		Vector2 size;

		Texture2D t = btns[0].normal.background;
		size.x = t.width*scrRatio;
		size.y = t.height*scrRatio;
		
		
		// multiplay fail btn - result
		if( Global.mMultiplayResult == true ){

			btnAdjY		= scrHeight/3f*2 ;

			float btnAdjX = scrWidth/2f - size.x/2;
			rect = new Rect(btnAdjX, btnAdjY, size.x, size.y);
	        // A press counts only while the dialog box is closed.
	        if (GUI.Button(rect, string.Empty, btns[0]) && dialogbox.getIsShow() == false)
	        {
				// Range(0, 10) gives 0 to 9, so > 5 shows the interstitial on 4 of 10 presses. The
				// single-player buttons use > 3 (6 in 10) and > 2 (7 in 10).
				int realexec = Random.Range(0, 10);
				if( realexec > 5 ){
		            if (adsScript != null)
		            {
						adsScript.ShowInterstitial();
		            }
				}
				
	            if (adsScript != null)
	            {
	                adsScript.HideBanner();
	            }
	
	            PlayUi();
				MusicLoading.playScene = false;    
			    Application.LoadLevel("MusicLoading");
	        }
	
		}else{

			btnAdjY		= scrHeight/3f*2 ;

			float btnAdjX = scrWidth/3f - size.x/2;
			rect = new Rect(btnAdjX, btnAdjY, size.x, size.y);
	        if (GUI.Button(rect, string.Empty, btns[0]) && dialogbox.getIsShow() == false)
	        {
				if (adsScript != null)
				{
					int realexec = Random.Range(0, 10);
					if( realexec > 3 ){
						adsScript.ShowInterstitial();
					}
					adsScript.HideBanner();
				}

				PlayUi();
				MusicLoading.playScene = false;    
			    Application.LoadLevel("MusicLoading");
	        }
	
			t = btns[1].normal.background;
			size.x = t.width*scrRatio;
			size.y = t.height*scrRatio;
	
			btnAdjX = (scrWidth/3f)*2 - size.x/2;
			rect = new Rect(btnAdjX, btnAdjY, size.x, size.y);
			if (GUI.Button(rect, string.Empty, btns[1]) && dialogbox.getIsShow() == false)
			{
				// Global.mChar is reduced by one to get the index that the heart functions take.
				int char_id = Global.mChar - 1;
				int heartcnt = Global.getHeartCountWithCheck(char_id);
				
				// With no hearts left, the dialog shows text id 0 and the scene stays. Otherwise a
				// heart is spent, and playScene = true makes MusicLoading play the song again.
				if( heartcnt <= 0 ){
					if( dialogbox != null ){
						dialogbox.show(0);
					}
				}else{
			        Global.useHeart(char_id);
					if (adsScript != null)
					{
						int realexec = Random.Range(0, 10);
						if( realexec > 2 ){
							adsScript.ShowInterstitial();
						}
						
		                adsScript.HideBanner();
					}
		
					PlayUi();
					MusicLoading.playScene = true;
		        
					Application.LoadLevel("MusicLoading");
				}
			}
		}
	}
}
