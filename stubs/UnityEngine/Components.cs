// Stand-in of the Unity engine (UnityEngine.dll): renderers, textures, text meshes, animations, audio, cameras and colliders.
// Nothing is drawn or heard and no physics is simulated: the state is kept for `show` and the tests.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class Material : Object {
		public Color color = Color.white;
		public Texture mainTexture;
		public Material() { }
		public Material(Material source) { color = source.color; mainTexture = source.mainTexture; name = source.name; }
		public void SetColor(string propertyName, Color color) {
			// Only "_Color" changes anything in this stub. Unity sets whatever named color
			// property the shader has.
			if (propertyName == "_Color") this.color = color;
		}
	}

	public class Renderer : Component {
		public bool enabled = true;
		Material mMaterial;
		public Material material {
			get { return mMaterial ?? (mMaterial = new Material()); }
			set { mMaterial = value; }
		}
		internal override void CopyTo(Component c) {
			if (mMaterial != null) ((Renderer)c).mMaterial = new Material(mMaterial);
		}
	}

	public class Texture : Object {
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public enum TextureFormat { ARGB32 = 5 }

	public class Texture2D : Texture {
		Color[] pixels;
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		/// <summary>
		/// The format and mipmap arguments are ignored in this stub, unlike Unity, which uses them
		/// to create the texture.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }

		Color[] Pixels() { return pixels ?? (pixels = new Color[width * height]); }
		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight) {
			Color[] p = Pixels(), block = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++) {
				Array.Copy(p, (y + j) * width + x, block, j * blockWidth, blockWidth);
			}
			return block;
		}
		public void SetPixels(Color[] colors) {
			if (colors.Length != width * height) throw new ArgumentException("Array size must be at least width*height");
			pixels = (Color[])colors.Clone();
		}
		public void SetPixel(int x, int y, Color color) { Pixels()[y * width + x] = color; }
		/// <summary>
		/// Apply and Compress do nothing in this stub. Unity uploads the pixels to the GPU and
		/// compresses the texture.
		/// </summary>
		public void Apply() { }
		public void Compress(bool highQuality) { }
	}

	public class Font : Object { }

	public class TextAsset : Object {
		public string text { get; internal set; }
	}

	public class TextMesh : Component {
		public string text = "";
		public Color color = Color.white;
	}

	public class Mesh : Object {
		public Vector2[] uv = new Vector2[0];
	}

	public class MeshFilter : Component {
		public Mesh mesh = new Mesh();
		internal override void CopyTo(Component c) { ((MeshFilter)c).mesh = new Mesh { uv = (Vector2[])mesh.uv.Clone() }; }
	}

	public class ParticleSystem : Component {
		public bool loop = true;
		/// <summary>
		/// Play emits nothing in this stub, unlike Unity, which starts the particle system.
		/// </summary>
		public void Play() { }
	}

	public class ParticleEmitter : Component {
		/// <summary>
		/// Emit creates no particles in this stub.
		/// </summary>
		public void Emit() { }
	}

	public enum WrapMode { Default = 0, Once = 1, Loop = 2 }

	public class AnimationClip : Object {
		public float length = 1;
		public WrapMode wrapMode;
	}

	public class AnimationState {
		public string name;
		public AnimationClip clip;
		public float time;
		public float speed = 1;
		public WrapMode wrapMode;
		public bool enabled;
		public float length { get { return clip.length; } }
	}

	public class Animation : Behaviour, IEnumerable {
		public AnimationClip clip;
		List<AnimationState> states = new List<AnimationState>();

		public void AddClip(AnimationClip clip, string newName) {
			states.Add(new AnimationState { name = newName, clip = clip, wrapMode = clip.wrapMode });
			if (this.clip == null) this.clip = clip;
		}

		public AnimationState this[string name] {
			get { return states.Find(s => s.name == name); }
		}

		public bool Play() { return clip != null && Play(clip.name); }
		public bool Play(string animation) {
			AnimationState state = this[animation];
			if (state == null) return false;
			foreach (AnimationState s in states) {
				if (s != state) { s.enabled = false; s.time = 0; }
			}
			state.enabled = true;
			return true;
		}
		public void Stop() {
			foreach (AnimationState s in states) { s.enabled = false; s.time = 0; }
		}
		public void Rewind() {
			foreach (AnimationState s in states) s.time = 0;
		}
		/// <summary>
		/// Sample applies no pose in this stub. Unity samples the animated values at the current
		/// time.
		/// </summary>
		public void Sample() { }
		public bool isPlaying { get { return states.Exists(s => s.enabled); } }
		public bool IsPlaying(string name) {
			AnimationState s = this[name];
			return s != null && s.enabled;
		}
		public IEnumerator GetEnumerator() { return states.ToArray().GetEnumerator(); }

		internal void Tick(float dt) {
			foreach (AnimationState s in states) {
				if (!s.enabled) continue;
				s.time += dt * s.speed;
				WrapMode mode = s.wrapMode == WrapMode.Default ? s.clip.wrapMode : s.wrapMode;
				if (s.time >= s.length && (mode == WrapMode.Default || mode == WrapMode.Once)) {
					s.enabled = false;
					s.time = 0;
				}
			}
		}
		internal override void CopyTo(Component c) {
			var a = (Animation)c;
			a.states = new List<AnimationState>();
			foreach (AnimationState s in states) a.AddClip(s.clip, s.name);
			a.clip = clip;
		}
	}

	public class AudioClip : Object {
		public float length;
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public bool loop;
		public float time;
		public bool isPlaying { get; private set; }

		public void Play() {
			if (clip == null) return;
			if (time >= clip.length) time = 0;
			isPlaying = true;
		}
		public void Pause() { isPlaying = false; }
		/// <summary>
		/// PlayOneShot plays nothing in this stub and leaves isPlaying and time untouched. Unity
		/// plays the clip.
		/// </summary>
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }

		internal void Tick(float dt) {
			if (!isPlaying) return;
			time += dt;
			if (time >= clip.length) {
				if (loop) {
					time -= clip.length;
				} else {
					isPlaying = false;
					time = 0;
				}
			}
		}
	}

	public class Camera : Behaviour {
		public float fieldOfView = 60;

		public static Camera main {
			get {
				foreach (GameObject go in Host.Objects()) {
					if (go.tag == "MainCamera" && go.activeInHierarchy) {
						var cam = go.GetComponent<Camera>();
						if (cam != null) return cam;
					}
				}
				return null;
			}
		}

		float TanHalf() { return (float)Math.Tan(fieldOfView * Math.PI / 360); }
		float Aspect() { return (float)Screen.width / Screen.height; }

		public Vector3 WorldToScreenPoint(Vector3 position) {
			Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float th = TanHalf();
			return new Vector3((v.x / (v.z * th * Aspect()) + 1) / 2 * Screen.width, (v.y / (v.z * th) + 1) / 2 * Screen.height, v.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position) {
			float th = TanHalf(), z = position.z;
			var v = new Vector3((position.x / Screen.width * 2 - 1) * z * th * Aspect(), (position.y / Screen.height * 2 - 1) * z * th, z);
			return transform.position + transform.rotation * v;
		}

		public Ray ScreenPointToRay(Vector3 position) {
			return new Ray(transform.position, ScreenToWorldPoint(new Vector3(position.x, position.y, 1)) - transform.position);
		}
	}

	public class Collider : Component {
		public bool enabled = true;
	}

	public class BoxCollider : Collider {
		public Vector3 center;
		public Vector3 size = Vector3.one;

		internal bool Raycast(Vector3 origin, Vector3 direction, out float distance) {
			distance = 0;
			Transform t = transform;
			Vector3 o = t.InverseTransformPoint(origin), d = t.InverseTransformPoint(origin + direction) - o;
			float tmin = 0, tmax = float.MaxValue;
			for (int i = 0; i < 3; i++) {
				float oi = i == 0 ? o.x : i == 1 ? o.y : o.z;
				float di = i == 0 ? d.x : i == 1 ? d.y : d.z;
				float ci = i == 0 ? center.x : i == 1 ? center.y : center.z;
				float hi = (i == 0 ? size.x : i == 1 ? size.y : size.z) / 2;
				if (Math.Abs(di) < 1e-9f) {
					if (oi < ci - hi || oi > ci + hi) return false;
					continue;
				}
				float t1 = (ci - hi - oi) / di, t2 = (ci + hi - oi) / di;
				tmin = Math.Max(tmin, Math.Min(t1, t2));
				tmax = Math.Min(tmax, Math.Max(t1, t2));
				if (tmin > tmax) return false;
			}
			distance = tmin;
			return true;
		}

		internal bool ScreenRect(Camera cam, out Rect rect) {
			float x0 = float.MaxValue, y0 = float.MaxValue, x1 = float.MinValue, y1 = float.MinValue;
			rect = new Rect();
			for (int i = 0; i < 8; i++) {
				var corner = new Vector3(center.x + ((i & 1) == 0 ? -0.5f : 0.5f) * size.x,
					center.y + ((i & 2) == 0 ? -0.5f : 0.5f) * size.y, center.z + ((i & 4) == 0 ? -0.5f : 0.5f) * size.z);
				Vector3 p = cam.WorldToScreenPoint(transform.TransformPoint(corner));
				if (p.z <= 0) return false;
				x0 = Math.Min(x0, p.x); y0 = Math.Min(y0, p.y); x1 = Math.Max(x1, p.x); y1 = Math.Max(y1, p.y);
			}
			rect = new Rect(x0, y0, x1 - x0, y1 - y0);
			return true;
		}
	}

	public static class Physics {
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) {
			hitInfo = new RaycastHit();
			direction = direction.normalized;
			float best = float.MaxValue;
			foreach (GameObject go in Host.Objects()) {
				if (!go.activeInHierarchy) continue;
				// Only BoxColliders are hit in this stub. Unity's Physics.Raycast tests every
				// collider type.
				var box = go.GetComponent<BoxCollider>();
				float d;
				if (box != null && box.enabled && box.Raycast(origin, direction, out d) && d < best) {
					best = d;
					hitInfo = new RaycastHit { point = origin + direction * d, collider = box };
				}
			}
			return hitInfo.collider != null;
		}
	}

	public class GUIElement : Behaviour { }

	public class GUITexture : GUIElement {
		public Texture texture;
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Rect pixelInset;

		// the viewport position and scale of the transform, plus the pixel inset
		public Rect GetScreenRect() {
			Vector3 p = transform.position, s = transform.localScale;
			float w = Screen.width, h = Screen.height;
			return new Rect(p.x * w - s.x * w / 2 + pixelInset.x, p.y * h - s.y * h / 2 + pixelInset.y,
				s.x * w + pixelInset.width, s.y * h + pixelInset.height);
		}
		public bool HitTest(Vector3 screenPosition) { return GetScreenRect().Contains(screenPosition); }
		/// <summary>
		/// The camera argument is ignored in this stub. Unity tests against that camera's viewport.
		/// </summary>
		public bool HitTest(Vector3 screenPosition, Camera camera) { return HitTest(screenPosition); }
	}
}
