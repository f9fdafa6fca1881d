/*
 * Holds the game's shared static state (the current song and mode, score, life and multiplayer
 * counters, option flags) and the helpers that act on it. Scenes set mMusicId, mLane and mMode,
 * and GetModeId and GetModeStr derive keys from them; ResetStats clears the per-play values.
 * Scores go to a binary file as ScoreData records keyed by packed mode id, while life-use and
 * win/draw/lose totals go to PlayerPrefs. Multiplayer runs between startMultiplayMode, which
 * reloads the stored totals, and endMultiplayMode, which adds the result, saves and reports to
 * Google Play at fixed thresholds. Ads are paused and resumed through Iap behind a flag.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

public class Global {
	public enum ELangType { KR, EN }

	public const string mUrlBaseKr = "";

	public static Texture2D mBgImage = null;
	public static AudioClip mAudioClip = null;

	public static string[] mNotes = null;

	public static int total_life_use = 0;
	public static int total_multiplay_win = 0;
	public static int total_multiplay_draw = 0;
	public static int total_multiplay_lose = 0;

	public static Texture2D mAlbumImage = null;

	public static string mTitle = null;
	public static string mArtist = null;

	public static int mDiff;//level
	public static int score;//score

	public static int bestScore;
	public static bool isFever;
	public static bool isCleared;//allclear

	// Life Parameter
	public static int lifeTotal = 3;
	public static int timeterm = 2400;
	public static bool mShowAdOnOpen = false;			// 무료충전소 개방
	public static bool mBuyItemAllOpen = false;
	public static bool mBuyItemTime = false;				// 시간 1/2 감소.
	public static bool mBuyItemAlbum2 = false;

	// Multiplay Parameter
	public static bool mMultiplayMode = false;
	public static bool mMultiplayResult = false;
	public static bool mMultiplayAuto = false;
	public static bool mConnectServer = false;

	// Global Parameter
	public static bool mChinaPayment = false;
	public static bool mLogin = false;
	public static int mCoin = 0;
	public static long mUserId = 0;
	public static string GetMusicPath(int musicId)
	{
		return string.Format("Music/{0}/", musicId);
	}

	/// <summary>
	/// Sized from lifeTotal during static initialization; lifeTotal is declared above, so these get
	/// 3 slots. A later change to lifeTotal does not resize them, yet loadHeart loops up to
	/// lifeTotal, so lifeTotal must stay within these lengths.
	/// </summary>
	public static int[] life = new int[lifeTotal];
	public static int[] lifeTime = new int[lifeTotal];

	// Stats
	public static int mMusicId = 0;
	public static int mMusicCnt = 0;
	public static int mLane = 1;
	public static int mMode = 1;
	public static int mCate = 0;
	public static int mChar = 1;
	public static float mSpeedRate = 1f;
	public static bool mPreplay = false;

	// Options
	public static bool mVibrate = true;

	/// <summary>
	/// Also sized by lifeTotal at initialization; ResetStats clears it by its own Length, not by
	/// lifeTotal.
	/// </summary>
	public static int[] hitCounts = new int[lifeTotal];
	public static int stageIdx = 1;
	
	public static bool mShowStore = false;

	/// <summary>
	/// Filled on first use by GetBundleId and GetUdid, so Iap is asked at most once per value while
	/// the result is non-null.
	/// </summary>
	private static string mBid = null;
	private static string mUdid = null;
	
	/// <summary>
	/// Clears only per-play results; bestScore, life counters and the selected song and mode are
	/// kept.
	/// </summary>
	public static void ResetStats() {
		isCleared = false;
		isFever = false;
		score = 0;	
		for(int i=0; i<hitCounts.Length; i++) {
			hitCounts[i] = 0;
		}
	}

	/// <summary>
	/// Implements ISerializable by hand, so the stored field set is exactly the three keys written
	/// in GetObjectData.
	/// </summary>
	[Serializable]
	public class ScoreData : ISerializable {
		public int modeId;
		public int maxScore;
		public byte rank;
		/// <summary>
		/// Only this constructor sets rank to 100; loaded records get rank from the file through
		/// the other constructor.
		/// </summary>
		public ScoreData() {
			rank = 100;
		}
		/// <summary>
		/// The key strings must match those in GetObjectData exactly, or loading throws and
		/// ReadScore returns an empty dictionary.
		/// </summary>
		public ScoreData(SerializationInfo info, StreamingContext ctxt) {
			modeId = info.GetInt32("modeId");
			maxScore = info.GetInt32("maxScore");
			rank = info.GetByte("rank");
		}
		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context) {
			info.AddValue("modeId", modeId);
			info.AddValue("maxScore", maxScore);
			info.AddValue("rank", rank);
		}
	}

	/// <summary>
	/// Resolves only Hashtable and ScoreData; any other type name in the stream throws, which
	/// ReadScore's catch turns into an empty result.
	/// </summary>
	sealed class ScoreBinder : SerializationBinder {
		public override Type BindToType(string assemblyName, string typeName) {
			if (typeName == typeof(Hashtable).FullName)
				return typeof(Hashtable);
			if (typeName == typeof(ScoreData).FullName)
				return typeof(ScoreData);
			throw new SerializationException("Unexpected type in score file: " + typeName);
		}
	}
	
	/// <summary>
	/// Rebuilds a Hashtable keyed by each record's modeId. Two values with the same modeId make
	/// Hashtable.Add throw here, outside the try, before the file is opened.
	/// </summary>
	public static void WriteScore(Dictionary<int, ScoreData> dicIn) {
		string scorePath = Application.persistentDataPath + "/score.sav";
		Hashtable hash = new Hashtable();
		foreach (ScoreData s in dicIn.Values) {
			hash.Add(s.modeId, s);
		}
		try {
			// FileMode.Create replaces any existing score.sav. Every exception from opening or
			// serializing is swallowed, so the caller gets no sign of a failed save.
			using (FileStream fs = new FileStream(scorePath, FileMode.Create, FileAccess.Write, FileShare.Read)) {
				BinaryFormatter bf = new BinaryFormatter();
				bf.Serialize(fs, hash);
			}
		}
		catch {
		}
	}
	
	/// <summary>
	/// dicOut is always a new, non-null dictionary. A missing file, unreadable data or a type
	/// rejected by ScoreBinder leaves hash null and yields an empty one.
	/// </summary>
	public static void ReadScore(out Dictionary<int, ScoreData> dicOut)
	{
		string scorePath = Application.persistentDataPath + "/score.sav";
		Hashtable hash = null;
		try {
			using (FileStream fs = new FileStream(scorePath, FileMode.Open, FileAccess.Read, FileShare.Read)) {
				BinaryFormatter bf = new BinaryFormatter();
				bf.Binder = new ScoreBinder();
				hash = (Hashtable)bf.Deserialize(fs);
			}
		}
		catch {
		}
		dicOut = new Dictionary<int, ScoreData>();
		if (hash != null) {
			foreach (ScoreData s in hash.Values) {
				// Entries come from a Hashtable that WriteScore keyed by modeId, so for such files
				// Add meets no duplicate key.
				dicOut.Add(s.modeId, s);
			}
		}
	}

	/// <summary>
	/// Lane 1 gives "R", any other lane gives "B". The mode gives 1→EZ, 3→HD, anything else→NM. For
	/// example, lane 2 with mode 3 gives "BHD", and lane 2 with mode 0 gives "BNM".
	/// </summary>
	public static string GetModeStr(int lane, int mode)
	{
		string strLane, strMode;
		if (lane == 1) {
			strLane = "R";
		} else {
			strLane = "B";
		}
		switch (mode) {
			case 1:
				strMode = "EZ";
			break;
			case 3:
				strMode = "HD";
			break;
			default:
				strMode = "NM";
			break;
		}

		// Overrides the switch, so lane 1 always yields "REZ" whatever the mode.
		if(lane == 1){
			strMode = "EZ";
		}
		string resultStr = strLane+strMode+"";
		return resultStr;
	}
	
	public static string GetModeStr(){		
		return GetModeStr(mLane, mMode);
	}

	public static int GetModeId(){
		return CalcModeId(mMusicId, mLane, mMode);
	}

	/// <summary>
	/// Packs the three values into one int: musicId in the low 16 bits, lane from bit 16 and mode
	/// from bit 24. For example, (7, 2, 3) gives 7 + 131072 + 50331648 = 50462727. Ids stay
	/// distinct only while musicId &lt; 65536 and lane &lt; 256.
	/// </summary>
	public static int CalcModeId(int musicId, int lane, int mode){
		return musicId | (lane<<16) | (mode<<24);
	}

	public static string GetBundleId() {
		if (mBid == null) {
			mBid = Iap.GetBundleId();
		}
		return mBid;
	}

	public static string GetUdid() {
		if (mUdid == null) {
			mUdid = Iap.GetUdid();
		}
		return mUdid;
	}

	/// <summary>
	/// Adds the cached device id, bundle id and a platform code: 1 on iPhone, and 2 on Android and
	/// every other platform, since 2 is also the default.
	/// </summary>
	public static void GetLoginParam(WWWForm form) {
		form.AddField("ukey", GetUdid());
		form.AddField("bid", GetBundleId());
		int utype = 2;
		switch (Application.platform) {
		case RuntimePlatform.IPhonePlayer:
			utype = 1;
			break;
		case RuntimePlatform.Android:
			utype = 2;
			break;
		}
		form.AddField("utype", utype);
	}

	public static string GetMusicPath() {
		return Application.temporaryCachePath + "/music/";
	}

	public static string GetMusicImagePath() {
		return Application.temporaryCachePath + "/musicimg/";
	}

	public static string GetBaseUrl() {
		string bid = GetBundleId();
		return mUrlBaseKr;
	}

	public static bool getForceOpenMode()
	{
		return mBuyItemAllOpen;
	}

	/// <summary>
	/// Integer divisions applied in order. With the base 2400, buying all-open gives 480, the time
	/// item alone gives 1200, and both give 480 / 2 = 240.
	/// </summary>
	public static int getTimeTerm()
	{
		int current = timeterm;
		if (mBuyItemAllOpen)
			current /= 5;
		if (mBuyItemTime)
			current /= 2;

		return current;
	}

	/// <summary>
	/// Resets every slot up to lifeTotal to fixed values and loads only the life-use total from
	/// PlayerPrefs.
	/// </summary>
	public static void loadHeart()
	{
		for (int i = 0; i < lifeTotal; i++) {
			life [i] = 99999;
			lifeTime [i] = 0;
		}
		total_life_use = PlayerPrefs.GetInt("totallifeuse", 0);
	}

	public static void saveHeart()
	{
		int currentTime = getNowTime();

		PlayerPrefs.SetInt("totallifeuse", total_life_use);

		PlayerPrefs.Save();
	}

	public static void checkHeart()
	{
		Debug.Log("Save From CheckHeart");
		saveHeart();
	}

	public static int getHeartCountWithCheck(int charactor)
	{
		return lifeTotal;
	}

	public static int getHeartCount(int charactor)
	{
		return lifeTotal;
	}

	public static int getHeartTime(int charactor)
	{
		return 0;
	}

	public static int getNowTime()
	{
		// Whole seconds since the Unix epoch in UTC, truncated to int.
		int currentTime = (int)(System.DateTime.UtcNow.Subtract(new System.DateTime(1970, 1, 1))).TotalSeconds;
		return currentTime;
	}

	/// <summary>
	/// Always returns true. It adds one use, saves at once, and reports an achievement when the new
	/// total equals a threshold exactly; the count grows by one per call, so each threshold is
	/// reached once.
	/// </summary>
	public static bool useHeart(int charactor)
	{
		bool result = true;

		total_life_use += 1;
		saveHeart();


		string achievementId = string.Empty;
		switch (total_life_use) {
		case 9: achievementId = getGooglePlay_AchievementId(101); break;
		case 20: achievementId = getGooglePlay_AchievementId(102); break;
		case 50: achievementId = getGooglePlay_AchievementId(103); break;
		case 100: achievementId = getGooglePlay_AchievementId(104); break;
		case 200: achievementId = getGooglePlay_AchievementId(105); break;
		case 500: achievementId = getGooglePlay_AchievementId(106); break;
		case 1000: achievementId = getGooglePlay_AchievementId(107); break;
		}

		// Counts that are not thresholds leave the id empty, so nothing is sent. The
		// GooglePlayScript instance is checked with Unity's object truth test, so a missing
		// instance skips the report.
		if(achievementId.Length > 3){
			GooglePlayScript script = GooglePlayScript.getInstance();
			if (script) {
				script.saveAchievement(achievementId, 100.0);
			}
		}

		
		return result;
	}

	/// <summary>
	/// Records whether ads are currently paused, so Pause and Resume call Iap only when the state
	/// actually changes.
	/// </summary>
	protected static bool bPauseAdvertisement = false;
	
	/// <summary>
	/// Pauses unconditionally and sets the flag, so that a later ResumeAdvertisement has an effect.
	/// </summary>
	public static void InitAdvertisement() {
		Iap.PauseAdvertisement();
		
		bPauseAdvertisement = true;
	}
	
	public static void ResumeAdvertisement() {
		if (bPauseAdvertisement) {
			Iap.ResumeAdvertisement();
			
			bPauseAdvertisement = false;
		}
	}
	
	public static void PauseAdvertisement() {
		if (!bPauseAdvertisement) {
			Iap.PauseAdvertisement();
			
			bPauseAdvertisement = true;
		}
	}

	/// <summary>
	/// Creates the instance on first call and returns the same one afterwards.
	/// </summary>
	public static GoogleMobileAdsScript getAdsScript()
	{
		if (adsScript == null) {
			adsScript = new GoogleMobileAdsScript();
		}
		return adsScript;
	}

	private static GoogleMobileAdsScript adsScript = null;

	/// <summary>
	/// Help compares this with (int)ELangType.KR, which is 0, so the default of 0 selects the
	/// Korean pages.
	/// </summary>
	public static int mLanguage = 0;
	public static bool mAlwaysOn = false;
	public static int mSleepTime = -999999;

	public static bool mFacebookInited = false;

	public static void readMultiplayMode()
	{
		total_multiplay_win = PlayerPrefs.GetInt("multi_win", 0);
		total_multiplay_draw = PlayerPrefs.GetInt("multi_draw", 0);
		total_multiplay_lose = PlayerPrefs.GetInt("multi_lose", 0);
	}

	/// <summary>
	/// Reloads the stored totals before play, so endMultiplayMode increments and saves the
	/// persisted counts rather than stale values.
	/// </summary>
	public static bool startMultiplayMode()
	{
		total_multiplay_win = PlayerPrefs.GetInt("multi_win", 0);
		total_multiplay_draw = PlayerPrefs.GetInt("multi_draw", 0);
		total_multiplay_lose = PlayerPrefs.GetInt("multi_lose", 0);

		mMultiplayMode = true;
		mMultiplayResult = false;

		return mMultiplayMode;
	}

	/// <summary>
	/// Any result other than 0, 1 or 2 changes no counter, but the flags still flip and all three
	/// counts are saved again.
	/// </summary>
	public static bool endMultiplayMode(int result)
	{
		mMultiplayMode = false;
		mMultiplayResult = true;

		// 0: lose
		// 1: win
		// 2: draw
		switch (result) {
		case 0: total_multiplay_lose += 1; break;
		case 1: total_multiplay_win += 1; break;
		case 2: total_multiplay_draw += 1; break;
		}

		PlayerPrefs.SetInt("multi_win", total_multiplay_win);
		PlayerPrefs.SetInt("multi_draw", total_multiplay_draw);
		PlayerPrefs.SetInt("multi_lose", total_multiplay_lose);

		PlayerPrefs.Save();

		// Only wins report. An achievement is sent when the win total equals a threshold exactly,
		// and the leaderboard gets the running win total after every win.
		if(result == 1){
			GooglePlayScript gpScript = GooglePlayScript.getInstance();
			// Achievement Win Count
			string achievementId = string.Empty;
			switch (total_multiplay_win) {
			case 10: achievementId = getGooglePlay_AchievementId(201); break;
			case 20: achievementId = getGooglePlay_AchievementId(202); break;
			case 50: achievementId = getGooglePlay_AchievementId(203); break;
			case 100: achievementId = getGooglePlay_AchievementId(204); break;
			case 200: achievementId = getGooglePlay_AchievementId(205); break;
			case 500: achievementId = getGooglePlay_AchievementId(206); break;
			case 1000: achievementId = getGooglePlay_AchievementId(207); break;
			}
			
			if(achievementId.Length > 3 && gpScript){
				gpScript.saveAchievement(achievementId, 100.0);

			}
			
			// LeaderBoard Win Count
			achievementId = getGooglePlay_LeaderboardId(99);
			if(achievementId.Length > 3 && gpScript){
				// Rank Board
				gpScript.saveLeaderBoard(achievementId, total_multiplay_win);
			}
		}

		return true;
	}

	public static bool IsMultiplayMode()
	{
		return mMultiplayMode;
	}

	/// <summary>
	/// Maps the codes 1, 4, 5, 6 and 99 to leaderboard ids; any other code returns an empty string,
	/// which callers skip through their length check.
	/// </summary>
	public static string getGooglePlay_LeaderboardId(int lane)
	{
		string strName = string.Empty;
		switch (lane) {
		case 1: strName = "LEADERBOARD_ID_EZ"; break;	// EZ
		case 4: strName = "LEADERBOARD_ID_NM1"; break;	// NM1
		case 5: strName = "LEADERBOARD_ID_NM2"; break;	// NM2
		case 6: strName = "LEADERBOARD_ID_NM3"; break;	// NM3
		case 99: strName = "LEADERBOARD_ID_MULTI"; break;	// MULTI
		}
		return strName;
	}
	public static string getGooglePlay_AchievementId(int achive)
	{
		string strName = string.Empty;
		switch (achive) {
		case 1: strName = "ACHIEVEMENT_ID_1"; break;
		case 2: strName = "ACHIEVEMENT_ID_2"; break;
		case 3: strName = "ACHIEVEMENT_ID_3"; break;
		case 11: strName = "ACHIEVEMENT_ID_11"; break;
		case 12: strName = "ACHIEVEMENT_ID_12"; break;
		case 13: strName = "ACHIEVEMENT_ID_13"; break;
		case 21: strName = "ACHIEVEMENT_ID_21"; break;
		case 22: strName = "ACHIEVEMENT_ID_22"; break;
		case 101: strName = "ACHIEVEMENT_ID_101"; break;	// Life Use (9+)
		case 102: strName = "ACHIEVEMENT_ID_102"; break;	// (20+)
		case 103: strName = "ACHIEVEMENT_ID_103"; break;	// (50+)
		case 104: strName = "ACHIEVEMENT_ID_104"; break;	// (100+)
		case 105: strName = "ACHIEVEMENT_ID_105"; break;	// (200+)
		case 106: strName = "ACHIEVEMENT_ID_106"; break;	// (500+)
		case 107: strName = "ACHIEVEMENT_ID_107"; break;	// (1000+)
		case 201: strName = "ACHIEVEMENT_ID_201"; break;	// Win (10+)
		case 202: strName = "ACHIEVEMENT_ID_202"; break;	// (20+)
		case 203: strName = "ACHIEVEMENT_ID_203"; break;	// (50+)
		case 204: strName = "ACHIEVEMENT_ID_204"; break;	// (100+)
		case 205: strName = "ACHIEVEMENT_ID_205"; break;	// (200+)
		case 206: strName = "ACHIEVEMENT_ID_206"; break;	// (500+)
		case 207: strName = "ACHIEVEMENT_ID_207"; break;	// (1000+)
		}
		return strName;
	}

	public static string getGooglePlay_EventId(int eventid)
	{
		string strName = string.Empty;
		switch (eventid) {
		case 0: strName = "EVENT_ID_MUSIC_PLAY"; break;	// Music Play
		case 1: strName = "EVENT_ID_CHARGE_ACTION"; break;	// Charge Action
		case 2: strName = "EVENT_ID_PREVIEW"; break;	// PreView
		case 3: strName = "EVENT_ID_CASH_CHARGE"; break;	// Cash Charge
		}
		return strName;
	}
}
