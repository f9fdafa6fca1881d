/*
 * Prepares one song for play and then moves to the play scene, or, when playScene is false, just
 * passes on to MusicSelect. Start first clears cached song folders other than the current song's.
 * It then either downloads the jacket image, audio and note chart from the server in that order,
 * or loads the same three from Resources, storing each in Global fields. Each step that succeeds
 * raises phase, and OnGUI turns phase plus the running request's progress into a bar drawn under a
 * random tip. A failed step sends the player back to MusicSelect; after all three, lane 1 loads
 * PlayRun and other lanes load PlayTap.
 */
using System;
using UnityEngine;
using System.Collections;
using System.IO;

public class MusicLoading : BgBase
{
	public GUIStyle lblTip;
	public Texture2D texTip;
	public Texture2D[] texProgress;
	public Font[] fonts;
	
	/// <summary>
	/// Per-song cache folder: the music path plus the song id and a slash. DownloadFile saves files
	/// here and reads them back from here.
	/// </summary>
	private string					mPathHome;
   	/// <summary>
   	/// Name of the file being fetched. It is shared with DownloadFile, which uses it for both the
   	/// request field and the cache path.
   	/// </summary>
   	private string					filename;
	private bool					canPlay;
	public string[] tipMsgsCN;
	public string[] tipMsgsJP;
	private string[] tipMsgs  = {
		"RUNNER Mode is a one-touch action game (Tap and Holds)",
		"To play games, use character play gems!",
		"The line mode is made up of 4 / 5 / 6 lines!",
		"RUNNER Mode -> LINE Mode EASY -> HARD -> HELL",
		"Play gems will fill up automatically with time.",
		"Game note speed is adjustable. (1x, 1.5x, 2x, 3x)",
		"Don’t be disappointed already with the number of songs! We are preparing to update a variety of tracks.",
		"Press the keyboard for the yellow note in the Line Mode.",
		"When the fever gage reaches 100%, you get more scores. Aim for maximum score!",
		"The Line Mode is made of tap/slide/consecutive hits/long notes(holds).",
		"For multi-play, please log into Google Service.",
		"The multi-play battle song is selected randomly and requires 1 play gem."
	};
	
	private string[] tipMsgsKr  = {
		"RUNNER 모드는 원터치 액션게임입니다. (원터치와 롱터치)",
		"게임 플레이는 캐릭터 활동 구슬을 사용합니다!",
		"라인 모드는 4 / 5 / 6 라인으로 구성되어 있습니다!",
		"RUNNER 방식 --> LINE 방식 EASY  --> HARD --> HELL",
		"캐릭터 활동 구슬은 시간이 지나면 충전이 됩니다.",
		"게임 노트 스피드를 조절할 수 있습니다.( 1배, 1.5배, 2배, 3배)",
		"곡이 적다고 서운해 하지마세요! 다양한 곡 업데이트를 준비 중입니다.",
		"라인모드 시 노란색 노트는 건반을 누르고 있으면 됩니다.",
		"피버 게이지가 100% 도달하면 더 많은 점수를 획득합니다. 최고 점수에 도전하세요!",
		"라인모드는 탭/슬라이드/연타/롱 노트등으로 구성되어 있습니다.",
		"멀티플레이는 구글서비스 로그인을 해야됩니다.",
		"멀티플레이 대결곡은 랜덤으로 설정되며, 활동구슬 1개가 소모됩니다."
	};
	
	private string 					tipMsg;
	/// <summary>
	/// Count of finished load steps, from 0 to 3, one each for jacket, audio and notes. OnGUI
	/// divides it by 3 to draw the bar.
	/// </summary>
	private int						phase;

	/// <summary>
	/// Current request. DownloadFile, CanPlay and StartPlay all overwrite it, and callers read its
	/// error and contents after each step.
	/// </summary>
	private WWW www;
	/// <summary>
	/// Set together with www when a server download starts and cleared when it succeeds. OnGUI
	/// therefore counts in-flight progress only for a running download, not for the cache reload or
	/// the other requests.
	/// </summary>
	private WWW wwwSav;
	
	/// <summary>
	/// Shapes of the server's JSON replies; their public fields are filled by name.
	/// </summary>
	private class Result {
		public bool	result;
	}
	
	private class StartplayResult {
		public bool	result;
		public int	coin;
	}
	
	/// <summary>
	/// Clears the previous song's clip and notes before loading starts.
	/// </summary>
	void Awake() {
		Global.mAudioClip = null;
		Global.mNotes = null;
	}
	
	// Use this for initialization
	void Start () {
		base.Start();
		// Screens 640 wide or narrower use half the text ratio and the first font.
		if (scrWidth <= 640f) {
			txtRatio = 0.5f;
			lblTip.font = fonts[0];
		}
		if (playScene) {
			string mPath = Global.GetMusicPath();
			Debug.Log(mPath);
   			try {
   				// Deletes every song folder except the current one, so the cache holds at most one
   				// song. Folder names are read as the integer after the last slash. An IOException
   				// only logs and ends the sweep.
   				string[] directories = Directory.GetDirectories(mPath);
   				foreach (string dir in directories) {
   					int dirName = int.Parse(dir.Substring(dir.LastIndexOf('/') + 1));
   					if (dirName != Global.mMusicId)
   						Directory.Delete(dir, true);
   				}
			} catch (IOException ioex) {
				Debug.Log("IOException " + ioex.Message);
			}
			
			mPathHome = mPath + Global.mMusicId + "/";
			Debug.Log(mPathHome);
			Directory.CreateDirectory(mPathHome);
		
			LoadMusicData();
		}
		else {
			// Without loading, the scene goes straight to MusicSelect: at once when connected to
			// the server, or after a one-second delay when offline.
			if (Global.mConnectServer)
				Application.LoadLevelAsync("MusicSelect");
			else
				StartCoroutine(DelayedLoadLevelAsync("MusicSelect", 1f));
		}
		
		// Korean picks from the Korean list, and every other language falls through to the English
		// list. Integer Random.Range excludes the upper bound, so the index stays between 0 and
		// Length-1.
		switch(Global.mLanguage) {
		case (int)Global.ELangType.KR:
			tipMsg = tipMsgsKr[UnityEngine.Random.Range(0, tipMsgsKr.Length)];
			break;
		
		case (int)Global.ELangType.EN:
		default:
			tipMsg = tipMsgs[UnityEngine.Random.Range(0, tipMsgs.Length)];
			break;
		}
	}
	
	private IEnumerator DelayedLoadLevelAsync(string levelName, float seconds) {
		yield return new WaitForSeconds(seconds);
		Application.LoadLevelAsync(levelName);
	}

	// Update is called once per frame
	private void Update () {
		
	}
	
	public static bool	playScene = true;

	private void OnGUI() {
		Rect rt;
		Texture2D texture;
		if (Global.mBgImage != null) {
			texture = Global.mBgImage;
			rt = new Rect(0, 0, scrWidth, scrHeight);
			GUI.DrawTexture(rt, texture, ScaleMode.StretchToFill);
		}
		
		texture = texTip;
		Vector2 v2;
		v2.x = scrWidth;
		v2.y = texTip.height * scrRatio;
		rt = new Rect(0, scrHeight - v2.y, v2.x, v2.y);
		GUI.DrawTexture(rt, texture);
		
		float margin = scrWidth / 16f;
		rt.width -= margin * 2;
		rt.x += margin + 1;
		// The label is drawn first in black, one pixel right and down, then in white at the
		// original spot, which gives a drop shadow.
		rt.y ++;
		lblTip.normal.textColor = Color.black;
		lblTip.fontSize = (int)(18 * scrRatio);
		GUI.Label(rt, tipMsg, lblTip);
		rt.x --;
		rt.y --;
		lblTip.normal.textColor = Color.white;
		GUI.Label(rt, tipMsg, lblTip);
		if (playScene) {
			// Each finished step adds a third, and a running download adds its own fraction of a
			// third. For example, phase 1 with a download at 0.5 gives 1/3 + 0.5/3 = 0.5.
			float progress = phase / 3f + ((www != null && www == wwwSav) ? www.progress / 3f : 0f);
			if (progress > 1f)
				progress = 1f;
				
			texture = texProgress[0];
			v2.x = texture.width * scrRatio;
			v2.y = texture.height * scrRatio;
			rt = new Rect((scrWidth - v2.x) / 2f, (scrHeight - v2.y) / 2f, v2.x, v2.y);
			GUI.DrawTexture(rt, texture);
			
			// The fill texture is cut to the progress width and recentered, so the bar grows
			// outward from the middle.
			v2.x *= progress;
			rt = new Rect((scrWidth - v2.x) / 2f, (scrHeight - v2.y) / 2f, v2.x, v2.y);
			GUI.DrawTexture(rt, texProgress[1], ScaleMode.StretchToFill);
		}
		else
			DisplayLoading();
	}
	
	private void LoadMusicData() {
		if (Global.mConnectServer)
			StartCoroutine(Download());
		else
			StartCoroutine(LoadFromFile());
	}
	
	private IEnumerator Download() {
		// Full play first asks the server through CanPlay; preplay skips that check.
		if (!Global.mPreplay)
			yield return StartCoroutine(CanPlay());
        else
            canPlay = true;
		if (canPlay) {
            filename = "jacket.png";
            // The jacket and audio are cached on disk, so a repeat play reads them locally. On
            // return, www holds the local load, so its error and contents come from the saved
            // file.
            yield return StartCoroutine(DownloadFile(true));
    		if (www.error == null) {
                Global.mBgImage = www.texture;

                filename = "music.ogg";
                yield return StartCoroutine(DownloadFile(true));
                if (www.error == null) {
                    Global.mAudioClip = www.audioClip;

                    if (Global.mLane == 1) {
                        // The chart name is R plus the mode string for lane 1, otherwise the lane
                        // count plus the mode string. Lane 4, for example, gives 4 followed by
                        // GetModeStr() and .txt.
                        filename = string.Format("R{0}.txt", Global.GetModeStr());
                    }
                    else {
                        filename = string.Format("{0}{1}.txt", Global.mLane, Global.GetModeStr());
                    }
                    // The chart is not saved, so it is fetched every time and read straight from
                    // the download.
                    yield return StartCoroutine(DownloadFile(false));
                    if (www.error == null) {
                        Global.mNotes = www.text.Split('\n');
                        // 포기 카운트 증가
                        string keyName = "play" + Global.mMusicId;
                        // A counter under "play" plus the song id rises by one before the game
                        // starts and is saved at once.
                        PlayerPrefs.SetInt(keyName, PlayerPrefs.GetInt(keyName, 0) + 1);
                        PlayerPrefs.Save();
                        if (!Global.mPreplay) {
                            // StartPlay's outcome is not checked; the scene load follows either
                            // way.
                            yield return StartCoroutine(StartPlay());
                        }
                        if (Global.mLane == 1)
                    		Application.LoadLevelAsync("PlayRun");
                    	else
                    		Application.LoadLevelAsync("PlayTap");
    				}
    				else {
    					HndlError();
    				}
    			}
    			else {
    				HndlError();
    			}
            }
			else {
				HndlError();
			}
		}
		else {
			HndlError();
		}
	}
	
	// mPathHome, filename, www
	private IEnumerator DownloadFile(bool save) {
		bool fDone = false;
         // The request is skipped when a saved copy already exists, while unsaved files are always
         // fetched. In both cases phase rises once.
         if (!save || !File.Exists(mPathHome + filename)) {
            do {
    			Debug.Log("Downloading " + filename);
    			WWWForm form = new WWWForm();
    			form.AddField("musicid", Global.mMusicId);
    			form.AddField("file", filename);
    			Global.GetLoginParam(form);
    			
    			string url = Global.GetBaseUrl() + (Global.mPreplay ? "getpreplay" : "getmusic");
    			wwwSav = www = new WWW(url, form);
                yield return www;
                // On a failed request the coroutine ends with www holding the error and phase
                // unchanged, and the caller then sends the player back.
                if (www.error == null) {
                    fDone = true;
                    wwwSav = null;
    				if (save) {
    					FileStream fs = File.Create(mPathHome + filename);
    					try {
        					fs.Write(www.bytes, 0, www.bytes.Length);
    					} catch (IOException) {
    						fs.Close();
    						File.Delete(mPathHome + filename);
    					}
        				fs.Close();
    				}
                }
                else
                    yield break;
            } while (!fDone);
         }
         phase++;
         
         if (save) {
        	www = new WWW("file://" + mPathHome + filename);
        	yield return www;
        }
	}
    
	private IEnumerator CanPlay() {
        WWWForm form = new WWWForm();
        form.AddField("musicid", Global.mMusicId);
        Global.GetLoginParam(form);
		
		string url = Global.GetBaseUrl() + "canplay";
		www = new WWW(url, form);
        yield return www;
        if (www.error == null) {
            Result result = JsonFx.Json.JsonReader.Deserialize<Result>(www.text);
            // canPlay stays false after a network error, an unreadable reply or a false result,
            // and Download then returns to MusicSelect.
            if (result != null && result.result) {
                canPlay = true;
            }
        }
	}
	
	private IEnumerator StartPlay() {
        WWWForm form = new WWWForm();
        form.AddField("musicid", Global.mMusicId);
        Global.GetLoginParam(form);
		
		string url;
		// The China payment setting picks a separate start endpoint.
		if (Global.mChinaPayment)
			url = Global.GetBaseUrl() + "startplay_china";
		else
			url = Global.GetBaseUrl() + "startplay";
		
		www = new WWW(url, form);
        yield return www;
        Debug.Log(www.text);
        if (www.error == null) {
            StartplayResult result = JsonFx.Json.JsonReader.Deserialize<StartplayResult>(www.text);
            // Only a true result updates Global.mCoin; any other reply changes nothing.
            if (result != null && result.result) {
            	Global.mCoin = result.coin;
            }
        }
	}
	
	private void HndlError() {
		// Synchronous return to the song list, used by every failed step.
		Application.LoadLevel("MusicSelect");
	}
	
	private IEnumerator LoadFromFile() {
		// Resources paths omit file extensions, so the three assets are found as jacket, music and
		// the chart name under Musics/ plus the song id.
		string musicPath = string.Format("Musics/{0}", Global.mMusicId);
		filename = string.Format("{0}/jacket", musicPath);
		var texture = (Texture2D)Resources.Load(filename, typeof(Texture2D));
		// Fixed waits of 0.3, 0.6 and 1.5 seconds follow the loads, so the bar visibly steps
		// through its thirds even though Resources.Load returns at once.
		yield return new WaitForSeconds(0.3f);
		if (texture != null) {
			phase++;
			Global.mBgImage = texture;
			filename = string.Format("{0}/music", musicPath);
			var audioClip = (AudioClip)Resources.Load(filename, typeof(AudioClip));
			yield return new WaitForSeconds(0.6f);
			if (audioClip != null) {
				phase++;
				Global.mAudioClip = audioClip;

                if (Global.mLane == 1) {
                    filename = string.Format("{0}/R{1}", musicPath, Global.GetModeStr());
                }
                else {
                    filename = string.Format("{0}/{1}{2}", musicPath, Global.mLane, Global.GetModeStr());
                }
                var textAsset = (TextAsset)Resources.Load(filename, typeof(TextAsset));
                yield return new WaitForSeconds(1.5f);
                if (textAsset != null) {
                    phase++;
                    Global.mNotes = textAsset.text.Split('\n');
					// 포기 카운트 증가
					string keyName = "play" + Global.mMusicId;
					PlayerPrefs.SetInt(keyName, PlayerPrefs.GetInt(keyName, 0) + 1);
                    PlayerPrefs.Save();
                    if (Global.mLane == 1)
                		Application.LoadLevelAsync("PlayRun");
                	else
                		Application.LoadLevelAsync("PlayTap");
				}
				else {
					HndlError();
				}
			}
			else {
				HndlError();
			}
		}
		else {
			HndlError();
		}
	}
}
