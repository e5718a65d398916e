// A plain stand-in for the Unity engine (not the engine itself): the frame loop, scene loading,
// time, input as the host sets it, application paths and ray casts against mesh colliders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	// What the host program (player/, tests) calls: it builds scenes and runs frames.
	public static class Host
	{
		public const float FrameStep = 0.02f;
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static Camera mainCamera;
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> notawake = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> notstarted = new List<MonoBehaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> later = new List<KeyValuePair<Object, float>>();
		static bool loading;
		static string levelToLoad;

		// Builds the named scene's objects and fields; set by the host.
		public static Action<string> sceneBuilder;
		public static bool quit;
		// Exceptions thrown by the scripts' messages: printed, and the frame goes on, as in the engine.
		public static int exceptions;
		public static string scene { get; private set; }

		// Destroys every object and builds the scene; Awake runs once all of it is in place.
		public static void Load(string name)
		{
			foreach (var o in objects.ToArray()) Destroy(o);
			objects.Clear(); behaviours.Clear(); notawake.Clear(); notstarted.Clear(); coroutines.Clear(); later.Clear();
			mainCamera = null;
			levelToLoad = null;
			scene = name;
			Time.timeSinceLevelLoad = 0;
			loading = true;
			try { sceneBuilder(name); }
			finally { loading = false; }
			foreach (var b in notawake.ToArray()) if (!b.destroyed) Call(b, "Awake");
			notawake.Clear();
		}

		internal static void Register(MonoBehaviour b)
		{
			behaviours.Add(b);
			notstarted.Add(b);
			if (loading) notawake.Add(b);
			else Call(b, "Awake");
		}

		public static void Frame()
		{
			Input.BeginFrame();
			GUI.BeginFrame();
			Time.Advance();
			foreach (var b in notstarted.ToArray()) if (Alive(b)) { notstarted.Remove(b); Call(b, "Start"); }
			// Only Awake, Start, Update, OnPreRender and OnGUI are ever sent to scripts; unlike
			// Unity, no FixedUpdate or LateUpdate runs.
			foreach (var b in behaviours.ToArray()) if (Alive(b) && b.enabled && !notstarted.Contains(b)) Call(b, "Update");
			Camera cam = Camera.main;
			if (cam != null) foreach (var b in behaviours.ToArray()) if (Alive(b) && b.gameObject == cam.gameObject) Call(b, "OnPreRender");
			foreach (var b in behaviours.ToArray()) if (Alive(b) && b.enabled) { GUI.BeginCall(); Call(b, "OnGUI"); }
			// Whatever a coroutine yields, it steps again on the next frame, where Unity would
			// wait out a yielded WaitForSeconds.
			foreach (var c in coroutines.ToArray()) if (!Alive(c.owner) || !c.routine.MoveNext()) coroutines.Remove(c);
			for (int i = later.Count - 1; i >= 0; i--)
			{
				float left = later[i].Value - Time.deltaTime;
				if (left <= 0) { Destroy(later[i].Key); later.RemoveAt(i); }
				else later[i] = new KeyValuePair<Object, float>(later[i].Key, left);
			}
			Time.frameCount++;
			if (levelToLoad != null && !quit) Load(levelToLoad);
		}

		static bool Alive(MonoBehaviour b) { return b != null && !b.gameObject.destroyed; }

		internal static void LoadLevel(string name) { levelToLoad = name; }

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var c = new Coroutine { routine = routine, owner = owner };
			if (routine.MoveNext()) coroutines.Add(c);
			return c;
		}

		internal static void Destroy(Object obj)
		{
			if ((object)obj == null || obj.destroyed) return;
			obj.destroyed = true;
			// Compared as objects: the overloaded == already takes a destroyed object for null.
			var go = obj as GameObject;
			if ((object)go != null) { foreach (var c in go.components) c.destroyed = true; objects.Remove(go); }
			var b = obj as MonoBehaviour;
			if ((object)b != null) behaviours.Remove(b);
			if ((object)go != null) behaviours.RemoveAll(x => ReferenceEquals(x.gameObject, go));
		}

		internal static void DestroyLater(Object obj, float t) { later.Add(new KeyValuePair<Object, float>(obj, t)); }

		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

		static void Call(MonoBehaviour b, string message)
		{
			string key = b.GetType().FullName + "." + message;
			MethodInfo m;
			if (!methods.TryGetValue(key, out m))
			{
				m = b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
				methods[key] = m;
			}
			if (m == null) return;
			object r;
			try { r = m.Invoke(b, null); }
			catch (TargetInvocationException e) { exceptions++; Console.WriteLine(e.InnerException); return; }
			// A Start written as a coroutine runs as one.
			if (r is IEnumerator) StartCoroutine(b, (IEnumerator)r);
		}
	}

	public static class Time
	{
		public static float timeScale = 1;
		public static float deltaTime { get; private set; }
		public static float time { get; private set; }
		public static float timeSinceLevelLoad { get; internal set; }
		public static float unscaledDeltaTime { get { return Host.FrameStep; } }
		public static float unscaledTime { get; private set; }
		/// <summary>
		/// Counts 0.02 s for each frame run, not wall-clock time as in Unity.
		/// </summary>
		public static float realtimeSinceStartup { get { return unscaledTime; } }
		public static float fixedDeltaTime = 0.02f;
		public static int frameCount { get; internal set; }

		internal static void Advance()
		{
			// A fixed 0.02 s step times timeScale, e.g. 0.02 * 0.5 = 0.01 at timeScale 0.5, where
			// Unity measures the real frame time and then scales it.
			deltaTime = Host.FrameStep * timeScale;
			time += deltaTime;
			timeSinceLevelLoad += deltaTime;
			unscaledTime += Host.FrameStep;
		}
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed values, where Unity reports the real window and display.
		/// </summary>
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
		public static float dpi { get { return 96; } }
	}

	public enum KeyCode
	{
		None, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Escape, Return, Space, UpArrow, DownArrow, LeftArrow, RightArrow, RightControl, LeftControl, KeypadPlus, KeypadMinus
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	// Mouse and keys as the host sets them; there is no touch device.
	public static class Input
	{
		static readonly bool[] button = new bool[3], wasbutton = new bool[3], setbutton = new bool[3];
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), waskeys = new HashSet<KeyCode>(), setkeys = new HashSet<KeyCode>();
		static Vector3 setmouse;
		public static Vector3 mousePosition { get; private set; }
		public static bool simulateMouseWithTouches;
		/// <summary>
		/// Always 0, unlike Unity on a touch screen.
		/// </summary>
		public static int touchCount { get { return 0; } }
		public static Touch GetTouch(int index) { throw new ArgumentOutOfRangeException("index"); }

		// The host's side: pixels from the bottom left, buttons 0 left, 1 right, 2 middle.
		public static void SetMouse(float x, float y) { setmouse = new Vector3(x, y, 0); }
		public static void SetButton(int b, bool down) { setbutton[b] = down; }
		public static void SetKey(KeyCode k, bool down) { if (down) setkeys.Add(k); else setkeys.Remove(k); }

		internal static void BeginFrame()
		{
			mousePosition = setmouse;
			for (int i = 0; i < 3; i++) { wasbutton[i] = button[i]; button[i] = setbutton[i]; }
			waskeys.Clear(); waskeys.UnionWith(keys);
			keys.Clear(); keys.UnionWith(setkeys);
		}

		public static bool GetMouseButton(int b) { return button[b]; }
		public static bool GetMouseButtonDown(int b) { return button[b] && !wasbutton[b]; }
		public static bool GetMouseButtonUp(int b) { return !button[b] && wasbutton[b]; }
		public static bool GetKey(KeyCode k) { return keys.Contains(k); }
		public static bool GetKeyDown(KeyCode k) { return keys.Contains(k) && !waskeys.Contains(k); }
		public static bool GetKeyDown(string name) { return GetKeyDown((KeyCode)Enum.Parse(typeof(KeyCode), name, true)); }
	}

	public enum SystemLanguage { English, Russian, German, Chinese }

	public static class Application
	{
		// The folder that holds Resources/; the host sets it.
		public static string dataPath = string.Empty;
		// The save files go in its parent folder; the host sets it.
		public static string persistentDataPath = string.Empty;

		public static SystemLanguage systemLanguage
		{
			get
			{
				// Taken from the LANG environment variable, unlike Unity, which asks the operating
				// system; a missing or unmatched LANG gives English.
				string lang = Environment.GetEnvironmentVariable("LANG") ?? string.Empty;
				if (lang.StartsWith("ru")) return SystemLanguage.Russian;
				if (lang.StartsWith("de")) return SystemLanguage.German;
				if (lang.StartsWith("zh")) return SystemLanguage.Chinese;
				return SystemLanguage.English;
			}
		}

		public static void LoadLevel(string name) { Host.LoadLevel(name); }
		public static void Quit() { Host.quit = true; }
		/// <summary>
		/// Only prints the address, where Unity would open it.
		/// </summary>
		public static void OpenURL(string url) { Console.WriteLine("OpenURL " + url); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine(message); }
		public static void LogError(object message) { Console.WriteLine(message); }
	}

	public static class Physics
	{
		// The nearest hit on the triangles of every mesh collider, in world space.
		public static bool Raycast(Ray ray, out RaycastHit hit, float distance)
		{
			hit = new RaycastHit { distance = float.MaxValue };
			// Only mesh colliders count, with no layer mask, unlike Unity, which hits every
			// collider type.
			foreach (var o in Host.objects)
			{
				MeshCollider mc = o.GetComponent<MeshCollider>();
				if (mc == null || mc.sharedMesh == null) continue;
				Vector3[] v = mc.sharedMesh.vertices;
				int[] t = mc.sharedMesh.triangles;
				for (int i = 0; i + 2 < t.Length; i += 3)
				{
					float d = Hit(ray, o.transform.TransformPoint(v[t[i]]), o.transform.TransformPoint(v[t[i + 1]]), o.transform.TransformPoint(v[t[i + 2]]));
					if (d >= 0 && d <= distance && d < hit.distance) { hit.distance = d; hit.point = ray.GetPoint(d); }
				}
			}
			return hit.distance != float.MaxValue;
		}

		// Distance along the ray to the triangle, or -1.
		static float Hit(Ray ray, Vector3 a, Vector3 b, Vector3 c)
		{
			Vector3 e1 = b - a, e2 = c - a, p = Vector3.Cross(ray.direction, e2);
			float det = Vector3.Dot(e1, p);
			// Back faces are hit too, since only the size of det is tested, where Unity's raycasts
			// skip a mesh collider's back faces by default.
			if (Mathf.Abs(det) < 1e-8f) return -1;
			Vector3 s = ray.origin - a;
			float u = Vector3.Dot(s, p) / det;
			if (u < 0 || u > 1) return -1;
			Vector3 q = Vector3.Cross(s, e1);
			float w = Vector3.Dot(ray.direction, q) / det;
			if (w < 0 || u + w > 1) return -1;
			return Vector3.Dot(e2, q) / det;
		}
	}
}
