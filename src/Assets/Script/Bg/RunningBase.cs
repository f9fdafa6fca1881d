/*
 * Base class for the play scenes. Start reads the chart header lines from Global.mNotes to get the
 * BPM and the ticks per beat. From those it derives the tick interval and the speaker animation
 * speed, and it sets the combo length per multiplier step from the game mode. Subclasses call
 * ComboUp and ComboDown, which move scoreMag from 1 up to 5 and then into fever at 10, and the
 * CancelCombo timer ends fever after ten seconds. Pausing saves the audio time and the previous
 * status, OnGUI draws either the pause menu or the start countdown, and the audio restarts at the
 * saved time when the countdown after a resume reaches zero.
 */
using UnityEngine;
using System;
using GoogleMobileAds.Api;

public abstract class RunningBase : BgBase
{
    protected enum PLAYSTATUS
    {
        READY = 0,
        PLAYING,
        PAUSE,
		ENDING,
		END,
    };

    public Transform preHitCircle;
    public Transform preHitFx;
    public Transform preHitFxPart;
    public Transform[] speaker;
    /// <summary>
    /// Number of consecutive hits needed to raise scoreMag by one step. Start overwrites it by game
    /// mode with 20, 30 or 40, so the value 5 only holds before Start runs.
    /// </summary>
    protected int comboCountMax = 5;
    public Score scoreScript;
    public ScoreMag scoreMagScript;
    public ScoreMag scoreMagScript2;
    public HpBar hpBarScript;
    public JudgeMsg judgeMsg;
    public Combo comboMsg;
    public Combo comboMsg2;
    public AudioSource audioSrc;
    public Texture2D texPauseBg;

    public GUIStyle[] btnPauses;
    public Texture2D[] texStartCount;
    public AudioSource audioSe;
    public AudioClip acEffect;
    public AudioClip acCount;
    public AudioClip acCountStart;

    /// <summary>
    /// Chart lines. The leading lines that start with '#' are header entries, and noteIdxBase marks
    /// the first line that is not a header.
    /// </summary>
    protected string[] sNotes;
    protected int noteIdx;
    protected int noteIdxBase;
    protected float timeNextNote;
    /// <summary>
    /// Seconds per tick, computed in Start from the BPM and TICKCOUNT headers.
    /// </summary>
    protected float tickInterval;
    protected float bpm;
    protected float tickCount;

    /// <summary>
    /// comboCount is the displayed run of consecutive hits. comboThis counts only the hits toward
    /// the next multiplier step and returns to 0 at each step.
    /// </summary>
    protected int comboCount;
    protected int comboThis;

    protected int score;
    /// <summary>
    /// Ranges from 1 to 5 in normal play and is 10 during fever.
    /// </summary>
    protected int scoreMag = 1;

    protected float life = 100f;

    protected float hitWindow = 0.15f;
    protected float perfWindow = 0.08f;

    protected int judgeIdx = -1;

    protected float timeProg = -2f;

    protected PLAYSTATUS playStatus = PLAYSTATUS.READY;
    /// <summary>
    /// Status to return to while paused. DoResume sets this to PAUSE as a marker that a resume
    /// countdown is running, and OnGUI sets it to READY once the audio restarts.
    /// </summary>
    protected PLAYSTATUS playStatusBack = PLAYSTATUS.READY;

    /// <summary>
    /// Countdown in seconds, reduced in OnGUI. Starting at 4.1 leaves a short lead before the first
    /// tick sound at 4.
    /// </summary>
    protected float startCountDelay = 4.1f;
    /// <summary>
    /// Audio position saved on pause and restored when playback resumes.
    /// </summary>
    private float timePause = 0f;
    protected float speakerAniSpeed = 0f;

    protected bool startDelayOnce = false;
	
	protected bool mStartMultiplaymode = false;
	
	protected bool reserveClear = false;

    public GoogleMobileAdsScript adsScript = null;

    // Use this for initialization
    protected void Start()
    {
        base.Start();
		
		reserveClear = false;
		mStartMultiplaymode = false;

        adsScript = (GoogleMobileAdsScript)GetComponent(typeof(GoogleMobileAdsScript));
		if(adsScript != null)
		{
			adsScript.RequestInterstitial();
		}

        // Header lines have the form '#NAME:value;'. For example, '#BPM:120;' gives s = "BPM" and
        // parses "120". If TryParse fails, the field is set to 0.
        sNotes = Global.mNotes;
        for (int i = 0; i < sNotes.Length; i++)
        {
            if (sNotes[i][0] == '#')
            {
                int idx = sNotes[i].IndexOf(':');
                if (idx >= 0)
                {
                    string s = sNotes[i].Substring(1, idx - 1);
                    if (s.CompareTo("BPM") == 0)
                    {
                        int idx2 = sNotes[i].IndexOf(';');
                        float.TryParse(sNotes[i].Substring(idx + 1, idx2 - idx - 1), out bpm);
                    }
                    else if (s.CompareTo("TICKCOUNT") == 0)
                    {
                        int idx2 = sNotes[i].IndexOf(';');
                        float.TryParse(sNotes[i].Substring(idx + 1, idx2 - idx - 1), out tickCount);
                    }
                }
            }
            else
            {
                // The first line without '#' is the first note. Both the current note index and
                // the base index start there.
                noteIdx = noteIdxBase = i;
                break;
            }
        }

		startCountDelay = 4.1f;

        // With BPM 120 and TICKCOUNT 4 this gives 60 / 480 = 0.125 s per tick. If either header is
        // missing, the product is 0 and the float result is infinity.
        tickInterval = 60f / (bpm * tickCount);

        // Sets half a speaker cycle per beat, so at 120 BPM the speaker animation plays at speed
        // 1.
        float sSpd = bpm / 60f / 2f;
        Debug.Log("Speaker Speed Set to " + sSpd + " / BPM : " + bpm);
        if (speaker[0] != null)
            speaker[0].animation["SpeakerAnim"].speed = sSpd;
        if (speaker[1] != null)
            speaker[1].animation["SpeakerAnim"].speed = sSpd;

        // Mode 1 needs 20 hits per step, mode 3 needs 30, and every other mode needs 40.
        switch (Global.mMode)
        {
            case 1:
                comboCountMax = 20;
                break;
            case 3:
                comboCountMax = 30;
                break;
            default:
                comboCountMax = 40;
                break;
        }
    }

    // Update is called once per frame
    protected void Update()
    {
        // Escape pauses the game only when quitOnEsc is set and the multiplayer start mode is off.
        // Input.GetKey stays true while the key is held, so DoPause can run on several frames in a
        // row.
        if (!mStartMultiplaymode && quitOnEsc && Input.GetKey(KeyCode.Escape))
        {
            DoPause();
        }
    }

    /// <summary>
    /// Creates three hit circles at one position, initialised with 1, 2 and 3. Each gets a pad
    /// index that starts at a random value from 0 to 2 and wraps, so all three differ; for example,
    /// a start of 2 gives 2, 0, 1.
    /// </summary>
    protected void SpawnHitCircle(Vector3 pos, Transform parent)
    {
        int padIdx = UnityEngine.Random.Range(0, 3);

        Quaternion rot = Quaternion.Euler(90f, 0f, 0f);

        Transform trnsf = Instantiate(preHitCircle, pos, Quaternion.identity) as Transform;
        // The parent is set before localRotation, so the 90-degree tilt is applied relative to the
        // parent.
        trnsf.parent = parent;
        trnsf.localRotation = rot;
        HitCircle hc = trnsf.GetComponent<HitCircle>();
        hc.Init(1, padIdx);
        padIdx++;
        if (padIdx >= 3)
            padIdx = 0;

        trnsf = Instantiate(preHitCircle, pos, Quaternion.identity) as Transform;
        trnsf.parent = parent;
        trnsf.localRotation = rot;
        hc = trnsf.GetComponent<HitCircle>();
        hc.Init(2, padIdx);
        padIdx++;
        if (padIdx >= 3)
            padIdx = 0;

        trnsf = Instantiate(preHitCircle, pos, Quaternion.identity) as Transform;
        trnsf.parent = parent;
        trnsf.localRotation = rot;
        hc = trnsf.GetComponent<HitCircle>();
        hc.Init(3, padIdx);
    }

    /// <summary>
    /// Returns the effect so the caller can keep working with it after it is placed and its
    /// longMode is set.
    /// </summary>
    protected HitFx SpawnHitFx(Vector3 pos, Transform parent, bool longMode)
    {
        Quaternion rot = Quaternion.Euler(-90f, 0f, 0f);

        Transform trnsf = Instantiate(preHitFx, pos, Quaternion.identity) as Transform;
        trnsf.parent = parent;
        trnsf.localRotation = rot;
        HitFx fx = trnsf.GetComponent<HitFx>();
        fx.longMode = longMode;

        return fx;
    }

    protected void SpawnHitFxParticle(Vector3 pos, Transform parent, bool longMode)
    {
        Quaternion rot = Quaternion.Euler(-90f, 0f, 0f);

        Transform trnsf = Instantiate(preHitFxPart, pos, Quaternion.identity) as Transform;
        trnsf.parent = parent;
        trnsf.localRotation = rot;

        // The particle effect starts playing as soon as it is created.
        trnsf.particleSystem.Play();
    }

    protected abstract void HndlFeverChg();

    /// <summary>
    /// Each hit raises the displayed combo. While scoreMag is below 6, every comboCountMax hits add
    /// one step. Reaching 6 switches to fever: scoreMag becomes 10, Global.isFever is set and
    /// subclasses are notified. With comboCountMax 20, fever starts on the 100th consecutive hit
    /// (steps at 20, 40, 60, 80 and 100 raise scoreMag from 1 to 6).
    /// </summary>
    protected void ComboUp()
    {
        comboCount++;
        comboMsg.SetValue(comboCount, judgeIdx);
        comboMsg2.SetValue(comboCount, judgeIdx);

        if (scoreMag < 6)
        {
            comboThis++;
            if (comboThis >= comboCountMax)
            {
                comboThis = 0;
                scoreMag++;
                if (scoreMag == 6)
                {
                    // Clears any pending timer first, so fever always lasts a full 10 s from this
                    // point.
                    CancelInvoke("CancelCombo");
                    Invoke("CancelCombo", 10f);

                    scoreMag = 10;
                    Global.isFever = true;
                    HndlFeverChg();
                }
                scoreMagScript.SetValue(scoreMag);
                scoreMagScript2.SetValue(scoreMag);
            }
        }
    }
    /// <summary>
    /// A miss resets the combo, the step counter and the multiplier to 1. If fever was on, it ends
    /// and subclasses are notified.
    /// </summary>
    protected void ComboDown()
    {
        comboCount = 0;
        comboThis = 0;
        comboMsg.SetValue(comboCount, (int)Judge.Miss);
        comboMsg2.SetValue(comboCount, (int)Judge.Miss);

        if (Global.isFever)
        {
            Global.isFever = false;
            HndlFeverChg();
        }
        scoreMag = 1;
        scoreMagScript.SetValue(scoreMag);
        scoreMagScript2.SetValue(scoreMag);
    }

    /// <summary>
    /// Timed end of fever. The multiplier drops to 5 instead of 1, so another comboCountMax hits
    /// bring fever back. Does nothing if a miss already ended fever.
    /// </summary>
    private void CancelCombo()
    {
        if (Global.isFever)
        {
            comboThis = 0;
            scoreMag = 5;
            Global.isFever = false;
            HndlFeverChg();
            scoreMagScript.SetValue(scoreMag);
            scoreMagScript2.SetValue(scoreMag);
        }
    }

    private void DoPause()
    {
		// In multiplayer, pausing means quitting: a zeroed result is sent, multiplayer mode ends
		// and the room is left.
		if(Global.mMultiplayMode)
		{
			gpRtpListener.getInstance().sendResult(0, 0, 0, 0);
			Global.endMultiplayMode(0);
            gpRtpListener.getInstance().LeaveRoom();
		}
		
        startDelayOnce = false;
        // Resets the countdown so that resuming shows it again before play continues.
        startCountDelay = 4.1f;

        reserveClear = false;
        audioSrc.Pause();
        // The audio time and status are saved only when the game is not already paused. Repeated
        // calls, such as Escape held over several frames, keep the first resume point.
        if (playStatus != PLAYSTATUS.PAUSE)
        {
            timePause = audioSrc.time;
            playStatusBack = playStatus;
            playStatus = PLAYSTATUS.PAUSE;
            if (adsScript != null) adsScript.RequestBanner(AdPosition.Bottom);
        }
    }

    /// <summary>
    /// Only swaps the status back and marks playStatusBack as PAUSE. The audio is not restarted
    /// here; OnGUI restarts it when the countdown reaches zero.
    /// </summary>
    private void DoResume()
    {
        if (playStatus == PLAYSTATUS.PAUSE)
        {
            playStatus = playStatusBack;
            playStatusBack = PLAYSTATUS.PAUSE;
            if(adsScript != null) adsScript.HideBanner();
        }
    }

    /// <summary>
    /// Unity calls this with both true and false. Both cases pause the game, so returning to the
    /// app shows the pause menu.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        DoPause();
    }

    private void OnGUI()
    {
        if (playStatus == PLAYSTATUS.PAUSE)
        {
            Rect rtPause = new Rect(0, 0, scrWidth, scrHeight);
            GUI.DrawTexture(rtPause, texPauseBg, ScaleMode.ScaleAndCrop);

            // In multiplayer start mode only the leave button is shown, centred. Otherwise leave
            // and resume sit at one third and two thirds of the width, at 62% of the height.
            if (mStartMultiplaymode)
            {
                Texture2D btnTex = btnPauses[0].normal.background;
                Vector2 btnSz = new Vector2(btnTex.width * scrRatio, btnTex.height * scrRatio);
                float btnX = scrWidth / 2f - (btnSz.x / 2f);
                float btnY = scrHeight*0.62f;
                if (GUI.Button(new Rect(btnX, btnY, btnSz.x, btnSz.y), "", btnPauses[0]))
                {
                    if (adsScript != null) adsScript.HideBanner();
                    PlayUi();
                    MusicLoading.playScene = false;
                    Application.LoadLevel("MusicLoading");
                }
            }
            else
            {
                Texture2D btnTex = btnPauses[0].normal.background;
                Vector2 btnSz = new Vector2(btnTex.width * scrRatio, btnTex.height * scrRatio);
                float btnX = scrWidth / 3f - (btnSz.x / 2f);
                float btnY = scrHeight*0.62f;
                if (GUI.Button(new Rect(btnX, btnY, btnSz.x, btnSz.y), "", btnPauses[0]))
                {
					if (adsScript != null)
                    {
						// Range(0, 10) returns 0 to 9, so values 4 to 9 show the interstitial,
						// which is 6 times in 10.
						int r = UnityEngine.Random.Range(0,10);
						if(r > 3)
						{
							adsScript.ShowInterstitial();
						}
						adsScript.HideBanner();
                    }
                    PlayUi();
                    MusicLoading.playScene = false;
                    Application.LoadLevel("MusicLoading");
                }

                btnTex = btnPauses[1].normal.background;
                btnSz = new Vector2(btnTex.width * scrRatio, btnTex.height * scrRatio);
                btnX = scrWidth * 2f / 3f - (btnSz.x / 2f);
                if (GUI.Button(new Rect(btnX, btnY, btnSz.x, btnSz.y), "", btnPauses[1]))
                {
                    PlayUi();
                    DoResume();
                }
            }
        }
        else
        {
            if (startCountDelay >= 0)
            {
                float fLast = startCountDelay;
                // OnGUI runs for several events per frame, so the delay is reduced only on Repaint
                // to count each frame once.
                if (Event.current.type == EventType.Repaint)
                    startCountDelay -= Time.deltaTime;
                // Texture index: 3.5 s left gives 0, 2.5 s gives 1 and 0.5 s gives 3. Above 4 s
                // the result would be -1, so it is clamped to 0.
                int idx = 3 - (int)startCountDelay;
                if (idx < 0)
                    idx = 0;
                else if (idx > 3)
                    idx = 3;
                Texture2D startTex = texStartCount[idx];

                // Each condition is true only on the frame the countdown crosses 4, 3 or 2 s,
                // which plays the tick. Crossing 1 s calls the effect with 1 instead.
                if (((fLast > 4f) && (startCountDelay <= 4f))
                    || ((fLast > 3f) && (startCountDelay <= 3f))
                    || ((fLast > 2f) && (startCountDelay <= 2f)))
                {
                    PlayCountEffect();
                }
                else if ((fLast > 1f) && (startCountDelay <= 1f))
                {
                    PlayCountEffect(1);
                }

                Rect rt = new Rect(scrWidth / 2f - (startTex.width / 2),
                    scrHeight / 2f - (startTex.height / 2),
                    startTex.width,
                    startTex.height);
                GUI.DrawTexture(rt, startTex);

                // Runs once, on the frame the countdown crosses zero after DoResume brought the
                // status back to PLAYING. Setting playStatusBack to READY keeps it from running
                // again.
                if ((fLast > 0f)
                    && (startCountDelay <= 0f)
                    && (playStatusBack == PLAYSTATUS.PAUSE)
                    && (playStatus == PLAYSTATUS.PLAYING))
                {
                    if (speaker[0] != null)
                        speaker[0].animation.Play();
                    if (speaker[1] != null)
                        speaker[1].animation.Play();

                    playStatusBack = PLAYSTATUS.READY;
                    // Restores the saved position and syncs timeProg to it before playback
                    // resumes.
                    audioSrc.time = timePause;
                    timeProg = audioSrc.time;
                    audioSrc.Play();
                }
            }

            // The pause button is hidden in multiplayer start mode. It is drawn at three-quarter
            // size, 10 px plus half its width from the left. On lane 1 it sits at 7/8 of the
            // screen height, otherwise at 2/7.
            if (!mStartMultiplaymode)
            {
                Texture2D btnTex = btnPauses[2].normal.background;
                Vector2 btnSz = new Vector2(btnTex.width * scrRatio * 0.75f, btnTex.height * scrRatio * 0.75f);
                float x = 0f;
                float y = 0f;
                if (Global.mLane == 1)
                {
                    x = btnSz.x / 2f + 10f;
                    y = scrHeight * 7f / 8f;
                }
                else
                {
                    x = btnSz.x / 2f + 10f;
                    y = scrHeight * 2f / 7f;
                }
                if (GUI.Button(new Rect(x, y, btnSz.x, btnSz.y), "", btnPauses[2]))
                {
                    PlayUi();
                    DoPause();
                }
            }
        }
    }

    private void PlayUi()
    {
        // acUi comes from the base class.
        audioSe.PlayOneShot(acUi);
    }

    public void PlayKeyEffect()
    {
    }
	
	public void PlayCountEffect(int idx = 0)
	{
		// Index 0 plays acCount when it is assigned.
		if(idx == 0)
		{
			if(acCount != null)
			{
				audioSe.PlayOneShot(acCount);
			}
		}
		else
		{
		}
	}

}
