// Stand-in of the Unity engine (UnityEngine.dll): immediate-mode GUI. OnGUI runs for a Layout event, then a Repaint event.
// Nothing is drawn: every call of the Repaint is kept for `show`, and a touch that began on a button or toggle and ends
// inside it clicks it once.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }
	public enum TextAnchor { MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5 }
	public enum EventType { Repaint = 7, Layout = 8 }

	public class Event {
		public static Event current = new Event();
		public EventType type;
	}

	public class GUIStyleState {
		public Texture2D background;
		public Color textColor = Color.black;
	}

	public class GUIStyle {
		public string name = "";
		public GUIStyleState normal = new GUIStyleState();
		public GUIStyleState hover = new GUIStyleState();
		public GUIStyleState active = new GUIStyleState();
		public Font font;
		public int fontSize;
		public TextAnchor alignment;
		public float fixedWidth;
		public float fixedHeight;

		public GUIStyle(string name) { this.name = name; }

		public Vector2 CalcSize(GUIContent content) {
			// The size is only estimated from the character count: 0.55 of the font size per
			// character of the longest line and 1.2 font sizes per line, with 12 when fontSize is
			// 0, so "Play" at size 20 gives 44 by 24; Unity measures the text with the style's
			// font and adds the style's padding.
			float size = fontSize > 0 ? fontSize : 12;
			string[] lines = (content.text ?? "").Split('\n');
			int longest = 0;
			foreach (string l in lines) longest = Math.Max(longest, l.Length);
			return new Vector2(longest * size * 0.55f, lines.Length * size * 1.2f);
		}
	}

	public class GUIContent {
		public string text;
		public static GUIContent none { get { return new GUIContent(""); } }
		public GUIContent(string text) { this.text = text; }
	}

	public class GUISkin : Object {
		public GUIStyle label = new GUIStyle("label");
		public GUIStyle button = new GUIStyle("button");
		public GUIStyle box = new GUIStyle("box");

		public GUIStyle GetStyle(string styleName) {
			foreach (GUIStyle s in new[] { label, button, box }) {
				if (string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase)) return s;
			}
			return null;
		}
	}

	public static class GUI {
		internal class Call {
			public string kind, style, text, texture;
			public Rect rect;
			public int depth;
			public bool on;
			public override string ToString() {
				string s = kind;
				if (style != null) s += " " + (style == "" ? "-" : style);
				if (kind == "toggle") s += on ? " on" : " off";
				if (texture != null) s += " " + (texture == "" ? "-" : texture);
				if (!string.IsNullOrEmpty(text)) s += " \"" + text.Replace("\n", "\\n") + "\"";
				return s + " " + rect;
			}
		}

		internal static List<Call> calls = new List<Call>();
		static GUISkin defaultSkin = new GUISkin();
		static GUISkin mSkin;
		static List<Vector2> offsets = new List<Vector2>();
		static List<Rect> clips = new List<Rect>();
		static Vector2? click, press;
		static MonoBehaviour script, hotScript;
		static int control, hotControl;

		public static bool enabled = true;
		public static int depth;
		public static GUISkin skin { get { return mSkin ?? defaultSkin; } set { mSkin = value; } }

		internal static void BeginFrame() {
			calls.Clear();
			click = press = null;
			foreach (Touch t in Host.touches) {
				var p = new Vector2(t.position.x, Screen.height - t.position.y);
				if (t.phase == TouchPhase.Began && press == null) {
					press = p;
					hotScript = null;
				}
				if (t.phase == TouchPhase.Ended && click == null) click = p;
			}
		}

		internal static void BeginScript(MonoBehaviour mb) {
			script = mb;
			control = 0;
			enabled = true;
			depth = mb.guiDepth;
			mSkin = null;
			offsets.Clear();
			clips.Clear();
			offsets.Add(Vector2.zero);
			clips.Add(new Rect(0, 0, Screen.width, Screen.height));
		}

		static Rect Abs(Rect r) {
			Vector2 o = offsets[offsets.Count - 1];
			return new Rect(r.x + o.x, r.y + o.y, r.width, r.height);
		}

		static Call Record(string kind, Rect r, GUIStyle style, string text, Texture tex) {
			var c = new Call { kind = kind, rect = Abs(r), style = style != null ? style.name : null, text = text,
				texture = tex != null ? tex.name : kind == "texture" ? "null" : null, depth = depth };
			if (Event.current.type == EventType.Repaint) calls.Add(c);
			return c;
		}

		static bool Inside(Call c, Vector2? p) {
			return p != null && c.rect.Contains(p.Value) && clips[clips.Count - 1].Contains(p.Value);
		}

		// the first control under the press takes the touch; its release inside it clicks it
		static bool Clicked(Call c) {
			control++;
			if (!enabled || Event.current.type != EventType.Repaint) return false;
			if (Inside(c, press)) {
				press = null;
				hotScript = script;
				hotControl = control;
			}
			if (!Inside(c, click) || hotScript != script || hotControl != control) return false;
			click = null;
			hotScript = null;
			return true;
		}

		public static void DrawTexture(Rect position, Texture image) { Record("texture", position, null, null, image); }
		/// <summary>
		/// The scale mode is ignored, so the recorded rect is always the whole position; Unity fits
		/// the image inside it by that mode.
		/// </summary>
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { DrawTexture(position, image); }

		/// <summary>
		/// The style argument is dropped, so a label shows no style name in `show`; Unity draws the
		/// label with that style.
		/// </summary>
		public static void Label(Rect position, string text, GUIStyle style) { Record("label", position, null, text, null); }
		public static void Label(Rect position, GUIContent content, GUIStyle style) { Label(position, content.text, style); }

		public static void Box(Rect position, GUIContent content) { Record("box", position, null, content.text, null); }

		public static bool Button(Rect position, string text, GUIStyle style) {
			return Clicked(Record("button", position, style, text, null));
		}

		public static bool Toggle(Rect position, bool value, string text, GUIStyle style) {
			Call c = Record("toggle", position, style, text, null);
			c.on = value;
			return Clicked(c) ? !value : value;
		}

		public static void BeginGroup(Rect position) {
			Rect a = Abs(position);
			offsets.Add(new Vector2(a.x, a.y));
			clips.Add(Intersect(clips[clips.Count - 1], a));
		}
		public static void EndGroup() {
			offsets.RemoveAt(offsets.Count - 1);
			clips.RemoveAt(clips.Count - 1);
		}

		/// <summary>
		/// The scroll position comes back unchanged and no scroll bars are handled; Unity returns
		/// the position as moved by a drag or the wheel.
		/// </summary>
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) {
			Rect a = Abs(position);
			offsets.Add(new Vector2(a.x + viewRect.x - scrollPosition.x, a.y + viewRect.y - scrollPosition.y));
			clips.Add(Intersect(clips[clips.Count - 1], a));
			return scrollPosition;
		}
		public static void EndScrollView() { EndGroup(); }

		static Rect Intersect(Rect a, Rect b) {
			float x0 = Math.Max(a.x, b.x), y0 = Math.Max(a.y, b.y);
			float x1 = Math.Min(a.xMax, b.xMax), y1 = Math.Min(a.yMax, b.yMax);
			return new Rect(x0, y0, Math.Max(0, x1 - x0), Math.Max(0, y1 - y0));
		}
	}
}
