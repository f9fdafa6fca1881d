// Test helpers: a fresh start of the game in its own data folder, the example's scenes and commands, and `show` lookups.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Game {
	public static string data;
	static Dictionary<FieldInfo, object> statics;

	/// <summary>
	/// Arrays are cloned, so a test that writes into a static array leaves the saved first value
	/// untouched.
	/// </summary>
	static object Copy(object v) { return v is Array ? ((Array)v).Clone() : v; }

	// a new process: the game's statics back to their first values, a new data folder unless one is kept
	public static void Start(string scene, string keepData = null) {
		// Taken once, on the first Start. Const and readonly fields are left out and never reset.
		if (statics == null) {
			statics = new Dictionary<FieldInfo, object>();
			foreach (Type t in typeof(Global).Assembly.GetTypes()) {
				if (t.IsGenericTypeDefinition) continue;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (!f.IsLiteral && !f.IsInitOnly) statics[f] = Copy(f.GetValue(null));
				}
			}
		}
		foreach (var kv in statics) kv.Key.SetValue(null, Copy(kv.Value));
		Host.Reset();
		// A fresh Local platform is made on the next use.
		Social.Active = null;
		Android.UnityPlayerActivity.current = new Android.UnityPlayerActivity();
		// Lines still go to Host.log, which Logged searches, but not to the console.
		Host.output = null;
		// A new folder per start keeps one test's saved data out of the next; keepData reopens a
		// folder as a restarted game would.
		data = keepData ?? Path.Combine(Path.GetTempPath(), "beathero-test-" + Guid.NewGuid().ToString("N"));
		Host.dataPath = data;
		Scenes.Register();
		Host.Load(scene);
	}

	public static void Run(string commands) {
		foreach (string line in commands.Split('\n')) {
			string[] w = line.Trim().Split(' ');
			// Blank lines are skipped. Each command must return true, and the line is the failure
			// message.
			if (w[0] != "") Assert.True(Program.Run(w), line);
		}
		// Exceptions that Host caught from script messages and coroutines fail the test here.
		Assert.Empty(Host.errors);
	}

	// the rect of the first `show` line that starts with this text
	public static Rect Find(string start, int index = 0) {
		string line = Host.Show().Where(l => l.StartsWith(start + " ")).ElementAtOrDefault(index);
		Assert.True(line != null, start + " not shown");
		// The last word of the line is read as four comma-separated numbers: x, y, width, height.
		float[] r = line.Substring(line.LastIndexOf(' ') + 1).Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
		return new Rect(r[0], r[1], r[2], r[3]);
	}

	/// <summary>
	/// Unlike Find, no space is needed after start, so a longer word with the same beginning also
	/// matches.
	/// </summary>
	public static bool Shown(string start) { return Host.Show().Any(l => l.StartsWith(start)); }

	// the names of the `show` lines of one kind, in drawing order
	public static string[] Names(string start) {
		return Host.Show().Where(l => l.StartsWith(start)).Select(l => l.Split(' ')[1]).ToArray();
	}

	// a tap at the middle of it, and a frame to show what it did
	public static void Tap(string start, int index = 0) {
		Rect r = Find(start, index);
		Run(string.Format(CultureInfo.InvariantCulture, "tap {0} {1}\nwait 0.02", r.x + r.width / 2, r.y + r.height / 2));
	}

	public static bool Logged(string text) { return Host.log.Any(l => l.Contains(text)); }
}
