// A plain stand-in for the Unity engine: only the members that the scripts in src/ call, so that
// they build and run here. Engine.Frame plays the engine's loop; the host (example/) builds scenes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public struct Vector3 {
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static bool operator ==(Vector3 a, Vector3 b) { Vector3 d = a - b; return d.x * d.x + d.y * d.y + d.z * d.z < 1e-10f; }
		public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
		public override bool Equals(object o) { return o is Vector3 && this == (Vector3)o; }
		public override int GetHashCode() { return x.GetHashCode() ^ y.GetHashCode() ^ z.GetHashCode(); }
		public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z); }
		public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta) {
			Vector3 d = target - current;
			float length = (float)Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
			if (length <= maxDistanceDelta || length == 0) return target;
			float f = maxDistanceDelta / length;
			return new Vector3(current.x + d.x * f, current.y + d.y * f, current.z + d.z * f);
		}
	}

	public struct Quaternion {
		public float x, y, z, w;
		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
	}

	public static class Mathf {
		public static float Lerp(float a, float b, float t) { return a + (b - a) * Math.Clamp(t, 0f, 1f); }
		public static float Abs(float f) { return Math.Abs(f); }
	}

	public static class Time {
		public static float deltaTime;
		public static float timeScale = 1;
	}

	public static class Random {
		static readonly System.Random random = new System.Random();
		public static int Range(int min, int max) { return random.Next(min, max); }
	}

	public static class Debug {
		public static void Log(object message) { Console.Error.WriteLine(message); }
	}

	public class Object {
		string objectName;
		public virtual string name { get { return objectName; } set { objectName = value; } }

		/// <summary>An active copy of the original's GameObject, with a new component of each type it has.</summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			// Unity clones each component with its field values; this stub adds fresh components
			// of the same types with default fields, copies only position and localScale, and
			// ignores rotation.
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			GameObject copy = new GameObject(source.name + "(Clone)");
			copy.transform.position = position;
			copy.transform.localScale = source.transform.localScale;
			foreach (Component c in source.components.Skip(1)) copy.AddComponent(c.GetType());
			if (original is GameObject) return copy;
			return copy.components.First(c => c.GetType() == original.GetType());
		}
	}

	public class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		public bool activeSelf = true;
		public Transform transform { get { return (Transform)components[0]; } }

		public GameObject(string name) {
			this.name = name;
			AddComponent<Transform>();
			Engine.objects.Add(this);
		}

		public void SetActive(bool value) { activeSelf = value; }
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public T GetComponent<T>() where T : Component { return components.OfType<T>().FirstOrDefault(); }

		internal Component AddComponent(Type type) {
			Component c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		/// <summary>Calls the method, public or not, on each MonoBehaviour of this object that has it.</summary>
		public void SendMessage(string methodName, object value = null) {
			// A message no component takes is silently dropped here, while Unity's default options
			// log an error for it.
			foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList()) b.call(methodName, value);
		}
	}

	public class Component : Object {
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }
		public Renderer renderer { get { return gameObject.GetComponent<Renderer>(); } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
	}

	public class Transform : Component {
		public Vector3 position;
		public Vector3 localScale = new Vector3(1, 1, 1);
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool started;

		internal void call(string methodName, object value) {
			MethodInfo m = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (m != null) m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
		}
	}

	public class Renderer : Component {
		public bool enabled = true;
	}

	public class TextMesh : Component {
		public string text = "";
	}

	public class GUIText : Behaviour {
		public string text = "";
	}

	/// <summary>A stand-in component: its box is the object's position plus or minus half its localScale.</summary>
	public class Collider : Component {
	}

	public struct Ray {
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
	}

	public struct RaycastHit {
		public Transform transform;
	}

	/// <summary>Looks straight down on the board: screen x along world x, screen y along world z.</summary>
	public class Camera : Behaviour {
		/// <summary>
		/// Unity returns the enabled camera tagged MainCamera; this stub returns the first active
		/// object's Camera, whatever its tag or enabled flag.
		/// </summary>
		public static Camera main { get { return Engine.objects.Where(o => o.activeSelf).Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null); } }

		public Ray ScreenPointToRay(Vector3 position) {
			Vector3 p = transform.position;
			// Unity projects screen pixels through the camera's view; here one screen unit is one
			// world unit, offset from the camera's position.
			return new Ray(new Vector3(p.x + position.x, p.y, p.z + position.y), new Vector3(0, -1, 0));
		}
	}

	public static class Physics {
		/// <summary>The nearest active object with a Collider that the ray meets within maxDistance.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) {
			hitInfo = new RaycastHit();
			float nearest = float.MaxValue;
			float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
			foreach (GameObject g in Engine.objects.Where(g => g.activeSelf && g.GetComponent<Collider>() != null)) {
				Vector3 p = g.transform.position, s = g.transform.localScale;
				float[] centre = { p.x, p.y, p.z }, half = { s.x / 2, s.y / 2, s.z / 2 };
				float near = 0, far = maxDistance;
				for (int a = 0; a < 3; a++) {
					float low = centre[a] - half[a], high = centre[a] + half[a];
					if (d[a] == 0) {
						if (o[a] < low || o[a] > high) far = -1;
						continue;
					}
					float t1 = (low - o[a]) / d[a], t2 = (high - o[a]) / d[a];
					near = Math.Max(near, Math.Min(t1, t2));
					far = Math.Min(far, Math.Max(t1, t2));
				}
				if (near <= far && near < nearest) {
					nearest = near;
					hitInfo.transform = g.transform;
				}
			}
			return hitInfo.transform != null;
		}
	}

	/// <summary>What the host set for the current frame; Engine.Frame clears the presses after it.</summary>
	public static class Input {
		public static readonly HashSet<string> keysDown = new HashSet<string>();
		public static bool leftButtonDown, leftButtonUp;
		public static Vector3 mousePosition;
		public static bool GetKeyDown(string name) { return keysDown.Contains(name); }
		public static bool GetMouseButtonDown(int button) { return button == 0 && leftButtonDown; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && leftButtonUp; }
	}

	/// <summary>Floats kept in a small text file, a "key value" pair a line.</summary>
	public static class PlayerPrefs {
		public static string path = "PlayerPrefs.txt";
		static Dictionary<string, float> values;
		static string loadedPath;

		static Dictionary<string, float> load() {
			if (loadedPath != path) {
				loadedPath = path;
				values = File.Exists(path) ? File.ReadAllLines(path).Select(l => l.Split(' ')).ToDictionary(p => p[0], p => float.Parse(p[1], CultureInfo.InvariantCulture)) : new Dictionary<string, float>();
			}
			return values;
		}

		public static float GetFloat(string key, float defaultValue) {
			float v;
			return load().TryGetValue(key, out v) ? v : defaultValue;
		}

		public static void SetFloat(string key, float value) { load()[key] = value; }
		public static void Save() { File.WriteAllLines(path, load().Select(p => p.Key + " " + p.Value.ToString("R", CultureInfo.InvariantCulture))); }
	}

	/// <summary>Records what was asked, for the host to act on; a URL is only recorded, never opened.</summary>
	public static class Application {
		public static bool quitRequested;
		public static string levelRequested, openedURL;
		public static void Quit() { quitRequested = true; }
		public static void LoadLevel(string name) { levelRequested = name; }
		public static void OpenURL(string url) { openedURL = url; }
	}

	/// <summary>The engine's loop, the one part that is not Unity's API.</summary>
	public static class Engine {
		public static readonly List<GameObject> objects = new List<GameObject>();

		public static void Clear() { objects.Clear(); }

		/// <summary>Starts the active MonoBehaviours not started yet, updates each active one, then clears the presses.</summary>
		public static void Frame(float deltaTime) {
			// Unity scales Time.deltaTime by Time.timeScale; this stub passes the host's step
			// through unchanged, so a timeScale of 0 does not stop it.
			Time.deltaTime = deltaTime;
			// Unity also calls Awake, OnEnable, FixedUpdate and LateUpdate; this loop calls only
			// Start and Update.
			foreach (MonoBehaviour b in behaviours().Where(b => !b.started).ToList()) {
				if (!b.gameObject.activeSelf || !b.enabled) continue;
				b.started = true;
				b.call("Start", null);
			}
			foreach (MonoBehaviour b in behaviours().ToList()) {
				if (b.started && b.gameObject.activeSelf && b.enabled) b.call("Update", null);
			}
			Input.keysDown.Clear();
			Input.leftButtonDown = Input.leftButtonUp = false;
		}

		static IEnumerable<MonoBehaviour> behaviours() {
			return objects.Where(o => o.activeSelf).SelectMany(o => o.components.OfType<MonoBehaviour>());
		}
	}
}
