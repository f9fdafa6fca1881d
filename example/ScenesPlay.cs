// The scene builders of playing a song: MusicLoading, PlayRun, PlayTap, Result and Failure.
using System;
using UnityEngine;

public static partial class Scenes {
	/// <summary>
	/// These five names join the ones Register adds.
	/// </summary>
	static void RegisterPlay() {
		Host.builders["MusicLoading"] = MusicLoading;
		Host.builders["PlayRun"] = PlayRun;
		Host.builders["PlayTap"] = PlayTap;
		Host.builders["Result"] = Result;
		Host.builders["Failure"] = Failure;
	}

	/// <summary>
	/// Every clip gets the same length. The first name also becomes anim.clip, so Play() with no
	/// name plays it, and for the timing cursor that is "release".
	/// </summary>
	static Animation Anim(GameObject go, float length, params string[] clips) {
		var anim = go.AddComponent<Animation>();
		foreach (string s in clips) anim.AddClip(new AnimationClip { name = s, length = length }, s);
		return anim;
	}
	static Renderer Ren(string name, Vector3 position, Transform parent = null) {
		// Ren keeps only the renderer of a unit-scale quad.
		return Mesh(name, position, Vector3.one, parent).GetComponent<Renderer>();
	}
	static TextMesh Text(string name, Vector3 position) {
		return Go(name, position).AddComponent<TextMesh>();
	}
	/// <summary>
	/// The caller fills the component's fields after MakePrefab has been called.
	/// </summary>
	static T Prefab<T>(string name) where T : Component {
		GameObject go = Mesh(name, Vector3.zero, Vector3.one);
		var c = go.AddComponent<T>();
		Host.MakePrefab(go);
		return c;
	}
	// a note group prefab, tagged as Running and RunningRun look for it
	static Transform Group<T>(string name) where T : Component {
		GameObject go = Go(name);
		// The "note" tag is the only difference from Prefab besides having no renderer.
		go.tag = "note";
		go.AddComponent<T>();
		Host.MakePrefab(go);
		return go.transform;
	}
	/// <summary>
	/// One dialog builder serves MusicSelect, Result and Failure. Each gets its own copy with three
	/// 100×50 buttons.
	/// </summary>
	static DialogBox Dialog() {
		var dialog = Go("DialogBox").AddComponent<DialogBox>();
		Base(dialog);
		dialog.dialogBg = Tex("dialogBg", 300, 200);
		dialog.dialogClose = Style("dialogClose", 40, 40);
		dialog.buttons = Styles("buttons", 3, 100, 50);
		return dialog;
	}

	static void MusicLoading() {
		MainCamera("Main Camera", new Vector3(0, 1, -10));
		var m = Go("MusicLoading").AddComponent<MusicLoading>();
		Base(m);
		// MusicLoading gets two 400×24 progress textures, a tip texture and a single font.
		m.texTip = Tex("texTip", 800, 60);
		m.texProgress = Texs("texProgress", 2, 400, 24);
		m.fonts = Fonts("fonts", 1);
		m.lblTip = new GUIStyle("lblTip");
	}

	// what RunningRun and Running share: music, effects, score, life, judge, combo, speakers, count-in and pause
	static void Play(RunningBase r, Vector3 music) {
		Base(r);
		r.gameObject.AddComponent<GoogleMobileAdsScript>();
		// The music source is on an object of its own at the given position. PlayRun moves it to
		// -RunningRun.xOffset on x, and PlayTap leaves it at the origin. Effects play from a
		// second source on the runner's object.
		r.audioSrc = Go("Music", music).AddComponent<AudioSource>();
		r.audioSe = r.gameObject.AddComponent<AudioSource>();
		r.acCount = Clip("acCount");

		// There are three hit-effect prefabs: HitFx with four textures, HitCircle fading through
		// white, yellow and red, and a particle system.
		var fx = Prefab<HitFx>("HitFx");
		fx.texs = Texs("HitFx.texs", 4);
		r.preHitFx = fx.transform;
		var circle = Prefab<HitCircle>("HitCircle");
		circle.colors = new[] { Color.white, Color.yellow, Color.red };
		r.preHitCircle = circle.transform;
		r.preHitFxPart = Prefab<ParticleSystem>("HitFxPart").transform;

		r.scoreScript = Go("Score", new Vector3(3, 2, 5)).AddComponent<Score>();
		r.scoreScript.rens = new Renderer[7];
		// The seven digit renderers run right to left under Score at (3, 2, 5). Score0 sits at
		// local x 0 and Score6 at -2.4. There are eleven digit textures.
		for (int i = 0; i < 7; i++) r.scoreScript.rens[i] = Ren("Score" + i, new Vector3(-0.4f * i, 0, 0), r.scoreScript.transform);
		r.scoreScript.texs = Texs("Score.texs", 11, 32, 48);
		r.scoreMagScript = Ren("ScoreMag", new Vector3(3.5f, 1.5f, 5)).gameObject.AddComponent<ScoreMag>();
		r.scoreMagScript.texs = Texs("ScoreMag.texs", 6);
		r.scoreMagScript2 = Ren("ScoreMag2", new Vector3(-3.5f, 1.5f, 5)).gameObject.AddComponent<ScoreMag>();
		// The mirrored multiplier at x -3.5 shares the very same texture array, not a copy.
		r.scoreMagScript2.texs = r.scoreMagScript.texs;

		GameObject hp = Mesh("HpBar", new Vector3(-2, 2, 5), Vector3.one);
		// The four uv corners are those of a unit square, since the mesh starts with none.
		hp.AddComponent<MeshFilter>().mesh.uv = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) };
		r.hpBarScript = hp.AddComponent<HpBar>();
		r.hpBarScript.empty = Tex("HpBar.empty", 100, 4);
		r.hpBarScript.full = Tex("HpBar.full", 100, 4);

		r.judgeMsg = Ren("JudgeMsg", new Vector3(0, 1, 5)).gameObject.AddComponent<JudgeMsg>();
		r.judgeMsg.texs = Texs("JudgeMsg.texs", 15, 128, 32);
		r.comboMsg = Ren("Combo", new Vector3(0, 0.5f, 5)).gameObject.AddComponent<Combo>();
		// Each Combo carries a TextMesh on the same object as its renderer.
		r.comboMsg.gameObject.AddComponent<TextMesh>();
		r.comboMsg2 = Ren("Combo2", new Vector3(0, -0.5f, 5)).gameObject.AddComponent<Combo>();
		r.comboMsg2.gameObject.AddComponent<TextMesh>();
		r.speaker = new Transform[2];
		for (int i = 0; i < 2; i++) {
			// The speakers stand at x -6 and 6, 2 up and 8 deep.
			GameObject s = Go("Speaker" + i, new Vector3(i == 0 ? -6 : 6, 2, 8));
			// Setting Loop on the clip after AddClip still works. The state keeps Default, so the
			// animation tick falls back to the clip's Loop and never stops it.
			Anim(s, 1, "SpeakerAnim").clip.wrapMode = WrapMode.Loop;
			r.speaker[i] = s.transform;
		}

		r.texPauseBg = Tex("texPauseBg", 800, 480);
		r.btnPauses = Styles("btnPauses", 3, 160, 64);
		// Four count-in textures of 128×128.
		r.texStartCount = Texs("texStartCount", 4, 128, 128);
	}

	static void PlayRun() {
		MainCamera("Main Camera", new Vector3(0, 0, -10));
		GameObject bg = Go("Bg", new Vector3(0.5f, 0.5f, 0));
		// With scale one and no inset, the background's screen rect at viewport (0.5, 0.5) covers
		// the whole screen: 0.5w - w/2 = 0, and w wide.
		bg.AddComponent<GUITexture>().texture = Tex("Bg", 800, 480);
		bg.AddComponent<Bg>();

		var r = Go("RunningRun").AddComponent<RunningRun>();
		Play(r, new Vector3(-RunningRun.xOffset, 0, 0));

		var note = Prefab<NoteRun>("NoteRun");
		note.texs = Texs("NoteRun.texs", 2);
		r.preNote = note.transform;
		r.preNoteGroup = Group<NoteGroupRun>("NoteGroupRun");

		GameObject cursor = Go("TimingCursor");
		Anim(cursor, 0.3f, "release", "touch", "long note");
		Ren("TimingCursor0", Vector3.zero, cursor.transform);
		Ren("TimingCursor1", Vector3.zero, cursor.transform);
		r.timingCursor = cursor.transform;
		r.hitFx = Go("HitFxLong").transform;
		r.touchFx = Go("TouchFx").transform;

		// The parent is at (-4, -1.5, 0). The character prefabs below each have eleven 0.5 s
		// clips, with "idle" first and so the default.
		r.charParent = Go("CharParent", new Vector3(-4, -1.5f, 0)).transform;
		r.chars = new Transform[3];
		for (int i = 0; i < 3; i++) {
			GameObject c = Mesh("Char" + (i + 1), Vector3.zero, Vector3.one);
			Anim(c, 0.5f, "idle", "ready", "run", "run_fever", "attack_normal", "attack_normal_fever",
				"attack_quick", "attack_quick_fever", "dazzle", "line_down", "line_up");
			var parts = c.AddComponent<CharRun>();
			// The booster and attack renderers and the booster emitter are children of each
			// character, so they come with its prefab.
			parts.renBooster = Ren("Booster", Vector3.zero, c.transform);
			parts.renAttack = Ren("Attack", Vector3.zero, c.transform);
			parts.emitterBooster = Go("BoosterEmitter", c.transform).AddComponent<ParticleEmitter>();
			Host.MakePrefab(c);
			r.chars[i] = c.transform;
		}
		r.hitFxParticle = Go("HitFxParticle").AddComponent<ParticleSystem>().transform;

		r.vsMyScore = Text("VsMyScore", new Vector3(-3, 2.5f, 5));
		r.vsVsScore = Text("VsScore", new Vector3(3, 2.5f, 5));
		r.vsVsName = Text("VsName", new Vector3(3, 3, 5));
		r.vsVsFace = Go("VsFace").transform;
	}

	static void PlayTap() {
		// the camera looks down the tracks at the judge line (z 0); Running moves the pivot by the lane count
		GameObject pivot = Go("CameraPivot", new Vector3(0, 3, -2));
		// The camera sits at the pivot's origin, tilted 40° down, and the pivot starts at (0, 3,
		// -2).
		Transform cam = MainCamera("Main Camera", Vector3.zero).transform;
		cam.parent = pivot.transform;
		cam.localPosition = Vector3.zero;
		cam.localRotation = Quaternion.Euler(40, 0, 0);

		var r = Go("Running").AddComponent<Running>();
		Play(r, Vector3.zero);
		r.cameraPivot = pivot.transform;

		// a track: its board is the touch area, from the judge line 2 units back along the track
		GameObject track = Go("Track", new Vector3(0, 0, 14));
		// The board sits at z -13 in a track at z 14, so at world z 1. Its depth of 2 makes it
		// span z 0 to 2.
		GameObject board = Mesh("Board", new Vector3(0, 0, -13), new Vector3(1, 0.1f, 2), track.transform);
		board.AddComponent<BoxCollider>();
		board.AddComponent<Board>().boardHit = Ren("BoardHit", Vector3.zero, board.transform).gameObject.AddComponent<BoardHit>();
		// The whole track, board and hit renderer included, is one prefab.
		Host.MakePrefab(track);
		r.preTrack = track.transform;
		r.preLeftLight = Prefab<SideLight>("LeftLight").transform;
		// The side lights are 0.05 wide and 3 long. The right one copies the left one's scale.
		r.preLeftLight.localScale = new Vector3(0.05f, 1, 3);
		r.preRightLight = Prefab<SideLight>("RightLight").transform;
		r.preRightLight.localScale = r.preLeftLight.localScale;

		var note = Prefab<Note>("Note");
		note.texs = Texs("Note.texs", 5);
		r.preNote = note.transform;
		r.preNoteGroup = Group<NoteGroup>("NoteGroup");
		// The pattern is a bare quad prefab with no script, and its two textures are kept apart in
		// imgPatterns.
		GameObject pattern = Mesh("Pattern", Vector3.zero, Vector3.one);
		Host.MakePrefab(pattern);
		r.prePattern = pattern.transform;
		r.imgPatterns = Texs("imgPatterns", 2);

		// The judge bar, line and both fade-outs all start at the origin.
		r.judgeBar = Ren("JudgeBar", Vector3.zero).transform;
		r.judgeLine = Ren("JudgeLine", Vector3.zero).gameObject.AddComponent<JudgeLine>();
		r.judgeLineFail = Ren("JudgeLineFail", Vector3.zero).gameObject.AddComponent<FadeOut>();
		r.judgeLinePress = Ren("JudgeLinePress", Vector3.zero).gameObject.AddComponent<FadeOut>();

		// The versus texts take the same places as in PlayRun.
		r.vsMyScore = Text("VsMyScore", new Vector3(-3, 2.5f, 5));
		r.vsVsScore = Text("VsScore", new Vector3(3, 2.5f, 5));
		r.vsVsName = Text("VsName", new Vector3(3, 3, 5));
		r.vsVsFace = Go("VsFace").transform;
	}

	static void Result() {
		MainCamera("Main Camera", new Vector3(0, 1, -10));
		GameObject go = Go("Result");
		go.AddComponent<AudioSource>();
		go.AddComponent<GoogleMobileAdsScript>();
		var r = go.AddComponent<Result>();
		Base(r);
		// Result gets seven 128×128 rank textures and four lane, four speed and three mode icons.
		r.texRanks = Texs("texRanks", 7, 128, 128);
		r.lanes = Texs("lanes", 4);
		r.speeds = Texs("speeds", 4);
		r.modes = Texs("modes", 3);
		r.winner = Texs("winner", 2, 128, 128);
		r.btnList = Style("btnList", 160, 60);
		r.btnRetry = Style("btnRetry", 160, 60);
		r.renRank = Ren("Rank", new Vector3(2, 1, 0));
		r.tmScores = new[] { Text("BestScore", new Vector3(-2, 2, 0)), Text("Score", new Vector3(-2, 1.5f, 0)) };
		// Cool, Good, Miss and Percent stand in a column at x -2, stepping 0.5 down from y 1.
		r.tmNotes = new[] { Text("Cool", new Vector3(-2, 1, 0)), Text("Good", new Vector3(-2, 0.5f, 0)),
			Text("Miss", new Vector3(-2, 0, 0)), Text("Percent", new Vector3(-2, -0.5f, 0)) };
		r.title = new[] { Text("Title", new Vector3(0, 3, 0)), Text("Artist", new Vector3(0, 2.7f, 0)), Text("Level", new Vector3(0, 2.4f, 0)) };
		r.albumIcon = Ren("AlbumIcon", new Vector3(-3, 3, 0));
		// The lane, mode and speed renderers sit in a row at y 3, from x 1 to 3.
		r.mode = new[] { Ren("Lane", new Vector3(1, 3, 0)), Ren("Mode", new Vector3(2, 3, 0)), Ren("Speed", new Vector3(3, 3, 0)) };
		r.dialogbox = Dialog();
	}

	static void Failure() {
		MainCamera("Main Camera", new Vector3(0, 1, -10));
		GameObject go = Go("Failure");
		go.AddComponent<AudioSource>();
		go.AddComponent<GoogleMobileAdsScript>();
		var f = go.AddComponent<Failure>();
		Base(f);
		// Failure gets a full-screen background, two 160×60 buttons and its own dialog.
		f.texBg = Tex("texBg", 800, 480);
		f.btns = Styles("btns", 2, 160, 60);
		f.dialogbox = Dialog();
	}
}
