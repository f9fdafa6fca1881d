/*
 * Title scene. Start quits if there is no device id, requests an interstitial ad and begins
 * sign-in. FakeLogin then marks login done and, when no notice files are set, loads MusicSelect
 * after 2 s. When notice files exist, pages holds one texture slot per file. Update turns
 * horizontal swipes into page changes with a settling slide, GetNotice downloads the current
 * page's image one at a time, and OnGUI draws the pages, the page dots and a close button. The
 * Login coroutine posts to the server and fills the coin count, the user id and a sorted notice
 * list.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class Title : BgBase {

    public Texture2D texSplash;
    public Texture2D texNetError;
    public GUIStyle btnClose;
	
	public Texture2D[] pageIndis;
	
	/// <summary>
	/// -1 means no finger is tracked. Only a touch that begins while no finger is tracked is
	/// followed.
	/// </summary>
	private int fingerId = -1;

    private bool fLoginDone;
	
	private string[] noticeFiles;
	private Texture2D[] pages;
	private int page;
	/// <summary>
	/// Horizontal drag offset in pixels, added to the page rectangles in OnGUI.
	/// </summary>
	private float pageOffset;
	private Vector2 touchPos;
	
	private bool mDownloading;
	private bool mTransition;

    private class LoginResult
    {
        public bool result;
        public int coin;
        public string[] notice;
		public long userid;
    }

    public GoogleMobileAdsScript adsScript = null;
    public GooglePlayScript gpScript;

    // Use this for initialization
    void Start () {
        base.Start();
		
        string udid = Iap.GetUdid();
        if (udid == null || udid.Length == 0)
        {
            Application.Quit();
            return;
        }
		
        adsScript = (GoogleMobileAdsScript)GetComponent(typeof(GoogleMobileAdsScript));
        if (adsScript != null)
        {
            adsScript.RequestInterstitial();
            Global.mShowAdOnOpen = false;
        }
		
		StartLogin();
	}
	
    // Update is called once per frame
    void Update()
    {
		if(pages == null || pages.Length == 0)
		{
			return;
		}

        for (int fc = 0; fc < Input.touchCount; fc++)
        {
            Touch touch = Input.GetTouch(fc);
            switch (touch.phase)
            {
                case TouchPhase.Began:
                    if (fingerId == -1)
                    {
						fingerId = touch.fingerId;
						touchPos = touch.position;
                    }
                    break;
                case TouchPhase.Ended:
                case TouchPhase.Canceled:
                    if (fingerId == touch.fingerId)
                    {
                        fingerId = -1;
						
						// A release past one fifth of the screen width turns the page. The offset
						// shifts by a full width, so the new page starts where the drag left it
						// and then slides in. For example, width 1000 and a drag of -300 give page
						// + 1 and an offset of 700. At the first or last page the offset is kept
						// and settles back.
						if(Mathf.Abs(pageOffset) > (scrWidth/5f))
						{
							if(pageOffset < 0)
							{
								if(page < pages.Length-1)
								{
									page++;
									pageOffset += scrWidth;
								}
							}
							else
							{
								if(page > 0)
								{
									page--;
									pageOffset -= scrWidth;
								}
							}
							// GetNotice returns at once if this page is already loaded or a
							// download is in progress.
							StartCoroutine(GetNotice());
						}
                    }
                    break;
                default:
                    if (fingerId == touch.fingerId)
                    {
						// Moved and Stationary phases set the offset from the drag start.
						pageOffset = touch.position.x - touchPos.x;
                    }
                    break;
            }
        }
		
		if(fingerId < 0)
		{
			// With no finger down, the offset shrinks toward zero by about 9 times its size per
			// second, scaled by frame time. The factor is capped at 1 so the offset never passes
			// zero.
			float speed = Time.deltaTime * 9;
			if(speed > 1)
				speed = 1;
			pageOffset -= pageOffset * speed;
		}
    }

    void OnGUI()
    {
        GUI.DrawTexture(new Rect(0, 0, scrWidth, scrHeight), texSplash, ScaleMode.ScaleToFit);

        if (fLoginDone)
        {
            Vector2 sz = new Vector2();
            if (!Global.mLogin)
            {
				// Shown when login failed.
				GUI.DrawTexture(new Rect(0, 0, scrWidth, scrHeight), texNetError, ScaleMode.ScaleAndCrop);
            }
            else
            {
				if(pages != null && pages.Length > 0)
				{
					int idx = page;
					sz.x = scrWidth;
					sz.y = scrHeight;
					Rect rt = new Rect((scrWidth-sz.x)/2, (scrHeight-sz.y)/2, sz.x, sz.y);
					rt.x += pageOffset;
					if(pages[idx] != null)
					{
						GUI.DrawTexture(rt, pages[idx], ScaleMode.ScaleToFit);
					}
					
					// Neighbouring pages are drawn one screen width to each side, so they move
					// with the drag.
					if(page > 0)
					{
						float oldX = rt.x;
						idx = page-1;
						rt.x -= scrWidth;
						if(pages[idx] != null)
						{
							GUI.DrawTexture(rt, pages[idx], ScaleMode.ScaleToFit);
						}
						rt.x = oldX;
					}
					
					if(page < pages.Length-1)
					{
						idx = page+1;
						rt.x += scrWidth;
						if(pages[idx] != null)
						{
							GUI.DrawTexture(rt, pages[idx], ScaleMode.ScaleToFit);
						}
					}
					
					if(pages.Length > 1)
					{
						//page indis
						sz.x = pageIndis[0].width * scrRatio;
						sz.y = pageIndis[0].height * scrRatio;
						float x = (scrWidth-((sz.x*2f)-1)*pages.Length)/2;
						float y = scrHeight*0.9f;
						
						// Dots step right by two dot widths each; the current page uses
						// pageIndis[1] and the others use pageIndis[0].
						for(int fc = 0; fc < pages.Length; fc++)
						{
							rt = new Rect(x, y, sz.x, sz.y);
							GUI.DrawTexture(rt, pageIndis[fc == page ? 1 : 0]);
							x += sz.x * 2f;
						}
					}
				}
            }

            Texture2D btnTex = btnClose.normal.background;
            sz.x = btnTex.width * scrRatio;
            sz.y = btnTex.height * scrRatio;
            // The close button sits bottom-right with a 20 px margin. It is hidden during a
            // transition so the scene load starts only once. It goes to MusicSelect when logged in
            // and quits otherwise.
            if (!mTransition && GUI.Button(new Rect(scrWidth - sz.x - 20, scrHeight - sz.y - 20, sz.x, sz.y), "", btnClose))
            {
                PlayUi();
                if (Global.mLogin)
                {
					mTransition = true;
					Application.LoadLevelAsync ("MusicSelect");
				}
				else
				{
					Application.Quit();
				}
            }
        }
		
		if(mDownloading || mTransition)
		{
			DisplayLoading();
		}
    }

    /// <summary>
    /// On Android, starts fetching the expansion file and returns true when the main OBB path is
    /// missing. Otherwise returns false.
    /// </summary>
    private bool downloadAndroidMarketFile()
    {
        if (GooglePlayDownloader.RunningOnAndroid())
        {
            string expPath = GooglePlayDownloader.GetExpansionFilePath();
            string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
            string patchPath = GooglePlayDownloader.GetPatchOBBPath(expPath); 

            Debug.Log("ExpPath : " + expPath);
            Debug.Log("mainPath : " + mainPath);
            Debug.Log("patchPath : " + patchPath);

            if (mainPath == null)
            {
                GooglePlayDownloader.FetchOBB();
                return true;
            }
        }
        return false;
    }

    private void StartLogin()
    {
        gpScript = (GooglePlayScript)GetComponent(typeof(GooglePlayScript));
        if (gpScript != null)
        {
            gpScript.Init();
            gpScript.Signin(null);
        }

        // Marks login done without contacting the server.
        FakeLogin();
    }

    /// <summary>
    /// Skips the request when already logged in. A network error, a parse exception or a false
    /// result leaves Global.mLogin false, so OnGUI shows the error image. Notice names are sorted,
    /// so pages appear in name order.
    /// </summary>
    private IEnumerator Login()
    {
		Debug.Log("Login");

        if (!Global.mLogin)
        {
			mDownloading = true;
			
            WWWForm form = new WWWForm();
            Global.GetLoginParam(form);
			
            string url = Global.GetBaseUrl() + "login";
            WWW www = new WWW(url, form);

            yield return www;

			Debug.Log(www.text);

            if (www.error == null)
            {
				try
				{
					LoginResult result = JsonFx.Json.JsonReader.Deserialize<LoginResult>(www.text);
					
					if (result != null && result.result)
					{
						Global.mLogin = true;
						Global.mCoin = result.coin;
							
						Global.mUserId = result.userid;
						
						if(result.notice != null)
						{
							List<string> files = new List<string>(result.notice);
							files.Sort();
							noticeFiles = files.ToArray();
						}
					}
				}
				catch
				{
				}
            }
			
			mDownloading = false;
        }

        fLoginDone = true;

        // With no notices it goes straight to MusicSelect. Otherwise it creates empty page slots
        // and fetches the current page.
        if (Global.mLogin)
        {
			if(noticeFiles == null || noticeFiles.Length == 0)
			{
				mTransition = true;
				Application.LoadLevelAsync("MusicSelect");
			}
			else
			{
				pages = new Texture2D[noticeFiles.Length];
				StartCoroutine(GetNotice());
			}
        }
    }

    /// <summary>
    /// mDownloading allows only one download at a time. pageToDownload stores the result in the
    /// right slot even if the user swiped meanwhile, and a restart then fetches the new page. A
    /// failed download leaves the slot null, so a later swipe can retry.
    /// </summary>
    private IEnumerator GetNotice()
    {
        if (pages[page] == null && !mDownloading)
        {
			int pageToDownload = page;
			
			mDownloading = true;
			
            WWWForm form = new WWWForm();
            form.AddField("file", noticeFiles[pageToDownload]);
            form.AddField("bid", Global.GetBundleId());
			
            string url = Global.GetBaseUrl() + "getnotice";
            WWW www = new WWW(url, form);
            yield return www;
			
            if (www.error == null)
            {
                pages[pageToDownload] = www.texture;
            }
			
			mDownloading = false;
			if (page != pageToDownload)
				StartCoroutine(GetNotice());
        }
    }

    /// <summary>
    /// Sets the login flag without a server call. With no notices it sets mTransition, which hides
    /// the close button, and loads MusicSelect after 2 s while the splash stays visible.
    /// </summary>
    private void FakeLogin()
    {
        Debug.Log("FakeLogin");

        Global.mLogin = true;

        fLoginDone = true;

        if (noticeFiles == null || noticeFiles.Length == 0)
        {
            mTransition = true;
            StartCoroutine(DelayedLoadLevelAsync("MusicSelect", 2f));
        }
        else
        {
            pages = new Texture2D[noticeFiles.Length];
        }
    }

    private IEnumerator DelayedLoadLevelAsync(string levelName, float seconds)
    {
        // Waits the given number of seconds, then starts the asynchronous load.
        yield return new WaitForSeconds(seconds);
        Application.LoadLevelAsync(levelName);
    }
}
