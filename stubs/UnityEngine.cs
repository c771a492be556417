// Stand-in for the Unity engine: the members the game's scripts, examples/Play and the tests call, run as Unity runs them
// (frames, lifecycle messages, coroutines, invokes, prefabs, levels, 2D trigger overlaps, mouse picking). Host is the host's side.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
	}

	public struct Vector3
	{
		public float x, y, z;
		public static readonly Vector3 up = new Vector3(0, 1, 0);
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float k) { return new Vector3(a.x * k, a.y * k, a.z * k); }
		public static Vector3 operator *(float k, Vector3 a) { return a * k; }
		public override string ToString() { return string.Format("({0:F1}, {1:F1}, {2:F1})", x, y, z); }
	}

	public struct Quaternion
	{
		public static readonly Quaternion identity;
	}

	public struct Color
	{
		public float r, g, b, a;
		public static readonly Color white = new Color(1, 1, 1, 1), red = new Color(1, 0, 0, 1), gray = new Color(.5f, .5f, .5f, 1), yellow = new Color(1, .92f, .016f, 1);
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		internal static Color Lerp(Color p, Color q, float t) { return new Color(p.r + (q.r - p.r) * t, p.g + (q.g - p.g) * t, p.b + (q.b - p.b) * t, p.a + (q.a - p.a) * t); }
	}

	public static class Random
	{
		static System.Random random = new System.Random();
		public static int Range(int min, int max) { return random.Next(min, max); }
		public static float Range(float min, float max) { return min + (float)random.NextDouble() * (max - min); }
	}

	public static class Time
	{
		public static float deltaTime { get { return 1 / 60f; } }
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static float time { get { return Host.frame / 60f; } }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogError(object message) { Console.Error.WriteLine(message); }
	}

	public enum KeyCode { None, Escape = 27 }

	public static class Input
	{
		public static Vector3 mousePosition { get { return Host.pointer; } }
		public static bool GetMouseButton(int button) { return Host.button; }
		public static bool GetMouseButtonDown(int button) { return Host.button && !Host.wasButton; }
		public static bool GetKeyDown(KeyCode key) { return Host.key == key; }
	}

	public static class Application
	{
		public static string persistentDataPath = ".";
		public static void LoadLevel(int index) { Host.level = index; }
		public static void Quit() { Host.quit = true; }
	}

	public class ExecuteInEditMode : Attribute {}
	public class HideInInspector : Attribute {}
	public class RequireComponent : Attribute
	{
		public Type type;
		public RequireComponent(Type type) { this.type = type; }
	}

	public class Object
	{
		public string name;
		internal virtual bool gone { get { return false; } }
		static bool Dead(Object o) { return ReferenceEquals(o, null) || o.gone; }
		public static bool operator ==(Object a, Object b) { return Dead(a) ? Dead(b) : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return base.Equals(o); }
		public override int GetHashCode() { return base.GetHashCode(); }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			var map = new Dictionary<Object, Object>();
			GameObject copy = GameObject.Copy((GameObject)original, null, map);
			foreach(Component c in map.Values.OfType<Component>())
			{
				for(Type t = c.GetType(); t != typeof(Object); t = t.BaseType)
				{
					foreach(FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						object v = f.GetValue(c);
						Object to;
						if(v is Object && map.TryGetValue((Object)v, out to)) f.SetValue(c, to);
						else if(v is Material) f.SetValue(c, ((Material)v).Clone());
					}
				}
			}
			copy.transform.position = position;
			if(!Host.building && copy.activeInHierarchy) copy.Notify(true);
			return copy;
		}

		public static void Destroy(Object obj) { ((GameObject)obj).Remove(); }
		public static void DontDestroyOnLoad(Object target) { ((GameObject)target).kept = true; }
		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }

		public static Object[] FindObjectsOfType(Type type)
		{
			Object[] found = Host.scene.Where(g => g.activeInHierarchy).SelectMany<GameObject, Object>(g => type == typeof(GameObject) ? new Object[] { g } : g.components.Where(type.IsInstanceOfType)).ToArray();
			Array typed = Array.CreateInstance(type, found.Length);
			Array.Copy(found, typed, found.Length);
			return (Object[])typed;
		}
	}

	public sealed class GameObject : Object
	{
		public string tag = "Untagged";
		public int layer;
		public bool activeSelf { get; private set; }
		internal bool live = true, dead, kept;
		internal List<Component> components = new List<Component>();
		public Transform transform { get; private set; }
		internal override bool gone { get { return dead; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public bool activeInHierarchy { get { return activeSelf && (transform.up == null || transform.up.gameObject.activeInHierarchy); } }

		public GameObject(string name)
		{
			this.name = name;
			activeSelf = true;
			components.Add(transform = new Transform { gameObject = this });
			Host.scene.Add(this);
		}

		public T GetComponent<T>() where T : Component { return components.OfType<T>().FirstOrDefault(); }
		public T AddComponent<T>() where T : Component { return (T)Add(typeof(T)); }

		Component Add(Type type)
		{
			foreach(RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if(!components.Any(r.type.IsInstanceOfType)) Add(r.type);
			}
			Component c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			components.Add(c);
			if(live && !Host.building && activeInHierarchy) c.Enable(true);
			return c;
		}

		public void SetActive(bool value)
		{
			bool was = activeInHierarchy;
			activeSelf = value;
			if(live && !Host.building && was != activeInHierarchy) Notify(value);
		}

		internal void Notify(bool on)
		{
			foreach(Component c in components.ToArray()) if(!dead) c.Enable(on);
			foreach(Transform t in transform.children.ToArray()) if(t.gameObject.activeSelf) t.gameObject.Notify(on);
		}

		internal void Send(string method, params object[] args)
		{
			foreach(MonoBehaviour b in components.OfType<MonoBehaviour>().ToArray()) b.Call(method, args);
		}

		internal void Remove()
		{
			foreach(Transform t in transform.children.ToArray()) t.gameObject.Remove();
			if(live && activeInHierarchy) Notify(false);
			transform.parent = null;
			dead = true;
			live = false;
			Host.scene.Remove(this);
		}

		internal static GameObject Copy(GameObject g, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject c = new GameObject(g.name) { tag = g.tag, layer = g.layer, activeSelf = g.activeSelf };
			map[g] = c;
			map[g.transform] = c.transform;
			foreach(Component k in g.components.Skip(1))
			{
				Component n = k.Clone();
				MonoBehaviour b = n as MonoBehaviour;
				if(b != null) b.awoken = b.started = false;
				c.components.Add(n);
				map[k] = n;
			}
			c.transform.localScale = g.transform.localScale;
			c.transform.parent = parent;
			c.transform.local = g.transform.local;
			foreach(Transform t in g.transform.children) Copy(t.gameObject, c.transform, map);
			return c;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		internal override bool gone { get { return gameObject.gone; } }
		public Transform transform { get { return gameObject.transform; } }
		public string tag { get { return gameObject.tag; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
		public void SendMessage(string methodName) { gameObject.Send(methodName); }
		internal virtual void Enable(bool on) {}
		internal Component Clone() { return (Component)MemberwiseClone(); }
	}

	public class Transform : Component
	{
		internal Vector3 local;
		internal Transform up;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localScale = new Vector3(1, 1, 1);

		public Vector3 position
		{
			get { return up == null ? local : up.position + local; }
			set { local = up == null ? value : value - up.position; }
		}

		public Transform parent
		{
			get { return up; }
			set
			{
				Vector3 p = position;
				if(up != null) up.children.Remove(this);
				up = value;
				if(up != null) up.children.Add(this);
				position = p;
			}
		}
	}

	public class MonoBehaviour : Component
	{
		internal bool awoken, started;

		internal object Call(string method, params object[] args)
		{
			MethodInfo m = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			return m == null ? null : m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : args, null);
		}

		internal override void Enable(bool on)
		{
			if(!on)
			{
				Call("OnDisable");
				StopAllCoroutines();
				return;
			}
			if(!awoken)
			{
				awoken = true;
				Call("Awake");
			}
			if(!gone) Call("OnEnable");
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine c = new Coroutine { owner = this, routine = routine };
			Host.routines.Add(c);
			c.Step();
			return c;
		}

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine((IEnumerator)Call(methodName)); }
		public void StopAllCoroutines() { Host.routines.RemoveAll(r => r.owner == this); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Host.invokes.Add(new Invocation { owner = this, method = methodName, next = Time.time + time, repeat = repeatRate }); }
		public void CancelInvoke(string methodName) { Host.invokes.RemoveAll(i => i.owner == this && i.method == methodName); }
	}

	class Invocation
	{
		internal MonoBehaviour owner;
		internal string method;
		internal float next, repeat;
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal Coroutine inner;
		internal int frame;
		internal float until;
		internal bool done;
		internal bool ready { get { return Host.frame > frame && Time.time >= until - 1e-4f && (inner == null || inner.done); } }

		internal void Step()
		{
			if(!routine.MoveNext())
			{
				done = true;
				Host.routines.Remove(this);
				return;
			}
			WaitForSeconds wait = routine.Current as WaitForSeconds;
			inner = routine.Current as Coroutine;
			until = wait == null ? 0 : Time.time + wait.seconds;
			frame = Host.frame;
		}
	}

	public class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class Material
	{
		public Color color = Color.white;
		public Vector2 mainTextureOffset;
		internal Material Clone() { return (Material)MemberwiseClone(); }
	}

	public class Renderer : Component
	{
		public Material material = new Material();
	}

	public class SpriteRenderer : Renderer
	{
		public Color color = Color.white;
	}

	public class Collider2D : Component {}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1, 1);
	}

	public class AudioClip : Object
	{
		public float length;
	}

	public class AudioSource : Component
	{
		public AudioClip clip;
		float end = -1;
		public bool isPlaying { get { return Time.time < end; } }
		public void Play() { end = Time.time + clip.length; }
		public void Stop() { end = -1; }
		public void PlayOneShot(AudioClip clip) {}
	}

	public class ParticleSystem : Component
	{
		public float duration = 1;
		float start;
		public bool isStopped { get { return Time.time >= start + duration; } }
		internal override void Enable(bool on) { if(on) start = Time.time; }
	}

	public class Camera : Component
	{
		public float orthographicSize = 5;
		public static Camera main { get { return Host.scene.Where(g => g.activeInHierarchy && g.tag == "MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null); } }

		// Screen of 480 x 800 pixels, origin bottom left
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float unit = orthographicSize / 400;
			return transform.position + new Vector3((p.x - 240) * unit, (p.y - 400) * unit, p.z);
		}
	}

	// The host's side: level builders, frames, input, prefabs and the quit flag.
	public static class Host
	{
		public static Action[] levels;
		public static bool quit, button;
		public static KeyCode key;
		public static Vector3 pointer;
		internal static bool wasButton, building;
		internal static int level = -1, frame;
		internal static List<GameObject> scene = new List<GameObject>();
		internal static List<Coroutine> routines = new List<Coroutine>();
		internal static List<Invocation> invokes = new List<Invocation>();
		static HashSet<(BoxCollider2D, BoxCollider2D)> contacts = new HashSet<(BoxCollider2D, BoxCollider2D)>();
		static GameObject over, pressed;

		public static void Prefab(GameObject g)
		{
			g.live = false;
			scene.Remove(g);
			foreach(Transform t in g.transform.children) Prefab(t.gameObject);
		}

		public static void Frames(float seconds)
		{
			for(int i = 0; i < (int)(seconds * 60 + .5f); i++) Frame();
		}

		public static void Frame()
		{
			if(level >= 0) Load();
			frame++;
			foreach(MonoBehaviour b in Active<MonoBehaviour>()) if(!b.started && Live(b))
			{
				b.started = true;
				b.Call("Start");
			}
			Triggers();
			Mouse();
			foreach(MonoBehaviour b in Active<MonoBehaviour>()) if(b.started && Live(b)) b.Call("Update");
			foreach(Invocation i in invokes.ToArray()) if(invokes.Contains(i) && Time.time >= i.next - 1e-4f)
			{
				i.next += i.repeat;
				if(i.owner.gone) invokes.Remove(i);
				else i.owner.Call(i.method);
			}
			foreach(Coroutine c in routines.ToArray()) if(routines.Contains(c) && c.ready) c.Step();
			wasButton = button;
			key = KeyCode.None;
		}

		static void Load()
		{
			foreach(GameObject g in scene.ToArray()) if(g.transform.up == null && !g.kept) g.Remove();
			building = true;
			levels[level]();
			level = -1;
			building = false;
			foreach(MonoBehaviour b in Active<MonoBehaviour>()) if(!b.awoken && Live(b)) b.Enable(true);
		}

		// The components of type T on the scene's active objects, in creation order
		static T[] Active<T>() { return scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray(); }
		static bool Live(Component c) { return c.gameObject.live && c.gameObject.activeInHierarchy; }

		static bool Hit(BoxCollider2D a, Vector3 q, float width, float height)
		{
			Vector3 d = a.transform.position - q, s = a.transform.localScale;
			return Math.Abs(d.x) * 2 < a.size.x * s.x + width && Math.Abs(d.y) * 2 < a.size.y * s.y + height;
		}

		static void Triggers()
		{
			BoxCollider2D[] all = Active<BoxCollider2D>();
			var now = new HashSet<(BoxCollider2D, BoxCollider2D)>();
			for(int i = 0; i < all.Length; i++)
			{
				for(int j = i + 1; j < all.Length; j++)
				{
					Vector3 s = all[j].transform.localScale;
					if(Hit(all[i], all[j].transform.position, all[j].size.x * s.x, all[j].size.y * s.y)) now.Add((all[i], all[j]));
				}
			}
			foreach(var p in now) if(!contacts.Contains(p))
			{
				if(Live(p.Item1) && Live(p.Item2)) p.Item1.gameObject.Send("OnTriggerEnter2D", p.Item2);
				if(Live(p.Item1) && Live(p.Item2)) p.Item2.gameObject.Send("OnTriggerEnter2D", p.Item1);
			}
			contacts = now;
		}

		static void Mouse()
		{
			Camera cam = Camera.main;
			if(cam == null) return;
			Vector3 p = cam.ScreenToWorldPoint(pointer);
			GameObject hit = Active<BoxCollider2D>().Where(c => Hit(c, p, 0, 0)).Select(c => c.gameObject).FirstOrDefault();
			if(over != hit && over != null) over.Send("OnMouseExit");
			over = hit;
			if(hit != null) hit.Send("OnMouseOver");
			if(hit != null && Input.GetMouseButtonDown(0)) (pressed = hit).Send("OnMouseDown");
			if(!button && wasButton && pressed != null) pressed.Send("OnMouseUp");
			if(!button) pressed = null;
		}
	}
}
