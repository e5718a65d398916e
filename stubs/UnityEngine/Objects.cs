// A plain stand-in for the Unity engine (not the engine itself): objects, components, transforms
// and the camera. Rendering, sound and particle components only hold their values.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		public string name = string.Empty;
		internal bool destroyed;

		/// <summary>
		/// Takes effect at once, so the object compares equal to null straight away; Unity waits
		/// until after the current Update loop.
		/// </summary>
		public static void Destroy(Object obj) { Host.Destroy(obj); }
		public static void Destroy(Object obj, float t) { Host.DestroyLater(obj, t); }

		// A destroyed object counts as null, as in the engine.
		public static bool operator ==(Object a, Object b)
		{
			bool an = (object)a == null || a.destroyed, bn = (object)b == null || b.destroyed;
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return o != null; }

		public static T[] FindObjectsOfType<T>() where T : Component
		{
			var list = new List<T>();
			foreach (var o in Host.objects) foreach (var c in o.components) if (c is T && !c.destroyed) list.Add((T)c);
			return list.ToArray();
		}
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name; }
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		public Transform transform { get; private set; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<Transform>();
			Host.objects.Add(this);
		}

		public GameObject gameObject { get { return this; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Light light { get { return GetComponent<Light>(); } }
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }

		public T AddComponent<T>() where T : Component, new() { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(string className)
		{
			foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = asm.GetType("UnityEngine." + className) ?? asm.GetType(className);
				if (t != null) return AddComponent(t);
			}
			return null;
		}

		Component AddComponent(Type t)
		{
			// A text mesh draws through a renderer of its own, as the engine adds one.
			if (t == typeof(TextMesh) && GetComponent<Renderer>() == null) AddComponent<MeshRenderer>();
			var c = (Component)Activator.CreateInstance(t);
			c.gameObject = this;
			c.name = name;
			components.Add(c);
			if (c is MeshCollider && GetComponent<MeshFilter>() != null) ((MeshCollider)c).sharedMesh = GetComponent<MeshFilter>().mesh;
			if (c is Camera && Host.mainCamera == null) Host.mainCamera = (Camera)c;
			if (c is MonoBehaviour) Host.Register((MonoBehaviour)c);
			return c;
		}

		public T GetComponent<T>() where T : Component
		{
			foreach (var c in components) if (c is T && !c.destroyed) return (T)c;
			return null;
		}

		public static GameObject Find(string name)
		{
			// Matches whole names only; Unity also takes a path such as a/b through the hierarchy.
			foreach (var o in Host.objects) if (!o.destroyed && o.name == name) return o;
			return null;
		}

		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			var go = new GameObject(type.ToString());
			// An empty Mesh and no collider, unlike Unity, which gives the shape's own mesh and a
			// collider.
			go.AddComponent<MeshFilter>().mesh = new Mesh();
			go.AddComponent<MeshRenderer>();
			return go;
		}
	}

	public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public Renderer renderer { get { return gameObject.renderer; } }
		public Camera camera { get { return gameObject.camera; } }
		public Light light { get { return gameObject.light; } }
		public ParticleEmitter particleEmitter { get { return gameObject.particleEmitter; } }
		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// Setting it sends no OnEnable or OnDisable, as Unity would.
		/// </summary>
		public bool enabled = true;
	}

	public class Coroutine
	{
		internal IEnumerator routine;
		internal MonoBehaviour owner;
	}

	public class WaitForEndOfFrame { }

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return Host.StartCoroutine(this, routine); }
		public static void print(object message) { Debug.Log(message); }
	}

	public class Transform : Component
	{
		Transform _parent;
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent
		{
			get { return _parent; }
			// The world position and rotation stay where they were.
			set { Vector3 p = position; Quaternion r = rotation; _parent = value; position = p; rotation = r; }
		}

		public Vector3 position
		{
			get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
			set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
			set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}

		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(localScale, p); }

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 l = Quaternion.Inverse(rotation) * (p - position);
			return new Vector3(l.x / localScale.x, l.y / localScale.y, l.z / localScale.z);
		}

		public void Translate(Vector3 t) { Translate(t, Space.Self); }
		public void Translate(Vector3 t, Space space) { position += space == Space.Self ? rotation * t : t; }

		public void Rotate(Vector3 eulers) { Rotate(eulers, Space.Self); }
		public void Rotate(Vector3 eulers, Space space) { Turn(Quaternion.Euler(eulers), space); }
		public void Rotate(float x, float y, float z, Space space) { Rotate(new Vector3(x, y, z), space); }
		public void Rotate(Vector3 axis, float angle) { Rotate(axis, angle, Space.Self); }
		public void Rotate(Vector3 axis, float angle, Space space) { Turn(Quaternion.AngleAxis(angle, axis), space); }
		void Turn(Quaternion q, Space space) { rotation = space == Space.Self ? rotation * q : q * rotation; }

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		public void LookAt(Vector3 target, Vector3 up) { rotation = Quaternion.LookRotation(target - position, up); }
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60;
		public bool orthographic;
		public float orthographicSize = 5;
		public float nearClipPlane = 0.3f;
		public int cullingMask = -1;

		// The host's camera: the first one made that still stands.
		public static Camera main
		{
			get
			{
				// Unlike Unity, no MainCamera tag is checked: this is the camera AddComponent
				// recorded while no live one was held.
				return Host.mainCamera;
			}
		}

		public float pixelWidth { get { return Screen.width; } }
		public float pixelHeight { get { return Screen.height; } }

		// Pixels per world unit at depth 1 (perspective) or anywhere (orthographic).
		float Scale(float depth)
		{
			float half = orthographic ? orthographicSize : depth * Mathf.Sin(fieldOfView * Mathf.Deg2Rad / 2) / Mathf.Cos(fieldOfView * Mathf.Deg2Rad / 2);
			return Screen.height / 2f / half;
		}

		// x and y in pixels from the bottom left, z the depth in front of the camera.
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float s = Scale(l.z);
			return new Vector3(Screen.width / 2f + l.x * s, Screen.height / 2f + l.y * s, l.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float s = Scale(p.z);
			Vector3 l = new Vector3((p.x - Screen.width / 2f) / s, (p.y - Screen.height / 2f) / s, p.z);
			return transform.position + transform.rotation * l;
		}

		public Ray ScreenPointToRay(Vector3 p)
		{
			Vector3 near = ScreenToWorldPoint(new Vector3(p.x, p.y, 1));
			if (orthographic) return new Ray(near - transform.forward, transform.forward);
			return new Ray(transform.position, near - transform.position);
		}
	}

	public class Renderer : Component
	{
		Material _material;
		public bool enabled = true;
		public bool castShadows = true;
		/// <summary>
		/// Always true, where Unity reports whether any camera sees the object.
		/// </summary>
		public bool isVisible { get { return true; } }
		public Material material { get { return _material ?? (_material = new Material()); } set { _material = value; } }
	}

	public class MeshRenderer : Renderer { }

	public class MeshFilter : Component
	{
		public Mesh mesh;
	}

	public class MeshCollider : Component
	{
		public Mesh sharedMesh;
	}

	public class Light : Behaviour
	{
		public LightShadows shadows;
	}

	public enum LightShadows { None, Hard, Soft }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum TextAlignment { Left, Center, Right }

	public class TextMesh : Component
	{
		public string text;
		public int fontSize;
		public Font font;
		public TextAnchor anchor;
		public TextAlignment alignment;
		public float characterSize = 1;
	}

	public class Font : Object
	{
		public Material material = new Material();
	}

	public enum ParticleRenderMode { Billboard, Stretch, SortedBillboard, HorizontalBillboard, VerticalBillboard, VertexBillboard }

	public class ParticleRenderer : Renderer
	{
		public ParticleRenderMode particleRenderMode;
		public float lengthScale, maxParticleSize;
		public int uvAnimationXTile, uvAnimationYTile;
	}

	// Keeps no particles: drawing them is the engine's.
	public class ParticleEmitter : Component
	{
		public bool emit = true;
		public bool useWorldSpace = true;
		public void Emit(Vector3 pos, Vector3 velocity, float size, float energy, Color color) { }
		public void Emit(Vector3 pos, Vector3 velocity, float size, float energy, Color color, float rotation, float angularVelocity) { }
		public void ClearParticles() { }
	}

	public class EllipsoidParticleEmitter : ParticleEmitter { }

	public class ParticleAnimator : Component
	{
		public float sizeGrow;
		public bool doesAnimateColor;
	}

	public enum AudioRolloffMode { Logarithmic, Linear, Custom }

	public class AudioClip : Object
	{
		public float length { get; private set; }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, length = (float)lengthSamples / frequency };
		}
	}

	// Holds its values; nothing is heard.
	public class AudioSource : Behaviour
	{
		public AudioRolloffMode rolloffMode;
		public float maxDistance, volume = 1;
		public AudioClip clip;
		public bool loop;
		public bool isPlaying { get; private set; }
		/// <summary>
		/// isPlaying stays true from here on, even past the point where Unity would end a clip that
		/// does not loop.
		/// </summary>
		public void Play() { isPlaying = true; }
	}

	public static class AudioListener
	{
		public static float volume = 1;
		public static bool pause;
	}

	public static class RenderSettings
	{
		public static Color ambientLight;
	}

	public enum ShadowProjection { CloseFit, StableFit }
	public enum AnisotropicFiltering { Disable, Enable, ForceEnable }

	public static class QualitySettings
	{
		public static float shadowDistance;
		public static ShadowProjection shadowProjection;
		public static AnisotropicFiltering anisotropicFiltering;
	}
}
