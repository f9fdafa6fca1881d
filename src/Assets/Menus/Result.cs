/*
 * Shows the end-of-song result screen: it derives a hit percentage and a rank from 0 to 6 out of
 * the global hit counts, fills text meshes and textures, and animates them in with iTween. Start
 * computes the rank before it starts either UploadResult (server mode) or WriteResult (offline),
 * because both record that rank. Each path sets uploadComplete, which OnGUI checks before the list
 * and retry buttons act; those buttons may show an interstitial ad and then load the MusicLoading
 * scene. Offline, WriteResult keeps per-song best scores in PlayerPrefs, reloads bundled song
 * lists through LoadListFromFile to total a leaderboard score and tally ranks, and may report an
 * achievement. LoadListFromFile hands its songs over through the mMusics field, and each call
 * replaces that field.
 */
using System;
using System.Collections;
using System.Diagnostics;
using JsonFx.Json;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class Result : BgBase
{
	public Texture2D[] texRanks;
	public Texture2D[] lanes;
	public Texture2D[] speeds;
	public Texture2D[] modes;
	public Texture2D[] winner;

	public GUIStyle btnList;
	public GUIStyle btnRetry;

	public Renderer renRank;
	public TextMesh[] tmScores; // 0:mybest, 1:current,
	public TextMesh[] tmNotes; // 0:perfect, 1:good, 2:miss, 3:percent
	public TextMesh[] title;
	public Renderer albumIcon;
	public Renderer[] mode; // 0:lane, 1:mode, 2:speed

	/// <summary>
	/// Filled by LoadListFromFile and read right after each call in WriteResult; each load discards
	/// the previous list.
	/// </summary>
	private Music[] mMusics;
	private int percentHit;
	private string percentHitString;
	/// <summary>
	/// Rank from 0 (no misses and no goods) to 6; it indexes texRanks and is what gets uploaded or
	/// saved.
	/// </summary>
	private int rank;

	/// <summary>
	/// Stays false until the upload or local save has run, and OnGUI ignores button clicks until
	/// then.
	/// </summary>
	private bool uploadComplete;

	public GoogleMobileAdsScript adsScript;

	public DialogBox dialogbox;

	//--------------------------------------------------------------------------
	class MusicResult
	{
		public Music[] musics;
	}

	/// <summary>
	/// Filled from the JSON song list by JsonFx through its public fields; the score and rank
	/// fields are then overwritten from PlayerPrefs.
	/// </summary>
	class Music
	{
		public int musicid;
		public string title;
		public string artist;
		public int price;
		public int fee;
		public short lvl;
		public int cnt;

		public int score;
		public byte rank;
		public Texture2D image;

		public int cntPlayed;

		/// <summary>
		/// Slot 0 holds the lane 1, mode 0 record; slots 1 to 3 hold modes 1 to 3 of the loaded
		/// list's lane, or rank 10 and score 0 when that lane is 1.
		/// </summary>
		public int[] score_mode = new int[4];
		public byte[] rank_mode = new byte[4];
	}
	//--------------------------------------------------------------------------
	void Start()
	{
		Global.mAudioClip = null;
		Global.mNotes = null;

		base.Start();

		adsScript = (GoogleMobileAdsScript)GetComponent(typeof(GoogleMobileAdsScript));

		if (adsScript != null)
		{
			adsScript.RequestInterstitial();
		}

		if (Global.mAlbumImage !=  null)
			albumIcon.material.mainTexture = Global.mAlbumImage;

		title[0].text = Global.mTitle;
		title[1].text = Global.mArtist;
		string s = string.Empty;
		// One star per difficulty level, so mDiff 3 gives "***".
		for (int i = 0; i < Global.mDiff; i++)
		{
			s += "*";
		}
		title[2].text = s;

		// Folds the lane number into a lanes index: lane 1 gives 0, lane 2 gives 1, lane 4 gives 3
		// and then 1, lane 5 gives 4 and then 2.
		int id = Global.mLane;
		id -= 1;
		if (id >= 3)
			id -= 2;
		mode[0].material.mainTexture = lanes[id];
		mode[1].material.mainTexture = modes[Global.mMode - 1];

		// Buckets the speed rate into four textures; for example, 2.0 is above 1.75 but not above
		// 2.5, so it gives index 2.
		if (Global.mSpeedRate > 2.5f)
			id = 3;
		else if (Global.mSpeedRate > 1.75f)
			id = 2;
		else if (Global.mSpeedRate > 1.25f)
			id = 1;
		else
			id = 0;
		mode[2].material.mainTexture = speeds[id];

		int[] hits = Global.hitCounts;
		int total = 0;
		for (int i = 0; i < Global.hitCounts.Length; ++i)
			total += Global.hitCounts[i];

		// Anything not a miss counts as a hit, and the integer division truncates: 997 hits out of
		// 1000 notes gives 99, not 99.7.
		int hitTotal = total - Global.hitCounts[(int)Judge.Miss];
		percentHit = total > 0 ? hitTotal * 100 / total : 0;
		percentHitString = percentHit + "%";
		// Good notes as a share of hits; for example, 40 goods among 990 hits gives 4, so 99
		// percent with a ratio under 5 ranks 2.
		int goodRatio = hitTotal > 0 ? hits[(int)Judge.Good] * 100 / hitTotal : 0;
		// With no hits at all, including an empty chart with total 0, the rank falls to 6; a run
		// without misses ranks 0 or 1 at any percentage.
		if (hitTotal > 0)
		{
			if(hits[(int)Judge.Miss] == 0)
			{
				if(hits[(int)Judge.Good] == 0)
					rank = 0;
				else	
					rank = 1;
			}
			else if (percentHit >= 98)
			{
				if (goodRatio <= 5)
					rank = 2;
				else
					rank = 3;
			}
			else if (percentHit >= 95)
			{
				if (goodRatio <= 10)
					rank = 3;
				else
					rank = 4;
			}
			else if (percentHit >= 93)
			{
				if (goodRatio <= 20)
					rank = 4;
				else
					rank = 5;
			}
			else if (percentHit >= 90)
				rank = 5;
			else
				rank = 6;
		}
		else
			rank = 6;

		// Must follow the rank calculation, since both coroutines store rank.
		if (Global.mConnectServer)
			StartCoroutine(UploadResult());
		else
			StartCoroutine(WriteResult());

		// In multiplayer the rank texture is replaced by a win or lose texture, and the best-score
		// slot shows the opponent's score instead.
		if ( Global.mMultiplayResult )
		{
					if (gpRtpListener.getInstance ().bIsMyWin) {
								renRank.material.mainTexture = winner [0];
						} else {
								renRank.material.mainTexture = winner [1];
						}
						tmScores [0].text = "VS " + gpRtpListener.getInstance ().recvResultScore;
						tmScores [1].text = Global.score.ToString ();
		}
		else
		{
				renRank.material.mainTexture = texRanks[rank];
				tmScores[0].text = Global.bestScore.ToString();
				tmScores[1].text = Global.score.ToString();
		}

		// The text meshes take the hit counts in reverse order, so tmNotes[0] shows hitCounts[2]
		// and tmNotes[2] shows hitCounts[0].
		for (int i = 0; i < 3; ++i)
			tmNotes[i].text = Global.hitCounts[2 - i].ToString();
		tmNotes[3].text = percentHitString;

		// Scores scale in from three times their width after 0.4 s, and the rank follows at 1 s.
		float t = 0.8f;
		float d = 0.4f;
		Hashtable ht = new Hashtable();
		ht.Add("x", 3f);
		ht.Add("time", t);
		ht.Add("delay", d);
		ht.Add("easetype", iTween.EaseType.easeOutBack);
		iTween.ScaleFrom(tmScores[0].gameObject, ht);
		iTween.ScaleFrom(tmScores[1].gameObject, ht);
		ht["delay"] = 1f;
		iTween.ScaleFrom(renRank.gameObject, ht);

		ht = new Hashtable();
		ht.Add("alpha", 0f);
		ht.Add("time", t);
		ht.Add("delay", d);
		iTween.FadeFrom(tmScores[0].gameObject, ht);
		iTween.FadeFrom(tmScores[1].gameObject, ht);
		ht["delay"] = 1f;
		// Only the rank's fade gets the easeOutBack ease; the two score fades use iTween's
		// default.
		ht.Add("easetype", iTween.EaseType.easeOutBack);
		iTween.FadeFrom(renRank.gameObject, ht);

		d = 0.2f;
		ht = new Hashtable();
		ht.Add("scale", new Vector3(3f, 3f, 3f));
		ht.Add("time", t);
		ht.Add("easetype", iTween.EaseType.easeOutBack);
		ht.Add("delay", d);
		// Each note line starts 0.2 s after the one before, so four lines begin at 0.2, 0.4, 0.6
		// and 0.8 s.
		for (int i = 0; i < tmNotes.Length; ++i)
		{
			iTween.ScaleFrom(tmNotes[i].gameObject, ht);
			d += 0.2f;
			ht["delay"] = d;
		}

		d = 0.2f;
		ht = new Hashtable();
		ht.Add("alpha", 0f);
		ht.Add("time", t);
		ht.Add("easetype", iTween.EaseType.easeOutBack);
		ht.Add("delay", d);
		for (int i = 0; i < tmNotes.Length; ++i)
		{
			iTween.FadeFrom(tmNotes[i].gameObject, ht);
			d += 0.2f;
			ht["delay"] = d;
		}
	}

	void Update()
	{
		base.Update();
	}

	void OnGUI()
	{
		float x;
		float y = 0;

		// Both buttons share one row at 80 percent of the screen height, sized from their
		// background textures scaled by scrRatio.
		GUI.depth = 20;

		Vector2 s;
		s.x = btnList.normal.background.width * scrRatio;
		s.y = btnList.normal.background.height * scrRatio;
		x = scrWidth * 3f / 10f - s.x / 2;
		y = scrHeight * 8f / 10f - 12 * scrRatio;
		Rect rect = new Rect(x, y, s.x, s.y);
		// GUI.Button is evaluated first, so a click made before the result is stored, or while the
		// dialog is open, is consumed and does nothing.
		if (GUI.Button(rect, string.Empty, btnList) &&
			uploadComplete && !dialogbox.getIsShow())
		{
			// ads show
			if (adsScript != null)
			{
				// Random.Range with integers excludes 10, so values 4 to 9 show an ad on 6 of 10
				// presses.
				int rndNum = UnityEngine.Random.Range(0, 10);
				
				if (rndNum > 3)
				{
					adsScript.ShowInterstitial();
				}
			}
			else
			{
				Debug.Log ("adsScript is null");
			}

			PlayUi();
			MusicLoading.playScene = false;
			Application.LoadLevel("MusicLoading");
		}
		// Retry is offered only outside multiplayer and costs one heart for the selected
		// character.
		if ( Global.mMultiplayResult == false )
		{
				s.x = btnRetry.normal.background.width * scrRatio;
				s.y = btnRetry.normal.background.height * scrRatio;
				x = scrWidth * 11f / 20f - s.x / 2;
				rect = new Rect(x, y, s.x, s.y);
				if (GUI.Button(rect, string.Empty, btnRetry) &&
						uploadComplete && !dialogbox.getIsShow())
				{
						// Character numbers start at 1, while the heart helpers take a 0-based
						// index.
						int chr = Global.mChar -1;
						int hearts = Global.getHeartCountWithCheck(chr);
						if (hearts <= 0)
						{
								if(dialogbox != null)
								{
									dialogbox.show(0);
								}
						}
						else
						{
							// Draws the heart only on the path that replays; with no hearts,
							// dialog 0 opens and the scene stays.
							Global.useHeart(chr);

							// ads show
							if (adsScript != null)
							{
								// Values 3 to 9 show the ad, which is 7 of 10 presses.
								int rndNum = UnityEngine.Random.Range(0, 10);
								
								if (rndNum > 2)
								{
									adsScript.ShowInterstitial();
								}
							}
							else
							{
								Debug.Log ("adsScript is null");
							}
							
							PlayUi();
							MusicLoading.playScene = true;
							Application.LoadLevel("MusicLoading");
						}
				}
		}
	}

	/// <summary>
	/// Posts this play to the server's endplay endpoint along with the login fields that Global
	/// adds.
	/// </summary>
	IEnumerator UploadResult()
	{
		WWWForm form = new WWWForm();
		form.AddField("musicid", Global.mMusicId);
		form.AddField("lane", Global.mLane);
		form.AddField("mode", Global.mMode);
		form.AddField("score", Global.score);
		form.AddField("rank", rank);
		Global.GetLoginParam(form);

		string url = Global.GetBaseUrl() + "endplay";
		WWW www = new WWW(url, form);
		yield return www;

		// Set whether or not the request failed, so the buttons unlock either way.
		uploadComplete = true;
		StartCoroutine(LoadImage());
	}

	/// <summary>
	/// Fetches the album image only when none is cached; a failed request leaves the icon
	/// unchanged.
	/// </summary>
	IEnumerator LoadImage()
	{
		if (Global.mAlbumImage == null)
		{
			string url = Global.GetBaseUrl() + "getdata";
			WWWForm form = new WWWForm();
			form.AddField("musicid", Global.mMusicId);
			form.AddField("file", "image");
			WWW www = new WWW(url, form);
			yield return www;

			if (www.error == null)
			{
				Global.mAlbumImage = www.texture;
				albumIcon.material.mainTexture = Global.mAlbumImage;
			}
		}
	}

	/// <summary>
	/// All the work runs when StartCoroutine first enters the method, so uploadComplete is set
	/// before Start returns; the closing yield only ends the coroutine.
	/// </summary>
	private IEnumerator WriteResult()
	{
		// The key combines the music id, lane and mode string, the same form LoadListFromFile
		// reads back.
		string keyname = string.Format("{0}_{1}{2}", Global.mMusicId, Global.mLane, Global.GetModeStr());
		int prevScore = PlayerPrefs.GetInt("score" + keyname, 0);
		int thisMaxScore = prevScore;
		// The rank is saved only alongside a strictly higher score, so a tie keeps the old record.
		if (Global.score > prevScore)
		{
			PlayerPrefs.SetInt("rank" + keyname, rank);
			PlayerPrefs.SetInt("score" + keyname, Global.score);

			PlayerPrefs.Save();

			thisMaxScore = Global.score;
		}

		uploadComplete = true;

		LoadImageFromFile();

		long totalScore = 0;

		string pid = Global.getGooglePlay_LeaderboardId(Global.mLane);

		LoadListFromFile(Global.mLane, 1);

		// Lane 1 sums only slot 0, because LoadListFromFile leaves slots 1 to 3 at zero for lane
		// 1; other lanes sum modes 1 to 3.
		if(Global.mLane == 1)
		{
			foreach (Music music in mMusics)
			{
				totalScore += music.score_mode[0];
			}
		}
		else
		{
			foreach (Music music in mMusics)
			{
				totalScore += (music.score_mode[1] + music.score_mode[2] + music.score_mode[3]);
			}
		}

		GooglePlayScript gpScript = GooglePlayScript.getInstance();

		if (gpScript) {	
			gpScript.saveLeaderBoard(pid, totalScore);
		}

		// get achievement from count.
		int[] rank_count = new int[7];
		
		// Tallies every stored record by rank across the song lists of lanes 1, 4, 5 and 6.
		rank_count[0] = 0;
		rank_count[1] = 0;
		rank_count[2] = 0;
		rank_count[3] = 0;
		rank_count[4] = 0;
		rank_count[5] = 0;
		rank_count[6] = 0;
		
		pid = string.Empty;

		LoadListFromFile(1, 1);

		// The score check keeps unplayed songs, whose rank reads back as 0, from counting as rank
		// 0; slots set to rank 10 fail the bound check.
		foreach (Music music in mMusics)
		{
			if (music.rank_mode[0] < 7 && music.score_mode[0] > 0) {

				rank_count[music.rank_mode[0]]++;
			}

			if (music.rank_mode[1] < 7 && music.score_mode[1] > 0) {			
				rank_count[music.rank_mode[1]]++;
			}

			if (music.rank_mode[2] < 7 && music.score_mode[2] > 0) {				
				rank_count[music.rank_mode[2]]++;
			}
			
			if (music.rank_mode[3] < 7 && music.score_mode[3] > 0) {
				rank_count[music.rank_mode[3]]++;
			}
		}

		LoadListFromFile(4, 1);
		
		foreach (Music music in mMusics)
		{
			if (music.rank_mode[1] < 7 && music.score_mode[1] > 0) {			
				rank_count[music.rank_mode[1]]++;
			}
			
			if (music.rank_mode[2] < 7 && music.score_mode[2] > 0) {				
				rank_count[music.rank_mode[2]]++;
			}
			
			if (music.rank_mode[3] < 7 && music.score_mode[3] > 0) {
				rank_count[music.rank_mode[3]]++;
			}
		}

		LoadListFromFile(5, 1);
		
		foreach (Music music in mMusics)
		{
			if (music.rank_mode[1] < 7 && music.score_mode[1] > 0) {			
				rank_count[music.rank_mode[1]]++;
			}
			
			if (music.rank_mode[2] < 7 && music.score_mode[2] > 0) {				
				rank_count[music.rank_mode[2]]++;
			}
			
			if (music.rank_mode[3] < 7 && music.score_mode[3] > 0) {
				rank_count[music.rank_mode[3]]++;
			}
		}

		LoadListFromFile(6, 1);
		
		foreach (Music music in mMusics)
		{
			if (music.rank_mode[1] < 7 && music.score_mode[1] > 0) {			
				rank_count[music.rank_mode[1]]++;
			}
			
			if (music.rank_mode[2] < 7 && music.score_mode[2] > 0) {				
				rank_count[music.rank_mode[2]]++;
			}
			
			if (music.rank_mode[3] < 7 && music.score_mode[3] > 0) {
				rank_count[music.rank_mode[3]]++;
			}
		}
		
		Debug.Log("Rank Count [SS : " + rank_count[0] + "] , [S : " + rank_count[1] + "] , [A : " + rank_count[2] + "] , [B : " + rank_count[3] + "] , [C : " + rank_count[4] + "] , [D : " + rank_count[5] + "] , [F : " + rank_count[6] + "]");

		
		// Only the counts for ranks 0 to 2 are kept in PlayerPrefs.
		PlayerPrefs.SetInt("ranksscount", rank_count[0]);
		PlayerPrefs.SetInt("rankscount", rank_count[1]);
		PlayerPrefs.SetInt("rankacount", rank_count[2]);
		
		// Only this play's rank chooses an achievement tier, the highest one whose threshold the
		// matching tally reaches; with 4 rank-0 records, for example, the tier 2 id is chosen.
		switch (rank)
		{
		case 0:
			if(rank_count[0] >= 5) // SS Rank
			{
				pid = Global.getGooglePlay_AchievementId(3);
			}
			else if(rank_count[0] >= 3) // SS Rank
			{
				pid = Global.getGooglePlay_AchievementId(2);
			}
			else if(rank_count[0] >= 1) // SS Rank
			{
				pid = Global.getGooglePlay_AchievementId(1);
			}
			break;
		case 1:
			if(rank_count[1] >= 20) // S Rank
			{
				pid = Global.getGooglePlay_AchievementId(13);
			}
			else if(rank_count[1] >= 15) // S Rank
			{
				pid = Global.getGooglePlay_AchievementId(12);
			}
			else if(rank_count[1] >= 5) // S Rank
			{
				pid = Global.getGooglePlay_AchievementId(11);
			}
			break;
		case 2:
			if(rank_count[2] >= 10) // A Rank
			{
				pid = Global.getGooglePlay_AchievementId(22);
			}
			else if(rank_count[2] >= 3) // A Rank
			{
				pid = Global.getGooglePlay_AchievementId(21);
			}
			break;
		default:
			break;
		}		

		// pid stays empty when no tier was reached, so the length check skips the report.
		if(pid.Length > 3 && gpScript) 
		{
			Debug.Log("saveAchievement [" + pid + "]");
			gpScript.saveAchievement(pid, 100);
		}

		yield return 0;
	}

	/// <summary>
	/// Offline counterpart of LoadImage: loads a bundled texture only when no album image is cached
	/// yet.
	/// </summary>
	private void LoadImageFromFile()
	{
		if (Global.mAlbumImage == null)
		{
			string path = string.Format("Musics/{0}/image", Global.mMusicId);
			Texture2D image = (Texture2D)Resources.Load(path, typeof(Texture2D));
			if (image != null)
			{
				Global.mAlbumImage = image;
				albumIcon.material.mainTexture = Global.mAlbumImage;
			}
		}
	}

	/// <summary>
	/// Loads the bundled song list for a lane and mode into mMusics, then attaches each song's
	/// saved scores and ranks.
	/// </summary>
	private void LoadListFromFile(int lane, int mode)
	{
		string modeStr = Global.GetModeStr(lane, mode);
		string path = string.Format("musiclist_{0}{1}", lane, modeStr);
		string modeDefaultStr = Global.GetModeStr(1, 0);

		// Cleared first, so a missing or unreadable list leaves null rather than the previous
		// list.
		mMusics = null;
		Debug.Log ("ReceiveListFromFile: " + path);
		
		TextAsset jsonFile = (TextAsset)Resources.Load(path, typeof(TextAsset));
		if (jsonFile != null && jsonFile.text != null)
		{
			MusicResult result = JsonReader.Deserialize<MusicResult>(jsonFile.text);
			if (result != null)
			{
				mMusics = result.musics;
			}
		}
		
		// Every field comes from PlayerPrefs with default 0, so a song never played reads score 0
		// and rank 0.
		foreach (Music music in mMusics)
		{
			string keyname = string.Format("{0}_{1}{2}", music.musicid, lane, modeStr);
			music.rank = (byte)PlayerPrefs.GetInt("rank" + keyname, 0);
			music.score = PlayerPrefs.GetInt("score" + keyname, 0);

			// Slot 0 always reads the lane 1, mode 0 record, whatever lane was loaded.
			modeDefaultStr = Global.GetModeStr(1, 0);
			keyname = string.Format("{0}_{1}{2}", music.musicid, 1, modeDefaultStr);
			music.rank_mode[0] = (byte)PlayerPrefs.GetInt("rank" + keyname, 0);
			music.score_mode[0] = PlayerPrefs.GetInt("score" + keyname, 0);

			if(lane != 1)
			{
				modeDefaultStr = Global.GetModeStr(lane, 1);
				keyname = string.Format("{0}_{1}{2}", music.musicid, lane, modeDefaultStr);
				music.rank_mode[1] = (byte)PlayerPrefs.GetInt("rank" + keyname, 0);
				music.score_mode[1] = PlayerPrefs.GetInt("score" + keyname, 0);

				modeDefaultStr = Global.GetModeStr(lane, 2);
				keyname = string.Format("{0}_{1}{2}", music.musicid, lane, modeDefaultStr);
				music.rank_mode[2] = (byte)PlayerPrefs.GetInt("rank" + keyname, 0);
				music.score_mode[2] = PlayerPrefs.GetInt("score" + keyname, 0);

				modeDefaultStr = Global.GetModeStr(lane, 3);
				keyname = string.Format("{0}_{1}{2}", music.musicid, lane, modeDefaultStr);
				music.rank_mode[3] = (byte)PlayerPrefs.GetInt("rank" + keyname, 0);
				music.score_mode[3] = PlayerPrefs.GetInt("score" + keyname, 0);
			}
			else
			{
				// Rank 10 lies outside the 0 to 6 tally range, so WriteResult skips these slots.
				music.rank_mode[1] = 10;
				music.score_mode[1] = 0;
				music.rank_mode[2] = 10;
				music.score_mode[2] = 0;
				music.rank_mode[3] = 10;
				music.score_mode[3] = 0;
			}

		}
	}
}
