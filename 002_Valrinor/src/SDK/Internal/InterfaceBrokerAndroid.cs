/*
 * Sends requests to a Java plugin class by calling its static request method with the current
 * Unity activity and the request in protocol V1 form, then parses the returned string into a raw
 * result. Create resolves the UnityPlayer class, the plugin class and the activity into static
 * fields that every instance shares. The class reports no asynchronous support, so a caller that
 * honours isAsyncSupported goes through SynchronousRequest; it has no notification support.
 */
using System;
using System.Diagnostics;
using Valrinor.Base;

namespace Valrinor.SDK.Internal
{
    internal sealed class InterfaceBrokerAndroid : IRequestable
    {
        private static DynamicAndroidJavaClass unity = null;
        private static DynamicAndroidJavaClass plugin = null;
        private static object activity = null;
        /// <summary>
        /// Set only after all three lookups succeed, so a failed lookup leaves it false and
        /// SynchronousRequest calls Initialize again.
        /// </summary>
        private static bool initialized = false;
        private static string targetKlassName = "com.drararen.valrinor.broker.InterfaceBrokerManager";

        public static InterfaceBrokerAndroid Create()
        {
            var instance = new InterfaceBrokerAndroid();
            instance.Initialize();

            return instance;
        }

        private void Initialize()
        {
            // These System.Diagnostics asserts are compiled out without DEBUG. SynchronousRequest
            // calls Initialize again only while initialized is false, so the first assert holds
            // there.
            Debug.Assert(!initialized);
            Debug.Assert(UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android);
            NZDebug.Verbose("InterfaceBrokerAndroid::Initialize");

            try
            {
                unity = new DynamicAndroidJavaClass("com.unity3d.player.UnityPlayer");
                plugin = new DynamicAndroidJavaClass(targetKlassName);
                // currentActivity is a static field on UnityPlayer; it is read as a Java object
                // handle and stored untyped.
                activity = unity.GetStatic("currentActivity", DynamicAndroidJavaClass.GetAndroidJavaObjectType());
                initialized = true;
            }
            catch (Exception e)
            {
                NZDebug.Exception(e);
            }
        }

        #region IGalraLin Implementation

        public bool isAsyncSupported
        {
            get { return false; }
        }

        public string protocolVersion
        {
            get { return ProtocolVersion.V1; }
        }

        public NZRawResult SynchronousRequest<T>(NZRequestContext<T> ctx, NZRawRequest request)
        {
            if (!initialized)
            {
                // Initialize runs through Async.RunAsync and Acquire(false) is called on the
                // returned handle. If it fails again, activity stays null and the check below
                // returns null.
                Async.RunAsync(() => Initialize()).Acquire(false);
            }

            if (activity == null)
            {
                NZDebug.Error("Cannot find current android activity.");
                // The broker's response handling turns a null result into a ClientException,
                // because reading its code throws.
                return null;
            }

            string response = plugin.CallStatic<string>("request", activity, request.BuildForProtocolV1());
            var responseObject = NZRawResult.CreateFromProtocolV1(response);
            return responseObject;
        }

        public void AsynchronousRequest<T>(NZRequestContext<T> ctx, NZRawRequest request, Action<NZRawResult> callback)
        {
            if (activity == null)
            {
                NZDebug.Error("Cannot find current android activity.");
                callback(null);
                return;
            }

            callback(null);
        }

        public void RegisterNotiHandler(string uri, Action<NZRawResult> callback)
        {
            NZDebug.Warning("NotiHandler not supported on this impl");
        }

        public void UnregisterNotiHandler(string uri)
        {
            NZDebug.Warning("NotiHandler not supported on this impl");
        }

        #endregion
    }
}
