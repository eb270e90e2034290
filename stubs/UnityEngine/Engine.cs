// Stand-in for the game engine (not the engine itself): the player loop and the host's driver,
// time, input, screen, log, page calls and player preferences.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// The host's driver: it steps frames, sets input and points the mouse at scene objects. Scripts
	/// are woken when their object is active in the scene, started before their first update, then
	/// updated every frame while enabled.
	/// </summary>
	public static class Engine
	{
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Invocation> invokes = new List<Invocation>();
		static Dictionary<string, MethodInfo> _methods = new Dictionary<string, MethodInfo>();
		static GameObject _pointed;

		/// <summary>Exceptions thrown by scripts: logged and kept, as the engine goes on after them.</summary>
		public static List<Exception> exceptions = new List<Exception>();

		internal class Invocation
		{
			public MonoBehaviour target; public string method; public float time;
			public Invocation(MonoBehaviour target, string method, float time) { this.target = target; this.method = method; this.time = time; }
		}

		/// <summary>Forgets every object, timer, key and input: a new, empty scene.</summary>
		public static void Reset()
		{
			objects.Clear();
			invokes.Clear();
			exceptions.Clear();
			_pointed = null;
			loading = false;
			Time.time = 0;
			Time.deltaTime = 0;
			Input.Clear();
			PlayerPrefs.DeleteAll();
			Resources.Clear();
			LightmapSettings.lightmaps = new LightmapData[0];
		}

		/// <summary>While the host builds its scene nothing wakes; EndLoad then wakes every object in
		/// the order it was made, as a scene load does.</summary>
		public static bool loading;

		public static void EndLoad()
		{
			loading = false;
			foreach (GameObject go in objects.ToArray()) if (go.live) Awaken(go);
		}

		/// <summary>The scene's objects with this name.</summary>
		public static GameObject[] Named(string name)
		{
			return objects.FindAll(go => go.inScene && go.name == name).ToArray();
		}

		/// <summary>Keeps the object out of the scene, as an asset that is only instantiated.</summary>
		public static void MakePrefab(GameObject prefab) { prefab.isAsset = true; }

		/// <summary>Points the mouse at a scene object: it is told OnMouseEnter, the one left OnMouseExit,
		/// and mouse presses and releases reach it as OnMouseDown and OnMouseUp.</summary>
		public static void PointAt(GameObject target)
		{
			if (_pointed == target) return;
			if (_pointed) _pointed.SendMessage("OnMouseExit", SendMessageOptions.DontRequireReceiver);
			_pointed = target;
			if (_pointed) _pointed.SendMessage("OnMouseEnter", SendMessageOptions.DontRequireReceiver);
		}

		public static void Run(float seconds, float deltaTime = 1f / 30f)
		{
			for (float t = 0; t < seconds - 1e-4f; t += deltaTime) Frame(deltaTime);
		}

		public static void Frame(float deltaTime = 1f / 30f)
		{
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			if (_pointed && Input.GetMouseButtonDown(0)) _pointed.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
			if (_pointed && Input.GetMouseButtonUp(0)) _pointed.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
			List<Behaviour> running = new List<Behaviour>();
			foreach (GameObject go in objects.ToArray())
				if (go.live)
					foreach (Component c in go.components.ToArray())
						if (c is Behaviour && ((Behaviour)c).enabled) running.Add((Behaviour)c);
			foreach (Behaviour b in running)
			{
				MonoBehaviour m = b as MonoBehaviour;
				if (m != null && !m.started && m.awoken) { m.started = true; Call(m, "Start", null, false); }
			}
			Each(running, "FixedUpdate");
			Each(running, "Update");
			foreach (Behaviour b in running) if (b is Animation && !b.destroyed) ((Animation)b).Advance(deltaTime);
			foreach (Invocation i in invokes.FindAll(i => i.time <= Time.time + 1e-4f))
			{
				invokes.Remove(i);
				if (!i.target.destroyed) Call(i.target, i.method, null, false);
			}
			Each(running, "LateUpdate");
			Each(running, "OnGUI");
			Input.EndFrame();
		}

		static void Each(List<Behaviour> running, string method)
		{
			foreach (Behaviour b in running)
			{
				MonoBehaviour m = b as MonoBehaviour;
				if (m != null && m.started && m.enabled && !m.destroyed && m.gameObject.live) Call(m, method, null, false);
			}
		}

		internal static void Awaken(GameObject go)
		{
			foreach (Component c in go.components.ToArray()) Awaken(c);
			foreach (Transform child in go.transform.children.ToArray())
				if (child.gameObject.activeSelf) Awaken(child.gameObject);
		}

		internal static void Awaken(Component c)
		{
			MonoBehaviour m = c as MonoBehaviour;
			if (m == null || m.awoken || m.destroyed || loading) return;
			m.awoken = true;
			Call(m, "Awake", null, false);
		}

		/// <summary>Calls the named method of any access on the script; false when it has none.</summary>
		internal static bool Call(Component target, string name, object value, bool withValue)
		{
			Type type = target.GetType();
			string key = type.FullName + ":" + name + ":" + withValue;
			MethodInfo method;
			if (!_methods.TryGetValue(key, out method))
			{
				for (Type t = type; t != null && method == null; t = t.BaseType)
					foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (mi.Name == name && mi.GetParameters().Length <= 1 && (method == null || mi.GetParameters().Length == (withValue ? 1 : 0)))
							method = mi;
				_methods[key] = method;
			}
			if (method == null) return false;
			try
			{
				method.Invoke(target, method.GetParameters().Length == 0 ? null : new object[] { value });
			}
			catch (Exception e)
			{
				Exception inner = e is TargetInvocationException ? e.InnerException : e;
				exceptions.Add(inner);
				Debug.LogError(inner.ToString());
			}
			return true;
		}
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	/// <summary>Input as the host sets it; a button or key went down or up on the frame after it changed.</summary>
	public static class Input
	{
		static bool[] _held = new bool[3], _previous = new bool[3];
		static Dictionary<string, float> _axes = new Dictionary<string, float>();
		static HashSet<string> _keys = new HashSet<string>();

		public static Vector3 mousePosition;
		public static Touch[] touches = new Touch[0];

		public static void SetMouseButton(int button, bool held) { _held[button] = held; }
		public static void SetAxis(string name, float value) { _axes[name] = value; }
		public static void SetKey(string name, bool held) { if (held) _keys.Add(name); else _keys.Remove(name); }

		public static bool GetMouseButton(int button) { return button >= 0 && _held[button]; }
		public static bool GetMouseButtonDown(int button) { return button >= 0 && _held[button] && !_previous[button]; }
		public static bool GetMouseButtonUp(int button) { return button >= 0 && !_held[button] && _previous[button]; }
		public static float GetAxis(string name) { float v; return _axes.TryGetValue(name, out v) ? v : 0; }
		public static float GetAxisRaw(string name) { return GetAxis(name); }
		public static bool GetKey(string name) { return _keys.Contains(name); }

		internal static void EndFrame() { Array.Copy(_held, _previous, 3); }

		internal static void Clear()
		{
			_held = new bool[3];
			_previous = new bool[3];
			_axes.Clear();
			_keys.Clear();
			mousePosition = Vector3.zero;
			touches = new Touch[0];
		}
	}

	public static class Screen
	{
		public static int width = 1024;
		public static int height = 768;
	}

	public static class Debug
	{
		public static bool isDebugBuild { get { return true; } }
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
	}

	public static class Application
	{
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }

		/// <summary>Calls a function of the hosting page: here the call is written to the log.</summary>
		public static void ExternalCall(string functionName, params object[] args)
		{
			Console.WriteLine("Page call: " + functionName + "(" + string.Join(", ", Array.ConvertAll(args, a => "" + a)) + ")");
		}
	}

	/// <summary>Player preferences, kept for the life of the process.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> _values = new Dictionary<string, string>();
		public static bool HasKey(string key) { return _values.ContainsKey(key); }
		public static string GetString(string key) { string v; return _values.TryGetValue(key, out v) ? v : string.Empty; }
		public static void SetString(string key, string value) { _values[key] = value; }
		public static void DeleteKey(string key) { _values.Remove(key); }
		public static void DeleteAll() { _values.Clear(); }
		public static void Save() { }
	}
}
