/*
 * Runs the song-select scene. The scene has a front page with lane buttons, vibration and speed
 * toggles and Google Play entry points, plus a panel that slides in and whose content follows
 * mPopup. Choosing a lane calls HndlLaneSelect, then RefreshList, which loads a music list from
 * the server (ReceiveList) or from a bundled JSON resource (ReceiveListFromFile). FilterList then
 * narrows it by category into mMusicList, merges saved scores and starts loading cover images.
 * Update handles the back key, the multiplayer wait timeout, touch scrolling and the easing of the
 * camera and panel, while OnGUI draws every frame and reacts to buttons. PlayGame copies the
 * chosen song into Global and loads the next scene; the multiplayer callbacks registered in Start
 * reach it through gprtmp_roomjoin.
 */
using UnityEngine;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using JsonFx.Json;

public class MusicSelect : BgBase {

	private const string krwon = "\u001B$)C\u000E?x\u000F";
	
	// String Constant Values
	private const string CSTR_VERSION = "1.0.1";

	/// <summary>
	/// Set to true in Start only in the Windows or macOS editor; it bypasses the heart check on
	/// lane buttons and invitations, the lock on a row's detail button and the lock on the easiest
	/// play button, but not the locks on the two harder play buttons.
	/// </summary>
	private bool force_OpenAll = false;

	// 음악 데이타
	private Music[] mMusics;
	/// <summary>
	/// Songs actually shown: the entries of mMusics whose album equals mCate. OnGUI, Update and the
	/// multiplayer code read its Length every frame, so it is kept as an empty array rather than
	/// null.
	/// </summary>
	private Music[] mMusicList;
	private Album[] mAlbums;
	private AlbumMusic[] mAlbumMusics;
	/// <summary>
	/// Cover cache keyed by music id. A failed server download is stored as a null value, so
	/// ContainsKey stays true and that id is not requested again during the scene.
	/// </summary>
	private Dictionary<int, Texture2D> dicImage = new Dictionary<int, Texture2D>();
	private Dictionary<int, Texture2D> dicAlbumImage = new Dictionary<int, Texture2D>();
	/// <summary>
	/// Guard flags that stop the image and album coroutines from running twice at once;
	/// mAlbumLoading also counts as processing in IsProcessing and halts the album-image scan.
	/// </summary>
	private bool mImageLoading;
	private bool mAlbumImageLoading;
	private bool mAlbumLoading;
	/// <summary>
	/// Cleared as soon as any tracked touch moves, so a finger dragging the list does not also
	/// select the row it lifts off.
	/// </summary>
	private bool touchStationary = true;
	/// <summary>
	/// Touches that began inside rectList, keyed by fingerId; only these drive scrolling, and the
	/// dictionary being empty is what lets the fling inertia run.
	/// </summary>
	private Dictionary<int, TouchData> dicTouch = new Dictionary<int, TouchData>();

	// UI
	public GUISkin skin;
	public Texture2D[] texRanks;
	public Texture2D[] texModes;
	public Texture2D bgList;

	public GUIStyle label1;
	public GUIStyle label2;
	public GUIStyle label3;
	public GUIStyle labelStar;

	public GUIStyle[] btnsTop;
	public GUIStyle[] btnLanes;
	public GUIStyle[] btnCates;
	public GUIStyle[] btnModes;

	// Pop-up 같이 보이는 다이얼로그들 //
	public GUIStyle lblCoin;
	public GUIStyle lblValue;

	public Texture2D lifeBox;
	public Texture2D[] lifes;
	public GUIStyle lifeTime;

	public Texture2D texPoint;

	public Texture2D[] texFrames;
	public Texture2D texDiffiTitle;

	public GUIStyle btnBack;
	public Texture2D texHome;

	public Font[] fonts;
	public Texture2D texModeFrame;


	// 상점 입구
	public GUIStyle[] btnShops;

	public Texture2D texLoading;


	// 모드 선택창 버튼들

	public GUIStyle btnFacebook;
	public GUIStyle btnFruitHero;

	public GUIStyle btnMoreGame;
	public GUIStyle btnGooglePlay;

	public GUIStyle btnGoogleMulti;


	public GUIStyle btnItemShop;
	public GUIStyle btnItemFullver;
	public GUIStyle btnItemOctopus;

	public GUIStyle btnItemFullLarge;


	public GUIStyle btnList;
	public GUIStyle btnListOn;

	public Texture2D albumTexture;


	public GUITexture caption;
	public Texture2D[] texsCaption;

	public GUIStyle btnClose;
	public GUIStyle btnLeft;
	public GUIStyle btnRight;

	public Texture2D[] texCoins;
	public Texture2D[] texCoinsKr;
	/// <summary>
	/// Picked in Start from texCoinsKr or texCoins according to the bundle id suffix.
	/// </summary>
	private Texture2D[] texCoinsToUse;
	public Texture2D texCoin;
	public GUIStyle btnBuy;

	public GUIStyle[] btnPlay;

	public GUIStyle btnPreplay;
	public GUIStyle[] btnDetails;
	public GUIStyle[] btnSpeed;
	public GUIStyle btnVibrate;
	public GUIStyle btnOption;
	public GUIStyle[] btnSpeedToggle;
	public GUIStyle btnVibrateTitle;
	public Texture2D texSpeed;

	// 마지막 음악 정보 //
	public int musicIdSelected;
	public int musicFeeSelected;
	public int musicCntSelected;
	private Music musicSelected;
	private Album albumSelected;

	// 코인 애니메이션 인출
	private int idxCoin;

	// 순위
	protected int sscnt = 0, scnt = 0, acnt = 0;
	
	// 선택된 항목들
	private int mCate;
	/// <summary>
	/// Zero-based difficulty; Global.mMode and the server's mode parameter are one-based, so the
	/// code adds or subtracts 1 at each boundary.
	/// </summary>
	public int mMode;
	public int mChar;
	/// <summary>
	/// Index 0 to 3 into the speed rates 1, 1.5, 2 and 3 set by SetSpeed.
	/// </summary>
	public int mSpeed;
	
	// 화면 위치
	private Rect rectList;
	/// <summary>
	/// Current left edge of the sliding panel; Update eases it toward its target each frame and the
	/// panel drawing code reads it.
	/// </summary>
	private float xBase;
	/// <summary>
	/// Scroll velocity left over from the last released touch; it decays exponentially while no
	/// finger is down and is zeroed whenever a list reloads.
	/// </summary>
	private float scrollPower;
	private float scrollPos;

	public bool mModeSelect = true;
	public bool mDiffiSelect;
	/// <summary>
	/// Which panel is open. From the OnGUI switch: 0 and 12 show the song list, 1 the coin tab, 2
	/// the album list, 3 an album's detail and 11 a song's detail; any value above 0 counts as a
	/// popup.
	/// </summary>
	public int mPopup;
	/// <summary>
	/// Panel that HndlBack jumps to once before normal back handling resumes; -1 means none.
	/// ReceiveList sets it to 11 when reopening a song after preplay.
	/// </summary>
	private int targetPopup = -1;

	public bool vibrate;

	// Processing Flags
	float rtmpWait = 0f;
	/// <summary>
	/// True while a music list download or a coin purchase request is in flight; it also stops the
	/// cover-image scan between downloads.
	/// </summary>
	private bool mDownloading;

	/// <summary>
	/// Raised by the three purchase methods and lowered only by HndlFinishTransaction; while set,
	/// IsProcessing is true and the panel UI is disabled.
	/// </summary>
	public bool mPaying;

	private float cxList;
	private float cxListBg;
	private float cyListBg;

	/// <summary>
	/// Set just before leaving the scene so IsProcessing and CanUi block further input during the
	/// level load.
	/// </summary>
	private bool transition;

	private bool googleplayLogined;
	private int baseSleepTime;

	private bool playIap;
	
	private bool escKey;
	private CharSelect charSelect;
	private bool alwayson = true;
	private Vector3 posCamera;
	/// <summary>
	/// Camera position used while the list is shown; posCamera, captured in Start, is used on the
	/// front page.
	/// </summary>
	private Vector3 posCamera2 = new Vector3(0.4329281f, 0.3680468f, -2.63534f);

	/// <summary>
	/// Decays toward zero in Update using the same easing factor as the camera.
	/// </summary>
	private float coinOffset;

	public GoogleMobileAdsScript adsScript;
	public DialogBox dialogbox;
	public GooglePlayScript gpScript;

	public ItemShopBox shopbox;
	public googlePlayBox gpbox;

	private int tapPoints;

	private bool tjViewIsShowing;
	private bool tjDirectPlayContent;
	private bool tjShouldTransition;
	
	// Main routines
	void Awake() {
        // Fills every list with an empty array before anything reads a Length.
        ClearList();

		// 초기 설정
		Global.mBgImage = null;

		// Global stores mode and character one-based, while this class works zero-based.
		mMode = Global.mMode - 1;
		mChar = Global.mChar - 1;
		mCate = Global.mCate;

		// Coming back with a song already chosen skips the front page. ChgMode(false) only swaps
		// the caption, so it is safe to call here, before Start looks up charSelect.
		if (Global.mMusicId > 0) {
			ChgMode(false);
		}
	}
	
	void Start() {
		base.Start();

		// Any other platform keeps the field's initial false.
		switch (Application.platform)
		{
		case RuntimePlatform.Android:
		case RuntimePlatform.IPhonePlayer:
			{
				force_OpenAll = false;
			}
			break;
		case RuntimePlatform.WindowsEditor:
		case RuntimePlatform.OSXEditor:
			{
				force_OpenAll = true;
			}
			break;
		}

		String bundleId = Global.GetBundleId();

		IapDroid.GooglePurchaseInit ();

		// Bundle ids ending in one of these four suffixes get the Korean coin textures.
		if (bundleId.EndsWith("RTapSK") || bundleId.EndsWith("RTapLG") || bundleId.EndsWith("RTapKT") || bundleId.EndsWith("playkr")) {
			texCoinsToUse = texCoinsKr;
		} else {
			texCoinsToUse = texCoins;
		}


		// Screens 640 pixels wide or narrower get half-size text and the smaller fonts from the
		// fonts array.
		if (scrWidth <= 640) {
			txtRatio = 0.5f;
			label1.font = fonts[1];
			label2.font = fonts[1];
			label3.font = fonts[0];
			lblCoin.font = fonts[2];
			lblValue.font = fonts[1];
			labelStar.font = fonts[0];
		}
		
		// Requires a scene object named "Select" carrying a CharSelect; ChgMode(true) calls into
		// it later.
		charSelect = GameObject.Find("Select").GetComponent<CharSelect>();
		posCamera = transform.position;
		xBase = scrWidth;
		
		cxListBg = bgList.width * scrRatio;
		cyListBg = bgList.height * scrRatio;
		
		cxList = btnList.normal.background.width * scrRatio;


		// 매직패드 멀티플레이 모드 끝나고 선곡화면 올 때 모드변경.
		if (Global.mMultiplayResult)
		{
			// 멀티모드 선곡화면 진입시 기본세팅
			mModeSelect = true;
			if (Global.mLane != 1){
				Global.mLane = 1;
			}
			ClearList();
			caption.texture = texsCaption[mModeSelect ? 0 : 1];
			
			Global.mMultiplayMode = false;
			Global.mMultiplayResult = false;
		}
		
		// Loads the list here when Awake has already left the front page, because ChgMode(false)
		// there does not load anything.
		if (!mModeSelect) {
			RefreshList();
		}
		
		// Both settings default to on when PlayerPrefs has no value.
		vibrate = Global.mVibrate = PlayerPrefs.GetInt("vibrate", 1) != 0;
		alwayson = Global.mAlwaysOn = PlayerPrefs.GetInt("alwayson", 1) != 0;

		// -999999 is treated as "not yet recorded", so the system sleep timeout is captured once
		// and kept across later visits to this scene.
		if (Global.mSleepTime == -999999) {
			Global.mSleepTime = Screen.sleepTimeout;
		}

		if (Application.systemLanguage == SystemLanguage.Korean) {
			Global.mLanguage = (int)Global.ELangType.KR;
		} else {
			Global.mLanguage = (int)Global.ELangType.EN;
		}

		// The saved speed is read only while the rate is still 1, so a rate already changed in
		// this session is kept.
		if (Global.mSpeedRate == 1f) {
			Global.mSpeedRate = PlayerPrefs.GetFloat("speed", 1f);
		}

		Global.mBuyItemAllOpen = PlayerPrefs.GetInt("BuyItemOpen", 0) != 0;
		Global.mBuyItemTime = PlayerPrefs.GetInt("BuyItemTime", 0) != 0;
		Global.mBuyItemAlbum2 = PlayerPrefs.GetInt("BuyItemAlbum2", 0) != 0;

		sscnt = PlayerPrefs.GetInt("ranksscount", 0);
		scnt = PlayerPrefs.GetInt("rankscount", 0);
		acnt = PlayerPrefs.GetInt("rankacount", 0);


		googleplayLogined = PlayerPrefs.GetInt("GPlayLogin", 0) != 0;

		// The thresholds sit halfway between the four rates SetSpeed uses, so for example 2.0 maps
		// to index 2 and 1.5 maps to index 1.
		if (Global.mSpeedRate > 2.5f) {
			mSpeed = 3;
		} else if (Global.mSpeedRate > 1.75f) {
			mSpeed = 2;
		} else if (Global.mSpeedRate > 1.25f) {
			mSpeed = 1;
		} else {
			mSpeed = 0;
		}

		// Keeps the display awake while this option is on and remembers the captured timeout in
		// baseSleepTime.
		if (alwayson) {
			baseSleepTime = Global.mSleepTime;
			Screen.sleepTimeout = (int)SleepTimeout.NeverSleep;
		}
		gpScript = (GooglePlayScript)GetComponent(typeof(GooglePlayScript));
		// The multiplayer callbacks are registered only when an earlier Google Play login was
		// saved and the GooglePlayScript component exists.
		if (googleplayLogined && gpScript != null)
		{
			gpRtpListener.getInstance().setInvitationReceive(gprtmp_accepted, gprtmp_invited);
			gpRtpListener.getInstance().setRoomWaitCallback(gprtmp_roomwait);
			gpRtpListener.getInstance().setRoomInitCallback(gprtmp_roomjoin);
			gpRtpListener.getInstance().setRoomConnectCallback(gprtmp_roommaked);
		}
		Global.loadHeart();
		adsScript = (GoogleMobileAdsScript)GetComponent(typeof(GoogleMobileAdsScript));
		gpbox = FindObjectOfType(typeof(googlePlayBox)) as googlePlayBox;

		// Global.mShowAdOnOpen limits the opening interstitial to one showing across scene
		// reloads.
		if (adsScript && !Global.mShowAdOnOpen) {
			adsScript.ShowInterstitial ();
			Global.mShowAdOnOpen = true;
		}

		// Allows both landscape orientations only.
		Screen.autorotateToPortrait = false;
		Screen.autorotateToPortraitUpsideDown = false;
		Screen.autorotateToLandscapeLeft = true;
		Screen.autorotateToLandscapeRight = true;
		Screen.orientation = ScreenOrientation.AutoRotation;
		rtmpWait = 0f;
	}

	/// <summary>
	/// Answers the exit prompt: only Yes shows the closing dialog without a close button and quits.
	/// </summary>
	private void exitCallback(DialogBox.DialogButton buttonId) {
		if (buttonId == DialogBox.DialogButton.ButtonYes) {
			dialogbox.show(998);
			dialogbox.showCloseButton = false;
			Application.Quit();
		}
	}

	void Update() {
		
#region backbuttonproc
		// Compares with the previous frame's state, so the back key acts once per press and not on
		// every frame it is held.
		if (escKey != Input.GetKey(KeyCode.Escape)) {
			escKey = Input.GetKey(KeyCode.Escape);
			if (escKey)
			{
				// On the front page with no popup, the key closes the topmost box in the order
				// Google Play box, shop box, dialog; with none open it offers to exit. Anywhere
				// else it closes the same boxes first and otherwise steps back with HndlBack.
				if (mModeSelect && mPopup <= 0)
				{
					if (!gpbox.getIsShow() && !shopbox.getIsShow () && !dialogbox.getIsShow()) {
						// With China payment the exit goes through IapDroid.exitGame and no prompt
						// is shown.
						if (Global.mChinaPayment)
						{
							IapDroid.exitGame();
							return;
						} else {

							if (adsScript != null) {
								adsScript.ShowInterstitial ();
							}
							dialogbox.show(999, exitCallback, false);
						}
					}
					else if(gpbox.getIsShow()){
						gpbox.hide();
					}
					else if(shopbox.getIsShow()) {
						shopbox.hide();
					}
					else {
						dialogbox.hide();
					}
				}
				else
				{
					if (!gpbox.getIsShow() && !shopbox.getIsShow () && !dialogbox.getIsShow()) {
						HndlBack();
					}
					else if(gpbox.getIsShow()){
						gpbox.hide();
					}
					else if(shopbox.getIsShow()) {
						shopbox.hide();
					}
					else {
						dialogbox.hide();
					}
				}
				// Skips scrolling and easing for the frame the key went down.
				return;
			}
			
		}
#endregion

		#region 멀티서버 파일로딩 수행중 타임아웃 설정
		// Counts the room wait down each frame; when it runs out the room is left and a dialog is
		// shown.
		if(rtmpWait > 0f)
		{
			rtmpWait -= Time.deltaTime;
			
			if(rtmpWait <= 0f)
			{
				// time out.
				gpRtpListener.getInstance().LeaveRoom();
				dialogbox.show(222);
				return;
			}
			
		}
		#endregion
		
		#region scroll
		// Touch positions have y growing upward, while rectList uses GUI coordinates, hence the
		// flip before the Contains test.
		foreach(var t in Input.touches) {
			TouchData a = null;
			dicTouch.TryGetValue(t.fingerId, out a);
			
			// On release, the last frame's movement becomes the fling velocity.
			if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) {
				if (a != null) {
					scrollPower = a.dir.y;
					dicTouch.Remove(a.fingerId);
				}
			} else if (t.phase == TouchPhase.Began) {
				
				Vector2 pos = t.position;
				pos.y = Screen.height - pos.y;
				
				if (rectList.Contains(pos)) {
					a = new TouchData();
					a.fingerId = t.fingerId;
					a.pos = t.position;
					a.dir = Vector2.zero;
					dicTouch.Add(a.fingerId, a);
					touchStationary = true;
				}
			} else {
				// Stationary touches also reach this branch, but only Moved clears
				// touchStationary.
				if (t.phase == TouchPhase.Moved) {
					touchStationary = false;
				}
				if (a != null) {
					// dir holds the movement since the previous frame, and scrollPos follows it
					// directly, so moving the finger up by 10 pixels adds 10 to the offset.
					a.dir = t.position - a.pos;
					a.pos = t.position;
					scrollPos += a.dir.y;
				}
			}
		}
		
		// Inertia runs only with no tracked finger: the offset advances by scrollPower × deltaTime
		// × 50, and the velocity loses deltaTime of itself each frame, about 1/60 per frame at 60
		// fps.
		if (dicTouch.Count == 0) {
			scrollPos += scrollPower * Time.deltaTime * 50;
			scrollPower -= scrollPower * Time.deltaTime;
		}

		// The upper scroll limit is content height minus visible height, never below 0. The
		// album-detail row height of 60 × txtRatio has to match GUIDrawAlbumDetail.
		float submax;
		switch (mPopup) {
		case 3:
			submax = Mathf.Max(0f, 60f * txtRatio * mAlbumMusics.Length - rectList.height);
			break;
		case 2:
			submax = Mathf.Max(0f, GetListCellHeight() * mAlbums.Length - rectList.height);
			break;
		default:
			submax = Mathf.Max(0f, GetListCellHeight() * mMusicList.Length - rectList.height);
			break;
		}
		scrollPos = Mathf.Clamp(scrollPos, 0f, submax);
		
		// Eases by 9 × deltaTime of the remaining distance each frame, capped at 1; at 60 fps that
		// covers 15% of the gap per frame.
		float pct = Time.deltaTime * 9;
		if (pct > 1f) {
			pct = 1f;
		}
		
		Vector3 pv = mModeSelect ? posCamera : posCamera2;
		Vector3 dv = pv - transform.position;
		transform.position += dv * pct;
		
		// On the front page with no popup, or a popup value above 90, the panel parks just off the
		// right edge; otherwise it slides in until its right edge meets the screen edge.
		float xTarget = mModeSelect && (mPopup == 0 || mPopup > 90) ? scrWidth : scrWidth - cxListBg;
		float dx = xTarget - xBase;
		xBase += dx * pct;

		coinOffset -= coinOffset * pct;

		#endregion
	}
	
	/// <summary>
	/// Arms the multiplayer timeout that Update counts down; any value of 0 or less disarms it.
	/// </summary>
	public void setRtmpWaitTime(float wtime)
	{
		rtmpWait = wtime;
	}
	
	#region Invitation functions
	/// <summary>
	/// Sign-in result for the single-player Google Play button: it closes the waiting dialog, then
	/// opens the Google Play box (found lazily if needed) or shows dialog 111.
	/// </summary>
	public void gplogin(bool logined)
	{
		dialogbox.hideForce();
		if (logined) {
			if (!gpbox) {
				gpbox = FindObjectOfType(typeof(googlePlayBox)) as googlePlayBox;
			}
			gpbox.show ();
		} else {
			dialogbox.show(111);
		}
	}
	/// <summary>
	/// Same as gplogin but opens the box in its multiplayer view.
	/// </summary>
	public void gploginmp(bool logined)
	{
		dialogbox.hideForce();
		if (logined) {
			if (!gpbox) {
				gpbox = FindObjectOfType(typeof(googlePlayBox)) as googlePlayBox;
			}
			gpbox.showMulti();
		} else {
			dialogbox.show(111);
		}
	}
	
	/// <summary>
	/// Invitation-accepted hook; returning false with no hearts left refuses the game. Unlike
	/// gprtmp_invitecb, it does not look at force_OpenAll.
	/// </summary>
	public bool gprtmp_accepted()
	{
		if (Global.getHeartCount(mChar) <= 0) {
			dialogbox.show(0);
			return false;
		}
		dialogbox.show(201);
		dialogbox.showCloseButton = false;
		return true;
	}

	/// <summary>
	/// Prompts with the inviter's display name and sends the answer to gprtmp_invitecb; it returns
	/// quietly when the listener holds no invitation.
	/// </summary>
	public void gprtmp_invited()
	{
		Invitation inv = gpRtpListener.getInstance().getLastInvitation();
		if (inv == null)
			return;
		dialogbox.show(inv.Inviter.DisplayName + "님이 멀티플레이 게임에 초대했습니다. 같이 게임하시겠습니까?", gprtmp_invitecb, true);
	}

	public void gprtmp_invitecb(DialogBox.DialogButton btnid)
	{
		Invitation inv = gpRtpListener.getInstance().getLastInvitation();
		if (inv == null)
			return;

		// Close and No both decline. Yes checks hearts and then accepts; the waiting dialog's
		// result callback leaves the room if the player cancels, and gprtmp_roommaked receives the
		// outcome.
		switch (btnid) {
		case DialogBox.DialogButton.ButtonClose:
		case DialogBox.DialogButton.ButtonNo:
			gpRtpListener.getInstance().declineInvitation(inv.InvitationId);
			break;
		case DialogBox.DialogButton.ButtonYes:
			if (!force_OpenAll && Global.getHeartCount(mChar) <= 0) {
				dialogbox.show(0);
			} else {
				dialogbox.show(201);
				dialogbox.setResultCallback(gprtmp_cancelmake);
				gpRtpListener.getInstance().acceptInvitation (inv.InvitationId, gprtmp_roommaked);
			}
			break;
		}
	}
	
	/// <summary>
	/// Cancelling the wait stops the timeout and leaves the room.
	/// </summary>
	public void gprtmp_cancelmake(DialogBox.DialogButton btnid)
	{
		setRtmpWaitTime(-1f);
		gpRtpListener.getInstance().LeaveRoom();
	}
	
	/// <summary>
	/// Room result callback; the timeout is stopped whether or not the room was made.
	/// </summary>
	public void gprtmp_roommaked(bool maked)
	{
		setRtmpWaitTime(-1f);
		
		gpRtpListener gp = gpRtpListener.getInstance();
		
		if (maked)
		{
			// Only the host picks the match; a guest just updates the text and waits for
			// gprtmp_roomjoin through the room-init callback registered in Start.
			if (gp.isHost)
			{
				// 랜덤 박자, 모드 선곡
				int iRand, iDifficult, iSongId;
				int iTypeChk = 0;

				// Integer Random.Range excludes its upper bound, so iRand is 0 or 1 here, and the
				// switch turns that into lane 1 or 4.
				iRand = UnityEngine.Random.Range(0, 2);
				iDifficult = 1;
				
				switch(iRand)
				{
				case 0: iRand = 1; break;
				case 1: iRand = 4; break;
				case 2: iRand = 5; break;
				case 3: iRand = 6; break;
				}
				
				// Lanes above 1 get a random difficulty of 1 or 2; lane 1 keeps 1.
				if (iRand > 1) {
					iDifficult = UnityEngine.Random.Range(1, 3);
				}
				
				Global.mLane = iRand;
				mMode = iDifficult - 1;
				// Always reads the bundled list file, so host and guest pick from and look up the
				// same local data for a given lane and mode.
				ReceiveListFromFile();
				
				iTypeChk = UnityEngine.Random.Range(0, mMusicList.Length);
				iSongId = mMusicList[iTypeChk].musicid;
				
				Debug.Log("Multiplay Select : " + iRand + "line , difficult=" + iDifficult + " , song id=" + iSongId);
				gp.sendInit(iRand, iDifficult, iSongId);
				// The host starts through the same path the guest takes on receiving sendInit,
				// using the values it just sent.
				gprtmp_roomjoin(iRand, iDifficult, iSongId);
			}
			dialogbox.setText(203);
		}
		else
		{
			// On failure: a started invite of the player's own shows dialog 221; otherwise an open
			// dialog is simply closed, and if none is open dialog 220 is shown.
			if (gp.getProgress() > 0f && gp.getIsMyInvite())
			{
				dialogbox.hideForce();
				dialogbox.show(221);
			}
			else if(dialogbox.isShow)
			{
				dialogbox.hideForce();
			}
			else
			{
				dialogbox.show(220);
			}
		}
	}

	/// <summary>
	/// Below 50 percent the waiting text depends on who sent the invitation; from 50 on a single
	/// text is used.
	/// </summary>
	public void gprtmp_roomwait(float percent)
	{
		if (percent < 50) {
			if (gpRtpListener.getInstance ().getIsMyInvite ()) {
				dialogbox.setText (204);
			} else {
				dialogbox.setText (202);
			}
		} else {
			dialogbox.setText (203);      
		}
	}
	
	/// <summary>
	/// Applies the received lane and one-based difficulty, reloads the local list and looks the
	/// song up by id; if it is not in that list, the room is left instead of starting.
	/// </summary>
	public void gprtmp_roomjoin(int line, int mode, int music_id)
	{
		Debug.Log ("Multiplay Receive : " + line + "line , difficult=" + mode + " , song id=" + music_id);
		
		Global.mLane = line;
		mMode = mode-1;
		ReceiveListFromFile();
		
		// 재생
		musicSelected = null;

		foreach (Music m in mMusicList) {
			if (m.musicid == music_id) {
				musicSelected = m;
				musicIdSelected = m.musicid;
				musicFeeSelected = m.fee;
				musicCntSelected = m.cnt;
				break;
			}
		}

		if (musicSelected != null) {
			Global.startMultiplayMode();
			PlayGame(musicSelected, false);
		} else {
			gpRtpListener.getInstance().LeaveRoom();
		}
	}
	#endregion  

	#region Application Pause Controls
	void OnApplicationPause(bool pause) {
		Debug.Log("C#: Application Pause: " + pause + " expected transition: " + tjShouldTransition);
	}
	#endregion
	
	void OnDisable() {
	}
	
	
	
	// UI routines
	void OnGUI() {
		// Drawn in two layers: front-page controls while mModeSelect is set, and the sliding panel
		// whenever the list or a popup is shown; shop and dialog boxes being open suppress most
		// button actions.
		float x = 0;
		float y = 0;
		float cy = 0;
		Vector2 sz;
		
		GUI.skin = skin;
		
		GUI.depth = 20;
		
		// Four 60-unit icons along the top right, spaced 80 units apart from the right margin;
		// each acts only when no shop or dialog box is open.
		if (mModeSelect && mPopup <= 0) {
			
			Texture2D tex = btnItemOctopus.normal.background;
			btnItemOctopus.fixedWidth = 60*scrRatio;
			btnItemOctopus.fixedHeight = 60*scrRatio;
			sz.x = btnItemOctopus.fixedWidth;
			sz.y = btnItemOctopus.fixedHeight;
			Rect rb = new Rect(scrWidth - sz.x - 80*scrRatio - 18*scrRatio, 22*scrHeightRatio, sz.x, sz.y);
			if (GUI.Button(rb, "", btnItemOctopus)
			&& !shopbox.getIsShow() && !dialogbox.getIsShow()) {
				Application.OpenURL("https://play.google.com/store/apps/details?id=com.calbebex.FruitExtend");
			}

			tex = btnItemFullver.normal.background;
			btnItemFullver.fixedWidth = 60*scrRatio;
			btnItemFullver.fixedHeight = 60*scrRatio;
			sz.x = btnItemFullver.fixedWidth;
			sz.y = btnItemFullver.fixedHeight;
			rb = new Rect(scrWidth - sz.x - 160*scrRatio - 18*scrRatio, 22*scrHeightRatio, sz.x, sz.y);
			if (GUI.Button(rb, "", btnItemFullver) 
			&& !shopbox.getIsShow() && !dialogbox.getIsShow()) {
				Application.OpenURL("https://play.google.com/store/apps/details?id=com.calbebex.beathero_GooglePlay");
			}

			tex = btnMoreGame.normal.background;
			btnMoreGame.fixedWidth = 60*scrRatio;
			btnMoreGame.fixedHeight = 60*scrRatio;
			sz.x = btnMoreGame.fixedWidth;
			sz.y = btnMoreGame.fixedHeight;
			rb = new Rect(scrWidth - sz.x - 18*scrRatio, 22*scrHeightRatio, sz.x, sz.y);
			if (GUI.Button(rb, "", btnMoreGame)
			&& !shopbox.getIsShow() && !dialogbox.getIsShow()) {
				Application.OpenURL("market://search?q=pub:WelreLin");
			}

			tex = btnItemShop.normal.background;
			btnItemShop.fixedWidth = 60*scrRatio;
			btnItemShop.fixedHeight = 60*scrRatio;
			sz.x = btnItemShop.fixedWidth;
			sz.y = btnItemShop.fixedHeight;
			rb = new Rect(scrWidth - sz.x - 240*scrRatio - 18*scrRatio, 22*scrHeightRatio, sz.x, sz.y);
			if (GUI.Button(rb, "", btnItemShop)
			&& !shopbox.getIsShow() && !dialogbox.getIsShow()) {
				shopbox.show();
			}
		} else {
			GUI.enabled = !IsProcessing();
		}
		
		GUI.enabled = !IsPopUp();
		
		x = 0;
		y = scrHeight * ((IsPopUp() || !mModeSelect) ? 0.9f : 0.65f);
		float yoff = btnsTop[0].normal.background.height * scrRatio;
		for (int i = 0; i < btnsTop.Length; ++i) {
			// Without a server connection only the first top button, the help page, is drawn.
			if (!Global.mConnectServer && (i == 1))
				break;
			GUIStyle btn = btnsTop[i];
			sz.x = btn.normal.background.width * scrRatio * 0.8f;
			sz.y = btn.normal.background.height * scrRatio * 0.8f;
			
			if (mModeSelect) {
				y = 5 * scrRatio;

				if (GUI.Button(new Rect(x, y, sz.x, sz.y), "", btn) && CanUi()
				&& !shopbox.getIsShow() && !dialogbox.getIsShow()) {
					PlayUi();

					// Button 0 clears the invitation callback and opens the Help scene through the
					// Clear scene; button 1 opens the album list with China payment and the coin
					// tab otherwise.
					switch(i) {
					case 0:
						//안내페이지
						transition = true;
						Clear.nextScene = "Help";
						gpRtpListener.getInstance().setInvitationCallback(null);
						Application.LoadLevel("Clear");
						break;
					case 1:
						if (Global.mChinaPayment) {
							mPopup = 2;
							RefreshAlbumList();
						} else {
							mPopup = 1;
						}
						break;
					}
				}
			}
		}

			
		// 곡목록
		if (!IsPopUp() && mModeSelect) {
			x = 0;
			y = scrHeight;

			y += 3 * scrHeightRatio;
			// Button 0 is drawn 1.2 times larger at the right edge; the rest are 0.8 times size
			// and run left to right from x = 3.
			for (int j = 0; j < btnLanes.Length; ++j) {
				GUIStyle btn = btnLanes[j];
				if (j == 0) {
					sz.x = btn.normal.background.width * scrRatio * 1.2f;
					sz.y = btn.normal.background.height * scrHeightRatio * 1.2f;
				} else {
					sz.x = btn.normal.background.width * scrRatio * 0.8f;
					sz.y = btn.normal.background.height * scrHeightRatio * 0.8f;
				}

				if (j == 0) {
					x = scrWidth - sz.x;
				} else {
					x = 3 + (sz.x + 2) * (j - 1);
				}
				if (GUI.Button(new Rect(x, y-sz.y, sz.x, sz.y), "", btn) 
				&& CanUi() 
				&& !shopbox.getIsShow() && !dialogbox.getIsShow()
				&& !gpbox.getIsShow()) {
					if (!force_OpenAll && Global.getHeartCount(mChar) <= 0) {
						dialogbox.show(0);
					} else {
						PlayUi();
						// Maps the button index to a lane: button 0 gives lane 1, and button j ≥ 1
						// gives lane j + 3, so button 1 is lane 4 and button 2 is lane 5.
						int iPos = j + 3;
						if (iPos <= 3) {
							iPos = 1;
						}
						Global.mLane = iPos;
						HndlLaneSelect();
					}
				}
			}


			y = 110 * scrHeightRatio;
			Texture2D tex = btnVibrate.normal.background;
			sz.x = tex.width * scrRatio * 0.9f; sz.y = tex.height * scrHeightRatio * 0.9f;
			Rect rb = new Rect(55*scrRatio, y, sz.x, sz.y);
			if (!shopbox.getIsShow() && !dialogbox.getIsShow()) {
				// A change shows up as vibrate differing from Global.mVibrate; it is then saved
				// and, when switched on, the phone vibrates once as feedback. While a box is open
				// a plain texture is drawn instead, so the value cannot change.
				vibrate = GUI.Toggle(rb, vibrate, "", btnVibrate);
				if (vibrate != Global.mVibrate && !shopbox.getIsShow() && !dialogbox.getIsShow()) {
					PlayUi();
					Global.mVibrate = vibrate;
					PlayerPrefs.SetInt("vibrate", Global.mVibrate ? 1 : 0);
					if (Global.mVibrate) {
						Handheld.Vibrate();
					}
				}
			} else {
				if (Global.mVibrate) {
					tex = btnVibrate.active.background;
				}
				GUI.DrawTexture(rb, tex);
			}
			
			tex = btnVibrateTitle.normal.background;
			sz.x = tex.width * scrRatio * 0.75f; sz.y = tex.height * scrHeightRatio * 0.75f;
			rb = new Rect(1*scrRatio, y+12*scrHeightRatio, sz.x, sz.y);
			if (!shopbox.getIsShow() && !dialogbox.getIsShow()) {
				// The toggle's return value is discarded, so this title only mirrors the current
				// vibrate state.
				GUI.Toggle(rb, vibrate, "", btnVibrateTitle);
			} else {
				GUI.DrawTexture(rb, tex);
			}
		
			y = 60 * scrHeightRatio;
			tex = btnSpeedToggle[mSpeed].normal.background;
			sz.x = tex.width * scrRatio; sz.y = tex.height * scrHeightRatio;
			rb = new Rect(sz.x+5*scrRatio, y+10*scrHeightRatio, sz.x, sz.y);
			if (GUI.Button(rb, "", btnSpeedToggle[mSpeed]) 
			&& !shopbox.getIsShow() && !dialogbox.getIsShow()) {
				PlayUi();
				// Cycles through the speeds; SetSpeed wraps index 4 back to 0.
				SetSpeed(mSpeed+1);
			}
			
			tex = texSpeed;
			sz.x = tex.width * scrRatio * 0.75f; sz.y = tex.height * scrHeightRatio * 0.75f;
			rb = new Rect(1*scrRatio, rb.y + 10*scrHeightRatio, sz.x, sz.y);
			GUI.DrawTexture(rb, tex);

			y = 170 * scrHeightRatio;
			tex = btnGooglePlay.normal.background;
			btnGooglePlay.fixedWidth = 54.6f * scrRatio;
			btnGooglePlay.fixedHeight = 40.6f * scrRatio;
			sz.x = btnGooglePlay.fixedWidth;
			sz.y = btnGooglePlay.fixedHeight;
			rb = new Rect(10*scrRatio, y, sz.x, sz.y);
			if (GUI.Button(rb, "", btnGooglePlay)
			&& !shopbox.getIsShow() && !dialogbox.getIsShow()) {

				// In the Windows editor sign-in is skipped and the box opens directly.
				if (Application.platform == RuntimePlatform.WindowsEditor) {
					dialogbox.show(110);
					dialogbox.showCloseButton = false;
					gplogin(true);
				} else {

					
					// The login flag is re-read from PlayerPrefs on each click, not taken from the
					// value read in Start.
					googleplayLogined = PlayerPrefs.GetInt("GPlayLogin", 0) != 0;
					
					if (!googleplayLogined) {
						gpScript.Init();
						dialogbox.show(110);
						dialogbox.showCloseButton = false;
						gpScript.Signin(gplogin);
					} else {
						gplogin(true);
					}
					
				}
			}

			rb = new Rect(rb.x, rb.yMax + 5*scrRatio, sz.x, sz.y);
			if (GUI.Button(rb, "", btnGoogleMulti)
			&& !shopbox.getIsShow() && !dialogbox.getIsShow()) {
				googleplayLogined = PlayerPrefs.GetInt("GPlayLogin", 0) != 0;
				if (!googleplayLogined) {
					gpScript.Init();
					dialogbox.show(110);
					dialogbox.showCloseButton = false;
					gpScript.Signin(gploginmp);
				} else {
					gploginmp(true);
				}
			}
			
			GUIShowLife(mChar);
			
			GUIStyle s = GUI.skin.GetStyle("Label");
			s.alignment = TextAnchor.MiddleRight;
			s.normal.textColor = Color.white;
			s.fontSize = (int)(12 * scrRatio);
			GUI.Label (new Rect(scrWidth * 3 / 4, 1 * scrRatio, scrWidth / 4 - 3 * scrRatio, 14 * scrRatio), "v " + CSTR_VERSION, s);
		}

		
		// The panel is drawn whenever the list is active or a popup is open, starting at the eased
		// xBase.
		if (!mModeSelect || mPopup > 0) {
			x = xBase;
			y = yoff;
			cy = x;

			// The background is at most one screen high and sits on the bottom edge.
			float bgheight = Mathf.Min(scrHeight, cyListBg);
			y = scrHeight - bgheight;
			Rect rectBg = new Rect(x, y, cxListBg, bgheight);
			GUI.DrawTexture(rectBg, bgList);

			GUI.enabled = !IsProcessing();

			switch (mPopup) {
			case 0:
			case 12:
				GUIDrawSongList(x, cy, y, yoff);
				break;
			case 1:
			case 2:
			case 3:
				if (mPopup == 1) {
					Global.ResumeAdvertisement();
				}

				Rect rbg = new Rect(15*scrRatio, scrHeight-30, 400, 20 );
				GUI.Label(rbg, "USERID_" + Global.mUserId, label3);

				float cx0 = x + cxListBg / 2;
				x = x + (38) * scrRatio;
				cy = x;	// 목록의 왼쪽 위치.
				y = y + (32) * scrRatio;
				// With China payment the coin tab (index 0) is skipped, so only the album tab is
				// drawn.
				for(int i = Global.mChinaPayment ? 1 : 0 ; i < btnShops.Length; ++i) {
					
					Texture2D tex = btnShops[i].normal.background;
					sz.x = tex.width * scrRatio; sz.y = tex.height * scrRatio;
					
					// The ternary equals (mPopup == 1) == (i == 0): tab 0 shows on in the coin
					// popup and tab 1 in popups 2 and 3. A toggle result that differs from this
					// means the tab was clicked.
					bool b = GUI.Toggle(new Rect(x, y, sz.x, sz.y), (((mPopup == 1) ^ (i == 0)) ? false : true), "", btnShops[i]);
					if (((mPopup == 1) == (i == 0)) != b) {
						PlayUi();
						switch (i) {
						case 0:	// Coin
							mPopup = 1;
							break;
						case 1:	// Premium
							// Reloads albums only when coming from the coin tab, so clicking the
							// tab again while on 2 or 3 does nothing.
							if (mPopup < 2) {
								mPopup = 2;
								RefreshAlbumList();
							}
							break;
						}
					}
					// Each next tab starts at 91% of the previous width, so neighbouring tabs
					// overlap slightly.
					x += sz.x * 0.91f;
					yoff = sz.y;
				}

				// 목록, 상세창 위치
				x = cy+12*scrRatio;	// 목록의 왼쪽 위치.
				y = y + yoff;
				switch (mPopup) {
				case 1:
					break;
				case 2:
					x = xBase + cxListBg - cxList;
					y = y + 6;
					GUIDrawAlbumList(x, y, 3);
					break;
				case 3:
					float g = 35 * scrRatio;
					y = y + g;
					GUIDrawAlbumDetail(x, y);
					break;
				}
				break;
			case 11:
				if (!transition) {
					Global.ResumeAdvertisement();
				}
				GUIDrawSongDetail(x, cy, y, yoff);
				break;
			}

			// Draws the loading overlay over the panel while any download, payment or transition
			// is pending.
			if (IsProcessing()) {
				DisplayLoading();
			}
		}
		
		if (!mModeSelect || mPopup > 0) {
			GUI.enabled = !IsProcessing();
			Texture2D tex = btnBack.normal.background;
			sz.x = tex.width * scrRatio * 0.7f; sz.y = tex.height * scrRatio * 0.7f;
			Rect rb = new Rect(scrWidth - sz.x - 10 * scrRatio, 3 * scrRatio, sz.x, sz.y);
			// Closes boxes in the same order as the back key, and steps back only when none is
			// open.
			if (GUI.Button(rb, "", btnBack)) {
				if (!gpbox.getIsShow() && !shopbox.getIsShow () && !dialogbox.getIsShow()) {
					HndlBack();
				} else if(gpbox.getIsShow()){
					gpbox.hide();
				} else if(shopbox.getIsShow()) {
					shopbox.hide();
				} else {
					dialogbox.hide();
				}
			}
		} else {
			Texture2D tex = texHome;
			sz.x = tex.width * scrRatio; sz.y = tex.height * scrRatio;
			Rect rb = new Rect(0,0,sz.x, sz.y);
			GUI.DrawTexture(rb, tex);
		}
	}
	
	/// <summary>
	/// Album covers come only from the server; music covers come from the server or from Resources,
	/// depending on the connection.
	/// </summary>
	private void StartLoadImages() {
		if (Global.mConnectServer) {
			StartCoroutine(LoadAlbumImages());
		}
		LoadImages();
	}
	
	private void LoadImages() {
		if (Global.mConnectServer) {
			StartCoroutine(LoadImagesFromServer());
		} else {
			LoadImagesFromFile();
		}
	}
	
	/// <summary>
	/// Draws the category tabs and the scrolling song rows. Changing category only refilters the
	/// songs already loaded and returns to popup 0.
	/// </summary>
	private void GUIDrawSongList(float x, float xv, float y, float yv) {
		Vector2 sz;
		sz.x = 0; 
		sz.y = 0;

		x += 38 * scrRatio;
		xv = x;    // 목록, 상세창 위치
		y = y + (42) * scrRatio;
		x = x + (110) * scrRatio;
		Texture2D tex;
		for (int i = 0; i < btnCates.Length; ++i) {
			
			tex = btnCates[i].normal.background;
			sz.x = tex.width * scrRatio * 0.9f; sz.y = tex.height * scrRatio * 0.9f;

			bool b = GUI.Toggle(new Rect(x, y, sz.x, sz.y), (i == mCate ? true : false), "", btnCates[i]);
			if (!IsProcessing() && i == mCate != b) {
				PlayUi();
				mCate = i;
				mPopup = 0;
				FilterList();
			}
			x += sz.x + 3 * scrRatio;
			yv = sz.y;
		}

		// 목록, 상세창 위치
		y = y + yv;
		x = xBase + cxListBg - cxList;
		y++;
		// The list is right-aligned in the panel, at 88% of the list button width, and runs to the
		// bottom of the screen.
		Rect rectList_ = new Rect(x, y, cxList * 0.88f, scrHeight - y);
		// A zero-height rectangle is ignored, so Update keeps hit-testing against the last real
		// list area.
		if (rectList_.height != 0f) {
			rectList = rectList_;
		}

		// With no songs in the category, a large store button is drawn in the list's centre
		// instead of rows.
		if (mMusicList.Length == 0) {
			GUIStyle s = GUI.skin.GetStyle("Label");
			s.alignment = TextAnchor.MiddleCenter;
			tex = btnItemFullLarge.normal.background;
			btnItemFullLarge.fixedWidth = 250*scrRatio*0.8f;
			btnItemFullLarge.fixedHeight = 250*scrRatio*0.8f;
			sz.x = btnItemFullLarge.fixedWidth;
			sz.y = btnItemFullLarge.fixedHeight;
			Rect rb = new Rect(x + rectList_.width / 2 - sz.x / 2, 
			                   y + rectList_.height / 2 - sz.y / 2, 
			                   sz.x, sz.y);
			if (GUI.Button(rb, "", btnItemFullLarge)) {
				Application.OpenURL("https://play.google.com/store/apps/details?id=com.calbebex.beathero_GooglePlay");
			}
			return;
		}

		
		sz = new Vector2(rectList_.width, GetListCellHeight());
		// The content is at least as tall as the view, so a short list does not produce a negative
		// scroll range.
		Rect rectContent= new Rect(0f, 0f, sz.x, Mathf.Max(rectList_.height, sz.y * mMusicList.Length));
		y = 0;
		GUI.BeginScrollView(rectList_, new Vector2(0f, scrollPos), rectContent);
		float cx2 = 5 * scrRatio;
		float adjust = cx2 * txtRatio;
		float adjRank = 155 * scrRatio;
		float cust = texFrames[0].width * txtRatio;
		float bgcy = sz.y - 6 * scrRatio;
		float cy2 = (sz.y - cust) / 2 * scrRatio * 0.8f;
		float cy3 = (sz.y - bgcy) / 2 * scrRatio * 0.8f;

		foreach (Music m in mMusicList) {
			GUI.BeginGroup(new Rect(0f, y, sz.x, sz.y));

			// In the Windows editor every row gets fixed sample scores and ranks, so all badges
			// and unlocked buttons appear.
			if (Application.platform == RuntimePlatform.WindowsEditor) {
				m.score = 12345678;
				m.rank = 0;
				m.score_mode[0] = 12345678;
				m.rank_mode[0] = 0;
				m.score_mode[1] = 10000;
				m.rank_mode[1] = 3;
				m.score_mode[2] = 123456;
				m.rank_mode[2] = 2;
				m.score_mode[3] = 1234567;
				m.rank_mode[3] = 1;
			}

			// btnDetails 개수로 설정
			int idx = 1;

			tex = btnDetails[idx].normal.background;
			Vector2 cngo;
			cngo.x = tex.width * scrRatio; cngo.y = tex.height * scrRatio;
			float ygo = sz.y - cngo.y - adjust + cngo.y / 2 - 5f * scrRatio;
			// The detail button is live when opening is forced, on lane 1, or when any of modes 0
			// to 2 has a score. Otherwise a locked button, sized to the same height with its
			// aspect kept, shows dialog 1.
			if (force_OpenAll || Global.getForceOpenMode() || Global.mLane == 1 || m.score_mode[0] > 0 || m.score_mode[1] > 0 || m.score_mode[2] > 0) {
				if (GUI.Button(new Rect(sz.x - cngo.x - adjust * 2, sz.y - cngo.y - adjust, cngo.x, cngo.y), "", btnDetails[idx])) {
					PlayUi();
					mPopup = 11;
					musicSelected = m;
					musicIdSelected = m.musicid;
					musicFeeSelected = m.fee;
					musicCntSelected = m.cnt;
					UpdateMusicOpened(musicSelected, Global.mLane);
				}
			} else {
				tex = btnPlay[3].normal.background;
				Vector2 sz2;
				sz2.x = tex.width * scrRatio * cngo.y / (tex.height * scrRatio);
				sz2.y = cngo.y;
				if (GUI.Button(new Rect(sz.x - cngo.x / 2 - sz2.x / 2 - adjust * 2, sz.y - cngo.y - adjust, sz2.x, sz2.y), "", btnPlay[3])) {
					dialogbox.show(1);
				}
			}


			float ytiny = 0.45f * scrRatio;
			float yabsolutetiny = 0.1f * scrRatio;

			// Off lane 1 the badge shows the highest mode with a score, checked from 3 down to 1,
			// and only when its rank index fits texRanks. On lane 1 the overall rank is used.
			if (Global.mLane != 1) {
				if (m.score_mode[3] > 0 && m.rank_mode[3] < texRanks.Length) {
					tex = texRanks[m.rank_mode[3]];
					Vector2 sz_ = new Vector2(tex.width * yabsolutetiny, tex.height * yabsolutetiny);
					GUI.DrawTexture(new Rect(sz.x - adjRank - sz_.x, ygo - sz_.y / 2, sz_.x, sz_.y), tex);

					Texture2D texMode = texModes[3];
					Vector2 sz2xx = new Vector2(texMode.width * yabsolutetiny * ytiny, texMode.height * yabsolutetiny * ytiny);
					
					GUI.DrawTexture(new Rect(sz.x - adjRank - sz_.x - sz2xx.x + 10f * scrRatio, ygo - sz2xx.y / 2, sz2xx.x, sz2xx.y), texMode);
				}else if (m.score_mode[2] > 0 && m.rank_mode[2] < texRanks.Length) {
					tex = texRanks[m.rank_mode[2]];
					Vector2 sz_ = new Vector2(tex.width * yabsolutetiny, tex.height * yabsolutetiny);
					GUI.DrawTexture(new Rect(sz.x - adjRank - sz_.x, ygo - sz_.y / 2, sz_.x, sz_.y), tex);

					Texture2D texMode = texModes[2];
					Vector2 sz2xx = new Vector2(texMode.width * yabsolutetiny * ytiny, texMode.height * yabsolutetiny * ytiny);
					
					GUI.DrawTexture(new Rect(sz.x - adjRank - sz_.x - sz2xx.x + 10f * scrRatio, ygo - sz2xx.y / 2, sz2xx.x, sz2xx.y), texMode);
				}else if (m.score_mode[1] > 0 && m.rank_mode[1] < texRanks.Length) {
					tex = texRanks[m.rank_mode[1]];
					Vector2 sz_ = new Vector2(tex.width * yabsolutetiny, tex.height * yabsolutetiny);
					GUI.DrawTexture(new Rect(sz.x - adjRank - sz_.x, ygo - sz_.y / 2, sz_.x, sz_.y), tex);

					Texture2D texMode = texModes[1];
					Vector2 sz2xx = new Vector2(texMode.width * yabsolutetiny * ytiny, texMode.height * yabsolutetiny * ytiny);
					
					GUI.DrawTexture(new Rect(sz.x - adjRank - sz_.x - sz2xx.x + 10f * scrRatio, ygo - sz2xx.y / 2, sz2xx.x, sz2xx.y), texMode);
				}
			} else if (m.score > 0 && m.rank < texRanks.Length) {
				tex = texRanks[m.rank];
				Vector2 sz_ = new Vector2(tex.width * yabsolutetiny, tex.height * yabsolutetiny);
				GUI.DrawTexture(new Rect(sz.x - adjRank - sz_.x, ygo - sz_.y / 2, sz_.x, sz_.y), tex);
			}
			
			// The row button spans the whole cell; it selects only when idle and when the touch
			// did not move, so drags scroll without opening the song.
			if (GUI.Button(new Rect(0, 0, sz.x, sz.y), "", m.musicid == Global.mMusicId ? btnListOn : btnList)
			    && !IsProcessing() && touchStationary) {
				PlayUi();
				mPopup = 11;
				musicSelected = m;
				musicIdSelected = m.musicid;
				musicFeeSelected = m.fee;
				musicCntSelected = m.cnt;
				UpdateMusicOpened(musicSelected, Global.mLane);
			}

			// Font sizes scale with row height: the title takes 32%, the artist 25% and the stars
			// 20% of the cell.
			label2.fontSize = (int)(sz.y * 0.32f);
			GUI.Label(new Rect(sz.y + cx2, sz.y * 0.05f, sz.x, sz.y * 0.5f), m.title, label2);
			label3.fontSize = (int)(sz.y * 0.25f);
			GUI.Label(new Rect(sz.y + cx2, sz.y * 0.45f, sz.x, sz.y * 0.3f), m.artist, label3);
			labelStar.fontSize = (int)(sz.y * 0.2f);
			string s = "";
			// One asterisk per difficulty level, so lvl 3 shows "***".
			for (int i = 0; i < m.lvl; ++i) {
				s += '*';
			}
			GUI.Label(new Rect(sz.y + cx2, sz.y * 0.7f, sz.x, sz.y * 0.2f), s, labelStar);

			if (m.image != null) {
				GUI.DrawTexture(new Rect(4 * txtRatio, cy3, bgcy, bgcy), m.image);
				
			} else {
				GUI.DrawTexture(new Rect(4 * txtRatio, cy3, bgcy, bgcy), texLoading);
			}
			
			GUI.EndGroup();
			y += sz.y;
		}
		
		GUI.EndScrollView();
	}
	
	/// <summary>
	/// Draws the speed toggles, the cover, the title and the play controls for musicSelected, which
	/// must be set before mPopup becomes 11.
	/// </summary>
	private void GUIDrawSongDetail(float x, float xv, float y, float yv) {
		
		Vector2 sz, v;
		sz.x = 0; 
		sz.y = 0;

		float plusFreeVer = 1f;
		
		x += (38) * scrRatio;
		xv = x;    // 목록, 상세창 위치
		y = y + (42) * scrRatio;
		x = x + (110) * scrRatio;
		
		Texture2D tex;
		for (int i = 0; i < btnSpeed.Length; ++i) {			
			tex = btnSpeed[i].normal.background;
			sz.x = tex.width * scrRatio * 0.9f; sz.y = tex.height * scrRatio * 0.9f;
			
			bool b = GUI.Toggle(new Rect(x, y, sz.x, sz.y), (i == mSpeed ? true : false), "", btnSpeed[i]);
			if (i == mSpeed != b) {
				PlayUi();
				SetSpeed(i);
			}
			
			x += sz.x + 3 * scrRatio;
			yv = sz.y;
		}
		
		// 목록, 상세창 위치
		x = xv + (42) * scrRatio;
		y = y + yv;
		
		float add = 0 - (15 * scrRatio);
		y = y + sz.y + add;

		if (musicSelected.image != null) {
			tex = musicSelected.image;
		} else {
			tex = texLoading;
			
		}
		sz.x = 180 * scrRatio * 0.7f; sz.y = 180 * scrRatio * 0.7f;
		// Starts half a cover height above the cover's top; the three difficulty rows are spaced
		// between this point and the row y computed below.
		float yHalfAlbum = y - sz.y / 2;
		if (tex != null) {
			GUI.DrawTexture(new Rect(x, y, sz.x, sz.y), tex);
		}

		float cy3 = y;
		
		y = y + sz.y + 10 * scrRatio;
		GUI.Label(new Rect(x, y, scrWidth / 2, sz.y), musicSelected.title, label2);
		GUI.Label(new Rect(x, y + label2.fontSize + 3 * scrRatio, scrWidth / 2, sz.y), musicSelected.artist, label3);


		x += sz.x + 10 * scrRatio;
		y = cy3;
		Vector2 szGAW;
		// A paid song that is not owned (cnt 0, fee above 0) shows only the unlock text, with the
		// required S count and the player's current count, and no play buttons.
		if (musicSelected.cnt == 0 && musicSelected.fee > 0) {
			float ylockFree = yHalfAlbum + (cy3 - yHalfAlbum) / 3;
			GUIStyle s = GUI.skin.GetStyle("Label");
			s.alignment = TextAnchor.MiddleLeft;
			s.fontSize = (int)(20f*scrRatio);
			GUIContent szLockFree;
			if (Global.mLanguage == (int)Global.ELangType.KR) {
				szLockFree = new GUIContent("S 등급 " + musicSelected.fee + "개 이상 획득하거나,\n광고를 시청하거나\n" + musicSelected.price + " Beat를 이용해서 오픈하면, 플레이 가능합니다.\n \n[현재 S 등급 이상 : " + (sscnt + scnt) + " 개]");
			} else {
				szLockFree = new GUIContent("To get Album 2, Obtained at least " + musicSelected.fee + " (S Level or SS Level) or Watch Ads Video.\n \n[Now S Level Over Count: " + (sscnt + scnt) + " ]");                
			}
			szGAW = s.CalcSize(szLockFree);
			
			GUI.Label(new Rect(x + 40*scrRatio, y + sz.y / 2 - szGAW.y / 2, szGAW.x, szGAW.y), szLockFree, s);


			GUIStyle s2 = GUI.skin.GetStyle("Label");
			s2.alignment = TextAnchor.MiddleRight;
			s2.fontSize = (int)(28 * scrRatio);
		}else if (musicSelected.musicid != 999999999) {
			GUIStyle s = GUI.skin.GetStyle("Label");
			s.alignment = TextAnchor.MiddleRight;
			s.fontSize = (int)(28 * scrRatio);
			
			y = y + 140 * scrRatio;
			
			// Measures "FREE" only to get a line height for spacing.
			GUIContent c = new GUIContent("FREE"); // 1000의 칸넓이 구함.
			v = lblValue.CalcSize(c);
			y = y + 20 * scrRatio + v.y * scrHeightRatio;
			
			tex = btnPlay[0].normal.background;
			sz.x = tex.width * scrRatio * 0.8f; sz.y = tex.height * scrRatio * 0.8f;
			y = y + sz.y / 2;
			
			// Lane 1 has a single play button for mode 0, which needs only hearts; the other lanes
			// get three difficulty rows below.
			if (Global.mLane == 1) {
				if (Application.platform == RuntimePlatform.WindowsEditor) {
					musicSelected.score_mode[0] = 10000;
					musicSelected.rank_mode[0] = 3;
				}
				if (musicSelected.score_mode[0] > 0) {
					tex = texRanks[musicSelected.rank_mode[0]];
					v = new Vector2(tex.width * plusFreeVer, tex.height * plusFreeVer);
					GUI.DrawTexture(new Rect(x + 325 * scrRatio - tex.width * plusFreeVer, y - 8 * scrRatio - tex.height * plusFreeVer / 2, v.x, v.y), tex);
					
					GUI.Label (new Rect(x + 20 * scrRatio - tex.width * plusFreeVer, y - 8 * scrRatio - 20 * scrRatio, 300 * scrRatio, 40 * scrRatio), "" + musicSelected.score_mode[0], s);
				}

				if(GUI.Button(new Rect(x + 330 * scrRatio, y - sz.y / 2, sz.x, sz.y), "", btnPlay[4])
				&& !dialogbox.getIsShow()) {
					int iHeart = Global.getHeartCountWithCheck(mChar);
					if (iHeart > 0) {
						PlayUi();
						Global.mMultiplayMode = false;
						PlayGame(musicSelected, false);
					} else {
						dialogbox.show(0);
					}
				}
				
			}else {
				float ylock;
				
				ylock = yHalfAlbum + (y - yHalfAlbum) / 3;
				
				// Each row uses the locked style btnPlay[3] unless forced open or a score exists
				// in that mode or a harder one. The easy row also counts mode 0; the normal row
				// counts modes 1 to 3; the hard row counts modes 2 and 3.
				int idxPlayjs = 0;
				if (!Global.getForceOpenMode()) {
					if (musicSelected.score_mode[0] <= 0 && musicSelected.score_mode[1] <= 0 && musicSelected.score_mode[2] <= 0 && musicSelected.score_mode[3] <= 0) {
						idxPlayjs = 3; // 잠겨있는 text		
					}
				}
				
				if (Application.platform == RuntimePlatform.WindowsEditor) {
					musicSelected.score_mode[1] = 10000;
					musicSelected.rank_mode[1] = 3;
					musicSelected.score_mode[2] = 123456;
					musicSelected.rank_mode[2] = 2;
					musicSelected.score_mode[3] = 1234567;
					musicSelected.rank_mode[3] = 1;
				}
				
				if (musicSelected.score_mode[1] > 0) {
					tex = texRanks[musicSelected.rank_mode[1]];
					v = new Vector2(tex.width * plusFreeVer, tex.height * plusFreeVer);
					GUI.DrawTexture(new Rect(x + 325 * scrRatio - tex.width * plusFreeVer, ylock - 8 * scrRatio - tex.height * plusFreeVer / 2, v.x, v.y), tex);
					
					GUI.Label (new Rect(x + 20 * scrRatio - tex.width * plusFreeVer, ylock - 8 * scrRatio - 20 * scrRatio, 300 * scrRatio, 40 * scrRatio), "" + musicSelected.score_mode[1], s);
				}
				
				if (GUI.Button(new Rect(x + 330 * scrRatio, ylock - sz.y / 2, sz.x, sz.y), "", btnPlay[idxPlayjs])) {
					// Sets mMode to this row's difficulty just before PlayGame, which copies it
					// into Global.mMode.
					if (force_OpenAll || Global.getForceOpenMode() || musicSelected.score_mode[0] > 0 || musicSelected.score_mode[1] > 0 || musicSelected.score_mode[2] > 0 || musicSelected.score_mode[3] > 0) {
						int iHeart = Global.getHeartCountWithCheck(mChar);
						if (iHeart > 0) {
							mMode = 0;
							PlayUi();
							Global.mMultiplayMode = false;
							PlayGame(musicSelected, false);
						} else {
							dialogbox.show(0);
						}
					} else {
						dialogbox.show(1);
					}
				}
				
				// The three rows sit at one third, two thirds and the full distance from
				// yHalfAlbum to y.
				ylock = yHalfAlbum + (y - yHalfAlbum) * 2 / 3;
				idxPlayjs = 1;
				if (!Global.getForceOpenMode()) {
					if (musicSelected.score_mode[1] <= 0 && musicSelected.score_mode[2] <= 0 && musicSelected.score_mode[3] <= 0) {
						idxPlayjs = 3; // 잠겨있는 text					
					}
				}
				
				if (musicSelected.score_mode[2] > 0) {
					tex = texRanks[musicSelected.rank_mode[2]];
					v = new Vector2(tex.width * plusFreeVer, tex.height * plusFreeVer);
					GUI.DrawTexture(new Rect(x + 325 * scrRatio - tex.width * plusFreeVer, ylock - 8 * scrRatio - tex.height * plusFreeVer / 2, v.x, v.y), tex);
					
					GUI.Label (new Rect(x + 20 * scrRatio - tex.width * plusFreeVer, ylock - 8 * scrRatio - 20 * scrRatio, 300 * scrRatio, 40 * scrRatio), "" + musicSelected.score_mode[2], s);
				}
				
				if (GUI.Button(new Rect(x + 330 * scrRatio, ylock - sz.y / 2, sz.x, sz.y), "", btnPlay[idxPlayjs])) {
					if (Global.getForceOpenMode() || musicSelected.score_mode[1] > 0 || musicSelected.score_mode[2] > 0 || musicSelected.score_mode[3] > 0) {
						int iHeart = Global.getHeartCountWithCheck(mChar);
						if (iHeart > 0) {
							mMode = 1;
							PlayUi();
							Global.mMultiplayMode = false;
							PlayGame(musicSelected, false);
						} else {
							dialogbox.show(0);
						}
					} else {
						dialogbox.show(2);
					}
				}
				
				ylock = y;
				idxPlayjs = 2;
				if (!Global.getForceOpenMode()) {
					if (musicSelected.score_mode[2] <= 0 && musicSelected.score_mode[3] <= 0) {
						idxPlayjs = 3; // 잠겨있는 text				
					}
				}
				
				if (musicSelected.score_mode[3] > 0) {
					tex = texRanks[musicSelected.rank_mode[3]];
					v = new Vector2(tex.width * plusFreeVer, tex.height * plusFreeVer);
					GUI.DrawTexture(new Rect(x + 325 * scrRatio - tex.width * plusFreeVer, ylock - 8 * scrRatio - tex.height * plusFreeVer / 2, v.x, v.y), tex);
					
					GUI.Label (new Rect(x + 20 * scrRatio - tex.width * plusFreeVer, ylock - 8 * scrRatio - 20 * scrRatio, 300 * scrRatio, 40 * scrRatio), "" + musicSelected.score_mode[3], s);
				}
				
				if (GUI.Button(new Rect(x + 330 * scrRatio, ylock - sz.y / 2, sz.x, sz.y), "", btnPlay[idxPlayjs])) {
					if (Global.getForceOpenMode() || musicSelected.score_mode[2] > 0 || musicSelected.score_mode[3] > 0) {
						int iHeart = Global.getHeartCountWithCheck(mChar);
						if (iHeart > 0) {
							mMode = 2;
							PlayUi();
							Global.mMultiplayMode = false;
							PlayGame(musicSelected, false);
						} else {
							dialogbox.show(0);
						}
					} else {
						dialogbox.show(3);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Downloads covers one at a time. Each pass scans mMusicList for the first uncached image,
	/// fetches it, then restarts the scan, and ends after a pass finds nothing new. The list is
	/// re-read on every pass, so a reload during a download is picked up, and the scan pauses while
	/// mDownloading is set.
	/// </summary>
	private IEnumerator LoadImagesFromServer() {
		if (!mImageLoading) {
			mImageLoading = true;
			string url;
			url = Global.GetBaseUrl() + "getdata";
			while (true) {
				bool fOk = false;
				for (int i = 0; i < mMusicList.Length && !mDownloading; ++i) {
					Music m = mMusicList[i];
					if (m.image == null) {
						if (dicImage.ContainsKey(m.musicid)) {
							m.image = dicImage[m.musicid];
						} else {
							fOk = true;
							WWWForm form = new WWWForm();
							form.AddField("musicid", m.musicid);
							form.AddField("file", "image");
							WWW www = new WWW(url, form);
							
							yield return www;
							
							if (www.error == null) {
								dicImage.Add(m.musicid, www.texture);
								m.image = www.texture;
							} else {
								// A failed download is cached as null, so the same id is not
								// requested again.
								dicImage.Add(m.musicid, null);
							}
							break;
						}
					}
				}
				if (!fOk) {
					break;
				}
			}
			mImageLoading = false;
		}
	}
	
	/// <summary>
	/// Loads covers from Resources at Musics/&lt;musicid&gt;/image. A missing texture is not
	/// cached, so the lookup is tried again on the next call.
	/// </summary>
	private void LoadImagesFromFile() {
		for (int i = 0; i < mMusicList.Length; ++i) {
			Music m = mMusicList[i];
			if (m.image == null) {
				if (dicImage.ContainsKey(m.musicid)) {
					m.image = dicImage[m.musicid];
				} else {
					string path = string.Format("Musics/{0}/image", m.musicid);
					Texture2D tex = (Texture2D)Resources.Load(path, typeof(Texture2D));
					
					if (tex != null) {
						dicImage.Add(m.musicid, tex);
						m.image = tex;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Same one-at-a-time loop as LoadImagesFromServer, over mAlbums, pausing while mAlbumLoading
	/// is set.
	/// </summary>
	private IEnumerator LoadAlbumImages() {
		if (!mAlbumImageLoading) {
			mAlbumImageLoading = true;
			string url;
			url = Global.GetBaseUrl() + "getalbumdata";
			while (true) {
				bool fOk = false;
				for (int i = 0; i < mAlbums.Length && !mAlbumLoading; ++i) {
					Album a = mAlbums[i];
					if (a.image == null) {
						if (dicAlbumImage.ContainsKey(a.albumid)) {
							a.image = dicAlbumImage[a.albumid];
						} else {
							fOk = true;
							WWWForm form = new WWWForm();
							form.AddField("albumid", a.albumid);
							form.AddField("file", "image");
							WWW www = new WWW(url, form);
							
							yield return www;
							
							if (www.error == null) {
								dicAlbumImage.Add(a.albumid, www.texture);
								a.image = www.texture;
							} else {
								dicAlbumImage.Add(a.albumid, null);
							}
							break;
						}
					}
				}
				if (!fOk) {
					break;
				}
			}
			mAlbumImageLoading = false;
		}
	}
	
	/// <summary>
	/// Online with China payment, category 1 is the album list; otherwise the server list is used,
	/// and offline the bundled file.
	/// </summary>
	public void RefreshList() {
		if (Global.mConnectServer) {
			if (Global.mChinaPayment && mCate == 1) {
				RefreshAlbumList();
			} else {
				StartCoroutine(ReceiveList());
			}
		} else {
			ReceiveListFromFile();
		}
	}
	
	/// <summary>
	/// Ignored while a download is running. It clears the lists first, so a failed request or
	/// unreadable JSON leaves an empty list instead of the old one.
	/// </summary>
	private IEnumerator ReceiveList() {
		if (!mDownloading) {
			mDownloading = true;

			ClearList();
			scrollPower = 0f;
			int mode = mMode+1;
			Debug.Log("ReceiveList: " + Global.mLane + " " + mode);
			
			WWWForm form = new WWWForm();
			form.AddField("lane", Global.mLane);
			// The server expects the one-based mode.
			form.AddField("mode", mode);
			Global.GetLoginParam(form);
			string url;
			url = Global.GetBaseUrl() + "listmusic";
			WWW www = new WWW(url, form);
			yield return www;

			mDownloading = false;
			if (www.error == null) {
				Result result = JsonReader.Deserialize<Result>(www.text);
				if (result != null) {
					mMusics = result.musics;
				}
			}
			FilterList();
			scrollPos = 0f;
			// After preplay the same song's detail reopens, and targetPopup makes a later back
			// from another popup return to it.
			if (Global.mPreplay) {
				Global.mPreplay = false;
				foreach (Music m in mMusicList) {
					if (m.musicid == Global.mMusicId) {
						mPopup = 11;
						targetPopup = 11;
						musicSelected = m;
						musicIdSelected = m.musicid;
						musicFeeSelected = m.fee;
						musicCntSelected = m.cnt;
						UpdateMusicOpened(musicSelected, Global.mLane);
						break;
					}
				}
			}

			// With China payment the store prompt is shown at most once per request, and only from
			// the song list or song detail.
			if (Global.mChinaPayment && Global.mShowStore) {
				Global.mShowStore = false;
				if (!mModeSelect) {
					if (mPopup == 0 || mPopup == 11) {
						ShowStoreDialog();
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Reads the TextAsset named musiclist_&lt;lane&gt;&lt;GetModeStr(lane, mode)&gt;. A missing or
	/// unreadable asset leaves the list empty, because ClearList ran first.
	/// </summary>
	private void ReceiveListFromFile() {
		ClearList();
		scrollPower = 0f;
		int lane = Global.mLane;
		int mode = mMode+1;
		int r = UnityEngine.Random.Range(0, 100);
		string str = Global.GetModeStr(lane, mode);
		string path= string.Format("musiclist_{0}{1}", lane, str);
		Debug.Log("ReceiveListFromFile: " + path);
		
		TextAsset data = (TextAsset)Resources.Load(path, typeof(TextAsset));

		if (data != null) {
			if (data.text != null) {
				Result result = JsonReader.Deserialize<Result>(data.text);

				if (result != null) {
					mMusics = result.musics;
				}
			}
		}
		FilterList();
		scrollPos = 0f;
		
		if (Global.mPreplay) {
			Global.mPreplay = false;
			foreach (Music m in mMusicList) {
				if (m.musicid == Global.mMusicId) {
					mPopup = 11;
					musicSelected = m;
					musicIdSelected = m.musicid;
					musicFeeSelected = m.fee;
					musicCntSelected = m.cnt;
					UpdateMusicOpened(musicSelected, lane);
					break;
				}
			}
		}
	}
	
	private void UpdateMusicOpened(Music music, int lane) {
	}
	
	
	private void RefreshAlbumList() {
		if (Global.mConnectServer) {
			StartCoroutine(ReceiveAlbumList());
		}
	}
	
	/// <summary>
	/// Ignored while any album request is running. It clears both album arrays, posts the bundle
	/// id, and afterwards restarts image loading for albums and songs.
	/// </summary>
	private IEnumerator ReceiveAlbumList() {
		if (!mAlbumLoading) {
			mAlbumLoading = true;
			
			mAlbums = new Album[0];
			mAlbumMusics = new AlbumMusic[0];
			scrollPower = 0f;
			
			Debug.Log("ReceiveAlbumList: ");
			
			WWWForm form = new WWWForm();
			form.AddField("bid", Global.GetBundleId());
			
			string url;
			url = Global.GetBaseUrl() + "listalbum";
			WWW www = new WWW(url, form);
			yield return www;
			mAlbumLoading = false;
			if (www.error == null) {
				AlbumList result = JsonReader.Deserialize<AlbumList>(www.text);
				if (result != null) {
					mAlbums = result.albums;
				}
			}
			StartLoadImages();
			scrollPos = 0f;
		}
	}
	
	private void RefreshAlbumMusicList() {
		if (Global.mConnectServer) {
			StartCoroutine(ReceiveAlbumMusicList());
		}
	}
	
	/// <summary>
	/// Needs albumSelected to be set. It shares the mAlbumLoading guard with ReceiveAlbumList, so a
	/// click while the album list is still loading is ignored.
	/// </summary>
	private IEnumerator ReceiveAlbumMusicList() {
		if (!mAlbumLoading) {
			mAlbumLoading = true;

			mAlbumMusics = new AlbumMusic[0];
			scrollPower = 0f;

			Debug.Log("ReceiveAlbumMusicList: " + albumSelected.albumid);

			WWWForm form = new WWWForm();
			form.AddField("albumid", albumSelected.albumid);
			Global.GetLoginParam(form);
			
			string url;
			url = Global.GetBaseUrl() + "listalbummusic";
			WWW www = new WWW(url, form);			
			yield return www;
			mAlbumLoading = false;
			
			if (www.error == null) {
				AlbumMusicList result = JsonReader.Deserialize<AlbumMusicList>(www.text);
				if (result != null) {
					mAlbumMusics = result.musics;
				}
			}
			StartLoadImages();
			scrollPos = 0f;
		}
	}
	
	/// <summary>
	/// Builds mMusicList from mMusics. Offline it also merges the saved ranks, scores and unlocks
	/// from PlayerPrefs into each song; online it only filters by category.
	/// </summary>
	private void FilterList() {
		List<Music> list = new List<Music>();
		if (!Global.mConnectServer) {
			int lane = Global.mLane;
			int mode = mMode+1;
			string str = Global.GetModeStr(lane, mode);
			string type0Str = Global.GetModeStr(1, 0);
			string key;
			foreach (Music m in mMusics) {
				// Keys join the music id, lane and mode string: for music 7 on lane 4 the key is
				// "7_4" followed by GetModeStr(4, mode), prefixed with "rank" or "score".
				key = string.Format("{0}_{1}{2}", m.musicid, lane, str);
				m.rank = (byte)PlayerPrefs.GetInt("rank" + key, 0);
				m.score = PlayerPrefs.GetInt("score" + key, 0);
				
				// Mode 0 is always read from lane 1's key, whatever the current lane.
				type0Str = Global.GetModeStr(1, 0);
				key = string.Format("{0}_{1}{2}", m.musicid, 1, type0Str);
				m.rank_mode[0] = (byte)PlayerPrefs.GetInt("rank" + key, 0);
				m.score_mode[0] = PlayerPrefs.GetInt("score" + key, 0);
				
				key = string.Format("{0}_{1}{2}", m.musicid, 1, type0Str);
				// The "wa_" flag written by buyMusicComplete marks a song unlocked without meeting
				// its fee.
				int blnCoinKeyOpen = PlayerPrefs.GetInt("wa_" + key, 0); 
				
				if(lane != 1)
				{
					type0Str = Global.GetModeStr(lane, 1);
					key = string.Format("{0}_{1}{2}", m.musicid, lane, type0Str);
					m.rank_mode[1] = (byte)PlayerPrefs.GetInt("rank" + key, 0);
					m.score_mode[1] = PlayerPrefs.GetInt("score" + key, 0);
					
					type0Str = Global.GetModeStr(lane, 2);
					key = string.Format("{0}_{1}{2}", m.musicid, lane, type0Str);
					m.rank_mode[2] = (byte)PlayerPrefs.GetInt("rank" + key, 0);
					m.score_mode[2] = PlayerPrefs.GetInt("score" + key, 0);
					
					type0Str = Global.GetModeStr(lane, 3);
					key = string.Format("{0}_{1}{2}", m.musicid, lane, type0Str);
					m.rank_mode[3] = (byte)PlayerPrefs.GetInt("rank" + key, 0);
					m.score_mode[3] = PlayerPrefs.GetInt("score" + key, 0);
				}
				
				// && binds tighter than ||, so a song unlocks when its fee is positive and the S
				// count reaches it, or when the "wa_" flag is set; cnt 9999 stands for owned.
				if (m.fee > 0 && (sscnt + scnt) >= m.fee || blnCoinKeyOpen > 0) {
					m.cnt = 9999;
				}

				// Owning the album-2 item also unlocks paid album-1 songs that are not already
				// owned.
				if (m.fee > 0 && m.cnt <= 0 && m.album == 1 && Global.mBuyItemAlbum2) {
					m.cnt = 9999;
				}

				// Id 999999999 never goes into the shown list.
				if (m.album == mCate && m.musicid != 999999999) {
					list.Add(m);
				}
			}
		}
		else {
			foreach (Music m in mMusics) {
				if (m.album == mCate && m.musicid != 999999999) {
					list.Add(m);
				}
			}
		}
		mMusicList = list.ToArray();
		LoadImages();
	}

	/// <summary>
	/// Leaves the front page if needed, then loads the list for the lane already stored in
	/// Global.mLane.
	/// </summary>
	public void HndlLaneSelect() {
		if(mModeSelect) {
			ChgMode(false);
			mDiffiSelect = false;
		}
		RefreshList();
	}
	
	/// <summary>
	/// Returning to the front page forces lane 1, deselects the character and empties all lists;
	/// texsCaption index 0 is the front-page caption and 1 the list caption.
	/// </summary>
	private void ChgMode(bool modeSelect) {
		mModeSelect = modeSelect;
		if (mModeSelect) {
			if (Global.mLane != 1){
				Global.mLane = 1;
			}
			charSelect.HndlSelect(false);
			ClearList();
		}
		caption.texture = texsCaption[mModeSelect ? 0 : 1];
	}
	
	public bool IsPopUp() {
		return mPopup > 0;
	}
	
	public bool CanUi() {
		return !IsPopUp() && !IsProcessing() && !transition;
	}
	
	/// <summary>
	/// Any true flag disables panel input, shows the loading overlay and makes HndlBack do nothing.
	/// </summary>
	public bool IsProcessing() {
		return mDownloading || mAlbumLoading || mPaying || transition;
	}
	
	/// <summary>
	/// A song that is not owned and costs more than the coins held opens the coin tab instead,
	/// unless in preplay. With no hearts it returns without any message.
	/// </summary>
	private void PlayGame(Music music, bool preplay=false) {
		if (!preplay && music.cnt == 0 && music.fee > Global.mCoin) {
			mPopup = 1;
			return;
		}
		
		int iHeart = Global.getHeartCountWithCheck(mChar);
		if (iHeart <= 0) {
			return;
		}

		// Copies the selection into Global for the next scene, converting mode and character back
		// to one-based.
		Global.mPreplay = preplay;
		Global.mMusicId = music.musicid;
		Global.mMusicCnt = music.cnt;
		Global.mBgImage = null;
		Global.mMode = mMode+1;
		Global.mChar = mChar+1;
		Global.mCate = mCate;
		Global.bestScore = music.score;
		Global.mAlbumImage = music.image;
		Global.mTitle = music.title;
		Global.mArtist = music.artist;
		Global.mDiff = music.lvl;
		
		MusicLoading.playScene = true;
		// Blocks input, spends a heart, pauses ads, hides the banner and drops the invitation
		// callback before the level load.
		transition = true;
		Global.useHeart(mChar);
		Global.PauseAdvertisement();

		if (adsScript != null) {
			adsScript.HideBanner();
		}
		
		gpRtpListener.getInstance().setInvitationCallback(null);
		
		Application.LoadLevel("MusicLoading");
	}
	
	/// <summary>
	/// On a successful response the coin total is updated and the song marked owned; mDownloading
	/// is lowered only after the response is handled.
	/// </summary>
	private IEnumerator BuyMusic(Music music) {
		Debug.Log("BuyMusic");
		
		if (!mDownloading) {
			mDownloading = true;

			WWWForm form = new WWWForm();
			form.AddField("musicid", music.musicid);
			Global.GetLoginParam(form);
			
			string url;
			url = Global.GetBaseUrl() + "buymusic";

			WWW www = new WWW(url, form);
			yield return www;
			Debug.Log(www.text);
			if (www.error == null) {
				BuymusicResult result = JsonReader.Deserialize<BuymusicResult>(www.text);
				if (result != null && result.result) {
					Global.mCoin = result.coin;
					music.cnt = 9999;
				}
			}
			mDownloading = false;
		}
	}
	
	/// <summary>
	/// On success every song of the album is marked owned, both in mAlbumMusics and in matching
	/// mMusics entries. With China payment a "BuyAlbum" flag is also saved.
	/// </summary>
	private IEnumerator BuyAlbum(Album album) {
		Debug.Log("BuyAlbum");
		
		if (!mDownloading) {
			mDownloading = true;
			
			WWWForm form = new WWWForm();
			form.AddField("albumid", album.albumid);
			Global.GetLoginParam(form);
			
			string url;
			url = Global.GetBaseUrl() + "buyalbum";
			WWW www = new WWW(url, form);
			yield return www;
			Debug.Log(www.text);
			mDownloading = false;
			if (www.error == null) {
				BuymusicResult result = JsonReader.Deserialize<BuymusicResult>(www.text);
				if (result != null && result.result) {
					Global.mCoin = result.coin;
					foreach (AlbumMusic m in mAlbumMusics) {
						m.cnt = 9999;
						foreach (Music m2 in mMusics) {
							if (m2.musicid == m.musicid) {
								m2.cnt = 9999;
							}
						}
					}

					if (Global.mChinaPayment) {
						PlayerPrefs.SetInt("BuyAlbum", 1);
						PlayerPrefs.Save();
					}
				}
			}
		}
	}

	/// <summary>
	/// Clears the payment lock whatever the result.
	/// </summary>
	public void HndlFinishTransaction(bool result) {
		mPaying = false;
	}
	
	/// <summary>
	/// Back steps: a pending targetPopup is applied once; popup 3 goes back to 2; any other popup
	/// closes to 0; with no popup the list returns to the front page with category 0.
	/// </summary>
	public void HndlBack() {
		if (IsProcessing()) {
			return;
		}
		
		Debug.Log("HndlBack");
		PlayUiBack();

		if (adsScript != null) {
			adsScript.HideBanner();
		}

		if (mPopup > 0) {
			// Ads are paused when leaving the coin tab or song detail, the two panels that resume
			// them while drawn.
			if (mPopup == 1 || mPopup == 11) {
				Global.PauseAdvertisement();
			}
			if (targetPopup >= 0 && targetPopup != mPopup) {
				mPopup = targetPopup;
				targetPopup = -1;
			} else if (mPopup == 3) {
				mPopup--;
			} else {
				mPopup = 0;
			}
		} else if (!mModeSelect) {
			mCate = 0;
			ChgMode(true);
		}
	}
	
	/// <summary>
	/// Uses empty arrays instead of null, so Length reads and foreach loops elsewhere need no null
	/// checks.
	/// </summary>
	private void ClearList() {
		mMusicList = new Music[0];
		mMusics = new Music[0];
		mAlbums = new Album[0];
		mAlbumMusics = new AlbumMusic[0];
	}
	
	/// <summary>
	/// Row height is the list button texture's height × txtRatio × scrRatio × 0.7; Update uses the
	/// same value for the scroll limit.
	/// </summary>
	private float GetListCellHeight() {
		return btnList.normal.background.height * txtRatio * scrRatio * 0.7f;
	}
	
	/// <summary>
	/// Index 4 or above wraps to 0. Indices 0 to 3 map to rates 1, 1.5, 2 and 3, and the rate is
	/// saved to PlayerPrefs.
	/// </summary>
	private void SetSpeed(int speed) {
		if (speed >= 4) {
			speed = 0;
		}

		mSpeed = speed;
		switch(mSpeed) {
		case 0:
			Global.mSpeedRate = 1f;
			break;
		case 1:
			Global.mSpeedRate = 1.5f;
			break;
		case 2:
			Global.mSpeedRate = 2f;
			break;
		case 3:
			Global.mSpeedRate = 3f;
			break;
		}
		PlayerPrefs.SetFloat("speed", Global.mSpeedRate);
	}

	/// <summary>
	/// Fills the shared IapDelegate with price and tag and opens its billing dialog, on Android
	/// only. mPaying stays set until HndlFinishTransaction. GooglePurchase and LguPurchase do the
	/// same with a different dialog.
	/// </summary>
	public void SktPurchase(int price, int tag) {
		mPaying = true;
		IapDelegate a = GameObject.Find("IapDelegate").GetComponent<IapDelegate>();

		a.coinToBuy = price;
		a.price = price;
		
		a.phase = 0;
		a.buyTag = tag;

		if (Application.platform == RuntimePlatform.Android) {
			a.sktOpenDialog ();
		}
	}

	public void GooglePurchase(int price, int tag) {
		mPaying = true;
		IapDelegate a = GameObject.Find("IapDelegate").GetComponent<IapDelegate>();
		
		a.coinToBuy = price;
		a.price = price;
		
		a.phase = 0;
		a.buyTag = tag;
		
		if (Application.platform == RuntimePlatform.Android) {
			a.playOpenDialog ();
		}
	}

	public void LguPurchase(int price, int tag) {
		mPaying = true;
		IapDelegate a = GameObject.Find("IapDelegate").GetComponent<IapDelegate>();
		
		a.coinToBuy = price;
		a.price = price;
		
		a.phase = 0;
		a.buyTag = tag;
		
		if (Application.platform == RuntimePlatform.Android) {
			a.lguOpenDialog ();
		}
	}

	/// <summary>
	/// Entry points after a payment; each acts only when a song or album has already been selected.
	/// </summary>
	public void PlayGameAfterPayment() {
		if (musicSelected != null) {
			PlayGame(musicSelected, false);
		}
	}

	public void BuyMusicAfterPayment() {
		if (musicSelected != null) {
			StartCoroutine(BuyMusic(musicSelected));
		}
	}

	public void BuyAlbumAfterPayment() {
		if (albumSelected != null) {
			StartCoroutine(BuyAlbum(albumSelected));
		}
	}

	public void ShowStoreDialog() {
		IapDroid.ChinaShowStoreDialog ();
	}

	public void ShowStore() {
		mPopup = 2;
		RefreshAlbumList();
	}

	public void GUIShowLife(int charidx) {
	}

	/// <summary>
	/// Draws one row per album with its price, cover, frame, title, artist and message. A tap
	/// stores the album, opens the given detail popup and fetches its songs.
	/// </summary>
	private void GUIDrawAlbumList(float posX, float posY, int albumDetailPopup) {	// # product list
		
		float x = posX;
		float y = posY;
		
		Rect rectList_ = new Rect(x, y, cxList, scrHeight - y);
		if (rectList_.height != 0f) {
			rectList = rectList_;
		}
		Vector2 sz = new Vector2(rectList_.width, GetListCellHeight());
		Rect rectContent= new Rect(0f, 0f, sz.x, Mathf.Max(rectList_.height, sz.y * mAlbums.Length));
		y = 0;
		GUI.BeginScrollView(rectList_, new Vector2(0f, scrollPos), rectContent);
		float adjust = 5f;
		float cust = texFrames[0].width * txtRatio;
		float xtcust = cust - 8 * txtRatio;

		float bgcy = cust;
		float cy2 = (sz.y - bgcy) / 2;
		float cy3 = (sz.y - xtcust) / 2;
		foreach (Album a in mAlbums) {
			
			GUI.BeginGroup(new Rect(0f, y, sz.x, sz.y));


			if (Global.mChinaPayment) {
				label3.normal.textColor = lblCoin.normal.textColor;
				GUI.Label(new Rect(sz.x * .8f, sz.y - 40*txtRatio, 400, 400), a.newprice + "\u000Ej*\u000F", label3);
			} else {
				label3.normal.textColor = lblCoin.normal.textColor;
				GUI.Label(new Rect(sz.x * .8f, sz.y - 40*txtRatio, 400, 400), a.newprice + "P", label3);
			}

			label3.normal.textColor = Color.white;

			// The click sound plays even while busy; the selection itself needs an idle state and
			// a touch that did not move.
			if (GUI.Button(new Rect(0,0,sz.x,sz.y), "", btnList) && !dialogbox.getIsShow()) {
				PlayUi();
				if (!IsProcessing() && touchStationary) {
					mPopup = albumDetailPopup;
					albumSelected = a;
					RefreshAlbumMusicList();
				}
			}
			if (a.image != null) {
				GUI.DrawTexture(new Rect(4 * txtRatio, cy3, xtcust, xtcust), a.image);
			} else {
				GUI.DrawTexture(new Rect(4 * txtRatio, cy3, xtcust, xtcust), texLoading);
			}
			
			Texture2D tex = texFrames[0];
			GUI.DrawTexture(new Rect(0, cy2, cust, cust), tex);
			
			GUI.Label(new Rect(sz.y + adjust, 8 * txtRatio, sz.x, sz.y), a.title, label2);
			GUI.Label(new Rect(sz.y + adjust, 42 * txtRatio, sz.x, sz.y), a.artist, label3);
			GUI.Label(new Rect(sz.y + adjust, 66 * txtRatio, sz.x, sz.y), a.msg, labelStar);
			
			GUI.EndGroup();
			
			y += sz.y;
		}
		GUI.EndScrollView();
	}
	
	/// <summary>
	/// Draws the album cover, its scrollable song list, the regular and special prices with the
	/// discount, and either a purchased label or a buy button.
	/// </summary>
	private void GUIDrawAlbumDetail(float posX, float posY) {	// # product detail
		
		float x0 = posX;
		float y0 = posY;

		float x = x0;
		float y = y0;

		Vector2 sz;
		Texture2D tex = albumSelected.image != null ? albumSelected.image : texLoading;
		sz.x = 180 * scrRatio;
		sz.y = 180 * scrRatio;
		if (tex != null) {

			GUI.DrawTexture(new Rect(x, y, sz.x, sz.y), tex);
		}
		y = y + sz.y + 10 * scrRatio;
		float cy3 = y;

		x += sz.x + 10 * scrRatio;

		Rect rectList_ = new Rect(x, y0, cxList-180*scrRatio, sz.y);
		if (rectList_.height != 0f) {
			rectList = rectList_;
		}

		sz.x = rectList_.width; 
		// Fixed 60 × txtRatio rows; Update's scroll limit for popup 3 uses the same height.
		sz.y = 60 * txtRatio;
		Rect rectContent= new Rect(0f, 0f, sz.x, Mathf.Max(rectList_.height, sz.y * mAlbumMusics.Length));
		y = 0;
		GUI.BeginScrollView(rectList_, new Vector2(0f, scrollPos), rectContent);

		// Stays true only if no song in the album has cnt 0; an empty album also leaves it true,
		// which is why the purchased label checks Length.
		bool blnPurchaseOk = true;
		foreach (AlbumMusic m in mAlbumMusics) {
			GUI.BeginGroup(new Rect(0f, y, sz.x, sz.y));

			GUI.Label(new Rect(0, 0, sz.x, sz.y), m.title, label2);
			GUI.Label(new Rect(0, 30 * txtRatio, sz.x, sz.y), m.artist, label3);
			
			GUI.EndGroup();
			
			if (m.cnt == 0) {
				blnPurchaseOk = false;
			}
			y += sz.y;
		}
		
		GUI.EndScrollView();
		
		
		y = cy3 + 10 * scrRatio;
		
		if (Global.mChinaPayment) {
			GUI.Label(new Rect(x, y, 500, sz.y), "?\u000ExP\u000F", label2);
		} else {
			GUI.Label(new Rect(x, y, 500, sz.y), "Premium Ticket Collection", label3);
		}


		y += 26 * txtRatio;
		
		if (Global.mChinaPayment) {
			GUI.Label(new Rect(x, y, 500, sz.y), "\u000Ej+K@\u000F", label3);
		} else {
			GUI.Label(new Rect(x, y, 500, sz.y), "Original Price", label3);
		}

		label2.normal.textColor = Color.gray;
		if (Global.mChinaPayment) {
			// "{0:#,##0}" groups thousands, so 1200 prints as "1,200"; "{0:#,#}" in the China
			// branch prints nothing for 0.
			GUI.Label(new Rect(x + 130 * txtRatio, y-1 * txtRatio, 500, sz.y), 
			          string.Format("{0:#,#}\u000Ej*\u000F", albumSelected.price), label2);
		} else {
			GUI.Label(new Rect(x + 120 * txtRatio, y-5 * txtRatio, 500, sz.y), 
			          string.Format("{0:#,##0}P", albumSelected.price), label2);
		}
		
		y += 26 * txtRatio;
		if (Global.mChinaPayment) {
			GUI.Label(new Rect(x, y, 500, sz.y), "?\u000E{3K@\u000F", label3);
		} else {
			GUI.Label(new Rect(x, y, 500, sz.y), "SPECIAL Price", label3);
		}

		label2.normal.textColor = lblCoin.normal.textColor;
		if (Global.mChinaPayment) {
			GUI.Label(new Rect(x + 130 * txtRatio, y-1 * txtRatio, 500, sz.y), 
			          string.Format("{0:#,#}\u000Ej*\u000F", albumSelected.newprice), label2);
		} else {
			GUI.Label(new Rect(x + 120 * txtRatio, y-5 * txtRatio, 500, sz.y), 
			          string.Format("{0:#,##0}P", albumSelected.newprice), label2);
		}

		float discountRate;
		if (albumSelected.price == 0) {
			discountRate = 0;
		} else {
			// Percent off: price 1000 with new price 700 gives (1 − 0.7) × 100 = 30, shown as
			// "(30% Sale)". A price of 0 gives 0 instead of a division by zero.
			discountRate = (1 - (float)albumSelected.newprice / (float)albumSelected.price) * 100f;
		}
		
		label2.normal.textColor = Color.white;
		y += 25 * txtRatio;
		
		if (Global.mChinaPayment) {
			// This branch shows the rate divided by 10, so 30 appears as 3.
			GUI.Label(new Rect(x + 130 * txtRatio, y, 500, sz.y), string.Format("({0:0.#}\u000Eo9\u000F)", discountRate / 10f), label3);
		} else {
			GUI.Label(new Rect(x + 120 * txtRatio, y, 500, sz.y), "(" + (int)discountRate + "% Sale)", label3);
		}
		
		x += 120 * scrRatio;
		y += 35 * txtRatio;
		
		tex = btnBuy.normal.background;
		sz.x = tex.width * scrRatio; sz.y = tex.height * scrRatio;
		
		if (blnPurchaseOk) {
			if (mAlbumMusics.Length > 0) {
				label2.normal.textColor = lblCoin.normal.textColor;
				if (Global.mChinaPayment) {
					GUI.Label(new Rect(x, y, 400, sz.y), "", label2);
					// With China payment the "BuyAlbum" flag is written and saved every frame this
					// view is drawn while the album is owned.
					PlayerPrefs.SetInt("BuyAlbum", 1);
					PlayerPrefs.Save();
				} else {
					GUI.Label(new Rect(x, y, 400, sz.y), "Purchased", label2);
				}
				label2.normal.textColor = Color.white;
			}
		} else {
			if (GUI.Button(new Rect(x, y, sz.x, sz.y), "", btnBuy) && !dialogbox.getIsShow()) {
				PlayUi();
				
				// Buys straight away when coins cover the special price; otherwise it opens the
				// coin tab.
				if (Global.mCoin >= albumSelected.newprice) {
					StartCoroutine(BuyAlbum(albumSelected));
				} else {
					mPopup = 1;
				}
			}
		}
		
		x = x0;
		y = cy3;
		
		if (Global.mChinaPayment) {
			GUI.Label(new Rect(x + 5 * scrRatio, y, 500, 400), string.Format("{0} \u000EbOJ0MX\u000F", mAlbumMusics.Length), label3);
		} else {
			GUI.Label(new Rect(x + 5 * scrRatio, y, 500, 400), mAlbumMusics.Length + " songs", label3);
		}
	}

	/// <summary>
	/// Unlocks a paid song that is not owned by saving the same "wa_" key, built from lane 1 and
	/// mode 0, that FilterList checks, and marks it owned now.
	/// </summary>
	private void buyMusicComplete(Music music) {
		if (music != null && music.fee > 0 && music.cnt <= 0) {
			string str = Global.GetModeStr(1, 0);
			string key = string.Format("{0}_{1}{2}", music.musicid, 1, str);
			PlayerPrefs.SetInt("wa_" + key, 1);
			
			music.cnt = 9999;
		}
	}

	/// <summary>
	/// JSON reply of the purchase requests: whether it succeeded and the new coin total.
	/// </summary>
	class BuymusicResult {
		public bool result;
		public int coin;
	}

	/// <summary>
	/// JSON shape of the music list reply, deserialized by JsonFx; field names must match the keys.
	/// </summary>
	class Result {
		public Music[] musics;
	}

	/// <summary>
	/// One song as received. cnt 9999 marks it owned; score_mode and rank_mode hold four entries
	/// indexed by zero-based mode, filled from PlayerPrefs offline.
	/// </summary>
	class Music {
		public int musicid;
		public string title;
		public string artist;
		public int album;
		public int price;
		public int fee;
		public short lvl;
		public int cnt;
		public int score;
		public byte rank;
		public Texture2D image;
		public int cntPlayed;
		public int[] score_mode = new int[4];
		public byte[] rank_mode = new byte[4];
	}

	/// <summary>
	/// JSON shape of the album list reply.
	/// </summary>
	class AlbumList {
		public Album[] albums;
	}
	
	/// <summary>
	/// One album; image is filled by LoadAlbumImages, and price and newprice feed the discount
	/// shown in the detail view.
	/// </summary>
	class Album {
		public int albumid;
		public string title;
		public string artist;
		public int price;
		public int newprice;
		public string msg;
		public Texture2D image;
	}
	
	/// <summary>
	/// JSON shape of the album song list reply.
	/// </summary>
	class AlbumMusicList {
		public int albumid;
		public AlbumMusic[] musics;
	}
	
	/// <summary>
	/// One song inside an album; cnt 0 means not owned and keeps the buy button visible.
	/// </summary>
	class AlbumMusic {
		public int musicid;
		public string title;
		public string artist;
		public int price;
		public int newprice;
		public int cnt;
	}
	
	/// <summary>
	/// Per-finger scroll state: pos is the last position and dir the movement since the previous
	/// frame.
	/// </summary>
	class TouchData {
		public int fingerId;
		public Vector2 pos;
		public Vector2 dir;
	}

	/// <summary>
	/// Orders songs by cntPlayed, most played first.
	/// </summary>
	class FavSort : IComparer<Music> {
		public int Compare(Music a, Music b) {
			return b.cntPlayed.CompareTo(a.cntPlayed);
		}
	}
}
