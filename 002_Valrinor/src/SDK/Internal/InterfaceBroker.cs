/*
 * Picks one request backend for the running platform at startup and sends every service call
 * through it. The high-level Request and RequestAsync overloads build a request context holding
 * the uri, the arguments, the caller's callback and a future. The low-level Request then logs the
 * call under a random id and either uses the backend's asynchronous path or runs its synchronous
 * call through Async.RunAsync. A wrapping callback copies the reply's code and description into a
 * result, runs the caller's handlers and then produces the future. Initialize must run before any
 * request, because impl and notifyReceiver are static and shared by every caller.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Valrinor.Base;
using Valrinor.SDK.Editor;

namespace Valrinor.SDK.Internal
{
    internal class InterfaceBroker
    {
        /// <summary>
        /// Null until Initialize runs; Request checks it and throws InvalidOperationException while
        /// it is null.
        /// </summary>
        internal static IRequestable impl = null;
        /// <summary>
        /// Holds the same object as impl when the backend also implements INotifiable, otherwise
        /// null; NotifyResponse drops messages while it is null.
        /// </summary>
        internal static INotifiable notifyReceiver = null;

        /// <summary>
        /// On Android the Async backend is tried first, and InterfaceBrokerNative is the fallback
        /// when Create returns null. iOS uses the native library, and the Windows editor uses the
        /// dummy only when NZSharedData.UseSimulation is set. Every other platform gets
        /// InterfaceBrokerNative.
        /// </summary>
        public static void Initialize()
        {
            switch (UnityEngine.Application.platform)
            {
                case UnityEngine.RuntimePlatform.Android:
                    impl = InterfaceBrokerAsync.Create();
                    if (impl == null) impl = InterfaceBrokerNative.Create();
                    break;

                case UnityEngine.RuntimePlatform.IPhonePlayer:
                    impl = InterfaceBrokerIos.Create();
                    break;

                case UnityEngine.RuntimePlatform.WindowsEditor:
                    if (NZSharedData.UseSimulation)
                        impl = new InterfaceBrokerDummy();
                    else
                        impl = InterfaceBrokerNative.Create();

                    break;

                default:
                    impl = InterfaceBrokerNative.Create();
                    break;
            }

            // The as cast yields null instead of throwing when the backend has no notification
            // support.
            notifyReceiver = impl as INotifiable;

            NZDebug.Verbose("impl : " + impl.GetType().Name);
            if (notifyReceiver != null)
                NZDebug.Verbose("receiver : " + notifyReceiver.GetType().Name);
            else
                NZDebug.Verbose("receiver not found");
        }

        #region request/response

        /// <summary>
        /// ctx is passed unchanged to the backend, and the raw result reaches _callback through a
        /// wrapper that logs it under the same request id.
        /// </summary>
        public static void Request<T>(NZRequestContext<T> ctx, NZRawRequest request, Action<NZRawResult> _callback)
        {
            // The id only pairs this request's log line with the log line of its response.
            var requestId = new Random().Next();
            var currentTId = Thread.CurrentThread.ManagedThreadId;

            NZDebug.Verbose("request[rid" + requestId + "][tid" + currentTId + "] : " + request.BuildForProtocolV1());

            // The request is logged before this check, so even a rejected request appears in the
            // log; the high-level Request catches the exception and turns it into a
            // ClientException result.
            if (impl == null)
            {
                NZDebug.Warning("InterfaceBroker::Request - not initialized, request ignored");
                throw new InvalidOperationException("ValrinorSDK not initialized");
            }

            Action<NZRawResult> callback = (response) =>
            {
                NZDebug.Verbose("response[rid" + requestId + "] : " + response.rawstring);
                if (_callback != null)
                    _callback.Invoke(response);
                else
                    NZDebug.Verbose("Callback -> null");
            };

            // Backends without an asynchronous path block, so their synchronous call goes through
            // Async.RunAsync, which hands its return value to callback.
            if (impl.isAsyncSupported)
            {
                impl.AsynchronousRequest(ctx, request, callback);
            }
            else
            {
                Async.RunAsync(() => impl.SynchronousRequest(ctx, request), callback);
            }
        }

        public static void RegisterNotiHandler(string uri, Action<NZRawResult> callback)
        {
            NZDebug.Verbose("InterfaceBroker::RegisterNotiHandler - " + uri);
            impl.RegisterNotiHandler(uri, callback);
        }

        public static void UnregisterNotiHandler(string uri)
        {
            NZDebug.Verbose("InterfaceBroker::UnregisterNotiHandler - " + uri);
            impl.UnregisterNotiHandler(uri);
        }

        public static void DowngradeProtocol()
        {
            if (impl is InterfaceBrokerWebsocket)
            {
            }
        }

        /// <summary>
        /// Entry point for pushed messages; without an INotifiable backend the message is only
        /// logged as a warning.
        /// </summary>
        public static void NotifyResponse(string response)
        {
            if (notifyReceiver == null)
            {
                NZDebug.Warning("NotifyReceiver -> null : " + response);
                return;
            }

            notifyReceiver.OnResponse(response);
        }

        #endregion

        #region High Level Interface

        /// <summary>
        /// Any exception thrown while starting the request is logged and produced as a
        /// ClientException carrying e.ToString() on the context's future, with content first. On
        /// this path the caller's callback is not invoked.
        /// </summary>
        public static void Request<T>(NZRequestContext<T> ctx, Action<NZRawResult> callback)
        {
            //Create raw request
            var rawrequest = new NZRawRequest()
            {
                scheme = ctx.uri,
                content = ctx.args
            };

            try
            {
                Request<T>(ctx, rawrequest, callback);
            }
            catch (Exception e)
            {
                NZDebug.Exception(e);

                if (ctx.futureWithContent != null)
                    ctx.futureWithContent.Produce(new NZResult<T>(NZResult.NZResultCode.ClientException, e.ToString()));
                else if (ctx.futureWithoutContent != null)
                    ctx.futureWithoutContent.Produce(new NZResult(NZResult.NZResultCode.ClientException, e.ToString()));

                NZDebug.Verbose("PRODUCED");
            }
        }

        public static Future<NZResult<T>> Request<T>(string uri, Func<Dictionary<string, object>> initializer, Func<int, string, Dictionary<string, object>, T> responseHandler, Action<NZResult> exceptionHandler)
        {
            return RequestAsync<T>(uri, initializer, responseHandler, exceptionHandler, callback: null);
        }

        public static Future<NZResult<T>> Request<T>(string uri, Func<Dictionary<string, object>> parameters, Func<int, string, Dictionary<string, object>, T> transform)
        {
            return RequestAsync<T>(uri, parameters, transform, null, callback: null);
        }

        public static Future<NZResult> Request(string uri, Func<Dictionary<string, object>> initializer)
        {
            return RequestAsync(uri, initializer, responseHandler: null, exceptionHandler: null, callback: null);
        }

        /// <summary>
        /// initializer runs at once on the calling thread to build the arguments. The response
        /// lambda fills one shared result: code and description are copied first, then
        /// responseHandler turns the raw content into T. A null raw result also lands in the catch
        /// block, because reading its code throws.
        /// </summary>
        public static Future<NZResult<T>> RequestAsync<T>(string uri, Func<Dictionary<string, object>> initializer, Func<int, string, Dictionary<string, object>, T> responseHandler, Action<NZResult> exceptionHandler, Action<NZResult<T>> callback)
        {
            NZResult<T> result = new NZResult<T>();
            Future<NZResult<T>> ft = new Future<NZResult<T>>();

            var ctx = new NZRequestContext<T>()
            {
                uri = uri,
                args = initializer(),
                callback = callback,
                futureWithContent = ft,
            };

            Request(ctx, (rawResult) =>
            {
                try
                {
                    result.code = rawResult.code;
                    result.description = rawResult.description;
                    result.content = responseHandler(result.code, result.description, rawResult.content);
                }
                catch (Exception e)
                {
                    // The result is rewritten to ClientException, with the uri and the message
                    // joined by CRLF. Only when no exceptionHandler is given is an error log sent;
                    // otherwise exceptionHandler receives the result.
                    result.code = NZResult.NZResultCode.ClientException;
                    result.description = uri + "\r\n" + e.Message;
                    if (exceptionHandler == null)
                    {
                        SendAPIErrorLog(uri, result);
                        UnityEngine.Debug.LogException(e);
                    }
                    else
                    {
                        exceptionHandler(result);
                    }
                }

                // callback runs before ft is produced, so anything waiting on the future sees a
                // result the callback has already received.
                if (callback != null)
                    callback(result);

                ft.Produce(result);
            });

            return ft;
        }

        public static Future<NZResult> Request(string uri, Func<Dictionary<string, object>> initializer, Action<NZResult> exceptionHandler)
        {
            // Because responseHandler is null and T cannot be inferred, this resolves to the
            // non-generic RequestAsync that takes Action<int, string>.
            return RequestAsync(uri, initializer, responseHandler: null, exceptionHandler: exceptionHandler, callback: null);
        }

        public static Future<NZResult> RequestAsync(string uri, Func<Dictionary<string, object>> initializer, Action<NZResult> exceptionHandler, Action<NZResult> callback)
        {
            return RequestAsync(uri, initializer, responseHandler: null, exceptionHandler: exceptionHandler, callback: callback);
        }

        public static Future<NZResult> Request(string uri, Func<Dictionary<string, object>> initializer, Action<int, string> responseHandler, Action<NZResult> exceptionHandler)
        {
            return RequestAsync(uri, initializer, responseHandler, exceptionHandler, callback: null);
        }

        /// <summary>
        /// Variant without content: the reply's content is ignored and only code and description
        /// reach the caller. The error path matches the generic overload.
        /// </summary>
        public static Future<NZResult> RequestAsync(string uri, Func<Dictionary<string, object>> initializer, Action<int, string> responseHandler, Action<NZResult> exceptionHandler, Action<NZResult> callback)
        {
            NZResult result = new NZResult();
            Future<NZResult> ft = new Future<NZResult>();

            var ctx = new NZRequestContext<object>()
            {
                uri = uri,
                args = initializer(),
                callback = (callback == null) ? null : new Action<NZResult<object>>((x) => callback(x)),
                futureWithoutContent = ft,
            };

            Request(ctx, (rawResult) =>
            {
                try
                {
                    result.code = rawResult.code;
                    result.description = rawResult.description;
                    if (responseHandler != null)
                    {
                        responseHandler(result.code, result.description);
                    }
                }
                catch (Exception e)
                {
                    result.code = NZResult.NZResultCode.ClientException;
                    result.description = uri + "\r\n" + e.Message;
                    if (exceptionHandler == null)
                    {
                        SendAPIErrorLog(uri, result);
                        UnityEngine.Debug.LogException(e);
                    }
                    else
                    {
                        exceptionHandler(result);
                    }
                }

                if (callback != null)
                    callback(result);

                ft.Produce(result);
            });

            return ft;
        }

        /// <summary>
        /// Adapts a handler that takes code, description and content to the raw-result form the
        /// backend stores.
        /// </summary>
        public static void RegisterNotiHandler(string uri, Action<int, string, Dictionary<string, object>> responseHandler)
        {
            RegisterNotiHandler(uri, (result) =>
            {
                responseHandler(result.code, result.description, result.content);
            });
        }

        #endregion

        #region Utility

        /// <summary>
        /// Requests whose uri contains SendLog are skipped, so a failing log call does not trigger
        /// yet another log call.
        /// </summary>
        static private void SendAPIErrorLog(string uri, NZResult result)
        {
            if (uri.Contains("SendLog"))
                return;

            NZDebug.Debug("InterfaceBroker::SendAPIErrorLog : " + uri);

            // The log entry nests the result's code and description under a result key.
            NZLogBucket.WriteBasicLog("unityAPIError", uri, "", new Dictionary<string, object>()
            {
                {"result", new Dictionary<string, object>()
                    {
                        {"code", result.code}, 
                        {"description", result.description}
                    }
                }
            });
        }

        #endregion
    }
}
