// Stand-in of the Unity engine: the player's part that the example and the tests drive.
// It keeps the scene, calls the script messages, steps frames, loads scenes through builders and prints `show`.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public static class Host {
		public static Dictionary<string, Action> builders = new Dictionary<string, Action>();
		public static string scene;
		public static bool quit;
		public static Action<string> output = Console.WriteLine;
		public static List<string> log = new List<string>();
		public static List<Exception> errors = new List<Exception>();

		public static int screenWidth = 800, screenHeight = 480;
		public static string dataPath = Path.Combine(Path.GetTempPath(), "beathero");
		public static string resourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
		public static SystemLanguage language = SystemLanguage.English;

		internal static double time;
		internal static float deltaTime;
		internal static int frameCount;
		internal static List<Touch> touches = new List<Touch>();
		internal static HashSet<KeyCode> keys = new HashSet<KeyCode>();

		static List<GameObject> objects = new List<GameObject>();
		static List<Object> toDestroy = new List<Object>();
		static List<MonoBehaviour> toAwake = new List<MonoBehaviour>();
		static List<Coroutine> coroutines = new List<Coroutine>();
		static List<Invocation> invokes = new List<Invocation>();
		static ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
		static Dictionary<Type, Dictionary<string, MethodInfo>> methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();
		static string levelToLoad;
		static bool building;

		class Invocation {
			public MonoBehaviour owner;
			public string name;
			public double time;
			public float rate;
		}

		// Everything back to a fresh player: no scene, no time, no input.
		public static void Reset() {
			objects.Clear(); toDestroy.Clear(); toAwake.Clear(); coroutines.Clear(); invokes.Clear();
			log.Clear(); errors.Clear(); touches.Clear(); keys.Clear();
			while (posted.TryDequeue(out _)) { }
			time = 0; deltaTime = 0; frameCount = 0; quit = false; scene = null; levelToLoad = null;
			PlayerPrefs.Reload();
		}

		public static void Log(string line) {
			log.Add(line);
			if (output != null) output(line);
		}

		// Runs an action on the main thread at the start of the next frame.
		public static void Post(Action action) { posted.Enqueue(action); }

		#region objects
		internal static void Register(GameObject go) { objects.Add(go); }

		internal static IEnumerable<GameObject> Objects() {
			foreach (GameObject go in objects.ToArray()) {
				if (!go.destroyed) yield return go;
			}
		}

		static IEnumerable<MonoBehaviour> Behaviours() {
			foreach (GameObject go in Objects()) {
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components.ToArray()) {
					var mb = c as MonoBehaviour;
					if (mb != null && mb.enabled && !mb.destroyed) yield return mb;
				}
			}
		}

		// Takes a scene object out of the scene: a prefab that only Instantiate copies.
		public static void MakePrefab(GameObject go) {
			go.isPrefab = true;
			objects.Remove(go);
			foreach (Component c in go.components) toAwake.Remove(c as MonoBehaviour);
			foreach (Transform t in go.transform) MakePrefab(t.gameObject);
		}

		internal static void Added(Component c) {
			var mb = c as MonoBehaviour;
			if (mb == null || c.gameObject.isPrefab) return;
			if (building) toAwake.Add(mb);
			else if (c.gameObject.activeInHierarchy) Awake(mb);
		}

		static void Awake(MonoBehaviour mb) {
			if (mb.awoken) return;
			mb.awoken = true;
			Call(mb, "Awake", null);
		}

		internal static GameObject Clone(GameObject src, Dictionary<object, object> map) {
			var made = new List<Component>();
			GameObject root = CloneTree(src, null, map, made);
			root.transform.localPosition = src.transform.position;
			root.transform.localRotation = src.transform.rotation;
			for (int i = 0; i < made.Count; i += 2) CopyFields(made[i + 1], made[i], map);
			for (int i = 1; i < made.Count; i += 2) {
				var mb = made[i] as MonoBehaviour;
				if (mb == null) continue;
				if (building) toAwake.Add(mb);
				else if (mb.gameObject.activeInHierarchy) Awake(mb);
			}
			return root;
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map, List<Component> made) {
			var go = new GameObject(src.name);
			go.tag = src.tag;
			go.activeSelf = src.activeSelf;
			map[src] = go;
			map[src.transform] = go.transform;
			Transform t = go.transform, s = src.transform;
			if (parent != null) {
				t.parent = parent;
			}
			t.localPosition = s.localPosition;
			t.localRotation = s.localRotation;
			t.localScale = s.localScale;
			foreach (Component c in src.components) {
				if (c is Transform) continue;
				var d = (Component)Activator.CreateInstance(c.GetType(), true);
				d.gameObject = go;
				go.components.Add(d);
				map[c] = d;
				made.Add(c);
				made.Add(d);
			}
			foreach (Transform child in s) CloneTree(child.gameObject, t, map, made);
			return go;
		}

		static void CopyFields(Component d, Component s, Dictionary<object, object> map) {
			bool engine = s.GetType().Namespace == "UnityEngine";
			for (Type t = s.GetType(); t != typeof(Component) && t != typeof(MonoBehaviour); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					// A game script gets only its public fields copied, while an engine type gets
					// every field; Unity's Instantiate also copies private fields marked
					// SerializeField, and it does not copy public fields it cannot serialize, such
					// as a Dictionary, which here the clone shares with the source.
					if (!engine && !f.IsPublic) continue;
					f.SetValue(d, Remap(f.GetValue(s), map));
				}
			}
			s.CopyTo(d);
		}

		static object Remap(object v, Dictionary<object, object> map) {
			object n;
			if (v is Object && map.TryGetValue(v, out n)) return n;
			var a = v as Array;
			if (a != null && typeof(Object).IsAssignableFrom(a.GetType().GetElementType())) {
				a = (Array)a.Clone();
				for (int i = 0; i < a.Length; i++) a.SetValue(Remap(a.GetValue(i), map), i);
				return a;
			}
			// a serialized List<T> is the clone's own, as an array is
			var list = v as IList;
			if (list != null && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>)) {
				var copy = (IList)Activator.CreateInstance(v.GetType());
				foreach (object o in list) copy.Add(Remap(o, map));
				return copy;
			}
			// Any other reference, such as an instance of a serializable class, stays shared
			// between the source and the clone; Unity's Instantiate gives the clone its own copy
			// of such a serialized field.
			return v;
		}

		internal static void Destroy(Object o) {
			if (o != null) toDestroy.Add(o);
		}

		static void DestroyNow(Object o) {
			if (o.destroyed) return;
			var go = o as GameObject;
			// Destroying a Transform is skipped without a word here, while Unity logs an error for
			// it.
			if (o is Transform) return;
			if (go == null) {
				o.destroyed = true;
				// No OnDisable or OnDestroy message is sent from this method, for a component or
				// for a whole object, while Unity sends both to the scripts it destroys.
				if (o is Component) ((Component)o).gameObject.components.Remove((Component)o);
				return;
			}
			foreach (Transform t in go.transform) DestroyNow(t.gameObject);
			go.transform.Detach();
			go.destroyed = true;
			foreach (Component c in go.components) c.destroyed = true;
			objects.Remove(go);
		}
		#endregion

		#region messages
		static MethodInfo Find(Type type, string name) {
			Dictionary<string, MethodInfo> byName;
			if (!methods.TryGetValue(type, out byName)) methods[type] = byName = new Dictionary<string, MethodInfo>();
			MethodInfo m;
			if (byName.TryGetValue(name, out m)) return m;
			for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
			}
			return byName[name] = m;
		}

		internal static bool Has(MonoBehaviour mb, string name) { return Find(mb.GetType(), name) != null; }

		internal static object Call(MonoBehaviour mb, string name, object value) {
			MethodInfo m = Find(mb.GetType(), name);
			if (m == null) return null;
			try {
				return m.Invoke(mb, m.GetParameters().Length == 1 ? new[] { value } : null);
			} catch (TargetInvocationException e) {
				errors.Add(e.InnerException);
				Log(e.InnerException.ToString());
				return null;
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine) {
			var co = new Coroutine { routine = routine, owner = owner };
			Advance(co);
			if (!co.done) coroutines.Add(co);
			return co;
		}

		static void Advance(Coroutine co) {
			try {
				if (!co.routine.MoveNext()) {
					co.done = true;
					return;
				}
			} catch (Exception e) {
				errors.Add(e);
				Log(e.ToString());
				co.done = true;
				return;
			}
			co.wait = co.routine.Current;
			co.frame = frameCount;
			var w = co.wait as WaitForSeconds;
			if (w != null) co.until = time + w.seconds;
		}

		static bool Ready(Coroutine co) {
			if (co.wait is Coroutine) return ((Coroutine)co.wait).done;
			if (frameCount <= co.frame) return false;
			if (co.wait is WaitForSeconds) return time >= co.until - 1e-6;
			if (co.wait is WWW) return ((WWW)co.wait).isDone;
			return true;
		}

		internal static void AddInvoke(MonoBehaviour owner, string name, float delay, float rate) {
			invokes.Add(new Invocation { owner = owner, name = name, time = time + delay, rate = rate });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string name) {
			invokes.RemoveAll(i => i.owner == (object)owner && i.name == name);
		}
		#endregion

		#region frames
		public static void LoadLevel(string name) { levelToLoad = name; }

		// Replaces the scene with the objects that the builder of that name creates, then wakes them.
		public static void Load(string name) {
			foreach (GameObject go in objects.ToArray()) DestroyNow(go);
			objects.Clear(); coroutines.Clear(); invokes.Clear(); toAwake.Clear();
			Action builder;
			// An unknown name throws here, and by then the old scene is already destroyed; Unity's
			// LoadLevel logs an error for a level that is not in the build and keeps the current
			// scene.
			if (!builders.TryGetValue(name, out builder)) throw new ArgumentException("no scene " + name);
			scene = name;
			building = true;
			try {
				builder();
			} finally {
				building = false;
			}
			foreach (MonoBehaviour mb in toAwake.ToArray()) {
				if (!mb.destroyed && mb.gameObject.activeInHierarchy) Awake(mb);
			}
			toAwake.Clear();
			GUI.calls.Clear();
		}

		public static void TouchDown(float x, float y) {
			touches.Clear();
			touches.Add(new Touch { fingerId = 0, position = new Vector2(x, screenHeight - y), phase = TouchPhase.Began });
		}
		public static void TouchMove(float x, float y) {
			if (touches.Count == 0) return;
			Touch t = touches[0];
			t.position = new Vector2(x, screenHeight - y);
			t.phase = TouchPhase.Moved;
			touches[0] = t;
		}
		public static void TouchUp() {
			if (touches.Count == 0) return;
			Touch t = touches[0];
			t.phase = TouchPhase.Ended;
			touches[0] = t;
		}
		public static void Key(KeyCode key) { keys.Add(key); }

		// The app goes to the background (true) or comes back (false).
		public static void Pause(bool paused) {
			foreach (MonoBehaviour mb in Behaviours()) Call(mb, "OnApplicationPause", paused);
		}

		// One frame of the player loop.
		public static void Step(float dt) {
			frameCount++;
			deltaTime = dt;
			time += dt;
			for (int i = 0; i < touches.Count; i++) {
				Touch t = touches[i];
				t.deltaTime = dt;
				touches[i] = t;
			}
			Action a;
			while (posted.TryDequeue(out a)) a();

			foreach (MonoBehaviour mb in Behaviours()) {
				if (!mb.awoken) Awake(mb);
				if (mb.started || mb.destroyed) continue;
				mb.started = true;
				var routine = Call(mb, "Start", null) as IEnumerator;
				if (routine != null) StartCoroutine(mb, routine);
			}
			foreach (MonoBehaviour mb in Behaviours()) {
				if (mb.started && !mb.destroyed) Call(mb, "Update", null);
			}
			foreach (Coroutine co in coroutines.ToArray()) {
				if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) co.done = true;
				else if (Ready(co)) Advance(co);
			}
			coroutines.RemoveAll(co => co.done);
			foreach (Invocation inv in invokes.ToArray()) {
				if (inv.owner.destroyed) { invokes.Remove(inv); continue; }
				if (time < inv.time - 1e-6) continue;
				if (inv.rate > 0) inv.time += inv.rate;
				else invokes.Remove(inv);
				Call(inv.owner, inv.name, null);
			}
			foreach (GameObject go in Objects()) {
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components.ToArray()) {
					if (c is Animation) ((Animation)c).Tick(dt);
					else if (c is AudioSource) ((AudioSource)c).Tick(dt);
				}
			}
			GUI.BeginFrame();
			foreach (EventType type in new[] { EventType.Layout, EventType.Repaint }) {
				Event.current.type = type;
				foreach (MonoBehaviour mb in Behaviours().Where(m => m.started && Has(m, "OnGUI")).OrderBy(m => m.guiDepth).ToArray()) {
					if (mb.destroyed) continue;
					GUI.BeginScript(mb);
					Call(mb, "OnGUI", null);
					mb.guiDepth = GUI.depth;
				}
			}

			foreach (Object o in toDestroy.ToArray()) DestroyNow(o);
			toDestroy.Clear();
			touches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
			for (int i = 0; i < touches.Count; i++) {
				Touch t = touches[i];
				t.phase = TouchPhase.Stationary;
				touches[i] = t;
			}
			keys.Clear();
			if (levelToLoad != null) {
				string name = levelToLoad;
				levelToLoad = null;
				Load(name);
			}
		}
		#endregion

		#region show
		public static List<string> Show() {
			var lines = new List<string> { "scene " + scene };
			foreach (GUI.Call c in GUI.calls.OrderByDescending(c => c.depth)) lines.Add(c.ToString());
			foreach (GameObject go in Objects()) {
				if (!go.activeInHierarchy) continue;
				var ren = go.GetComponent<Renderer>();
				var tm = go.GetComponent<TextMesh>();
				if (tm != null && (ren == null || ren.enabled)) lines.Add(string.Format("text {0} \"{1}\"", go.name, tm.text));
				if (ren != null && ren.enabled && ren.material.mainTexture != null) lines.Add(string.Format("renderer {0} {1}", go.name, ren.material.mainTexture.name));
				var g = go.GetComponent<GUITexture>();
				if (g != null && g.enabled) lines.Add(string.Format("guitexture {0} {1}", go.name, ToGui(g.GetScreenRect())));
				var box = go.GetComponent<BoxCollider>();
				if (box != null && Camera.main != null) {
					Rect r;
					if (box.ScreenRect(Camera.main, out r)) lines.Add(string.Format("collider {0} {1}", go.name, ToGui(r)));
				}
			}
			return lines;
		}

		static Rect ToGui(Rect r) { return new Rect(r.x, screenHeight - r.y - r.height, r.width, r.height); }
		#endregion
	}
}
