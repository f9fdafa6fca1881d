// Stand-in of the Unity engine (UnityEngine.dll): objects, game objects, components, transforms and script messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		internal bool destroyed;
		string mName = "";

		public virtual string name { get { return mName; } set { mName = value; } }

		public static bool operator ==(Object a, Object b) {
			bool an = (object)a == null || a.destroyed, bn = (object)b == null || b.destroyed;
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !(o == null); }

		public static Object Instantiate(Object original) {
			GameObject go = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<object, object>();
			GameObject clone = Host.Clone(go, map);
			return (Object)map[original];
		}
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			Object o = Instantiate(original);
			Transform t = o as Transform ?? (o as GameObject)?.transform ?? ((Component)o).transform;
			t.position = position;
			t.rotation = rotation;
			return o;
		}
		public static void Destroy(Object o) { Host.Destroy(o); }
		public static void DestroyObject(Object o) { Host.Destroy(o); }
		public static Object FindObjectOfType(Type type) {
			foreach (GameObject go in Host.Objects()) {
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components) {
					if (type.IsInstanceOfType(c)) return c;
				}
			}
			return null;
		}
		/// <summary>
		/// Compares references only, so a destroyed object does not equal null here, unlike Unity,
		/// whose Equals treats a destroyed object as null just as == does.
		/// </summary>
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return base.GetHashCode(); }
	}

	public sealed class GameObject : Object {
		internal List<Component> components = new List<Component>();
		internal bool isPrefab;
		/// <summary>
		/// A writable field in this stub, unlike Unity, where activeSelf is read-only and changes
		/// only through SetActive.
		/// </summary>
		public bool activeSelf = true;
		public string tag = "Untagged";
		public Transform transform { get; private set; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) {
			this.name = name;
			transform = new Transform();
			transform.gameObject = this;
			components.Add(transform);
			Host.Register(this);
		}

		public bool activeInHierarchy {
			get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public Component AddComponent(Type type) {
			var c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			Host.Added(c);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type) {
			foreach (Component c in components) {
				if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			}
			return null;
		}
		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

		public void SetActiveRecursively(bool state) {
			activeSelf = state;
			foreach (Transform t in transform) t.gameObject.SetActiveRecursively(state);
		}

		public void SendMessage(string methodName, object value) {
			foreach (Component c in components.ToArray()) {
				if (c is MonoBehaviour) Host.Call((MonoBehaviour)c, methodName, value);
			}
		}

		/// <summary>
		/// Matches the whole name exactly, unlike Unity, which also accepts a path such as "a/b" to
		/// walk down the hierarchy.
		/// </summary>
		public static GameObject Find(string name) {
			foreach (GameObject go in Host.Objects()) {
				if (go.name == name && go.activeInHierarchy) return go;
			}
			return null;
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
		public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }

		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
		public void SendMessage(string methodName, object value) { gameObject.SendMessage(methodName, value); }

		// the state an engine component copies on Instantiate, besides its fields
		internal virtual void CopyTo(Component c) { }
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction {
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction {
		internal IEnumerator routine;
		internal MonoBehaviour owner;
		internal bool done;
		internal object wait;
		internal int frame;
		internal double until;
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken, started;
		internal int guiDepth;

		public Coroutine StartCoroutine(IEnumerator routine) { return Host.StartCoroutine(this, routine); }

		public void Invoke(string methodName, float time) { Host.AddInvoke(this, methodName, time, -1); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Host.AddInvoke(this, methodName, time, repeatRate); }
		public void CancelInvoke(string methodName) { Host.CancelInvoke(this, methodName); }
	}

	public class Transform : Component, IEnumerable {
		Transform mParent;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent {
			get { return mParent; }
			set {
				Vector3 p = position, s = lossyScale;
				Quaternion r = rotation;
				if (mParent != null) mParent.children.Remove(this);
				mParent = value;
				if (value != null) value.children.Add(this);
				position = p;
				rotation = r;
				Vector3 ps = value != null ? value.lossyScale : Vector3.one;
				localScale = new Vector3(s.x / ps.x, s.y / ps.y, s.z / ps.z);
			}
		}
		internal void Detach() {
			if (mParent != null) mParent.children.Remove(this);
			mParent = null;
		}

		public Vector3 position {
			get { return mParent == null ? localPosition : mParent.TransformPoint(localPosition); }
			set { localPosition = mParent == null ? value : mParent.InverseTransformPoint(value); }
		}
		public Quaternion rotation {
			get { return mParent == null ? localRotation : mParent.rotation * localRotation; }
			set { localRotation = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
		}
		public Vector3 lossyScale {
			get { return mParent == null ? localScale : Vector3.Scale(mParent.lossyScale, localScale); }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } }

		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
		public Vector3 InverseTransformPoint(Vector3 p) {
			Vector3 s = lossyScale, v = Quaternion.Inverse(rotation) * (p - position);
			return new Vector3(v.x / s.x, v.y / s.y, v.z / s.z);
		}

		public void Rotate(Vector3 eulerAngles) { localRotation = localRotation * Quaternion.Euler(eulerAngles); }
		public void Rotate(Vector3 axis, float angle) { localRotation = localRotation * Quaternion.AngleAxis(angle, axis); }

		/// <summary>
		/// Searches direct children by exact name only, unlike Unity, which also accepts a
		/// slash-separated path to deeper children.
		/// </summary>
		public Transform Find(string name) {
			foreach (Transform t in children) {
				if (t.name == name) return t;
			}
			return null;
		}
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
	}
}
