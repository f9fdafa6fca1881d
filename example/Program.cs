// The start: does the Unity player's part. It loads the first scene, runs frames of 1/60 s and turns standard input into
// touches and keys. Commands, one a line: wait S | tap X Y | down X Y | move X Y | up | key Escape | pause | resume | show | quit
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Program {
	/// <summary>
	/// One simulated frame of 1/60 s. Down, move, up, key, pause and resume each step one frame
	/// after their input, tap steps two, and wait steps as many as its seconds round to.
	/// </summary>
	const float frame = 1f / 60;

	static int Main(string[] args) {
		string scene = "Title";
		Host.dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "beathero");
		// Options take the argument after them through ++i, so that argument is skipped by the
		// loop. Any other argument is the scene name, and the last one given wins.
		for (int i = 0; i < args.Length; i++) {
			switch (args[i]) {
			case "--width": Host.screenWidth = int.Parse(args[++i]); break;
			case "--height": Host.screenHeight = int.Parse(args[++i]); break;
			case "--lang": Host.language = (SystemLanguage)Enum.Parse(typeof(SystemLanguage), args[++i], true); break;
			case "--data": Host.dataPath = Path.GetFullPath(args[++i]); break;
			case "--package": Android.UnityPlayerActivity.current.packageName = args[++i]; break;
			case "--device-id": Android.UnityPlayerActivity.current.deviceId = args[++i]; break;
			case "--port": GooglePlayGames.Android.AndroidRtmpClient.port = int.Parse(args[++i]); break;
			default: scene = args[i]; break;
			}
		}
		// Register fills Host.builders under the scene names before the first scene, Title unless
		// one was named, is loaded.
		Scenes.Register();
		Host.Load(scene);
		string line;
		// Reading stops at the end of input or once Host.quit is set, for example by the quit
		// command.
		while (!Host.quit && (line = Console.ReadLine()) != null) {
			// Splitting drops empty entries, so "tap  100   200" gives three words. A blank line
			// gives none and is skipped.
			string[] w = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0) continue;
			// Run answers false for an unknown verb, too few words or an unknown key name, and the
			// usage line is printed. A word that is not a number makes float.Parse throw instead.
			if (!Run(w)) Console.WriteLine("? wait S | tap X Y | down X Y | move X Y | up | key Escape | pause | resume | show | quit");
		}
		return 0;
	}

	/// <summary>
	/// The invariant culture makes "0.5" read as a half whatever the machine's locale.
	/// </summary>
	static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	public static bool Run(string[] w) {
		switch (w[0]) {
		case "wait":
			if (w.Length < 2) return false;
			Wait(F(w[1]));
			return true;
		case "tap":
			if (w.Length < 3) return false;
			Tap(F(w[1]), F(w[2]));
			return true;
		case "down":
			if (w.Length < 3) return false;
			Host.TouchDown(F(w[1]), F(w[2]));
			Host.Step(frame);
			return true;
		case "move":
			if (w.Length < 3) return false;
			Host.TouchMove(F(w[1]), F(w[2]));
			Host.Step(frame);
			return true;
		case "up":
			Host.TouchUp();
			Host.Step(frame);
			return true;
		case "key":
			KeyCode key;
			// The key name is matched against KeyCode ignoring case, so "key escape" works too.
			if (w.Length < 2 || !Enum.TryParse(w[1], true, out key)) return false;
			Host.Key(key);
			Host.Step(frame);
			return true;
		case "pause":
		case "resume":
			Host.Pause(w[0] == "pause");
			Host.Step(frame);
			return true;
		case "show":
			foreach (string s in Host.Show()) Console.WriteLine(s);
			return true;
		case "quit":
			Host.quit = true;
			return true;
		}
		return false;
	}

	public static void Wait(float seconds) {
		// Seconds are rounded to whole frames. With 1 there are 60 steps, with 0.02 there are 1.2,
		// so 1 step, and with 0.008 there are 0.48, so none. A step that sets quit ends the loop
		// early.
		for (int n = (int)Math.Round(seconds / frame); n > 0 && !Host.quit; n--) Host.Step(frame);
	}

	/// <summary>
	/// Press and release fall in separate frames, so the game sees the touch down in one frame and
	/// up in the next.
	/// </summary>
	public static void Tap(float x, float y) {
		Host.TouchDown(x, y);
		Host.Step(frame);
		Host.TouchUp();
		Host.Step(frame);
	}
}
