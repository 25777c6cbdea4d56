// Stand-in for the Unity engine: attributes, IMGUI, input, and the rendering/audio/animation/physics components
// (plain values: nothing is drawn, played or simulated; an animation counts as finished at once).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	// ---- attributes ----
	public partial class PropertyAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed partial class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed partial class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed partial class DisallowMultipleComponent : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed partial class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public partial class HeaderAttribute : PropertyAttribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
	[AttributeUsage(AttributeTargets.Field)] public sealed partial class RangeAttribute : PropertyAttribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed partial class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3; }
	}

	// ---- IMGUI (nothing is drawn; a button answers true only in the pass EngineHost.PressGuiButton runs) ----
	public sealed partial class GUILayoutOption { }
	public partial class GUI
	{
		public static void Box(Rect position, string text) { }
		public static void DrawTexture(Rect position, Texture image) { }
	}
	public partial class GUILayout
	{
		public static GUILayoutOption MaxHeight(float maxHeight) { return new GUILayoutOption(); }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }
		public static bool Button(string text, params GUILayoutOption[] options) { return text == s_Pressed; }
		public static string TextField(string text, params GUILayoutOption[] options) { return text; }
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void FlexibleSpace() { }
		public static void Label(string text, params GUILayoutOption[] options) { }
		public static void Space(float pixels) { }
	}

	// ---- input (no device: nothing is pressed or touched) ----
	public enum KeyCode { None = 0, A = 97, D = 100, R = 114, S = 115, W = 119 }
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
	public partial struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}
	public partial class Input
	{
		public static int touchCount { get { return 0; } }
		public static Touch GetTouch(int index) { throw new ArgumentException("Index out of bounds."); }
		public static Vector3 mousePosition { get { return Vector3.zero; } }
		public static bool GetKeyUp(KeyCode key) { return false; }
		public static bool GetMouseButton(int button) { return false; }
		public static bool GetMouseButtonDown(int button) { return false; }
		public static bool GetMouseButtonUp(int button) { return false; }
	}

	// ---- animation ----
	public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

	public partial class AnimationState
	{
		public string name { get; set; }
		public WrapMode wrapMode { get; set; }
		public bool enabled { get; set; }
		public float normalizedTime { get; set; }
		public float time { get; set; }
		public float speed { get; set; } = 1f;
		public float length { get { return 0f; } }
	}

	public partial class Animation : Behaviour, IEnumerable
	{
		readonly Dictionary<string, AnimationState> m_States = new Dictionary<string, AnimationState>();
		public Animation() { clip = new AnimationClip { name = "clip" }; }
		public AnimationClip clip { get; set; }
		public WrapMode wrapMode { get; set; }
		public bool isPlaying { get { return false; } }
		public AnimationState this[string name]
		{
			get
			{
				AnimationState s;
				if (name == null) return null;
				if (!m_States.TryGetValue(name, out s)) m_States[name] = s = new AnimationState { name = name, wrapMode = wrapMode };
				return s;
			}
		}
		public bool Play() { return clip != null; }
		public bool Play(string animation) { var s = this[animation]; if (s != null) s.normalizedTime = 1f; return s != null; }
		public AnimationState PlayQueued(string animation, QueueMode queue) { Play(animation); return this[animation]; }
		public bool IsPlaying(string name) { return false; }
		public void CrossFade(string animation) { Play(animation); }
		public void Sample() { }
		public void Stop() { }
		public IEnumerator GetEnumerator() { return new List<AnimationState>(m_States.Values).GetEnumerator(); }
	}

	public partial class AnimatorControllerParameter
	{
		public string name { get; set; }
	}

	public partial struct AnimatorStateInfo
	{
		internal string m_Name;
		public bool IsName(string name) { return m_Name != null && (name == m_Name || name == "Base Layer." + m_Name); }
		public float length { get { return 0f; } }
		public float normalizedTime { get { return m_Name == null ? 0f : 1f; } }
	}

	// Holds the last state played (already finished) and parameter values.
	public partial class Animator : Behaviour
	{
		string m_State;
		readonly Dictionary<string, object> m_Params = new Dictionary<string, object>();
		public AnimatorControllerParameter[] parameters { get { return new AnimatorControllerParameter[0]; } }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { m_Name = m_State }; }
		public void Play(string stateName) { Play(stateName, -1, 0f); }
		public void Play(string stateName, int layer, float normalizedTime)
		{
			if (stateName != null && stateName.StartsWith("Base Layer.")) stateName = stateName.Substring(11);
			m_State = stateName;
		}
		public void SetBool(string name, bool value) { m_Params[name] = value; }
		public void SetInteger(string name, int value) { m_Params[name] = value; }
		public void SetTrigger(string name) { m_Params[name] = true; }
		public bool GetBool(string name) { object v; return m_Params.TryGetValue(name, out v) && v is bool && (bool)v; }
		public int GetInteger(string name) { object v; return m_Params.TryGetValue(name, out v) && v is int ? (int)v : 0; }
	}

	// ---- audio (silent) ----
	public partial class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public bool ignoreListenerVolume { get; set; }
		public bool isPlaying { get { return false; } }
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float volume { get; set; } = 1f;
		public void Play() { }
		public void Stop() { }
	}

	public partial class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
	}

	// ---- camera, rendering ----
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

	public partial class Camera : Behaviour
	{
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public RenderTexture targetTexture { get; set; }
		public float orthographicSize { get; set; } = 1f;
		// An orthographic camera at the transform: the screen height spans 2 * orthographicSize world units.
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float unit = 2f * orthographicSize / Screen.height;
			var local = new Vector3((position.x - Screen.width * 0.5f) * unit, (position.y - Screen.height * 0.5f) * unit, position.z);
			return transform.TransformPoint(local);
		}
		public Ray ScreenPointToRay(Vector3 position)
		{
			var p = ScreenToWorldPoint(new Vector3(position.x, position.y, 0f));
			return new Ray(p, transform.TransformDirection(Vector3.forward));
		}
	}

	public partial class Renderer : Component
	{
		public Material sharedMaterial { get; set; }
		public bool enabled { get; set; } = true;
	}

	public partial class ParticleSystem : Component
	{
		public bool enableEmission { get; set; } = true;
		public float emissionRate { get; set; } = 10f;
		public bool isPlaying { get { return false; } }
		public void Play() { }
		public void Stop() { }
	}

	// ---- physics (nothing to hit) ----
	public partial class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { hitInfo = new RaycastHit(); return false; }
	}

	public partial class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
	}

	public partial class Physics
	{
		public static RaycastHit[] RaycastAll(Ray ray) { return new RaycastHit[0]; }
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance) { return new RaycastHit[0]; }
		public static bool Raycast(Ray ray, float maxDistance) { return false; }
	}
}
