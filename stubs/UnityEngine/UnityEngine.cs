// Stand-in for the Unity engine, which no registry serves and which can't run here. It holds only
// the members that the scripts, UIController and the level host call, and runs a scene one frame at
// a time: lifecycle calls, coroutines by name, a plain rigid body step and the engine's Euler angles.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using N = System.Numerics;

namespace UnityEngine {

	public struct Vector3 {
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero => default;
		public static Vector3 up => new Vector3(0, 1, 0);
		public static Vector3 forward => new Vector3(0, 0, 1);
		public float magnitude => ((N.Vector3)this).Length();
		public static implicit operator N.Vector3(Vector3 v) => new N.Vector3(v.x, v.y, v.z);
		public static implicit operator Vector3(N.Vector3 v) => new Vector3(v.X, v.Y, v.Z);
		public static Vector3 operator +(Vector3 a, Vector3 b) => N.Vector3.Add(a, b);
		public static Vector3 operator -(Vector3 a, Vector3 b) => N.Vector3.Subtract(a, b);
		public static Vector3 operator -(Vector3 a) => N.Vector3.Negate(a);
		public static Vector3 operator *(Vector3 a, float d) => N.Vector3.Multiply(a, d);
	}

	public struct Quaternion {
		internal N.Quaternion q;
		Quaternion(N.Quaternion q) { this.q = q; }
		const float Rad = MathF.PI / 180;
		public static Quaternion identity => new Quaternion(N.Quaternion.Identity);
		// The engine turns about Z, then X, then Y.
		public static Quaternion Euler(float x, float y, float z) => new Quaternion(N.Quaternion.CreateFromYawPitchRoll(y * Rad, x * Rad, z * Rad));
		internal Quaternion inverse => new Quaternion(N.Quaternion.Inverse(q));
		public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(a.q * b.q);
		public static Vector3 operator *(Quaternion a, Vector3 v) => N.Vector3.Transform(v, a.q);
		public static Quaternion Lerp(Quaternion a, Quaternion b, float t) => new Quaternion(N.Quaternion.Lerp(a.q, b.q, Math.Clamp(t, 0, 1)));
		public static Quaternion FromToRotation(Vector3 from, Vector3 to) => new Quaternion(N.Quaternion.Normalize(new N.Quaternion(N.Vector3.Cross(from, to), from.magnitude * to.magnitude + N.Vector3.Dot(from, to))));
		// Read back from the rotation matrix of the Z, X, Y order, x from an arcsine, each in 0..360.
		public Vector3 eulerAngles { get {
			float x = q.X, y = q.Y, z = q.Z, w = q.W;
			return new Vector3(Degrees(MathF.Asin(Math.Clamp(2 * (w * x - y * z), -1, 1))), Degrees(MathF.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y))), Degrees(MathF.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z))));
		} }
		static float Degrees(float radians) { var d = radians / Rad % 360; return d < 0 ? d + 360 : d; }
	}

	public class Object {
		internal Object Copy() => (Object)MemberwiseClone();

		/// <summary>
		/// Clones the original's GameObject with its children and components, points every field of
		/// the clones that referred into the original's hierarchy at the matching clone, and wakes it.
		/// </summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			var map = new Dictionary<object, object>();
			var root = Clone(original as GameObject ?? ((Component)original).gameObject, map);
			foreach (var c in map.Values.OfType<Component>()) Remap(c, map);
			root.transform.parent = null;
			root.transform.position = position;
			root.transform.rotation = rotation;
			var clones = map.Values.OfType<GameObject>().ToList();
			Engine.made.RemoveAll(clones.Contains);
			Engine.scene.AddRange(clones);
			foreach (var b in Engine.Behaviours(clones, false)) b.Call("Awake");
			return (Object)map[original];
		}

		static GameObject Clone(GameObject g, Dictionary<object, object> map) {
			var c = (GameObject)g.Copy();
			map[g] = c;
			c.components = g.components.Select(k => (Component)(map[k] = k.Copy())).ToList();
			c.transform.children = g.transform.children.Select(t => Clone(t.gameObject, map).transform).ToList();
			return c;
		}

		static void Remap(object o, Dictionary<object, object> map) {
			for (var t = o.GetType(); t != null; t = t.BaseType) {
				foreach (var f in t.GetFields(Engine.Members | BindingFlags.DeclaredOnly)) {
					var v = f.GetValue(o);
					if (v is Object[] a) {
						a = (Object[])a.Clone();
						for (int i = 0; i < a.Length; i++) {
							if (a[i] != null && map.TryGetValue(a[i], out var m)) a[i] = (Object)m;
						}
						f.SetValue(o, a);
					} else if (v is Object && map.TryGetValue(v, out var m)) {
						f.SetValue(o, m);
					}
				}
			}
		}

		public static Object FindObjectOfType(Type type) => Engine.Live().SelectMany(g => g.components).FirstOrDefault(type.IsInstanceOfType);
	}

	public class GameObject : Object {
		public string name;
		/// <summary>
		/// Any string is accepted as a tag in this stub, unlike Unity, which throws when a tag is
		/// not defined.
		/// </summary>
		public string tag = "Untagged";
		internal bool active = true;
		internal List<Component> components = new List<Component>();
		public GameObject(string name) { this.name = name; AddComponent<Transform>(); Engine.made.Add(this); }
		public Transform transform => (Transform)components[0];
		public Rigidbody rigidbody => GetComponent<Rigidbody>();
		public bool activeSelf => active;
		public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		public void SetActive(bool value) { active = value; }
		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
		public T AddComponent<T>() where T : Component, new() { var c = new T { gameObject = this }; components.Add(c); return c; }
		/// <summary>
		/// No receiver is silently ignored here, unlike Unity's default SendMessage, which logs an
		/// error when no method takes the message.
		/// </summary>
		public void SendMessage(string methodName, object value) { foreach (var b in components.OfType<MonoBehaviour>().ToList()) b.Call(methodName, value); }
		public static GameObject Find(string name) => Engine.Live().FirstOrDefault(g => g.name == name);
		/// <summary>
		/// A tag that no object carries gives an empty array in this stub, unlike Unity, which
		/// throws for a tag that is not defined.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.Live().Where(g => g.tag == tag).ToArray();
	}

	public class Component : Object {
		public GameObject gameObject;
		public Transform transform => gameObject.transform;
		public Rigidbody rigidbody => gameObject.rigidbody;
		public T GetComponent<T>() => gameObject.GetComponent<T>();
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool started;
		internal object Call(string methodName, params object[] args) => GetType().GetMethod(methodName, Engine.Members)?.Invoke(this, args);
		public void StartCoroutine(string methodName) { Engine.Run(this, methodName, (IEnumerator)Call(methodName)); }
		public void StopCoroutine(string methodName) { Engine.routines.RemoveAll(r => r.owner == this && r.name == methodName); }
	}

	public class Transform : Component {
		internal Transform p;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Transform parent { get => p; set { p?.children.Remove(this); p = value; value?.children.Add(this); } }
		public Vector3 position {
			get => p == null ? localPosition : p.position + p.rotation * localPosition;
			set => localPosition = p == null ? value : p.rotation.inverse * (value - p.position);
		}
		public Quaternion rotation {
			get => p == null ? localRotation : p.rotation * localRotation;
			set => localRotation = p == null ? value : p.rotation.inverse * value;
		}
		public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value.x, value.y, value.z); }
		public Vector3 forward => rotation * Vector3.forward;
		public Vector3 up => rotation * Vector3.up;
		public Vector3 TransformDirection(Vector3 direction) => rotation * direction;
		public void Rotate(float x, float y, float z) { localRotation = localRotation * Quaternion.Euler(x, y, z); }
	}

	[Flags]
	public enum RigidbodyConstraints { FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64 }

	public class Rigidbody : Component {
		public Vector3 velocity;
		public float drag;
		public float angularDrag;
		public bool freezeRotation;
		public RigidbodyConstraints constraints;
		Vector3 force;
		public void AddForce(Vector3 f) { force += f; }
		// Rotation is not simulated, so the point of action adds no torque.
		public void AddForceAtPosition(Vector3 f, Vector3 position) { force += f; }
		internal void Step(float dt) {
			velocity = (velocity + (Physics.gravity + force) * dt) * Math.Max(0, 1 - drag * dt);
			transform.position += velocity * dt;
			force = Vector3.zero;
		}
	}

	public class Collider : Component { }

	public class Collision {
		public GameObject gameObject;
		public ContactPoint[] contacts;
	}

	public struct ContactPoint {
		public Vector3 point;
		public Vector3 normal;
	}

	public static class Physics {
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
	}

	public class WaitForSeconds {
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public static class PlayerPrefs {
		static Dictionary<string, int> ints = new Dictionary<string, int>();
		public static int GetInt(string key) => ints.GetValueOrDefault(key);
		public static void SetInt(string key, int value) { ints[key] = value; }
	}

	public static class Input {
		// The letters of the keys that the host holds down.
		public static string held = "";
		/// <summary>
		/// Only one-letter names can be true here, unlike Unity, where names such as "space" also
		/// report their key.
		/// </summary>
		public static bool GetKey(string name) => name.Length == 1 && held.Contains(name);
	}

	public static class Time {
		public static float timeScale = 1;
		public static float fixedDeltaTime = 0.02f;
		/// <summary>
		/// Every frame lasts exactly fixedDeltaTime scaled by timeScale, unlike Unity, where
		/// deltaTime in Update is the measured frame time.
		/// </summary>
		public static float deltaTime => fixedDeltaTime * timeScale;
		public static float time => (float)Engine.now;
	}

	public static class Application {
		public static int loadedLevel;
	}

	public static class Mathf {
		public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);
	}

	public static class Debug {
		public static void Log(object message) { Console.WriteLine(message); }
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour {
		public bool isPlaying;
		/// <summary>
		/// isPlaying stays true until Stop, unlike Unity, where it turns false when the clip ends.
		/// </summary>
		public void Play() { isPlaying = true; Console.WriteLine("sound " + gameObject.name); }
		public void Stop() { isPlaying = false; }
	}

	public class ParticleEmitter : Component {
		public bool emit;
		// Counts the bursts asked for by Emit.
		public int particleCount;
		public void Emit() { particleCount++; }
	}

	/// <summary>
	/// The host's side of the engine: it loads the scene that it built and runs it frame by frame.
	/// </summary>
	public static class Engine {
		internal const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		internal static List<GameObject> made = new List<GameObject>(), scene = new List<GameObject>();
		internal static List<Routine> routines = new List<Routine>();
		internal static double now;

		/// <summary>
		/// Every GameObject built since the last load joins the scene, but for the kept-out prefabs
		/// and their children; then every component of an active object wakes, and every enabled one
		/// starts, as before the engine's first frame.
		/// </summary>
		public static void Load(params GameObject[] keptOut) {
			scene = made.Where(g => !keptOut.Any(k => Under(g.transform, k.transform))).ToList();
			made.Clear();
			routines.Clear();
			now = 0;
			Time.timeScale = 1;
			foreach (var b in Behaviours(scene, false)) b.Call("Awake");
			Start();
		}

		static void Start() {
			foreach (var b in Behaviours(scene, true).Where(b => !b.started)) { b.started = true; b.Call("Start"); }
		}

		static bool Under(Transform t, Transform root) => t == root || t.parent != null && Under(t.parent, root);

		/// <summary>
		/// Exactly one FixedUpdate and one physics step run before each Update, unlike Unity, which
		/// can run none or several per frame.
		/// </summary>
		public static void Frame() {
			Start();
			foreach (var b in Behaviours(scene, true)) b.Call("FixedUpdate");
			foreach (var r in Live().Select(g => g.rigidbody).Where(r => r != null)) r.Step(Time.deltaTime);
			foreach (var b in Behaviours(scene, true)) b.Call("Update");
			foreach (var r in routines.ToList()) {
				if (r.at <= now + 1e-6 && routines.Contains(r)) Resume(r);
			}
			now += Time.deltaTime;
		}

		internal static List<GameObject> Live() => scene.Where(g => g.activeInHierarchy).ToList();

		internal static List<MonoBehaviour> Behaviours(List<GameObject> objects, bool enabledOnly) => objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => b.enabled || !enabledOnly).ToList();

		internal class Routine {
			public MonoBehaviour owner;
			public string name;
			public IEnumerator steps;
			public double at;
		}

		internal static void Run(MonoBehaviour owner, string name, IEnumerator steps) {
			var r = new Routine { owner = owner, name = name, steps = steps };
			routines.Add(r);
			Resume(r);
		}

		static void Resume(Routine r) {
			if (r.steps.MoveNext()) r.at = now + ((r.steps.Current as WaitForSeconds)?.seconds ?? 0);
			else routines.Remove(r);
		}
	}
}

namespace UnityEngine.UI {

	public class Text : Component {
		public string text = "";
	}

	public class Image : Component {
		// The stand-in fades at once: alpha is the value of the last CrossFadeAlpha.
		public float alpha = 1;
		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { this.alpha = alpha; }
	}
}
