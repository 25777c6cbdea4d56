/*
 * Lets game code send raw session requests through the interface broker and receive online push
 * messages. Push listeners live in one static list. The first registration also installs a single
 * broker notification handler that passes each message to every listener in the list. Request
 * packs its arguments for the Session.request URI and returns what the broker yields. The callback
 * overloads run that same call through Async.RunAsync.
 */
using System;
using System.Collections.Generic;
using Valrinor.Base;
using Valrinor.Internal;
using Valrinor.SDK.Internal;

namespace Valrinor.SDK
{
    public sealed class NZSession
    {
        private static List<Action<Dictionary<string, object>>> listeners = new List<Action<Dictionary<string, object>>>();
        private static bool registered = false;

        public static void RegisterOnlinePushListener(Action<Dictionary<string, object>> listener) {
            // The flag is checked and set under the lock, so only the first caller goes on to
            // install the broker handler; later callers only add to the list.
            lock (NZSession.listeners) {
                NZSession.listeners.Add(listener);

                if (NZSession.registered) {
                    return;
                }

                NZSession.registered = true;
            }
            
            InterfaceBroker
                .RegisterNotiHandler("Noti://Session.notifyOnlinePushMessage",
                    (int code, string description, Dictionary<string, object> contents) => {
                        // The same message dictionary is passed to every listener, so a listener
                        // that changes it affects the listeners after it.
                        Dictionary<string, object> message = (Dictionary<string, object>)contents["message"];
                        NZLockGuard.Lock(listeners, delegate() {
                            foreach (Action<Dictionary<string, object>> eachListener in listeners) {
                                eachListener(message);
                            }
                        });
                    });
                
        }

        public static void UnregisterOnlinePushListener(Action<Dictionary<string, object>> listener) {
            NZLockGuard.Lock(listeners, delegate() {
                // List.Remove drops only the first matching delegate, so a listener added twice is
                // called twice and must be removed twice.
                NZSession.listeners.Remove(listener);    
            });
        }

        internal static void UnregisterOnlinePushListeners()
        {
            // Clearing the list does not reset registered, so the handler installed earlier stays
            // and serves listeners added later.
            NZDebug.Verbose("NZSession::UnregisterOnlinePushListeners");
            NZLockGuard.Lock(listeners, delegate() {
                listeners.Clear();
            });
        }

        public static NZResult<Dictionary<string, object>> Request(string uri, Dictionary<string, object> header, Dictionary<string, object> body, long timeout)
        {
            using (new Logger())
            {
                return InterfaceBroker
                    .Request(
                        uri: "Valrinor://Session.request",
                        parameters: () =>
                        {
                            Dictionary<string, object> retval = new Dictionary<string, object>();
                            retval.Add("uri", uri);
                            retval.Add("header", header);
                            retval.Add("body", body);
                            retval.Add("timeout", timeout);

                            return retval;
                        },
                        transform: (int code, string description, Dictionary<string, object> contents) =>
                        {
                            // A non-success code yields an empty dictionary as content rather than
                            // null, so callers should check the code before reading the response.
                            if (code == NZResult.NZResultCode.Success)
                                return (Dictionary<string, object>)(contents["response"]);
                            else
                                return new Dictionary<string, object>();
                        })
                    .Acquire(false);
            }
        }

        public static void Request(string uri, Dictionary<string, object> header, Dictionary<string, object> body, long timeout, Action<NZResult<Dictionary<string, object>>> callback)
        {
            // Same request as the blocking overload; this one and the next differ only in the
            // shape of the callback that receives the result.
            Async.RunAsync(delegate() { return NZSession.Request(uri, header, body, timeout); }, callback);
        }

        public static void Request(string uri, Dictionary<string, object> header, Dictionary<string, object> body, long timeout, Action<NZResult, Dictionary<string, object>> callback)
        {
            Async.RunAsync(delegate() { return NZSession.Request(uri, header, body, timeout); }, callback);
        }

    }
}
