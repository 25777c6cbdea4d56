/*
 * Sends SDK requests to an Android Java plugin, pairing a synchronous broker for blocking calls
 * with a pool that passes requests on asynchronously. Create wires the pool, the synchronous
 * broker and the notification handler that every other method uses. AsynchronousRequest runs the
 * blocking path on the main thread when the context has no callback, and otherwise hands the
 * request to the pool. Response strings given to OnResponse go to the pool, whose override parses
 * them in protocol V2 form and publishes notification messages to handlers registered by URI.
 */
using System;
using Valrinor.Base;
using Valrinor.Internal;
using UnityEngine;
using Valrinor.SDK.Internal.Broker;

namespace Valrinor.SDK.Internal
{
    internal class InterfaceBrokerAsync : IRequestable, INotifiable
    {
        AsyncRequestPool pool { get; set; }
        InterfaceBrokerAndroid syncImpl { get; set; }
        NotificationHandler notiHandler { get; set; }

        public bool isAsyncSupported
        {
            get
            {
                return true;
            }
        }

        // Implemented by IRequestable
        public string protocolVersion
        {
            get
            {
                return ProtocolVersion.V2;
            }
        }

        /// <summary>
        /// The members have private setters and no constructor sets them, so an object made without
        /// Create has a null pool, broker and handler. Building the pool also resolves the Java
        /// classes and current activity.
        /// </summary>
        public static InterfaceBrokerAsync Create()
        {
            var broker = new InterfaceBrokerAsync();
            broker.pool = new AsyncRequestPool(broker);
            broker.syncImpl = InterfaceBrokerAndroid.Create();
            broker.notiHandler = new NotificationHandler();
            return broker;
        }

        // Implemented by IRequestable
        public void AsynchronousRequest<T>(NZRequestContext<T> ctx, NZRawRequest req, Action<NZRawResult> callback)
        {
            NZDebug.Verbose(ctx.uri + " /  IsMainThread : " + NZAsyncManager.isMainThread);
            // Takes the blocking path only on the main thread when the context carries no callback
            // of its own, and the given callback then runs before this method returns; every other
            // case hands the request and callback to the pool.
            if (NZAsyncManager.isMainThread && ctx.callback == null)
            {
                var syncResult = this.SynchronousRequest(ctx, req);
                callback(syncResult);
            }
            else
                pool.Request(req, callback);
        }
        public void RegisterNotiHandler(string uri, Action<NZRawResult> callback)
        {
            notiHandler.RegisterNotificationHandler(uri, callback);
        }
        public void UnregisterNotiHandler(string uri)
        {
            notiHandler.UnregisterNotificationHandler(uri);
        }
        // Implemented by IRequestable
        public NZRawResult SynchronousRequest<T>(NZRequestContext<T> ctx, NZRawRequest req)
        {
            return syncImpl.SynchronousRequest(ctx, req);
        }

        // Implemnted by INotifiable
        public void OnResponse(string response)
        {
            pool.ProcessResponse(response);
        }
        public void OnMessage(NZRawResult message)
        {
            notiHandler.PublishMessage(message);
        }

        /// <summary>
        /// Its Java handles are static, shared by all pool objects and overwritten each time a pool
        /// is constructed.
        /// </summary>
        private class AsyncRequestPool : RequestPool
        {
            static bool initialized = false;
            static string targetKlassName = "com.drararen.valrinor.broker.InterfaceBrokerManager";
            static DynamicAndroidJavaClass unity;
            static DynamicAndroidJavaClass plugin;
            static System.Object activity;

            InterfaceBrokerAsync parent { get; set; }

            public AsyncRequestPool(InterfaceBrokerAsync _parent)
            {
                parent = _parent;
                unity = new DynamicAndroidJavaClass("com.unity3d.player.UnityPlayer");
                plugin = new DynamicAndroidJavaClass(targetKlassName);
                activity = unity.GetStatic("currentActivity", DynamicAndroidJavaClass.GetAndroidJavaObjectType());
            }
            // Implemented by RequestPool
            public override void OnRequest(NZRawRequest request)
            {

                // Threads other than Unity's main thread are attached to the Java VM around the
                // call and detached right after it.
                if (!NZAsyncManager.isMainThread)
                    DynamicAndroidJavaClass.AttachThread();

                NZDebug.Verbose("OnRequest : " + request.scheme);
                // request2 receives the current activity and the request serialized in protocol V2
                // form.
                plugin.CallStatic("request2", activity, request.BuildForProtocolV2()); // call plain java static request function.
                
                if (!NZAsyncManager.isMainThread)
                    DynamicAndroidJavaClass.DetachThread();

            }

            public override NZRawResult OnResponse(string response)
            {
                NZDebug.Verbose("OnResponse : " + response);
                var rawResult = NZRawResult.CreateFromProtocolV2(response);
                // A notification message is published to the URI handlers and still returned to
                // the caller like any other result.
                if (rawResult.isNotiMessage)
                {
                    parent.OnMessage(rawResult);
                }
                return rawResult;
            }
             
        }
    }
}
