/*
 * Drives the running-style play scene. Start sets the scroll speed, camera-derived hit positions,
 * the chosen character's animations, the audio and the versus or high-score display. Each frame,
 * Update spawns notes ahead of the audio, scrolls the note parent with time, and then runs touch
 * judgement and miss checks. Spawned notes are gathered into NoteGroupRun objects, and mNoteList
 * holds the judgeable ones in spawn order, so index 0 is the nearest pending note. Hits and misses
 * change life, score, combo and Global hit counts. The song's end, life reaching zero or
 * multiplayer result callbacks lead to the Result, Clear or Failure scenes.
 */
using UnityEngine;
using System.Collections.Generic;

// プレイ中メインスクリプト
public class RunningRun : RunningBase
{
	// 事前生成するノーツ
	public Transform preNote;
	public Transform preNoteGroup;
	// カーソル
	public Transform timingCursor;
	// ロングノートエフェクト
	public Transform hitFx;
	public Transform touchFx;

	// 演出キャラ
	public Transform charParent;
	public Transform[] chars;
	Animation Character;
	Renderer renBooster;
	Renderer renAttack;
	ParticleEmitter emitterBooster;
	// 判定ライン
	public Vector3 hitPos;
	// カメラのパス直下のつもり
	Transform cameraForm;
	// ヒットエフェクト
	public Transform hitFxParticle;

	/// <summary>
	/// Per-finger state keyed by fingerId in mTouchDic: the reference position for swipes (reset
	/// after each counted swipe), the press time, and the note group latched by a timely press.
	/// </summary>
	private class TouchData {
		public Vector3 position;
		public float time;
		public NoteGroupRun noteGroup;
	}
	Dictionary<int , TouchData> mTouchDic = new Dictionary<int , TouchData>();

	// ちょッとサボってるけど、maxはノーツの数
	List<NoteRun> mNoteList = new List<NoteRun>();

	// ライフの増減値
	public static float life_miss = 20;
	/// <summary>
	/// Life gained per judgement. HndlHit clamps life at 100, and a miss subtracts life_miss.
	/// </summary>
	public static float life_cool = 1.0f;
	public static float life_good = 0.5f;

	// 1フレームで移動する距離
	public static float tickLength = 6;
	static float runSpeed = 1f;

	/// <summary>
	/// Vertical world distance the track shifts for each swipe note, up or down depending on its
	/// swipeDirection.
	/// </summary>
	public static float swipeLength = 7;

	// 判定はこっち時間から
	public static float xOffset = 17;

	float xNoteStart;
	float yPos;
	Vector3 posBase;

	/// <summary>
	/// Last audio time copied into timeProg. It is set to -1 while audio is not playing, so the
	/// next reading always differs and is taken.
	/// </summary>
	float audioTime = -1;

	// 前に生成したノーツ
	NoteGroupRun mWas;

	/// <summary>
	/// Notes are created this many seconds before their time, so they exist before they reach the
	/// hit line.
	/// </summary>
	float preDraw = 3f;

	/// <summary>
	/// Song length, capped at 30 seconds in preplay; the ENDING phase begins once timeProg passes
	/// it.
	/// </summary>
	float timeLimit;

	/// <summary>
	/// Set when the cursor's first animation stops; until then Update skips the cursor alpha
	/// handling.
	/// </summary>
	bool inited;

	// クリアと同時に開始してスコア記録しておくように、うぬぬぬぬ
	bool reserveKeyEndSound;

	/// <summary>
	/// Seconds an inactive group is kept after its last note time before DestroyNotes removes it.
	/// </summary>
	float destroyDelay = 1f;

	public TextMesh vsMyScore;
	public TextMesh vsVsScore;
	public Transform vsVsFace;
	public TextMesh vsVsName;
	/// <summary>
	/// In multiplayer this is the opponent's score; otherwise it is the stored high score, and
	/// never less than 20000.
	/// </summary>
	private long VsScore = 20000;

	/// <summary>
	/// Assigned only in multiplayer mode; the other paths check it for null before resetting
	/// callbacks.
	/// </summary>
	private gpRtpListener rtplistener = null;

	void Start()
	{
		// With no music chosen (id 0), Start fills in fixed music, lane and mode values and
		// reloads through the MusicLoading scene instead of starting play.
		if (Global.mMusicId == 0) {
			Global.mMusicId = 902010008;
			Global.mLane = 1;
			Global.mMode = 1;
			Application.LoadLevel("MusicLoading");
			return;
		}
		base.Start ();

		Global.ResetStats();

		// Scroll length per tick grows with the speed setting and shrinks as tickCount or bpm
		// grow. Example: rate 1, tickCount 8 and bpm 240 give 6 / 2 / 2 = 1.5.
		tickLength = 6f * Global.mSpeedRate;
		tickLength /= tickCount / 4f;
		tickLength /= bpm / 120f;

		// もう一回基準位置を計算しておかないとね
		var pos = audioSrc.transform.position;
		// The note parent starts at the audio source's position, moved by xOffset on x and set to
		// depth 5. posBase keeps this point as the origin for the scroll in Update.
		pos.z = 5;
		pos.x += xOffset;
		posBase = transform.position = pos;

		// この辺も一箇所にまとめて計算しておいた方が良いんだが
		Camera cam = Camera.main;
		cameraForm = cam.transform;
		// The hit line sits 13 units nearer the camera than the base point on the same screen
		// position, and the cursor one unit nearer still.
		var sp = cam.WorldToScreenPoint( posBase );
		sp.z -= 13; // 座標系的に手前はマイナスな感じ、13はてきとー
		hitPos = cam.ScreenToWorldPoint( sp );
		sp.z--;
		timingCursor.position = cam.ScreenToWorldPoint( sp );

		var scale = new Vector3( 19 , 19 , 1 );

		timingCursor.localScale = scale;

		hitFx.localScale = scale;
		touchFx.localScale = scale;

		// どうでもいいけど
		hitFx.position = touchFx.position = timingCursor.position;
		TouchFx( false );
		HitFx( false );

		// タイミングカーソルね
		timingCursor.animation.Play( "release" );

		// Global.mChar is 1-based. The character is parented under charParent, and its CharRun
		// supplies the booster and attack renderers, hidden here, and the booster emitter.
		var character = (Transform)Instantiate ( chars[ Global.mChar - 1 ] );
		character.parent = charParent;
		character.localPosition = Vector3.zero;
		character.localRotation = Quaternion.identity;
		Character = character.animation;
		var charAtr = character.GetComponent<CharRun>();
		renBooster = charAtr.renBooster;
		renAttack = charAtr.renAttack;
		renBooster.enabled = false;
		renAttack.enabled = false;
		emitterBooster = charAtr.emitterBooster;

		var ep = charParent.position;
		ep.x -= 1.021981f;
		ep.y += 1.2178787f;
		hitFxParticle.position = ep;

		// ループ設定
		foreach( AnimationState anim in Character ){
			// Every clip plays once by default, and only the states listed next loop. Update calls
			// AnimSomething to restart run or dazzle whenever nothing is playing.
			anim.wrapMode = WrapMode.Once;
		}
		Character[ "idle" ].wrapMode = WrapMode.Loop;
		Character[ "ready" ].wrapMode = WrapMode.Loop;
		Character[ "run" ].wrapMode = WrapMode.Loop;
		Character[ "run_fever" ].wrapMode = WrapMode.Loop;
		Character[ "attack_quick" ].wrapMode = WrapMode.Loop;
		Character[ "attack_quick_fever" ].wrapMode = WrapMode.Loop;
		Character[ "dazzle" ].wrapMode = WrapMode.Loop;
		// 個別に倍速設定
		Character[ "run_fever" ].speed = 1.7f;
		Character[ "attack_normal" ].speed = 2f;
		Character[ "attack_normal_fever" ].speed = 2.2f;	// ちょっと速い方がカッコ良かっタ☆
		Character[ "attack_quick" ].speed = 2.5f;
		Character[ "attack_quick_fever" ].speed = 2.7f;	// ちょっと速い方がカッコ良かっタ☆
		Character.Play( "ready" );
		audioSrc.clip = Global.mAudioClip;
		audioSrc.loop = false;

		timeLimit = audioSrc.clip.length;
		if( Global.mPreplay ){
			timeLimit = Mathf.Min( timeLimit , 30 );
		}

		// ちょっとした処理を遅延させたい
		{
			// CancelInvoke clears any earlier schedule of DestroyNotes before it is set to run
			// every 2 seconds after a 3-second wait.
			CancelInvoke( "DestroyNotes" );
			InvokeRepeating( "DestroyNotes" , 3f , 2f );
		}

		// In multiplayer the opponent's name comes from the listener, and score, result and
		// room-left events go to the gprtmp_ handlers; both scores start at 0.
		if( Global.mMultiplayMode ){
			Debug.Log("MultiPlayMode------------------------------------------------------------------");
			mStartMultiplaymode = true;
			rtplistener = gpRtpListener.getInstance();
			vsVsName.text = rtplistener.getVsName();
			rtplistener.resetAllCallbacks();
			rtplistener.setGameScoreCallback( this.gprtmp_recvScore );
			rtplistener.setGameResultCallback( this.gprtmp_recvResult );
			rtplistener.setRoomLeftCallback( this.gprtmp_leftRoom );
			VsScore = 0;
			SetVsScore( 0 , 0 );
		} else {
			vsMyScore.text = string.Empty;
			vsVsName.text = string.Empty;
			vsVsScore.text = string.Empty;
			// ハイスコア
			string key = string.Format( "{0}_{1}{2}" , Global.mMusicId , Global.mLane , Global.GetModeStr() );
			var hs = PlayerPrefs.GetInt( "score" + key , 0 );
			if( VsScore < hs ){
				VsScore = hs;
			}
			vsVsScore.text = string.Empty + VsScore;
			SetVsScore( score , VsScore );
		}

		// スコアNumber
		scoreScript.SetValue( score );
		scoreMagScript.SetValue( scoreMag );
		scoreMagScript2.SetValue( scoreMag );

		hpBarScript.SetValue( life / 100 );
	}

	void Update()
	{
		base.Update();

		// 譜面が読み込めてなかったらダメよね
		if( sNotes == null ){
			return;
		}

		// ポーズ中だったら何もしない
		if( playStatus == PLAYSTATUS.PAUSE ){
			return;
		}

		// During the start countdown the cursor is forced back to idle and nothing else updates.
		if( startCountDelay > 0 ){
			if( cursorState != CursorState.IDLE ){
				cursorState = CursorState.IDLE;
				timingCursor.animation.Play( "release" );
			}
			return;
		}

		if( !startDelayOnce ){
			startDelayOnce = true;
		}

		// 先に作らないとこまる
		if( noteIdx < sNotes.Length && timeNextNote < audioSrc.time + preDraw && timeProg <= timeLimit ){

			// At most one note is created per frame, and only for rows due within preDraw seconds
			// of the audio and before timeLimit. Example: noteIdx 10, noteIdxBase 8 and
			// tickInterval 0.25 give segNum 3 and time 0.75.
			float segNum = (noteIdx - noteIdxBase) + 1;

			// 基準になる時間
			timeNextNote = segNum * tickInterval;

			// 新しいノーツを作る
			var noteAddPos = new Vector3( xNoteStart - tickLength * segNum , yPos , 0 );
			// The local x of -tickLength*segNum is cancelled by the parent's scroll exactly when
			// timeProg equals segNum*tickInterval, so each note reaches the base point at its own
			// time.
			var newNote = CreateNote( noteAddPos , timeNextNote );
			// 横線とか大きなのには別のノート
			if ( sNotes[noteIdx][2] == '1' ){
				// Row characters 2 to 4 pick the type. A '1' at index 2, 3 or 4 gives type '1',
				// and a '4' at index 2 gives a held type '4' note that needs continued touch;
				// anything else stays '0'.
				newNote.type = '1';
			} else if ( sNotes[noteIdx][2] == '4' ){
				newNote.type = '4';
				newNote.needTouch = true;
			} else if ( sNotes[noteIdx][3] == '1' ){
				// 斜め単体でもダッシュアタック並
				newNote.type = '1';
			} else if( sNotes[noteIdx][4] == '1') {
				// 乱れ打ち残留ノーツ対策
				newNote.type = '1';
			}
			// 前のノーツグループとくっつける
			if( mWas == null || (newNote.type != '0' && newNote.type != '4') || mWas.GetType() != newNote.type ){
				// A new group starts unless the note is type '0' or '4' and matches
				// mWas.GetType(), so runs of those chain into one group while every other type
				// gets its own. A group opened by a '0' note is inactive, and a non-'0' note that
				// opens a group is the one that accepts the first press.
				var t = (Transform)Instantiate ( preNoteGroup );
				t.parent = transform;
				t.localPosition = Vector3.zero;
				t.localScale = Vector3.one;
				mWas = t.GetComponent<NoteGroupRun>();
				if( newNote.type != '0' ){
					newNote.beginTouch = true;
				} else {
					mWas.active = false;
				}
			}
			mWas.AddNote( newNote );
			newNote.noteGroup = mWas;
			// Only non-'0' notes in active groups enter mNoteList, so type '0' notes are drawn but
			// not judged.
			if( newNote.noteGroup.active && newNote.type != '0' ){
				mNoteList.Add( newNote );
			}
			// とりあえず追加して表示するね
			newNote.Draw();

			noteIdx ++;
		}

		// timeProg advances by frame time, and while the audio plays it is resynced to
		// audioSrc.time whenever that value changes.
		timeProg += Time.deltaTime;

		switch( playStatus ){
		case PLAYSTATUS.READY:
			// もう数フレームでスタートならオーディオ再生開始
			if( timeProg + Time.deltaTime > 0 ){
				playStatus = PLAYSTATUS.PLAYING;
				audioSrc.Play();
			}
			break;
		case PLAYSTATUS.PLAYING:
			if( timeProg > timeLimit ){
				playStatus = PLAYSTATUS.ENDING;
			} else if( audioSrc.isPlaying ){
				if( audioSrc.time != audioTime ){
					timeProg = audioTime = audioSrc.time;
				}
			} else {
				audioTime = -1;
			}
			break;
		case PLAYSTATUS.ENDING:
			// もうちょっと余韻は欲しいかしらねー
			if( timeProg > timeLimit + 0.5f ){
				playStatus = PLAYSTATUS.END;
				Global.isCleared = true;

				LoadResult();
				return;
			}
			break;
		}

		// 現在の時間からベース位置を計算
		var pos = transform.position;
		// The parent's x moves tickLength for each tickInterval of elapsed time. Example: timeProg
		// 2, tickInterval 0.5 and tickLength 3 place it 12 past posBase.x. Its y is left to the
		// swipe shifts.
		pos.x = posBase.x + timeProg / tickInterval * tickLength;
		transform.position = pos;

		// 押下に対する反応。
		// ノート判定ほど厳密じゃないかなー
		JudgeNote();

		// タイミングの外したらミス判定とか色々
		// この処理、処理対象動かすときに面倒よねー・・・
		CheckNote();

		// カーソルエフェクト
		// initedチェックはtouchClickSoundから
		if( inited ){
			// While the touch or release clip plays, the cursor's children follow the clip's
			// progress in alpha: touch goes from 0.5 to 1, release from 1 to 0.5. Once neither
			// plays, a finger still held switches the cursor to the long note clip.
			if( timingCursor.animation.IsPlaying( "touch" ) ){
				var ani = timingCursor.animation[ "touch" ];
				foreach( Transform obj in timingCursor ){
					var col = obj.renderer.material.color;
					col.a = 0.5f + ( ani.time / ani.length / 2 );
					obj.renderer.material.color = col;
				}
			} else if( timingCursor.animation.IsPlaying( "release" ) ){
				var ani = timingCursor.animation[ "release" ];
				foreach( Transform obj in timingCursor ){
					var col = obj.renderer.material.color;
					col.a = 1.0f - ( ani.time / ani.length / 2 );
					obj.renderer.material.color = col;
				}
			} else if( !timingCursor.animation.isPlaying && mTouchDic.Count > 0 ){
				cursorState = CursorState.ROTATING;
				timingCursor.animation.Play( "long note" );
			}
		} else if( !timingCursor.animation.isPlaying ) {
			inited = true;
		}

		if( !Character.isPlaying ){
			AnimSomething();
		}
	}

	/// <summary>
	/// Instantiates a note under this parent at the given local position, with its flags cleared
	/// and type '0'. Update then assigns its type, group and touch flags.
	/// </summary>
	NoteRun CreateNote( Vector3 pos , float timeNote )
	{
		var note = (Transform)Instantiate ( preNote, Vector3.zero , Quaternion.identity );
		note.parent = transform;
		note.localPosition = pos;
		var newNote = note.GetComponent<NoteRun>();

		newNote.beginTouch = false;
		newNote.needTouch = false;
		newNote.swipeDirection = 0;
		newNote.timeNote = timeNote;
		newNote.type = '0';

		return newNote;
	}

	/// <summary>
	/// IDLE with no finger down, FOCUSING after the first press, and ROTATING while a press is held
	/// after the touch clip ends. Lifting the last finger resets it to IDLE.
	/// </summary>
	CursorState cursorState;
	enum CursorState {
		IDLE,
		FOCUSING,
		ROTATING
	}
	// からのノートを調べて、ミスしてたら消す
	// 落ちてくるのを進めるとか選曲にもどるとかしなくちゃねー
	void CheckNote()
	{
		// Walks mNoteList from the front. A note past its hit window is missed along with its
		// whole group, and MissGroup drops those notes from the list, so i stays 0. The first note
		// still in time ends the walk, after starting its swipe shift if it is within its window.
		int i = 0;
		// それは横線のチェック
		while( mNoteList.Count > i ){
			var note = mNoteList[i];
			// これはミスした処理
			if( note.timeNote < timeProg - GetHitWindow( note ) ){
				// 横線系でまだ判定を実行してないなら処理
				if( !note.levelHndled && note.swipeDirection != 0 ){
					note.levelHndled = true;
					// 横線は動かしておく、次のノートの横線チェックに影響するかね
					posBase.y += ( note.swipeDirection < 0 ) ? swipeLength : -swipeLength;
					OnAniUpdate( posBase.y );
				}
				MissGroup( note.noteGroup );
			} else {
				// 横線系でまだ実行してないなら一秒前から処理 2012/9/23
				if( note.timeNote <= timeProg + GetHitWindow( note ) ){
					HndlLevel( note );
				}
				break;
			}
		}
	}

	/// <summary>
	/// Runs once per swipe note. It moves posBase.y by swipeLength (+y for a negative direction)
	/// and tweens the parent's y there over one tickInterval, delayed until the note's time.
	/// levelHndled stops CheckNote and JudgeNote from shifting the track twice.
	/// </summary>
	void HndlLevel( NoteRun note ){
		if( !note.levelHndled && note.swipeDirection != 0 ){
			note.levelHndled = true;
			var temp = posBase;
			posBase.y += ( note.swipeDirection < 0 ) ? swipeLength : -swipeLength;
			iTween.ValueTo( gameObject , iTween.Hash(
				"from" , temp.y ,
				"to" , posBase.y ,
				"easetype" , iTween.EaseType.easeOutCubic ,
				"time" , tickInterval ,
				"onupdate" , "OnAniUpdate" ,//変数名をここに
				"delay" , note.timeNote - timeProg//遅延時間があれば
			));
		}
	}

	// これは判定してるとこ
	void JudgeNote()
	{
		// 更新しないと反映されないんだわ・・・
		Touch[] touchArr = Input.touches;
		// Each touch is handled by its phase. An end releases that finger's state, a begin records
		// a press that may hit the front note, and any other phase checks swipes and held notes
		// for the finger's latched group.
		foreach (Touch t in touchArr)
		{
			TouchData data = null;

			// キーアップ
			if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) {
				// Lifting a finger that is still latched to a group calls MissGroup on that group;
				// this has no effect if the group is already inactive.
				if( mTouchDic.TryGetValue( t.fingerId , out data ) ){
					// ロングノーツのキーアップミスしてないなら Perfect!
					if( data.noteGroup != null ){
						MissGroup( data.noteGroup );
						data.noteGroup = null;
					} else if( reserveKeyEndSound ){
					}
					reserveKeyEndSound = false;
					mTouchDic.Remove( t.fingerId );

					// リセット処理いるよね
					if( mTouchDic.Count == 0 && cursorState != CursorState.IDLE ){
						// Only when the last finger lifts are the cursor and its effects reset.
						cursorState = CursorState.IDLE;
						timingCursor.animation.Play( "release" );
						HitFx( false );
						TouchFx( false );
						PlayKeyEffect();
					}
				}
				// Lifting a finger cuts a quick attack short and returns to run or dazzle.
				if( Character.IsPlaying( GetAnimName( "attack_quick" ) ) ){
					AnimSomething();
				}
			} else {

				// あと直近のノーツみないとダメよね
				NoteRun note = null;
				// Only mNoteList[0] is judged, so notes are hit strictly in order.
				if( mNoteList.Count > 0 ){
					note = mNoteList[0];
				}
				// サボってるけど
				if( t.phase == TouchPhase.Began ){
					reserveKeyEndSound = false;
					data = new TouchData();
					data.position = t.position;
					// The press time is moved back by the touch's deltaTime.
					data.time = timeProg - t.deltaTime;

					mTouchDic.Add( t.fingerId , data );

					if( cursorState == CursorState.IDLE ){
						// キーを押した時って一箇所にしとくべきだよなぁ
						TouchFx( true );
						cursorState = CursorState.FOCUSING;

						timingCursor.animation.Play( "touch" );
					}

					// 1 ない場合
					// 2 ノーツが遠い場合
					if( note != null && note.beginTouch ){
						// A press within the hit window of a press-start note latches the finger
						// to its group. For example, a note at 4.0 pressed at 4.05 with a window
						// of 0.1 gives abs 0.05. Swipe notes are only latched here; the swipe
						// check hits them later.
						var abs = Mathf.Abs( data.time - note.timeNote );
						if( abs < GetHitWindow( note ) ){
							var noteGrp = note.noteGroup;
							data.noteGroup = noteGrp;
							if( note.swipeDirection == 0 ){
								HndlHit(abs , false, note );
								// A held note keeps its hit effect on the group and sets
								// reserveKeyEndSound.
								if( note.type == '4' ){
									// キーアップ時間
									noteGrp.hitFx = SpawnHitFx( true );
									reserveKeyEndSound = true;
								} else {
									SpawnHitFx( false );
								}
								PlayKeyEffect();
								
								// ノート消しちゃだめよー
								noteGrp.RemoveNote( true );
								// The note leaves mNoteList while its group remains, so later
								// notes of a held group can still be judged for this finger.
								mNoteList.RemoveAt( 0 );
							}
						}
					}
				} else if( mTouchDic.TryGetValue( t.fingerId , out data ) ){
					// 斜めの相殺判定
					var swp = t.position.y - data.position.y;
					// A vertical drag of more than 100 pixels from the reference position counts
					// as a swipe. It hits the front note only if that note belongs to this
					// finger's group, the drag goes in the note's swipe direction, and the timing
					// falls within its window.
					if( Mathf.Abs( swp ) > 100 ){
						data.position = t.position;
						if( note != null && note.noteGroup == data.noteGroup &&
						    swp * note.swipeDirection > 0 ){
							var abs = Mathf.Abs( timeProg - note.timeNote );
							if( abs < GetHitWindow( note ) ){
								// HndlLevel does nothing if CheckNote has already started this
								// note's shift.
								HndlLevel( note );
								HndlHit( abs , false , note );
								SpawnHitFx( false );
								var noteGrp = note.noteGroup;
								noteGrp.RemoveNote( true );
								mNoteList.RemoveAt( 0 );
								// continue skips the held-note check for this finger this frame,
								// because the front note has just changed.
								continue;
							}
						}
					}

					// ロングノーツの間押しっぱなしのチェック
					// タッチしてったら該当ノーツに入るんだっけ？
					if( note != null && note.noteGroup == data.noteGroup && note.needTouch ){
						if( note.timeNote <= timeProg + Time.deltaTime ){
							HndlHit( 0 , true , note );
							var noteGrp = note.noteGroup;
							noteGrp.RemoveNote( true );
							mNoteList.RemoveAt( 0 );
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Serves as the tween's update callback and as a direct setter for the parent's y; Update
	/// rewrites x each frame.
	/// </summary>
	void OnAniUpdate( float y )
	{
		var pos = transform.position;
		pos.y = y;
		transform.position = pos;
	}

	/// <summary>
	/// Does nothing for an inactive group, so a group is penalized only once. Otherwise it
	/// deactivates the group, drops its notes from mNoteList, shows them as missed and applies the
	/// miss penalty.
	/// </summary>
	void MissGroup( NoteGroupRun noteGroup )
	{
		if( !noteGroup.active ){
			return;
		}
		noteGroup.MakeInactive();
		var noteList = noteGroup.noteList;
		// 消しにくいからたにんじゃないやつにしてみるね☆
		int i;
		for( i = 0 ; i < noteList.Count ; i ++ ){
			NoteRun note = noteList[ i ];
			// 一個も消えないともんだいあるよね
			int j = 0;
			if( mNoteList[ j ] != note ){
				j ++;
			}
			mNoteList.RemoveAt( j );
			note.DrawMiss();
		}

		Debug.Log("Miss");

		HitFx( false );

		// ミスった系
		HndlMiss();
	}

	/// <summary>
	/// Auto hits from held notes are Cool with 1 life and 20 points. Otherwise abs below the
	/// perfect window gives Cool and 100 points, and anything else Good and 60. Points are
	/// multiplied by scoreMag, so 100 at magnifier 3 adds 300.
	/// </summary>
	void HndlHit( float abs , bool isAutoPerf , NoteRun note )
	{
		// エラー処理とかいろいろ
		float lifeAdd = 0;
		int scoreAdd = 0; // スコア加算してないじゃーん
		if( isAutoPerf ){
			judgeIdx = (int)Judge.Cool;
			lifeAdd = 1f;
			scoreAdd = 20; // クールはちょっと低め
		} else if( abs < GetPerfectWindow( note ) ){
			judgeIdx = (int)Judge.Cool;
			lifeAdd = life_cool;
			scoreAdd = 100;
		} else {
			judgeIdx = (int)Judge.Good;
			lifeAdd = life_good;
			scoreAdd = 60;
		}

		life += lifeAdd;
		if( life > 100 ){
			life = 100;
		}
		hpBarScript.SetValue( life / 100 );

		// +20*5 = 100
		score += scoreAdd * scoreMag;
		scoreScript.SetValue( score );
		SetVsScore(score, VsScore);
		// In multiplayer every hit sends the new score to the opponent.
		if( Global.mMultiplayMode ){
			rtplistener.sendScore( score );
		}
		// ここで呼んじゃうと処理が複雑になるんでは・・・
		ComboUp();
		Global.hitCounts[ judgeIdx ] ++;

		judgeMsg.ShowMsg( judgeIdx );

		switch( note.type ){
		// なんかシンプル☆
		case '1':
			// The attack animation follows the note type; types '5' and '6' play line_down and
			// line_up.
			PlayAnim( "attack_normal" );
			break;
		case '4':
			PlayAnim( "attack_quick" );
			break;
		// ダッシュ中コンボ持続するアタックだと見劣りするのよね
		// 横線に差が出て良いと思われ
		case '5':
			PlayAnim( "line_down" );
			break;
		case '6':
			PlayAnim( "line_up" );
			break;
		}
		hitFxParticle.particleSystem.Play();
	}

	void SetVsImage( Texture2D tex ){
	}

	/// <summary>
	/// In multiplayer the leading score shows red and the other yellow, with both white on a tie.
	/// In single play the target only turns white once it is matched or passed.
	/// </summary>
	void SetVsScore(long myscore, long vsscore)
	{
		vsMyScore.text = string.Empty + myscore;
		vsVsScore.text = string.Empty + vsscore;
		if( Global.mMultiplayMode ){
			if( myscore > vsscore ){
				vsMyScore.color = Color.red;
				vsVsScore.color = Color.yellow;
			} else if( myscore == vsscore ){
				vsMyScore.color = Color.white;
				vsVsScore.color = Color.white;
			} else {
				vsMyScore.color = Color.yellow;
				vsVsScore.color = Color.red;
			}
		} else {
			if( myscore >= vsscore ){
				vsVsScore.color = Color.white;
			}
		}
	}

	// ミスしたときに停止させるかねー
	void HndlMiss(){

		// In multiplayer auto play a miss costs nothing and is counted as Cool.
		if( Global.mMultiplayMode && Global.mMultiplayAuto ){
			// ﾌﾟﾚｲに影響ないなら cool 扱い
			Global.hitCounts[ (int)Judge.Cool ] ++;
			return;
		}

		// With life_miss at 20, five misses from full life bring life to 0, which calls
		// LoadFailure.
		life -= life_miss;
		if( life <= 0 ){
			life = 0;
			LoadFailure();
		}
		hpBarScript.SetValue( life / 100 );

		judgeIdx = (int)Judge.Miss;
		ComboDown();
		Global.hitCounts[ judgeIdx ] ++;

		judgeMsg.ShowMsg( (int)Judge.Miss );

		AnimSomething();

		if( Global.mVibrate ){
			Handheld.Vibrate();
		}
	}

	void TouchFx( bool on )
	{
	}

	void HitFx( bool on )
	{
	}

	/// <summary>
	/// Resting animation: dazzle at life 30 or below, run otherwise, each switched to its fever
	/// variant by PlayAnim.
	/// </summary>
	void AnimSomething()
	{
		if( life <= 30 ){
			PlayAnim( "dazzle" );
		} else {
			PlayAnim( "run" );
		}
	}

	// ゲームオーバーのときね
	void LoadResult()
	{
		// フェブに持たすか何かしないとダメよね
		Global.score = score;
		// Preplay goes to Clear, then MusicSelect. In multiplayer the result is sent while still
		// in the room. If the opponent's result has already arrived, the higher score wins (0
		// lose, 1 win, 2 draw to endMultiplayMode) and the room is left; otherwise reserveClear
		// hands the scene change to gprtmp_recvResult. An opponent who is already gone counts as
		// our win.
		if( Global.mPreplay ){
			Clear.nextScene = "MusicSelect";
			Application.LoadLevel( "Clear" );
		} else if( Global.mMultiplayMode ){
			// リザルト発行後なのでリザルト送信はとりあえず表示のみ削除
            if(rtplistener.getIsInRoom())
            {
			    rtplistener.sendResult( score , Global.hitCounts[ (int)Judge.Cool ] , Global.hitCounts[ (int)Judge.Good ] , Global.hitCounts[ (int)Judge.Miss ] );
				if (rtplistener.recvResult)
				{
					if (rtplistener.recvResultScore > score)
					{
						/// lose settings
						Global.endMultiplayMode(0);
					}
					else if (rtplistener.recvResultScore < score)
					{
						/// win settings
						Global.endMultiplayMode(1);
						rtplistener.bIsMyWin = true;
					}
					else
					{
						/// draw settings
						Global.endMultiplayMode(2);
					}

					rtplistener.LeaveRoom();
				}
				else
				{
				reserveClear = true;
				}
            }
            else
            {
                // 相手が抜けたら反応しまぁす、リザルトロード
                // 勝利とする
				Global.endMultiplayMode(1);
				rtplistener.bIsMyWin = true;
            }
            // The Result scene loads now unless the outcome is waiting on the opponent's result.
            if (!reserveClear)
            {
                rtplistener.resetAllCallbacks();
                Application.LoadLevel("Result");
            }
		} else {
			if( rtplistener != null ){
				rtplistener.resetAllCallbacks();
			}
			Application.LoadLevel( "Result" );
		}
	}

	// ライフ切れからの失敗処理
	void LoadFailure()
	{
		// 仮ページ
		if( rtplistener != null ){
			// Callbacks are cleared before any scene change. In multiplayer an all-zero result is
			// sent before Failure loads.
			rtplistener.resetAllCallbacks();
		}
		if( Global.mPreplay ){
			Clear.nextScene = "MusicSelect";
			Application.LoadLevel( "Clear" );
		} else {
			if( Global.mMultiplayMode ){
				rtplistener.sendResult( 0 , 0 , 0 , 0 );
			}
			Application.LoadLevel( "Failure" );
		}
	}

	/// <summary>
	/// Appends _fever during fever to every clip except dazzle, so run becomes run_fever.
	/// </summary>
	string GetAnimName( string name )
	{
		// dazzle は継続でフィーバーは焼く
		if( name != "dazzle" && Global.isFever ){
			name = name + "_fever";
		}
		return name;
	}

	/// <summary>
	/// A clip already playing is not restarted. The booster emits when run_fever or a quick attack
	/// begins.
	/// </summary>
	void PlayAnim( string name )
	{
		// フィーバー
		var nameFever = GetAnimName( name );

		if( !Character.IsPlaying( nameFever ) ){
			Character.Play( nameFever );
			if( emitterBooster != null ){
				bool isFever = ( nameFever == "run_fever" );
				if( isFever || name == "attack_quick" ){
					// 何かしらやりたい
					emitterBooster.Emit();
				}
			}
		}
	}

	/// <summary>
	/// Among children tagged note, destroys inactive groups other than mWas that are empty or whose
	/// last note time is more than destroyDelay behind timeProg.
	/// </summary>
	void DestroyNotes(){
		var children = transform.GetEnumerator();
		while( children.MoveNext() ){
			var child = (Transform)children.Current;
			if( child.tag != "note" ){
				continue;
			}
			var group = child.GetComponent<NoteGroupRun>();
			if( group != mWas && !group.active ){
				if( group.noteList.Count == 0 || group.timeLast < timeProg - destroyDelay ){
					DestroyObject( child.gameObject );
				}
			}
		}
	}

	void SpawnHitCircle(){
	}

	HitFx SpawnHitFx( bool longMode ){
		return SpawnHitFx( hitPos , cameraForm , longMode );
	}

	/// <summary>
	/// A fever change swaps the clip variants, so the resting animation is restarted under the new
	/// name.
	/// </summary>
	protected override void HndlFeverChg(){
		// フィーバー終了直後の判定が変わるのよねー
		AnimSomething();
	}

	// ノートによってときめき感が違うのよねぇ
	float GetPerfectWindow( NoteRun note ){
		// Swipe notes get doubled windows, both for Cool and for any hit.
		if( note.swipeDirection != 0 ){
			return perfWindow * 2;
		} else {
			return perfWindow;
		}
	}
	float GetHitWindow( NoteRun note ){
		if( note.swipeDirection != 0 ){
			return hitWindow * 2;
		} else {
			return hitWindow;
		}
	}

	/// <summary>
	/// The opponent's score only rises; lower reports are ignored.
	/// </summary>
	public void gprtmp_recvScore(long vsscore){
		if( vsscore > VsScore ){
			VsScore = vsscore;
			SetVsScore(score, VsScore);
		}
	}

	/// <summary>
	/// A zero opponent result before our own result is reserved counts as a disconnection and ends
	/// as our win. Once reserveClear is set, the two scores decide the outcome and the Result scene
	/// loads.
	/// </summary>
	public void gprtmp_recvResult(long vsscore, int vscool, int vsgood, int vsbad){
		// 切れた
        if (vsscore == 0 && !reserveClear)
        {
            // 	相手が抜けたら反応しまぁす、リザルトロード
            // 	勝利とする
			rtplistener.sendResult( 0 , 0 , 0 , 0 );
			Global.endMultiplayMode(1);
			rtplistener.LeaveRoom();
			rtplistener.bIsMyWin = true;
        }

		if( reserveClear ){
			// リザルトしてないかつスコア高い方が勝ちだぜガハハハ
			if( vsscore > score ){
				Global.endMultiplayMode(0);
			} else if( vsscore < score ){
				Global.endMultiplayMode(1);
				rtplistener.bIsMyWin = true;
			} else {
				Global.endMultiplayMode(2);
			}
			rtplistener.LeaveRoom();
			rtplistener.resetAllCallbacks();
			Application.LoadLevel( "Result" );
		}
	}
	
	/// <summary>
	/// If the opponent leaves while our result is reserved, the match ends with outcome 0 and
	/// Result loads.
	/// </summary>
	public void gprtmp_leftRoom(){
		if( reserveClear ){
			Global.endMultiplayMode(0);
			rtplistener.resetAllCallbacks();
			Application.LoadLevel( "Result" );
		}
	}
}
