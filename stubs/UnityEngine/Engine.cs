// Stand-in for the Unity engine: the player loop (lifecycle messages, coroutines, Invoke, deferred Destroy,
// scene loading, placeholders for missing scene/prefab content, Instantiate) and the host hooks (EngineHost).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>Stand-in only: what the engine's host (player) does. Call everything from one thread.</summary>
	public static partial class EngineHost
	{
		/// <summary>Registers the builder of a scene; LoadLevel/LoadScene(name) calls it after clearing the old scene.</summary>
		public static void RegisterScene(string name, Action build) { Engine.scenes[name] = build; }

		/// <summary>Registers what a missing prefab's root holds; a placeholder asset of that name gets it when loaded.</summary>
		public static void RegisterPrefab(string name, Action<GameObject> build) { Engine.prefabs[name] = build; }

		/// <summary>Loads a scene now (inside a frame it is deferred to the frame's end, as the engine does).</summary>
		public static void LoadScene(string name) { Engine.LoadScene(name, null); }

		/// <summary>Runs one frame on the calling thread.</summary>
		public static void Frame() { Engine.Frame(); }

		/// <summary>A placeholder root object in the scene (it stands for missing scene content).</summary>
		public static GameObject CreatePlaceholder(string name) { return Engine.NewPlaceholder(name, null); }

		/// <summary>True once Application.Quit was called.</summary>
		public static bool QuitRequested { get { return Engine.quit; } }

		/// <summary>Destroys everything and clears the engine's static state (a fresh player).</summary>
		public static void Reset(bool keepScenes = true) { Engine.Reset(keepScenes); }
	}

	internal static partial class Engine
	{
		[ThreadStatic] internal static GameObject s_Constructing;
		internal static readonly List<GameObject> roots = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
		internal static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static readonly Dictionary<string, Action<GameObject>> prefabs = new Dictionary<string, Action<GameObject>>();
		internal static string activeScene = "";
		static string s_PendingScene;
		static readonly List<AsyncOperation> s_PendingSceneOps = new List<AsyncOperation>();
		internal static bool inFrame, quit;
		internal static int mainThreadId;
		static readonly object s_Skip = new object();

		internal sealed partial class InvokeEntry { public MonoBehaviour owner; public string method; public float time, rate; }

		// ---- messages ----

		static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();

		// argc: -1 = prefer none, else one; 0/1 = that arity first, then the other.
		internal static MethodInfo FindMethod(Type type, string name, int argc)
		{
			var key = (type, name, argc);
			MethodInfo found;
			lock (s_Methods)
				if (s_Methods.TryGetValue(key, out found)) return found;
			MethodInfo none = null, one = null;
			for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
				foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					int n = m.GetParameters().Length;
					if (n == 0 && none == null) none = m;
					if (n == 1 && one == null) one = m;
				}
			found = argc == 1 ? (one ?? none) : argc == 0 ? none : (none ?? one);
			lock (s_Methods) s_Methods[key] = found;
			return found;
		}

		internal static void Invoke(MonoBehaviour mb, MethodInfo m, object arg)
		{
			try
			{
				var ps = m.GetParameters();
				object[] args = ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
				var r = m.Invoke(mb, args);
				var e = r as IEnumerator;
				if (e != null) StartCoroutine(mb, e, null);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			catch (Exception e) { Debug.LogException(e); }
		}

		internal static void Call(MonoBehaviour mb, string name)
		{
			var m = FindMethod(mb.GetType(), name, 0);
			if (m != null && m.GetParameters().Length == 0) Invoke(mb, m, null);
		}

		internal static bool SendMessage(GameObject go, string name, object value)
		{
			if (!go.activeInHierarchy) return false;
			bool any = false;
			foreach (var c in go.m_Components.ToArray())
			{
				var mb = c as MonoBehaviour;
				if (mb == null || mb.m_Destroyed) continue;
				var m = FindMethod(mb.GetType(), name, value == null ? -1 : 1);
				if (m == null) continue;
				any = true;
				Invoke(mb, m, value);
			}
			return any;
		}

		internal static bool Broadcast(GameObject go, string name, object value)
		{
			bool any = SendMessage(go, name, value);
			foreach (var t in go.m_Transform.m_Children.ToArray()) any |= Broadcast(t.m_GameObject, name, value);
			return any;
		}

		// ---- lifecycle ----

		internal static void Refresh(MonoBehaviour mb)
		{
			if (mb.m_Destroyed) return;
			bool active = mb.m_GameObject.activeInHierarchy;
			if (active && !mb.m_Awoken)
			{
				mb.m_Awoken = true;
				Call(mb, "Awake");
				if (mb.m_Destroyed) return;
				active = mb.m_GameObject.activeInHierarchy;
			}
			bool enabled = active && mb.m_Enabled;
			if (enabled && !mb.m_IsEnabled) { mb.m_IsEnabled = true; Call(mb, "OnEnable"); }
			else if (!enabled && mb.m_IsEnabled) { mb.m_IsEnabled = false; Call(mb, "OnDisable"); }
			if (!active) StopCoroutines(mb, c => true);
		}

		internal static void RefreshTree(GameObject go)
		{
			foreach (var c in go.m_Components.ToArray()) { var mb = c as MonoBehaviour; if (mb != null) Refresh(mb); }
			foreach (var t in go.m_Transform.m_Children.ToArray()) RefreshTree(t.m_GameObject);
		}

		internal static bool CanAdd(Type t)
		{
			return typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters && t != typeof(Transform);
		}

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (go.m_Destroyed || !CanAdd(type)) { Debug.LogError("AddComponent failed for " + type); return null; }
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (req != null && go.FindComponent(req) == null && CanAdd(req)) AddComponent(go, req);
			Component c;
			s_Constructing = go;
			try { c = (Component)Activator.CreateInstance(type, true); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
			finally { s_Constructing = null; }
			c.m_GameObject = go;
			go.m_Components.Add(c);
			var mb = c as MonoBehaviour;
			if (mb != null) behaviours.Add(mb);
			InitSerializedFields(c);
			if (go.m_Placeholder) FillPlaceholderFields(c);
			if (mb != null) Refresh(mb);
			return c;
		}

		// ---- placeholders ----

		internal static GameObject NewPlaceholder(string name, Transform parent)
		{
			var go = new GameObject(name, parent != null);
			go.m_Placeholder = true;
			if (parent != null)
			{
				go.m_Asset = false;
				go.m_Transform.m_Parent = parent;
				parent.m_Children.Add(go.m_Transform);
			}
			return go;
		}

		internal static GameObject NewPlaceholderAsset(string name)
		{
			var go = new GameObject(name, true);
			go.m_Placeholder = true;
			Action<GameObject> build;
			if (prefabs.TryGetValue(name, out build)) build(go);
			return go;
		}

		internal static bool IsProjectType(Type t)
		{
			string n = t.Assembly.GetName().Name;
			return n != "UnityEngine" && n != "Assembly-CSharp-firstpass" && n != "mscorlib" && n != "netstandard"
				&& !n.StartsWith("System", StringComparison.Ordinal) && !n.StartsWith("Microsoft", StringComparison.Ordinal);
		}

		static bool IsInspectorField(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
		}

		// As the engine deserializes a new component: its inspector arrays and lists are empty, never null, and a field of
		// a [Serializable] plain class of the project holds a new one, its own fields done the same way (to the engine's
		// depth limit).
		internal static void InitSerializedFields(object c, int depth = 0)
		{
			for (var t = c.GetType(); t != null && IsProjectType(t); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!IsInspectorField(f) || f.GetValue(c) != null) continue;
					var ft = f.FieldType;
					if (ft.IsArray) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
					else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(ft));
					else if (depth < 10 && ft.IsClass && ft.IsSerializable && !ft.IsAbstract && IsProjectType(ft) && !typeof(Delegate).IsAssignableFrom(ft))
					{
						var value = Activator.CreateInstance(ft, true);
						InitSerializedFields(value, depth + 1);
						f.SetValue(c, value);
					}
				}
		}

		[ThreadStatic] static int s_FillDepth;

		// Gives a component on a placeholder blank placeholders in its unassigned GameObject/Component inspector fields.
		internal static void FillPlaceholderFields(Component c)
		{
			if (s_FillDepth >= 6) return;
			s_FillDepth++;
			try
			{
				for (var t = c.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
				{
					if (!IsProjectType(t)) continue;
					foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (!IsInspectorField(f)) continue;
						var ft = f.FieldType;
						bool isGo = ft == typeof(GameObject);
						if (!isGo && !typeof(Component).IsAssignableFrom(ft)) continue;
						if (f.GetValue(c) as Object != null) continue;
						if (!isGo && ft != typeof(Transform) && IsProjectType(ft))
						{
							Component existing = null;
							for (var p = c.transform; p != null && existing == null; p = p.m_Parent) existing = p.m_GameObject.FindComponent(ft);
							if (existing != null) { f.SetValue(c, existing); continue; }
						}
						if (!isGo && ft != typeof(Transform) && !CanAdd(ft)) continue;
						// under a holder of its own, so that switching the field's parent off leaves the component's object on
						var child = NewPlaceholder(f.Name, NewPlaceholder(f.Name, c.transform).m_Transform);
						if (isGo) f.SetValue(c, child);
						else if (ft == typeof(Transform)) f.SetValue(c, child.m_Transform);
						else f.SetValue(c, child.GetComponent(ft));
					}
				}
			}
			finally { s_FillDepth--; }
		}

		// ---- scene queries ----

		internal static IEnumerable<GameObject> SceneObjects(bool includeInactive)
		{
			var stack = new Stack<Transform>();
			for (int i = roots.Count - 1; i >= 0; i--) stack.Push(roots[i].m_Transform);
			while (stack.Count > 0)
			{
				var t = stack.Pop();
				var go = t.m_GameObject;
				if (go.m_Destroyed || (!includeInactive && !go.m_ActiveSelf)) continue;
				yield return go;
				for (int i = t.m_Children.Count - 1; i >= 0; i--) stack.Push(t.m_Children[i]);
			}
		}

		internal static void Collect<T>(GameObject go, Type type, bool includeInactive, List<T> into, bool firstOnly)
		{
			if (!includeInactive && !go.m_ActiveSelf) return;
			foreach (var c in go.m_Components)
				if (!c.m_Destroyed && type.IsInstanceOfType(c)) { into.Add((T)(object)c); if (firstOnly) return; }
			foreach (var t in go.m_Transform.m_Children)
			{
				Collect(t.m_GameObject, type, includeInactive, into, firstOnly);
				if (firstOnly && into.Count > 0) return;
			}
		}

		internal static GameObject FindGameObject(string name)
		{
			if (name == null) return null;
			string path = name.TrimStart('/');
			int slash = path.IndexOf('/');
			string first = slash < 0 ? path : path.Substring(0, slash);
			GameObject hit = null;
			foreach (var go in SceneObjects(false))
			{
				if (go.m_Name != first) continue;
				if (slash < 0) return go;
				if (name.StartsWith("/") && go.m_Transform.m_Parent != null) continue;
				var t = go.m_Transform.Find(path.Substring(slash + 1));
				if (t != null && t.m_GameObject.activeInHierarchy) return t.m_GameObject;
				if (hit == null && go.m_Placeholder) hit = go;
			}
			if (hit == null) hit = NewPlaceholder(first, null);
			return slash < 0 ? hit : hit.m_Transform.Find(path.Substring(slash + 1)).m_GameObject;
		}

		internal static Object FindObjectOfType(Type type)
		{
			var all = FindObjectsOfType(type, true);
			if (all.Count > 0) return all[0];
			if (CanAdd(type) && !IsProjectType(type))
				return NewPlaceholder(type.Name, null).GetComponent(type);
			return null;
		}

		internal static List<Object> FindObjectsOfType(Type type) { return FindObjectsOfType(type, false); }

		static List<Object> FindObjectsOfType(Type type, bool firstOnly)
		{
			var r = new List<Object>();
			bool wantGo = type.IsAssignableFrom(typeof(GameObject));
			foreach (var go in SceneObjects(false))
			{
				if (wantGo) r.Add(go);
				foreach (var c in go.m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) r.Add(c);
				if (firstOnly && r.Count > 0) break;
			}
			return r;
		}

		// ---- destroy ----

		internal static void QueueDestroy(Object obj, float t)
		{
			lock (destroyQueue) destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		internal static void DestroyNow(Object o)
		{
			if ((object)o == null || o.m_Destroyed) return;
			var go = o as GameObject;
			if (go != null)
			{
				DisableTree(go);
				DestroyTree(go);
				var p = go.m_Transform.m_Parent;
				if (p != null) p.m_Children.Remove(go.m_Transform); else roots.Remove(go);
				return;
			}
			if (o is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
			var c = o as Component;
			if (c != null)
			{
				var mb = c as MonoBehaviour;
				if (mb != null)
				{
					if (mb.m_IsEnabled) { mb.m_IsEnabled = false; Call(mb, "OnDisable"); }
					if (mb.m_Awoken) Call(mb, "OnDestroy");
					Forget(mb);
				}
				if (c.m_GameObject != null) c.m_GameObject.m_Components.Remove(c);
			}
			o.m_Destroyed = true;
		}

		static void DisableTree(GameObject go)
		{
			foreach (var c in go.m_Components.ToArray())
			{
				var mb = c as MonoBehaviour;
				if (mb != null && mb.m_IsEnabled && !mb.m_Destroyed) { mb.m_IsEnabled = false; Call(mb, "OnDisable"); }
			}
			foreach (var t in go.m_Transform.m_Children.ToArray()) DisableTree(t.m_GameObject);
		}

		static void DestroyTree(GameObject go)
		{
			if (go.m_Destroyed) return;
			foreach (var c in go.m_Components.ToArray())
			{
				var mb = c as MonoBehaviour;
				if (mb != null && !mb.m_Destroyed) { if (mb.m_Awoken) Call(mb, "OnDestroy"); Forget(mb); }
				c.m_Destroyed = true;
			}
			foreach (var t in go.m_Transform.m_Children.ToArray()) DestroyTree(t.m_GameObject);
			go.m_Destroyed = true;
		}

		static void Forget(MonoBehaviour mb)
		{
			mb.m_Destroyed = true;
			StopCoroutines(mb, c => true);
			invokes.RemoveAll(i => i.owner == mb);
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string methodName)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (mb.m_Destroyed || !mb.m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { m_Owner = mb, m_Root = routine, m_MethodName = methodName };
			co.m_Stack.Push(routine);
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour mb, Predicate<Coroutine> which)
		{
			foreach (var c in coroutines) if (c.m_Owner == mb && which(c)) c.m_Done = true;
		}

		static PropertyInfo KeepWaiting(object o)
		{
			var p = o.GetType().GetProperty("keepWaiting", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			return p != null && p.PropertyType == typeof(bool) ? p : null;
		}

		static void Advance(Coroutine co)
		{
			while (!co.m_Done)
			{
				if (co.m_Stack.Count == 0) { co.m_Done = true; return; }
				var top = co.m_Stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception ex) { Debug.LogException(ex); co.m_Done = true; return; }
				if (co.m_Done) return;
				if (!moved) { co.m_Stack.Pop(); continue; }
				var y = top.Current;
				co.m_Frame = Time.frameCount;
				co.m_Wait = y;
				var sub = y as Coroutine;
				if (sub != null) { if (sub.m_Done) continue; return; }
				var w = y as WaitForSeconds;
				if (w != null) { co.m_WaitUntil = Time.time + w.m_Seconds; return; }
				if (y is WaitForEndOfFrame || y is AsyncOperation) return;
				var e = y as IEnumerator;
				if (e != null) { co.m_Wait = null; co.m_Stack.Push(e); continue; }
				if (y != null && KeepWaiting(y) == null) co.m_Wait = null;
				return;
			}
		}

		static bool Ready(Coroutine co)
		{
			var y = co.m_Wait;
			if (y == null) return co.m_Frame < Time.frameCount;
			if (y is WaitForSeconds) return Time.time >= co.m_WaitUntil;
			if (y is WaitForEndOfFrame) return false;
			var sub = y as Coroutine;
			if (sub != null) return sub.m_Done;
			var op = y as AsyncOperation;
			if (op != null) return op.m_Done;
			var p = KeepWaiting(y);
			return p == null || !(bool)p.GetValue(y);
		}

		static void RunCoroutines(bool endOfFrame)
		{
			int n = coroutines.Count;
			for (int i = 0; i < n; i++)
			{
				var co = coroutines[i];
				if (co.m_Done) continue;
				if (co.m_Owner.m_Destroyed) { co.m_Done = true; continue; }
				if (endOfFrame ? co.m_Wait is WaitForEndOfFrame : Ready(co)) Advance(co);
			}
			coroutines.RemoveAll(c => c.m_Done);
		}

		// ---- invoke ----

		internal static void AddInvoke(MonoBehaviour mb, string method, float time, float rate)
		{
			invokes.Add(new InvokeEntry { owner = mb, method = method, time = Time.time + time, rate = rate });
		}

		static void RunInvokes()
		{
			foreach (var i in invokes.ToArray())
			{
				if (i.owner.m_Destroyed) { invokes.Remove(i); continue; }
				if (Time.time < i.time || !invokes.Contains(i)) continue;
				if (i.rate > 0f) i.time += i.rate; else invokes.Remove(i);
				var m = FindMethod(i.owner.GetType(), i.method, 0);
				if (m == null) Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
				else if (i.owner.m_GameObject.activeInHierarchy) Invoke(i.owner, m, null);
			}
		}

		// ---- frame ----

		internal static void Frame()
		{
			mainThreadId = Environment.CurrentManagedThreadId;
			inFrame = true;
			try
			{
				Time.Advance();
				Debug.FlushQueued();
				foreach (var mb in behaviours.ToArray())
					if (mb.m_IsEnabled && !mb.m_Started && !mb.m_Destroyed) { mb.m_Started = true; Call(mb, "Start"); }
				foreach (var mb in behaviours.ToArray())
					if (mb.m_IsEnabled && mb.m_Started && !mb.m_Destroyed) Call(mb, "Update");
				RunInvokes();
				RunCoroutines(false);
				foreach (var mb in behaviours.ToArray())
					if (mb.m_IsEnabled && mb.m_Started && !mb.m_Destroyed) Call(mb, "LateUpdate");
				RunCoroutines(true);
				List<KeyValuePair<Object, float>> due;
				lock (destroyQueue)
				{
					due = destroyQueue.FindAll(d => d.Value <= Time.time);
					destroyQueue.RemoveAll(d => d.Value <= Time.time);
				}
				foreach (var d in due) DestroyNow(d.Key);
				behaviours.RemoveAll(b => b.m_Destroyed);
				if (s_PendingScene != null)
				{
					string s = s_PendingScene;
					s_PendingScene = null;
					DoLoad(s);
				}
			}
			finally { inFrame = false; }
		}

		// ---- scenes ----

		internal static void LoadScene(string name, AsyncOperation op)
		{
			if (op != null) s_PendingSceneOps.Add(op);
			if (inFrame) { s_PendingScene = name; return; }
			DoLoad(name);
		}

		static void DoLoad(string name)
		{
			foreach (var root in roots.ToArray()) if (!root.m_KeepOnLoad) DestroyNow(root);
			activeScene = name;
			Action build;
			if (scenes.TryGetValue(name, out build))
			{
				try { build(); } catch (Exception e) { Debug.LogException(e); }
			}
			else Debug.LogWarning("Scene '" + name + "' is not registered by the host.");
			foreach (var op in s_PendingSceneOps) op.m_Done = true;
			s_PendingSceneOps.Clear();
		}

		internal static void Quit()
		{
			foreach (var mb in behaviours.ToArray()) if (!mb.m_Destroyed && mb.m_Awoken) Call(mb, "OnApplicationQuit");
			quit = true;
		}

		internal static void Reset(bool keepScenes)
		{
			mainThreadId = Environment.CurrentManagedThreadId;
			foreach (var root in roots.ToArray()) DestroyNow(root);
			roots.Clear();
			behaviours.Clear();
			coroutines.Clear();
			invokes.Clear();
			lock (destroyQueue) destroyQueue.Clear();
			if (!keepScenes) { scenes.Clear(); prefabs.Clear(); }
			activeScene = "";
			s_PendingScene = null;
			s_PendingSceneOps.Clear();
			quit = false;
			inFrame = false;
			Resources.ClearCache();
			Time.ResetClock();
			Debug.ResetHandlers();
			PlayerPrefs.Unload();
		}

		// ---- instantiate ----

		internal static Object Instantiate(Object original)
		{
			var srcGo = original as GameObject;
			var srcComp = original as Component;
			if (srcGo == null && srcComp == null)
			{
				var o = (Object)CloneShallow(original);
				o.m_Name = original.m_Name + "(Clone)";
				return o;
			}
			if (srcGo == null) srcGo = srcComp.m_GameObject;
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			var clone = CloneTree(srcGo, null, map);
			clone.m_Name = srcGo.m_Name + "(Clone)";
			foreach (var pair in map)
			{
				var c = pair.Key as Component;
				if (c != null && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
			}
			RefreshTree(clone);
			return srcComp != null ? map[srcComp] : clone;
		}

		static object CloneShallow(Object o)
		{
			var m = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
			var c = (Object)m.Invoke(o, null);
			c.m_InstanceID = new Object().m_InstanceID;
			return c;
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.m_Name);
			go.m_ActiveSelf = src.m_ActiveSelf;
			go.m_Placeholder = src.m_Placeholder;
			go.tag = src.tag;
			go.layer = src.layer;
			var t = go.m_Transform;
			t.m_LocalPosition = src.m_Transform.m_LocalPosition;
			t.m_LocalRotation = src.m_Transform.m_LocalRotation;
			t.m_LocalScale = src.m_Transform.m_LocalScale;
			if (parent != null)
			{
				roots.Remove(go);
				t.m_Parent = parent;
				parent.m_Children.Add(t);
			}
			map[src] = go;
			map[src.m_Transform] = t;
			foreach (var c in src.m_Components)
			{
				if (c is Transform || c.m_Destroyed) continue;
				Component n;
				s_Constructing = go;
				try { n = (Component)Activator.CreateInstance(c.GetType(), true); }
				catch (Exception e) { Debug.LogException(e); continue; }
				finally { s_Constructing = null; }
				n.m_GameObject = go;
				go.m_Components.Add(n);
				var b = c as Behaviour;
				if (b != null) ((Behaviour)n).m_Enabled = b.m_Enabled;
				var mb = n as MonoBehaviour;
				if (mb != null) behaviours.Add(mb);
				map[c] = n;
			}
			foreach (var child in src.m_Transform.m_Children) CloneTree(child.m_GameObject, t, map);
			return go;
		}

		// Copies what the engine would serialize; references into the cloned tree are remapped.
		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			for (var t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				bool project = IsProjectType(t);
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsLiteral || (project && !IsInspectorField(f))) continue;
					if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					var v = CloneValue(f.GetValue(src), map, !project, 0);
					if (v != s_Skip) f.SetValue(dst, v);
				}
			}
		}

		static object CloneValue(object v, Dictionary<Object, Object> map, bool lenient, int depth)
		{
			if (v == null) return null;
			var o = v as Object;
			if (o != null) { Object m; return map.TryGetValue(o, out m) ? m : o; }
			var t = v.GetType();
			if (t.IsValueType || v is string) return v;
			if (v is Delegate || depth > 8) return lenient ? v : s_Skip;
			var arr = v as Array;
			if (arr != null && arr.Rank == 1)
			{
				var na = Array.CreateInstance(t.GetElementType(), arr.Length);
				for (int i = 0; i < arr.Length; i++)
				{
					var e = CloneValue(arr.GetValue(i), map, lenient, depth + 1);
					if (e == s_Skip) return lenient ? v : s_Skip;
					na.SetValue(e, i);
				}
				return na;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var src = (IList)v;
				var nl = (IList)Activator.CreateInstance(t);
				foreach (var item in src)
				{
					var e = CloneValue(item, map, lenient, depth + 1);
					if (e == s_Skip) return lenient ? v : s_Skip;
					nl.Add(e);
				}
				return nl;
			}
			if (t.IsDefined(typeof(SerializableAttribute), false) && IsProjectOrPlugin(t))
			{
				object n;
				try { n = Activator.CreateInstance(t, true); } catch { return lenient ? v : s_Skip; }
				for (var bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
					foreach (var f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (f.IsLiteral || f.IsInitOnly || !IsInspectorField(f)) continue;
						var e = CloneValue(f.GetValue(v), map, lenient, depth + 1);
						if (e != s_Skip) f.SetValue(n, e);
					}
				return n;
			}
			return lenient ? v : s_Skip;
		}

		static bool IsProjectOrPlugin(Type t)
		{
			string n = t.Assembly.GetName().Name;
			return IsProjectType(t) || n == "Assembly-CSharp-firstpass" || n == "UnityEngine";
		}
	}
}
