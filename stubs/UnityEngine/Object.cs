// Stand-in for the Unity engine: UnityEngine.Object (destroyed objects compare equal to null, Destroy, Instantiate, Find).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Object
	{
		static int s_NextId;
		internal int m_InstanceID = System.Threading.Interlocked.Increment(ref s_NextId);
		internal volatile bool m_Destroyed;
		internal string m_Name = "";

		public string name
		{
			get { var c = this as Component; return c != null ? (c.m_GameObject != null ? c.m_GameObject.m_Name : "") : m_Name; }
			set { var c = this as Component; if (c != null) { if (c.m_GameObject != null) c.m_GameObject.m_Name = value; } else m_Name = value; }
		}

		public int GetInstanceID() { return m_InstanceID; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public override int GetHashCode() { return m_InstanceID; }
		public override bool Equals(object other)
		{
			if (other != null && !(other is Object)) return false;
			return this == (Object)other;
		}

		static bool IsNull(Object o) { return (object)o == null || o.m_Destroyed; }
		public static bool operator ==(Object x, Object y)
		{
			bool xn = IsNull(x), yn = IsNull(y);
			if (xn || yn) return xn && yn;
			return ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public static implicit operator bool(Object exists) { return !IsNull(exists); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			Engine.QueueDestroy(obj, t);
		}
		public static void DestroyObject(Object obj) { Destroy(obj, 0f); }
		public static void DestroyObject(Object obj, float t) { Destroy(obj, t); }
		public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { Engine.DestroyNow(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject;
			var c = target as Component;
			if (go == null && c != null) go = c.m_GameObject;
			if (IsNull(go)) return;
			go.transform.root.gameObject.m_KeepOnLoad = true;
		}

		public static Object Instantiate(Object original)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			return Engine.Instantiate(original);
		}
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type type) { return Engine.FindObjectOfType(type); }
		public static Object[] FindObjectsOfType(Type type) { return Engine.FindObjectsOfType(type).ToArray(); }
		public static T[] FindObjectsOfType<T>() where T : Object { return Engine.FindObjectsOfType(typeof(T)).ConvertAll(o => (T)o).ToArray(); }
	}
}
