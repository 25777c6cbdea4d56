/*
 * Reaches Unity's Android Java bridge only through reflection, loading
 * UnityEngine.AndroidJavaClass, AndroidJavaObject and AndroidJNI by assembly-qualified name at run
 * time. Each instance wraps one Java class; GetStatic and CallStatic find the matching generic or
 * non-generic method on it and invoke it on the wrapped object. AttachThread and DetachThread call
 * the JNI thread methods and keep a per-thread flag in step with them.
 */
using System;
using System.Linq;

namespace Valrinor.SDK.Internal{
    /// <summary>
    /// DynamicAndroidJavaClass
    /// </summary>
    public class DynamicAndroidJavaClass
    {
        /// <summary>
        /// ThreadStatic gives each thread its own copy; the initializer runs only on the thread
        /// that initializes the class, and other threads start at the default, which is also false.
        /// </summary>
        [ThreadStatic]
        public static bool isJNISafeThread = false;

        #region Attach thread to JVM
        public static int AttachThread()
        {
            Type type = GetAndroidJNIObjectType();
            isJNISafeThread = true;
            return (int)type.GetMethod("AttachCurrentThread").Invoke(null, null);
        }
        #endregion

        public static int DetachThread()
        {
            Type type = GetAndroidJNIObjectType();
            isJNISafeThread = false;
            return (int)type.GetMethod("DetachCurrentThread").Invoke(null, null);
        }

        private object instance;
        private Type type;

        public static Type GetAndroidJavaObjectType()
        {
            // Type.GetType returns null when the type or the UnityEngine assembly can't be found,
            // so callers then fail on a null Type.
            return Type.GetType("UnityEngine.AndroidJavaObject, UnityEngine");
        }

        public static Type GetAndroidJNIObjectType()
        {
            return Type.GetType("UnityEngine.AndroidJNI, UnityEngine");
        }
        
        public DynamicAndroidJavaClass(string name)
        {
            type = Type.GetType("UnityEngine.AndroidJavaClass, UnityEngine");
            try
            {
                instance = Activator.CreateInstance(type, new object[] { name });
                if(instance == null)
                {
                    // Sends a null result into the catch so it gets logged; instance stays null
                    // and later calls on it fail.
                    throw new Exception();
                }
            }
            catch (Exception e)
            {
                Valrinor.Base.NZDebug.Exception(e);
            }
        }

        public T GetStatic<T>(string name)
        {
            return (T)this.GetStatic(name, typeof(T));
        }

        public object GetStatic(string name, Type type)
        {
            // Closes AndroidJavaClass.GetStatic<T> over the requested type, e.g. AndroidJavaObject
            // for currentActivity, then invokes it on the wrapped instance.
            System.Reflection.MethodInfo methodInfo = this.type.GetMethod("GetStatic")
                .MakeGenericMethod(new[] { type });
            return methodInfo.Invoke(this.instance, new object[] { name });
        }

        public T CallStatic<T>(String name, params object[] args)
        {
            return (T)this.CallStatic(name, typeof(T), args);
        }

        public void CallStatic(String name, params object[] args)
        {
            this.CallStatic(name, typeof(void), args);
        }

        public object CallStatic(String name, Type _type, params object[] args)
        {
            // Keeps the two-parameter (name, args) CallStatic: the non-generic one for void,
            // otherwise the generic one with one type parameter, closed over _type; First throws
            // if none matches.
            System.Reflection.MethodInfo methodInfo = type.GetMethods()
                .Where(m => m.Name == "CallStatic")
                .Select(m => new { Method = m, Params = m.GetParameters(), Args = m.GetGenericArguments() })
                .Where(x => _type == typeof(void) ? x.Params.Length == 2 && x.Args.Length == 0 : x.Params.Length == 2 && x.Args.Length == 1)
                .Select(x => _type == typeof(void) ? x.Method : x.Method.MakeGenericMethod(new[] { _type })).First();
            // args goes in as a single array so it binds to the params parameter instead of being
            // spread.
            return methodInfo.Invoke(this.instance, new object[] { name, args });
        }
    }
}
