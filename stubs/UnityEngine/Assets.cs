// Stand-in for the game engine (not the engine itself): blank art, text resources, renderers,
// colliders, cameras, animation and scene lighting settings. Nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	/// <summary>Blank placeholders for art; text files come from Resources/ next to the program.</summary>
	public static class Resources
	{
		static Dictionary<string, Object> _assets = new Dictionary<string, Object>();

		/// <summary>Host side: what the project's Resources folder holds under this path.</summary>
		public static void Add(string path, Object asset)
		{
			GameObject go = asset as GameObject;
			if (go != null) Engine.MakePrefab(go);
			_assets[path] = asset;
		}

		internal static void Clear() { _assets.Clear(); }

		public static Object Load(string path)
		{
			Object asset = Find(path);
			// Unity's Resources.Load gives null for a missing path without writing to the log;
			// this stub also logs a warning.
			if (asset == null) Debug.LogWarning("Resources: nothing at " + path);
			return asset;
		}

		static Object Find(string path)
		{
			Object asset;
			if (_assets.TryGetValue(path, out asset)) return asset;
			foreach (string ext in new[] { ".xml", ".txt" })
			{
				string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
				if (File.Exists(file)) return new TextAsset(File.ReadAllText(file)) { name = path };
			}
			return null;
		}

		/// <summary>A blank one of the type, named by the path, where the project holds no such file.</summary>
		public static Object Load(string path, Type type)
		{
			Object asset = Find(path);
			if (asset != null && type.IsInstanceOfType(asset)) return asset;
			// Where nothing of the asked type is found, Unity gives null. This stub gives null
			// only for other types. For a material, texture or prefab it makes a blank one and
			// stores it under the path, so later loads of that path find it.
			if (type == typeof(Material)) asset = new Material(Shader.Find("Diffuse"));
			else if (type == typeof(Texture2D) || type == typeof(Texture)) asset = new Texture2D(1, 1);
			else if (type == typeof(GameObject)) { GameObject go = new GameObject(path); Engine.MakePrefab(go); asset = go; }
			else return null;
			asset.name = path;
			_assets[path] = asset;
			return asset;
		}
	}

	public class TextAsset : Object
	{
		public string text { get; private set; }
		public TextAsset(string text) { this.text = text; }
	}

	public class Shader : Object
	{
		static Dictionary<string, Shader> _shaders = new Dictionary<string, Shader>();

		public static Shader Find(string name)
		{
			Shader s;
			// Unity's Shader.Find gives null for a name no shader has. This stub makes and keeps a
			// shader for any name, so it never gives null.
			if (!_shaders.TryGetValue(name, out s)) _shaders[name] = s = new Shader { name = name };
			return s;
		}
	}

	/// <summary>A material keeps the properties set on it.</summary>
	public class Material : Object
	{
		Dictionary<string, object> _properties = new Dictionary<string, object>();
		public Shader shader;

		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : string.Empty; }

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			CopyPropertiesFromMaterial(source);
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		/// <summary>
		/// In Unity this asks whether the material's shader declares the property. Here it is true
		/// only for a property that has been set on this material or copied into it.
		/// </summary>
		public bool HasProperty(string name) { return _properties.ContainsKey(name); }
		public void SetColor(string name, Color value) { _properties[name] = value; }
		public Color GetColor(string name) { object v; return _properties.TryGetValue(name, out v) && v is Color ? (Color)v : Color.white; }
		public void SetFloat(string name, float value) { _properties[name] = value; }
		public float GetFloat(string name) { object v; return _properties.TryGetValue(name, out v) && v is float ? (float)v : 0; }
		public void SetVector(string name, Vector4 value) { _properties[name] = value; }
		public Vector4 GetVector(string name) { object v; return _properties.TryGetValue(name, out v) && v is Vector4 ? (Vector4)v : new Vector4(); }
		public void SetTexture(string name, Texture value) { _properties[name] = value; }
		public Texture GetTexture(string name) { object v; _properties.TryGetValue(name, out v); return v as Texture; }
		public void CopyPropertiesFromMaterial(Material source) { _properties = new Dictionary<string, object>(source._properties); }
	}

	public class Texture : Object
	{
		public int width, height;
	}

	public enum TextureFormat { ARGB32, RGBA32, RGB24, Alpha8 }

	public class Texture2D : Texture
	{
		Color[] _pixels;

		public Texture2D(int width, int height) { this.width = width; this.height = height; _pixels = new Color[width * height]; }
		/// <summary>
		/// The format and mipmap arguments are ignored here; the texture is just a blank grid of
		/// colours.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
		public void SetPixel(int x, int y, Color color) { _pixels[y * width + x] = color; }
		public Color GetPixel(int x, int y) { return _pixels[y * width + x]; }
		/// <summary>
		/// Unity uploads the pixels set so far to the GPU here; in this stub the call does nothing.
		/// </summary>
		public void Apply() { }
	}

	/// <summary>Draws nothing; its materials are instances of its own once read, blank where none is set.
	/// A slot left empty in an array given to materials stays null, as in the engine.</summary>
	public class Renderer : Component
	{
		Material[] _materials = new Material[1];
		bool[] _owned = new bool[1];
		bool _given;
		public bool enabled = true;

		public Material sharedMaterial { get { return _materials[0]; } set { _materials[0] = value; _owned[0] = false; } }
		public Material material { get { return Instance(0); } set { sharedMaterial = value; } }

		public Material[] materials
		{
			get
			{
				for (int i = 0; i < _materials.Length; i++) Instance(i);
				return (Material[])_materials.Clone();
			}
			set
			{
				_materials = (Material[])value.Clone();
				_owned = new bool[value.Length];
				_given = true;
			}
		}

		Material Instance(int i)
		{
			if (_materials[i] == null) { if (_given) return null; _materials[i] = new Material(Shader.Find("Diffuse")); }
			else if (!_owned[i]) _materials[i] = new Material(_materials[i]);
			_owned[i] = true;
			return _materials[i];
		}

		/// <summary>A unit box at the object, scaled with it.</summary>
		public Bounds bounds { get { return new Bounds(transform.position, Abs(transform.lossyScale)); } }

		internal static Vector3 Abs(Vector3 v) { return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z)); }

		internal override Component CloneFor(GameObject owner)
		{
			Renderer r = (Renderer)base.CloneFor(owner);
			r._materials = (Material[])_materials.Clone();
			r._owned = new bool[_materials.Length];
			return r;
		}
	}

	public class MeshRenderer : Renderer { }

	public class Collider : Component
	{
		public bool enabled = true;
		public virtual Bounds bounds { get { return new Bounds(transform.position, Renderer.Abs(transform.lossyScale)); } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
		public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Renderer.Abs(Vector3.Scale(transform.lossyScale, size))); } }
	}

	public enum CameraClearFlags { Skybox, SolidColor, Depth, Nothing }

	public class Camera : Behaviour
	{
		public bool orthographic;
		public float orthographicSize = 5, depth, nearClipPlane = 0.3f, farClipPlane = 1000;
		public int cullingMask = -1;
		public Rect rect = new Rect(0, 0, 1, 1);
		public Color backgroundColor;
		public CameraClearFlags clearFlags;

		/// <summary>The enabled camera tagged MainCamera.</summary>
		public static Camera main
		{
			get
			{
				GameObject go = Array.Find(GameObject.FindGameObjectsWithTag("MainCamera"), g => g.camera != null && g.camera.enabled);
				return go != null ? go.camera : null;
			}
		}
	}

	public class GUILayer : Behaviour { }

	public class ParticleEmitter : Component
	{
		public bool emit = true;
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		/// <summary>
		/// Unity's isPlaying turns false again when the system stops or finishes. Here nothing ever
		/// clears it, so once Play is called it stays true.
		/// </summary>
		public void Play() { isPlaying = true; }
	}

	public enum PlayMode { StopSameLayer, StopAll }

	public class AnimationClip : Object
	{
		/// <summary>
		/// Unity takes a clip's length from its keyframes. Here every clip lasts one second unless
		/// the host sets another length.
		/// </summary>
		public float length = 1;
	}

	public class AnimationState
	{
		public string name;
		public AnimationClip clip;
		public float time, speed = 1;
		public int layer;
		public bool enabled;
		public float length { get { return clip.length; } }
		public float normalizedTime { get { return length > 0 ? time / length : 1; } set { time = value * length; } }
	}

	/// <summary>Named clips that play for their length; nothing moves, but time and state are kept.</summary>
	public class Animation : Behaviour, IEnumerable
	{
		List<AnimationState> _states = new List<AnimationState>();
		public AnimationClip clip;
		public bool playAutomatically = true;

		public void AddClip(AnimationClip clip, string newName)
		{
			_states.RemoveAll(s => s.name == newName);
			_states.Add(new AnimationState { name = newName, clip = clip });
			if (this.clip == null) this.clip = clip;
		}

		public AnimationState this[string name] { get { return _states.Find(s => s.name == name); } }
		public bool isPlaying { get { return _states.Exists(s => s.enabled); } }
		public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.enabled; }
		public bool Play() { return clip != null && Play(clip.name); }
		public bool Play(string name) { return Play(name, PlayMode.StopSameLayer); }

		public bool Play(string name, PlayMode mode)
		{
			AnimationState state = this[name];
			if (state == null)
			{
				Debug.LogWarning("The animation state " + name + " could not be played because it couldn't be found!");
				return false;
			}
			foreach (AnimationState s in _states)
				if (s != state && (mode == PlayMode.StopAll || s.layer == state.layer)) s.enabled = false;
			if (!state.enabled) state.time = 0;
			state.enabled = true;
			return true;
		}

		public void Stop() { foreach (AnimationState s in _states) { s.enabled = false; s.time = 0; } }
		/// <summary>
		/// In Unity this keeps the clips on one layer in step with one another; in this stub it
		/// does nothing.
		/// </summary>
		public void SyncLayer(int layer) { }
		public IEnumerator GetEnumerator() { return _states.GetEnumerator(); }

		internal void Advance(float deltaTime)
		{
			foreach (AnimationState s in _states)
				if (s.enabled && (s.time += deltaTime * s.speed) >= s.length) s.enabled = false;
		}

		internal override Component CloneFor(GameObject owner)
		{
			Animation a = (Animation)base.CloneFor(owner);
			a._states = new List<AnimationState>();
			foreach (AnimationState s in _states) a.AddClip(s.clip, s.name);
			a.clip = clip;
			return a;
		}
	}

	public class LightProbes : Object { }

	public class LightmapData
	{
		public Texture2D lightmapFar;
	}

	public static class LightmapSettings
	{
		public static LightmapData[] lightmaps = new LightmapData[0];
		public static LightProbes lightProbes;
	}

	public static class RenderSettings
	{
		public static Color fogColor, ambientLight;
		public static float fogEndDistance;
		public static Material skybox;
	}

	public static class Gizmos
	{
		public static Color color;
		public static void DrawSphere(Vector3 center, float radius) { }
	}

	public static class GUI
	{
		/// <summary>Nothing is drawn or dragged, so the value comes back as it is.</summary>
		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) { return value; }
	}

	public static class LayerMask
	{
		/// <summary>
		/// Unity reads layer names from the project's settings; this stub uses this fixed table
		/// instead.
		/// </summary>
		static readonly string[] _layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "", "", "", "GUI", "Carousel" };
		public static int NameToLayer(string layerName) { return Array.IndexOf(_layers, layerName); }
	}
}
