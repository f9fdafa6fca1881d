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

	// a new process: statics back to their initial values, a new data folder unless one is kept
	public static void Start(string scene, string keepData = null) {
		foreach (Type t in typeof(Global).Assembly.GetTypes()) {
			if (t.IsGenericTypeDefinition) continue;
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)) {
				if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
			}
			if (t.TypeInitializer != null) t.TypeInitializer.Invoke(null, null);
		}
		Host.Reset();
		Social.Active = null;
		Host.output = null;
		data = keepData ?? Path.Combine(Path.GetTempPath(), "beathero-test-" + Guid.NewGuid().ToString("N"));
		Host.dataPath = data;
		Scenes.Register();
		Host.Load(scene);
	}

	public static void Run(string commands) {
		foreach (string line in commands.Split('\n')) {
			string[] w = line.Trim().Split(' ');
			if (w[0] != "") Assert.True(Program.Run(w), line);
		}
		Assert.Empty(Host.errors);
	}

	// the rect of the last `show` line that starts with this text
	public static Rect Find(string start) {
		string line = Host.Show().LastOrDefault(l => l.StartsWith(start + " "));
		Assert.True(line != null, start + " not shown");
		float[] r = line.Substring(line.LastIndexOf(' ') + 1).Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
		return new Rect(r[0], r[1], r[2], r[3]);
	}

	public static bool Shown(string start) { return Host.Show().Any(l => l.StartsWith(start)); }

	public static void Tap(string start) {
		Rect r = Find(start);
		Run(string.Format(CultureInfo.InvariantCulture, "tap {0} {1}", r.x + r.width / 2, r.y + r.height / 2));
	}

	public static bool Logged(string text) { return Host.log.Any(l => l.Contains(text)); }
}
