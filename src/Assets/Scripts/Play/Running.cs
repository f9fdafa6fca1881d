/*
 * Runs the play scene of a lane-based rhythm game. Start builds one board and particle object per
 * lane, places the lights and camera for the lane count, and sets a target score: the opponent's
 * live score in multiplayer, otherwise the stored best score. Each Update turns at most one chart
 * row of sNotes into Note objects chained into NoteGroups, and advances timeProg, which is kept in
 * step with the audio. It then scrolls this transform so notes move toward the judge bar.
 * JudgeNote matches touches against the head of each lane's mNoteList and CheckNote misses overdue
 * heads; both feed HndlHit or HndlMiss, which update life, score and combo. Ending or failing
 * switches scenes through LoadResult or LoadFailure.
 */
using UnityEngine;
using System.Collections.Generic;

public class Running : RunningBase
{

	/// <summary>
	/// Per-finger state, keyed by fingerId in mTouchDic. track is the lane under the finger now, or
	/// -1 when off the boards; trackJudge is the lane whose head note is checked when the finger
	/// slides; noteGroup is the group the finger started with a hit; time is the estimated
	/// touch-down time.
	/// </summary>
	private class TouchData
	{
		public int track;
		public int trackJudge;
		public NoteGroup noteGroup;
		public float time;
	}

	public Transform preTrack;
	public Transform preLeftLight;
	public Transform preRightLight;
	public Transform preNoteGroup;
	public Transform preNote;
	public Transform prePattern;
	public Transform cameraPivot;
	public Transform judgeBar;

	public JudgeLine judgeLine;
	public FadeOut judgeLineFail;
	public FadeOut judgeLinePress;

	public Texture2D[] imgPatterns;

	Transform cameraForm;

	Transform[] mTracks;
	/// <summary>
	/// mWas holds, for each lane, the group that the previous row left open; it is read by
	/// ParseNote for the current row. mWasNew collects open groups for the next row and replaces
	/// mWas once the row is parsed.
	/// </summary>
	NoteGroup[] mWas;
	NoteGroup[] mWasNew;
	/// <summary>
	/// Maps a lane to its column in a chart row string.
	/// </summary>
	int[] trackIdx;
	/// <summary>
	/// Highest lane already claimed by a swipe in the current row; the left scan in ParseNote never
	/// goes down to it or below. It is reset to -1 before each row.
	/// </summary>
	int leftLimit;

	float zJudge;
	float timeLimit;

	/// <summary>
	/// Life is kept in 0..100: a missed group subtracts life_miss, and Cool and Good hits add
	/// life_cool and life_good.
	/// </summary>
	public static float life_miss = 20;
	public static float life_cool = 1;
	public static float life_good = 0.5f;

	public static float tickLength = 0.5f;

	Transform[] HitFxParticles;

	List<Note>[] mNoteList;

	void Start()
	{
		// With no music chosen, defaults are filled in and the loading scene is requested;
		// returning before base.Start leaves nothing else set up.
		if (Global.mMusicId == 0)
		{
			Global.mMusicId = 45;
			Global.mLane = 4;
			Global.mMode = 1;
			Application.LoadLevel("MusicLoading");
			return;
		}

		base.Start();

		Global.ResetStats();

		// World units per chart tick. Example: speed rate 1, tickCount 8, bpm 240 gives 0.5 / 2 /
		// 2 = 0.125.
		tickLength = 0.5f * Global.mSpeedRate;

		Debug.Log(tickCount + " " + bpm);
		tickLength /= tickCount / 4;
		tickLength /= bpm / 120;

		Vector3 pos = new Vector3(0, 0, 14);
		mTracks = new Transform[Global.mLane];
		HitFxParticles = new Transform[Global.mLane];
		// Lanes sit at x = 0, 1, 2 and so on. Each Board stores its lane index, which JudgeNote
		// reads back from raycast hits.
		for (int j = 0; j < Global.mLane; j++) {
			mTracks[j] = Instantiate(preTrack, pos, Quaternion.identity) as Transform;
			mTracks[j].Find("Board").GetComponent<Board>().track = j;
			pos.x += 1.0f;

			// cia - particles kazdy track
			Quaternion rotation = Quaternion.Euler(-90, 0, 0);
			Vector3 particlePos = new Vector3(j, 0, judgeBar.position.z);
		    Vector3 scale = new Vector3(1f, 1f, 1f);
			HitFxParticles[j] =  Instantiate(preHitFxPart, particlePos, Quaternion.identity) as Transform;
			HitFxParticles[j].particleSystem.loop = false;
			HitFxParticles[j].localScale = scale;
			HitFxParticles[j].localRotation = rotation;
		}
		
		// After the loop pos.x equals mLane. Each light is offset by half of localScale.x * 10
		// from x = mLane - 0.5 or x = -0.5, the outer edges of the lanes.
		Transform light = Instantiate(preRightLight) as Transform;
		pos.x += -0.5f + light.localScale.x * 10 / 2;
		light.localPosition = pos;
		
		light = Instantiate(preLeftLight) as Transform;
		pos.x = -0.5f - light.localScale.x * 10 / 2;
		light.localPosition = pos;

		mWas = new NoteGroup[Global.mLane];
		trackIdx = new int[Global.mLane];

		switch (Global.mLane)
		{
		case 4:
			trackIdx[0] = 0;
			trackIdx[1] = 3;
			trackIdx[2] = 6;
			trackIdx[3] = 9;
			break;
		case 5:
			trackIdx[0] = 0;
			trackIdx[1] = 2;
			trackIdx[2] = 4;
			trackIdx[3] = 6;
			trackIdx[4] = 8;
			break;
		case 6:
			trackIdx[0] = 0;
			trackIdx[1] = 2;
			trackIdx[2] = 4;
			trackIdx[3] = 5;
			trackIdx[4] = 7;
			trackIdx[5] = 9;
			break;
		}

		mNoteList = new List<Note>[Global.mLane];
		for (int j = 0; j < mNoteList.Length; j++)
		{
			mNoteList[j] = new List<Note>();
		}

		cameraForm = Camera.main.transform;
		// Centres the camera over the lanes and, for more than four lanes, moves it up 0.5 and
		// back 0.25 per extra lane; for 6 lanes that is x + 2.5, y + 1, z - 0.5.
		pos = cameraPivot.localPosition;
		pos.x += (float)Global.mLane / 2 - 0.5f;
		pos.y += ((float)Global.mLane - 4) * 0.5f;
		pos.z -= ((float)Global.mLane - 4) * 0.25f;
		cameraPivot.localPosition = pos;
		
		pos = transform.position;
		pos.z = (preDraw / tickInterval) * tickLength;
		transform.position = pos;
		
		zJudge = judgeBar.position.z;
		
		audioSrc.clip = Global.mAudioClip;
		audioSrc.loop = false;
		// Play ends at the clip length, capped at 30 s in preplay.
		timeLimit = audioSrc.clip.length;
		if (Global.mPreplay) timeLimit = Mathf.Min(timeLimit, 30);

		if (Global.mMultiplayMode)
		{
			this.mStartMultiplaymode = true;

			Debug.Log("MultiPlayMode------------------------------------------------------------------");

			this.rtplistener = gpRtpListener.getInstance();

			this.vsVsName.text = this.rtplistener.getVsName();
			this.rtplistener.resetAllCallbacks();
			this.rtplistener.setGameScoreCallback(this.gprtmp_recvScore);
			this.rtplistener.setGameResultCallback(this.gprtmp_recvResult);
			this.rtplistener.setRoomLeftCallback(this.gprtmp_leftRoom);
			this.VsScore = 0L;
			this.SetVsScore(0L, 0L);
		}
		else
		{
			vsMyScore.text = string.Empty;
			vsVsName.text = string.Empty;
			vsVsScore.text = string.Empty;

			// Key looks like "score" + musicId_lane + mode string. The stored best replaces the
			// default target of 20000 only when it is higher.
			string key = string.Format("{0}_{1}{2}", Global.mMusicId, Global.mLane, Global.GetModeStr());
			int gameData_VsScore = PlayerPrefs.GetInt("score" + key, 0);

			if (gameData_VsScore > VsScore) 
				VsScore = gameData_VsScore;

			vsVsScore.text = string.Empty + VsScore;			
			SetVsScore(score, VsScore);
		}

		// Cancelling first keeps a second Start from stacking another repeating DestroyNotes every
		// 2 s.
		CancelInvoke("DestroyNotes");
		InvokeRepeating("DestroyNotes", 3, 2f);
		
		scoreScript.SetValue(score);
		scoreMagScript.SetValue(scoreMag);
		scoreMagScript2.SetValue(scoreMag);
		hpBarScript.SetValue(life / 100);
	}

	void Update()
	{
		base.Update();
		
		// Nothing advances until a chart exists, while paused, or during the start countdown.
		if (sNotes == null)
			return;

		if (this.playStatus == PLAYSTATUS.PAUSE) 
			return;
		
		if (this.startCountDelay > 0) 
			return;
		else if (!this.startDelayOnce)
			this.startDelayOnce = true;
		
		// Only one row is parsed per frame. A row is parsed once the next row time falls within
		// preDraw seconds ahead and play time is still inside timeLimit.
		if (noteIdx < sNotes.Length && timeNextNote < timeProg + preDraw && timeProg <= timeLimit)
		{
			// Row time is (row offset + 1) * tickInterval; with noteIdxBase 0, noteIdx 3 and
			// tickInterval 0.125 it is 0.5 s.
			float noteCount = (noteIdx - noteIdxBase + 1);
			timeNextNote = noteCount * tickInterval;

			mWasNew = new NoteGroup[Global.mLane];
			leftLimit = -1;

			for (int track = 0; track < Global.mLane; track++)
				ParseNote(track, sNotes[noteIdx][trackIdx[track]]);

			// Column 12 selects a background pattern: '0' means none, and '1' selects
			// imgPatterns[0]. No pattern is spawned when column 0 is '2'.
			if (sNotes[noteIdx][12] != '0')
			{
				int ip = sNotes[noteIdx][12] - '1';
				if ((ip >= 0) && (ip < imgPatterns.Length))
				{
					if (sNotes[noteIdx][0] != '2')
					{
						Transform pat = Instantiate(prePattern) as Transform;
						pat.parent = transform;
						pat.localScale = new Vector3(0.1f * Global.mLane, 1, 0.1f * Global.mLane);
						// Centred across the lanes and placed at the row's z, pulled back by mLane
						// units.
						Vector3 patp = new Vector3(Global.mLane / 2.0f-0.5f, 0, tickLength * noteCount - Global.mLane);
						pat.localPosition = patp;
						pat.renderer.material.mainTexture = imgPatterns[ip];
					}
				}
			}

			// The groups opened by this row become the previous row's groups for the next parse.
			mWas = mWasNew;
			noteIdx++;
		}

		timeProg += Time.deltaTime;

		switch (playStatus) {
		case PLAYSTATUS.READY:
			// Audio starts on the frame that timeProg is about to pass zero.
			if (timeProg + Time.deltaTime > 0) {
				playStatus = PLAYSTATUS.PLAYING;
				audioSrc.Play();
			}
			break;
		case PLAYSTATUS.PLAYING:
			if (timeProg >= timeLimit) {
				playStatus = PLAYSTATUS.ENDING;
			} else if (audioSrc.isPlaying) {
				// audioSrc.time is only read when it has changed. timeProg is snapped to it when
				// the two drift apart by more than 0.2 s; smaller drift is left alone so movement
				// stays smooth.
				if (audioSrc.time != audioTime) {
					audioTime = audioSrc.time;
					if (Mathf.Abs(audioTime - timeProg)>0.2f) {
						timeProg = audioTime;
					}
				}
			} else {
				audioTime = -1;
			}
			break;
		case PLAYSTATUS.ENDING:
			// After timeLimit is reached there is a 0.5 s grace period, then the result scene
			// loads.
			if (timeProg > timeLimit + 0.5f) {
				playStatus = PLAYSTATUS.END;
				Global.isCleared = true;
				LoadResult();
				return;
			}
			break;
		}

		Vector3 p = transform.position;
		// A note placed at local z = tickLength * n has world z = tickLength * (n - timeProg /
		// tickInterval). This reaches the parent's zero plane exactly when timeProg equals the
		// note's time n * tickInterval.
		p.z = -( (timeProg / tickInterval) * tickLength);
		transform.position = p;
		
		JudgeNote();
		CheckNote();
	}

	/// <summary>
	/// Turns one chart character for one lane into a Note, joining it to the group the previous row
	/// left open in that lane or starting a new group. '5' and '6' only create a note when they
	/// continue such a group. For '3', '5' and '6' it looks for a swipe to a neighbouring lane; the
	/// search also reads row noteIdx + 1.
	/// </summary>
	void ParseNote(int track, char note)
	{
		int swipe = 0;
		bool hasnote = false;
		NoteGroup noteGroup = mWas[track];

		switch (note) {
		case '1':
			hasnote = true;
			break;
		case '9':
			hasnote = true;
			break;
		case '8':
			hasnote = true;
			break;
		case '4':
			hasnote = true;
			break;
		case '5':
		case '6':
			if (noteGroup == null) break;
			goto case '3';
		case '3':
			hasnote = true;
			bool searchRight = true;
			// Left scan from the next lane down. A '5' counts only if the next row in that lane
			// holds '4' to '6', and a '7' always counts. Any other character stops the scan. The
			// swipe is negative, e.g. track 2 finding a '7' at lane 1 gives -1.
			if (note != '6') {
				bool stopped = false;
				for (int l = track - 1; l > leftLimit; l--) {
					switch (sNotes[noteIdx][trackIdx[l]])
					{
					case '5':
						if (sNotes[noteIdx + 1][trackIdx[l]] >= '4' && sNotes[noteIdx + 1][trackIdx[l]] <= '6') {
							leftLimit = track;
							swipe = l - track;
						}
						break;
					case '7':
						leftLimit = track;
						swipe = l - track;
						break;
					default:
						stopped = true;
						break;
					}
					if (stopped || swipe != 0) break;
				}
				// For a '5' whose left scan ran out without hitting a stopper, the right side is
				// not searched.
				if (!stopped && note == '5') searchRight = false;
			}

			if (searchRight && swipe == 0) {
				// Right scan mirrors the left with '6' in place of '5'. Setting leftLimit to the
				// found lane keeps later lanes of this row from pairing back with it.
				for (int r = track + 1; r < Global.mLane; r++) {
					bool stopped = false;
					switch (sNotes[noteIdx][trackIdx[r]])
					{
					case '6':
						if (sNotes[noteIdx + 1][trackIdx[r]] >= '4' && sNotes[noteIdx + 1][trackIdx[r]] <= '6') {
							leftLimit = r;
							swipe = r - track;
						}
						break;
					case '7':
						leftLimit = r;
						swipe = r - track;
						break;
					default:
						stopped = true;
						break;
					}
					if (stopped || swipe != 0) break;
				}
			}
			break;

		default:
			break;
		}
		
		if (hasnote) {
			Vector3 pos = new Vector3(track * 1,0,tickLength * (noteIdx-noteIdxBase + 1));
			Note n = CreateNote(pos, timeNextNote);
			n.swipeDirection = swipe;
			n.track = track;
			n.type = note;
			if (note == '8') {
				// Column 10 is the hit count as a digit (character code minus 48), and column 11
				// is the sound character.
				n.count = sNotes[noteIdx][10] - 48;
				n.sound = sNotes[noteIdx][11];
			}
			
			if (noteGroup == null) {
				// Only the first note of a group can be started by a touch, except when that first
				// note is '9'.
				n.beginTouch = (note != '9');
				
				Transform groupTransform = Instantiate(preNoteGroup) as Transform;
				groupTransform.parent = transform;
				groupTransform.localPosition = Vector3.zero;
				groupTransform.localScale = Vector3.one;
				noteGroup = groupTransform.GetComponent<NoteGroup>();
			}
			n.noteGroup = noteGroup;
			
			noteGroup.AddNote(n);
			
			// Notes joining a group that was already missed are drawn but not judged.
			if (n.noteGroup.active) {
				mNoteList[track].Add(n);
			}
			
			// From here track is the lane the note ends on, so the continuation test and mWasNew
			// use the swipe target.
			track = track + n.swipeDirection;
			
			// A '4' stays open when the next row continues it in the target lane. A '3', '5' or
			// '6' stays open when this row's target lane holds '5' or '6'. Otherwise the note ends
			// its group.
			if (note == '4' && sNotes[noteIdx + 1][trackIdx[track]] >= '4' && sNotes[noteIdx + 1][trackIdx[track]] <= '6') {
				goto Lend;
			} else if  ((note == '3' || note == '5' || note == '6') && (sNotes[noteIdx][trackIdx[track]] == '5' || sNotes[noteIdx][trackIdx[track]] == '6')) {
				goto Lend;
			}
			return;
			
		Lend:
			mWasNew[track] = noteGroup;
			n.endTouch = false;
			return;
		}
	}

	/// <summary>
	/// Fresh notes default to: not a touch start, ending their group, no swipe. ParseNote then
	/// overrides these as needed.
	/// </summary>
	Note CreateNote(Vector3 pos, float timeNote)
	{
		Transform noteTransform = Instantiate(preNote) as Transform;
		noteTransform.parent = transform;
		noteTransform.localScale = Vector3.one;
		noteTransform.localPosition = pos;
		Note n = noteTransform.GetComponent<Note>();
		n.beginTouch = false;
		n.endTouch = true;
		n.swipeDirection = 0;
		n.timeNote = timeNote;
		
		return n;
	}

	void HndlTrackTouch(int track, bool on)
	{
		// -1 means the finger is not over any board.
		if (track < 0) return;

		mTracks[track].Find("Board").SendMessage("HndlTouch", on);
		judgeLinePress.DrawHit();
	}
	
	void JudgeNote()
	{
		Camera cam = Camera.main;
		Vector3 p;
		
		Touch[] touches = Input.touches;
		foreach (Touch t in touches)
		{
			TouchData tr = null;
			// Lifting a finger that still holds an unfinished group misses the whole group.
			if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) {
				if (mTouchDic.TryGetValue(t.fingerId, out tr)) {
					if (tr.noteGroup != null) {
						MissGroup(tr.noteGroup);
						tr.noteGroup = null;
					}
					HndlTrackTouch(tr.track, false);
					mTouchDic.Remove(t.fingerId);
				}
				continue;
			}
			
			int track = -1;
			RaycastHit hit;
			Ray ray = cam.ScreenPointToRay(t.position);
			
			if (Physics.Raycast(ray.origin, ray.direction * 10, out hit))
			{
				if (t.phase == TouchPhase.Began)
				{
					// A new touch only counts when it lands at z of 1 or less. Moving touches
					// count anywhere on a board.
					p = hit.point; if (p.z > 1) goto Lend;
				}
				track = hit.transform.GetComponent<Board>().track;
			}
			Lend:
			
			if (track < 0) {
				if (mTouchDic.TryGetValue(t.fingerId, out tr)) {
					HndlTrackTouch(tr.track, false);
					tr.track = -1;
				}
				continue;
			}
			
			if (t.phase == TouchPhase.Began)
			{
				tr = new TouchData();
				tr.trackJudge = tr.track = track;
				// deltaTime is subtracted to estimate when the finger actually went down during
				// the last frame.
				tr.time = timeProg - t.deltaTime;
				mTouchDic.Add(t.fingerId, tr);
				HndlTrackTouch(tr.track, true);
				
				// Only the head of the touched lane is judged, and only if it starts its group.
				if (mNoteList[track].Count == 0) continue;
				Note n1 = mNoteList[track][0];
				if (! n1.beginTouch) continue;
				
				if (n1.type == '8') {
					// A multi-hit note accepts taps from up to one hit window early with no late
					// limit; CheckNote ends it when the next note crowds in. Each tap scores as
					// automatic Cool, and the note is removed when its count reaches 0.
					if (n1.timeNote < tr.time + GetHitWindow(n1)) {
						HndlHit(0, true, n1);
						n1.count--;
						if (n1.count <= 0) {
							mNoteList[n1.track].Remove(n1);
							NoteGroup noteGroup = n1.noteGroup;
							SpawnHitFx(n1.track, false);
							SpawnHitFxParticle(n1.track, false);

							PlayKeyEffect();
							noteGroup.RemoveNote(true);
						}
						else n1.DrawHitMulti();
					}
					continue;
				} else {
					float abs = Mathf.Abs(tr.time - n1.timeNote);
					if (abs < GetHitWindow(n1)) {
						NoteGroup noteGroup = n1.noteGroup;
						// The finger now owns the group. A swipe head is not removed here: it is
						// completed by sliding to its target lane.
						tr.noteGroup = noteGroup;
						if (n1.swipeDirection != 0) continue;
						
						mNoteList[n1.track].Remove(n1);
						HndlHit(abs, false, n1);
						if (n1.type == '4' || n1.type == '3') {
							// Held notes keep their hit effect in the group so swipes can move it
							// along.
							noteGroup.hitFx = SpawnHitFx(n1.track, true);
							SpawnHitFxParticle(n1.track, false);
							PlayKeyEffect();
							noteGroup.DrawAll();
						} else {
							SpawnHitFx(n1.track, false);
							SpawnHitFxParticle(n1.track, false);
							PlayKeyEffect();
						}
						noteGroup.RemoveNote(true);
						continue;
					}
				}
			} else if (mTouchDic.TryGetValue(t.fingerId, out tr)) {
				if (track != tr.track) {
					HndlTrackTouch(tr.track, false);
					tr.track = track;
					HndlTrackTouch(tr.track, true);
					
					// On a lane change, the head of trackJudge is hit if it belongs to the
					// finger's group, the new lane is its swipe target, and the timing is within
					// its window.
					if (mNoteList[tr.trackJudge].Count > 0) {
						Note n1 = mNoteList[tr.trackJudge][0];
						if (n1.noteGroup == tr.noteGroup && track == n1.track + n1.swipeDirection) {
							float abs = Mathf.Abs(timeProg - n1.timeNote);
							if (abs < GetHitWindow(n1)) {
								mNoteList[n1.track].Remove(n1);
								HndlHit(abs, false, n1);
								NoteGroup noteGroup = n1.noteGroup;
								if (noteGroup.hitFx != null) {
									p = new Vector3(track, 0, zJudge);
									noteGroup.hitFx.transform.position = p;
								}
								noteGroup.RemoveNote(true);
								tr.trackJudge = track;
								continue;
							}
						}
					}
					
				}
				if (mNoteList[track].Count == 0) continue;
				
				Note n = mNoteList[track][0];
				// A '9' is collected by any finger that is on the lane. A follow-on note of the
				// finger's own group is collected only if it is not a start note and has no swipe.
				// Either kind is taken as automatic Cool once its time arrives, up to one frame
				// early.
				if (n.type == '9' || (n.noteGroup.IsFirstNote(n) && n.noteGroup == tr.noteGroup && ! n.beginTouch && n.swipeDirection == 0)) {
					if (n.timeNote <= timeProg + Time.deltaTime) {
						mNoteList[n.track].Remove(n);
						HndlHit(0, true, n);
						SpawnHitFxParticle(n.track, false);
						NoteGroup noteGroup = n.noteGroup;
						noteGroup.RemoveNote(true);
						tr.trackJudge = track;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Walks each lane from its head. The loop keeps going because MissGroup removes all of a
	/// group's notes from the lists.
	/// </summary>
	void CheckNote()
	{
		for (int j = 0; j < mNoteList.Length; j++) {
			while(mNoteList[j].Count > 0) {
				Note note = mNoteList[j][0];
				// A due multi-hit note is held in place: its group is detached from the scrolling
				// parent and the note is pinned at z = 0. It stays until the lane's next note
				// comes within the hit window; then its group is missed and reattached.
				if (note.type == '8' && note.timeNote <= timeProg) {
					
					if (mNoteList[j].Count > 1 && 
					    mNoteList[j][1].timeNote < timeProg + GetHitWindow(note))
					{
						MissGroup(note.noteGroup);
						note.noteGroup.transform.parent = transform;
					}
					else
					{
						if (note.noteGroup.transform.parent != null)
						{
							note.noteGroup.transform.parent = null;
							Vector3 p = note.transform.position;
							p.z = 0;
							note.transform.position = p;
						}
						break;
					}
				}
				else if (note.timeNote < timeProg - GetHitWindow(note))
				{
					MissGroup(note.noteGroup);
				}
				else
				{
					break;
				}
			}
		}
	}

	/// <summary>
	/// Each group counts as one miss however many notes it has; once a group is inactive, later
	/// calls do nothing.
	/// </summary>
	void MissGroup(NoteGroup noteGroup)
	{
		if (!noteGroup.active) return;

		noteGroup.MakeInactive();
		HndlMiss();

		List<Note> li = noteGroup.noteList;
		for (int j = 0; j < li.Count; j++) {
			Note n = li[j];
			mNoteList[n.track].Remove(n);
			n.DrawMiss();
		}
	}

	void HndlHit(float abs, bool isAutoPerf, Note note)
	{
		float lifeAdd = 0;
		int scoreAdd = 0;
		
		// Automatic hits score Cool with +1 life and 50 points for '8' and '9', or 20 points for
		// other notes. Timed hits score 100 inside the perfect window and 60 otherwise. Points are
		// multiplied by scoreMag, so a Good at scoreMag 2 adds 120.
		if (isAutoPerf) {
			judgeIdx = (int)Judge.Cool;
			switch (note.type) {
			case '8':
			case '9':
				lifeAdd = 1;
				scoreAdd = 50;
				break;
			default:
				lifeAdd = 1;
				scoreAdd = 20;
				break;
			}
		} else if (abs < GetPerfectWindow(note)) {
			judgeIdx = (int)Judge.Cool;
			lifeAdd = life_cool;
			scoreAdd = 100;
		}
		else {
			judgeIdx = (int)Judge.Good;
			lifeAdd = life_good;
			scoreAdd = 60;
		}
		
		life += lifeAdd; if (life > 100) life = 100;
		hpBarScript.SetValue(life/100);
		
		score += scoreAdd * scoreMag;
		scoreScript.SetValue(score);
		SetVsScore(score, VsScore);
		if (Global.mMultiplayMode)
			this.rtplistener.sendScore(score);

		ComboUp();

		Global.hitCounts[judgeIdx]++;

		judgeMsg.ShowMsg(judgeIdx);
		judgeLine.DrawHit();
	}

	void HndlMiss()
	{
		// In automatic multiplayer, misses are recorded as Cool and do not cost life.
		if (Global.mMultiplayMode && Global.mMultiplayAuto)
		{
			Global.hitCounts[(int)Judge.Cool]++;
		}
		else
		{
			life -= life_miss;
			if (life <= 0) {
				life = 0;
				LoadFailure();
			}
			hpBarScript.SetValue(life / 100);

			judgeIdx = (int)Judge.Miss;
			ComboDown();

			Global.hitCounts[judgeIdx]++;

			judgeMsg.ShowMsg((int)Judge.Miss);
			judgeLineFail.DrawHit();
			
			if (Global.mVibrate) Handheld.Vibrate();
		}
	}
	
	void DestroyNotes()
	{
		// Children tagged "note" are note groups, destroyed once inactive and older than
		// destroyDelay. Other children are removed once their z + mLane falls behind
		// -destroyDelay.
		foreach (Transform t in transform) {
			if (t.tag == "note") {
				NoteGroup noteGroup = t.GetComponent<NoteGroup>();
				if (!noteGroup.active && noteGroup.timeLast < timeProg - destroyDelay) {
					DestroyObject(t.gameObject);
				}
			}
			else {
				Vector3 p = t.position;
				if (p.z + Global.mLane < -destroyDelay) {
					DestroyObject(t.gameObject);
				}
			}
		}
	}

	void DrawAllNotes()
	{
		for (int j = 0; j < Global.mLane; j++) {
			for (int k = 0; k < mNoteList[j].Count; k++) {
				mNoteList[j][k].Draw();
			}
		}
	}

	void LoadResult()
	{
		Global.score = score;
		if (Global.mPreplay)
		{
			Clear.nextScene = "MusicSelect";
			Application.LoadLevel("Clear");
		}
		else if (Global.mMultiplayMode)
		{
			if (this.rtplistener.getIsInRoom())
			{
				this.rtplistener.sendResult(score, Global.hitCounts[(int)Judge.Cool], Global.hitCounts[(int)Judge.Good], Global.hitCounts[(int)Judge.Miss]);

				// If the opponent's result has already arrived, the outcome is settled now: 0 when
				// the opponent scored higher, 1 with bIsMyWin when lower, 2 when equal. Otherwise
				// reserveClear defers the scene change to gprtmp_recvResult or gprtmp_leftRoom.
				if (this.rtplistener.recvResult)
				{
					if (this.rtplistener.recvResultScore > score)
						Global.endMultiplayMode(0);
					else if (this.rtplistener.recvResultScore < score)
					{
						Global.endMultiplayMode(1);
						this.rtplistener.bIsMyWin = true;
					}
					else
						Global.endMultiplayMode(2);

					this.rtplistener.LeaveRoom();
				}
				else
					this.reserveClear = true;
			}
			else
			{
				// Being outside the room at the end is recorded as outcome 1 with bIsMyWin.
				Global.endMultiplayMode(1);
				this.rtplistener.bIsMyWin = true;
			}

			if (!this.reserveClear)
			{
				if (this.rtplistener != null)
					this.rtplistener.resetAllCallbacks();

				Application.LoadLevel("Result");
			}
		}
		else
		{
			if (this.rtplistener != null)
				this.rtplistener.resetAllCallbacks();
			
			Application.LoadLevel("Result");
		}
	}

	void LoadFailure()
	{
		if (this.rtplistener != null)
			this.rtplistener.resetAllCallbacks();

		if (Global.mPreplay)
		{
			Clear.nextScene = "MusicSelect";
			Application.LoadLevel("Clear");
		}
		else
		{
			// An all-zero result tells the opponent this player failed; gprtmp_recvResult treats a
			// zero score the same way.
			if (Global.mMultiplayMode)
				this.rtplistener.sendResult(0, 0, 0, 0);

			Application.LoadLevel("Failure");
		}
	}
	
	void SpawnHitCircle(int track)
	{
	}

	HitFx SpawnHitFx(int track, bool longMode)
	{
		Vector3 p = new Vector3(track, 0, zJudge);

		HitFx fx = SpawnHitFx(p, cameraForm, longMode);

		return fx;
	}

	void SpawnHitFxParticle(int track, bool longMode)
	{
		Debug.Log("SpawnHitFxParticle: " + track);
		Vector3 scale = new Vector3(1, 1, 1);
		HitFxParticles [track].localScale = scale;
		HitFxParticles [track].particleSystem.Play();
	}

	protected override void HndlFeverChg()
	{
		DrawAllNotes();
		for (int j = 0; j < mTracks.Length; j++) {
			mTracks[j].Find("Board").GetComponent<Board>().Draw();
		}
	}

	/// <summary>
	/// Swipe notes get double the perfect and hit windows.
	/// </summary>
	private float GetPerfectWindow(Note note)
	{
		return note.swipeDirection != 0 ? perfWindow * 2 : perfWindow;
	}

	private float GetHitWindow(Note note)
	{
		return note.swipeDirection != 0 ? hitWindow * 2 : hitWindow;
	}

	Dictionary<int, TouchData> mTouchDic = new Dictionary<int, TouchData>();
	
	/// <summary>
	/// Seconds of lookahead before a row's time at which Update spawns it.
	/// </summary>
	float preDraw = 4.0f;
	float destroyDelay = 1.0f;
	
	/// <summary>
	/// -1 means no audio time has been read yet.
	/// </summary>
	float audioTime = -1;

	public TextMesh vsMyScore;
	public TextMesh vsVsScore;
	public Transform vsVsFace;
	public TextMesh vsVsName;

	gpRtpListener rtplistener;
	/// <summary>
	/// Target score shown opposite the player; 20000 is the single-player default until a higher
	/// stored best replaces it.
	/// </summary>
	long VsScore = 20000L;

	/// <summary>
	/// In multiplayer, the leading score is shown red, the trailing one yellow, and both white on a
	/// tie. In single play the target only turns white once it is reached.
	/// </summary>
	void SetVsScore(long myscore, long vsscore)
	{
		if (this.mStartMultiplaymode)
			this.vsMyScore.text = string.Empty + myscore;

		this.vsVsScore.text = string.Empty + vsscore;

		if (this.mStartMultiplaymode)
		{
			if (myscore > vsscore)
			{
				this.vsMyScore.color = Color.red;
				this.vsVsScore.color = Color.yellow;
			}
			else
			{
				if (myscore == vsscore)
				{
					this.vsMyScore.color = Color.white;
					this.vsVsScore.color = Color.white;
				}
				else
				{
					this.vsMyScore.color = Color.yellow;
					this.vsVsScore.color = Color.red;
				}
			}	
		}
		else //single 
		{
			if (myscore >=vsscore)
				this.vsVsScore.color = Color.white;
		}
	}

	public void gprtmp_recvScore(long vsscore)
	{
		// Only increases are applied.
		if (vsscore > this.VsScore)
		{
			this.VsScore = vsscore;
			this.SetVsScore(this.score, this.VsScore);
		}
	}

	public void gprtmp_recvResult(long vsscore, int vscool, int vsgood, int vsbad)
	{
		Debug.Log("gprtmp_recvResult score:" + vsscore + " / cool " + vscool + " / good " + vsgood + " / bad " + vsbad);

		// A zero score from the opponent, while this side is not waiting on a result, ends the
		// match as outcome 1 and leaves the room.
		if (vsscore == 0 && !this.reserveClear)
		{
			this.rtplistener.sendResult(0, 0, 0, 0);
			Global.endMultiplayMode(1);
			this.rtplistener.bIsMyWin = true;
			this.rtplistener.LeaveRoom();
		}
		
		if (this.reserveClear)
		{
			if (vsscore > this.score)
				Global.endMultiplayMode(0);
			else if (vsscore < this.score)
			{
				Global.endMultiplayMode(1);
				this.rtplistener.bIsMyWin = true;
			}
			else
				Global.endMultiplayMode(2);
	
			this.rtplistener.LeaveRoom();
			this.rtplistener.resetAllCallbacks();

			Application.LoadLevel("Result");
		}
	}

	public void gprtmp_leftRoom()
	{
		if (this.reserveClear)
		{
			Global.endMultiplayMode(0);
			this.rtplistener.resetAllCallbacks();
			Application.LoadLevel("Result");
		}
	}

}
