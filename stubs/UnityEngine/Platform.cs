// Stand-in of the Unity engine (UnityEngine.dll): application, screen, input, time, player prefs, resources, WWW and logs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine {
	public enum RuntimePlatform { OSXEditor = 0, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }
	public enum SystemLanguage { English = 10, Korean = 23 }
	public enum ScreenOrientation { LandscapeLeft = 3, AutoRotation = 5 }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum KeyCode { Escape = 27 }

	public sealed class SleepTimeout {
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public struct Touch {
		public int fingerId;
		public Vector2 position;
		public float deltaTime;
		public TouchPhase phase;
	}

	public static class Input {
		public static Touch[] touches { get { return Host.touches.ToArray(); } }
		public static int touchCount { get { return Host.touches.Count; } }
		public static Touch GetTouch(int index) { return Host.touches[index]; }
		public static bool GetKey(KeyCode key) { return Host.keys.Contains(key); }
	}

	public static class Time {
		public static float deltaTime { get { return Host.deltaTime; } }
		public static float time { get { return (float)Host.time; } }
	}

	public static class Screen {
		public static int width { get { return Host.screenWidth; } }
		public static int height { get { return Host.screenHeight; } }
		public static int sleepTimeout = SleepTimeout.SystemSetting;
		public static bool autorotateToPortrait, autorotateToPortraitUpsideDown, autorotateToLandscapeLeft, autorotateToLandscapeRight;
		public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
	}

	public static class Application {
		/// <summary>
		/// Always Android in this stub, and isEditor is always false, whatever machine actually
		/// runs the code.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isEditor { get { return false; } }
		public static string persistentDataPath { get { return Directory.CreateDirectory(Host.dataPath).FullName; } }
		public static string temporaryCachePath { get { return Path.Combine(Host.dataPath, "cache"); } }
		public static SystemLanguage systemLanguage { get { return Host.language; } }

		public static void Quit() {
			Host.Log("Application.Quit");
			Host.quit = true;
		}
		/// <summary>
		/// Only logs the URL, unlike Unity, which opens it in the system browser.
		/// </summary>
		public static void OpenURL(string url) { Host.Log("OpenURL " + url); }
		public static void LoadLevel(string name) { Host.LoadLevel(name); }
		/// <summary>
		/// Loads at once and returns nothing, unlike Unity, which loads in the background and
		/// returns an AsyncOperation.
		/// </summary>
		public static void LoadLevelAsync(string name) { Host.LoadLevel(name); }
	}

	public static class Debug {
		public static void Log(object message) { Host.Log(message == null ? "Null" : message.ToString()); }
	}

	public static class Handheld {
		public static void Vibrate() { Host.Log("Vibrate"); }
	}

	public static class PlayerPrefs {
		static Dictionary<string, string> prefs;

		static string FilePath() { return Path.Combine(Host.dataPath, "PlayerPrefs.txt"); }

		internal static void Reload() { prefs = null; }

		static Dictionary<string, string> Prefs() {
			if (prefs != null) return prefs;
			prefs = new Dictionary<string, string>();
			if (File.Exists(FilePath())) {
				foreach (string line in File.ReadAllLines(FilePath())) {
					int i = line.IndexOf('\t');
					if (i > 0) prefs[line.Substring(0, i)] = line.Substring(i + 1).Replace("\\n", "\n");
				}
			}
			return prefs;
		}

		static void Set(string key, string value) {
			Prefs()[key] = value;
			Save();
		}

		public static void Save() {
			Directory.CreateDirectory(Host.dataPath);
			var sb = new StringBuilder();
			foreach (var kv in Prefs()) sb.Append(kv.Key).Append('\t').Append(kv.Value.Replace("\n", "\\n")).Append('\n');
			File.WriteAllText(FilePath(), sb.ToString());
		}

		public static int GetInt(string key, int defaultValue) {
			string v;
			int i;
			return Prefs().TryGetValue(key, out v) && int.TryParse(v, out i) ? i : defaultValue;
		}
		public static float GetFloat(string key, float defaultValue) {
			string v;
			float f;
			return Prefs().TryGetValue(key, out v) && float.TryParse(v, System.Globalization.NumberStyles.Float,
				System.Globalization.CultureInfo.InvariantCulture, out f) ? f : defaultValue;
		}
		public static string GetString(string key, string defaultValue) {
			string v;
			return Prefs().TryGetValue(key, out v) ? v : defaultValue;
		}
		public static void SetInt(string key, int value) { Set(key, value.ToString()); }
		public static void SetFloat(string key, float value) { Set(key, value.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
	}

	public static class Resources {
		static readonly string[] texts = { ".txt", ".json" };

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static Object Load(string path, Type type) {
			string file = Path.Combine(Host.resourcesPath, path);
			Object o = null;
			if (type.IsAssignableFrom(typeof(TextAsset))) {
				foreach (string ext in texts) {
					if (File.Exists(file + ext)) o = new TextAsset { text = File.ReadAllText(file + ext) };
				}
			}
			if (o == null && type.IsAssignableFrom(typeof(Texture2D)) && File.Exists(file + ".png")) {
				o = Asset.Texture(File.ReadAllBytes(file + ".png"));
			}
			if (o == null && type.IsAssignableFrom(typeof(AudioClip)) && File.Exists(file + ".wav")) {
				o = Asset.Clip(File.ReadAllBytes(file + ".wav"));
			}
			if (o != null) o.name = Path.GetFileName(path);
			return o;
		}
	}

	static class Asset {
		// the size of a PNG from its IHDR chunk
		internal static Texture2D Texture(byte[] png) {
			if (png.Length < 24 || png[1] != 'P' || png[2] != 'N' || png[3] != 'G') return null;
			return new Texture2D(BigEndian(png, 16), BigEndian(png, 20));
		}

		// the length of a PCM WAVE: its data size over its byte rate
		internal static AudioClip Clip(byte[] wav) {
			if (wav.Length < 12 || Encoding.ASCII.GetString(wav, 0, 4) != "RIFF") return null;
			int byteRate = 0;
			for (int i = 12; i + 8 <= wav.Length; ) {
				string id = Encoding.ASCII.GetString(wav, i, 4);
				int size = BitConverter.ToInt32(wav, i + 4);
				if (id == "fmt ") byteRate = BitConverter.ToInt32(wav, i + 16);
				if (id == "data" && byteRate > 0) return new AudioClip { length = (float)size / byteRate };
				i += 8 + size + (size & 1);
			}
			return null;
		}

		static int BigEndian(byte[] b, int i) { return b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3]; }
	}

	public sealed class WWWForm {
		/// <summary>
		/// Both overloads ignore their arguments, so no field reaches the request, unlike Unity,
		/// which sends them as form data.
		/// </summary>
		public void AddField(string fieldName, string value) { }
		public void AddField(string fieldName, int i) { }
	}

	// file:// reads the file; no game server exists here, so any other request ends with an error
	public sealed class WWW : IDisposable {
		/// <summary>
		/// Always true because the constructor reads the file or sets the error before returning,
		/// unlike Unity, where isDone stays false until the download finishes.
		/// </summary>
		public bool isDone { get { return true; } }
		public float progress { get { return 1; } }
		public string error { get; private set; }
		public byte[] bytes { get; private set; }
		public string text { get { return bytes == null ? "" : Encoding.UTF8.GetString(bytes); } }
		public Texture2D texture { get { return bytes == null ? null : Asset.Texture(bytes); } }
		public AudioClip audioClip { get { return bytes == null ? null : Asset.Clip(bytes); } }

		public WWW(string url) : this(url, null) { }
		public WWW(string url, WWWForm form) {
			if (url.StartsWith("file://")) {
				string path = url.Substring(7);
				if (File.Exists(path)) bytes = File.ReadAllBytes(path);
				else error = "Couldn't open file " + path;
			} else {
				error = "Cannot resolve destination host: " + url;
			}
		}
		public void Dispose() { }
	}
}
