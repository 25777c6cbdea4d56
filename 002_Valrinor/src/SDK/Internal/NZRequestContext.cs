/*
 * Carries results back to callers and runs work off the main thread. NZRequestContext delivers one
 * result to its callback and futures via the main-thread queue; Future<T> is a single-assignment
 * slot that a worker fills with Produce and any thread waits on with Acquire. Async runs tasks
 * through asyncManager.RunAsync, turning thrown exceptions into ClientException results in the
 * overloads that catch, and passes the result to a main-thread callback or a returned Future.
 * Since results often travel through the main-thread queue, Acquire keeps flushing that queue
 * while it waits.
 */
using System;
using System.Collections.Generic;
using Valrinor.Base;

namespace Valrinor.SDK.Internal
{
    internal class NZRequestContext<T> {
        public string uri { get; set; }
        public Dictionary<string, object> args { get; set; }
        public Action<NZResult<T>> callback { get; set; }
        public Future<NZResult<T>> futureWithContent { get; set; }
        public Future<NZResult> futureWithoutContent { get; set; }

        public void Produce(NZResult<T> result) {
            NZDebug.Verbose("NZRequestContext<" + typeof(T).Name + ">::Produce : " + result);

            // Deliveries are queued rather than run here, so callbacks and futures get the result
            // on the main thread; a main thread blocked in Future.Acquire receives it through the
            // flush in that loop.
            NZApplication.asyncManager.QueueOnMainThread(() => {
                if (callback != null) callback(result);
                if (futureWithContent != null) futureWithContent.Produce(result);
                if (futureWithoutContent != null) futureWithoutContent.Produce(result);
            });
        }
    }

    internal sealed class Future<T> {
        #region stress test
        /// <summary>
        /// Static fields of a generic class are per closed type, so this counts blocked Acquire
        /// calls across every Future of the same T.
        /// </summary>
        private static int stress = 0;
        private static int stressThreshold = 20;
        #endregion

        private T storage;
        private Object m = new Object();
        private bool hasValue = false;

        /// <summary>
        /// Produce (Used by task thread. Notify value to waiting thread.)
        /// </summary>
        public void Produce(T value) {
            NZDebug.Verbose("Future<" + typeof(T).Name + ">::Produce : " + value);

            // A Future is filled once; a second Produce throws.
            if (hasValue) {
                throw new InvalidOperationException("already has value");
            }

            lock (m) {
                storage = value;
                hasValue = true;
                if (stress > 0) stress--;
                // Pulse wakes a waiter in Acquire early; the 50 ms timed wait there would pick the
                // value up anyway.
                System.Threading.Monitor.Pulse(m);
            }
        }

        /// <summary>
        /// Acquire (Used by anywhere. will be blocked until Produce is performed.)
        /// </summary>
        public T Acquire(bool exceptionOnMainThread = false) {
            NZDebug.Verbose("Future<" + typeof(T).Name + ">::BeginAcquire - STRESS : " + stress);

            // Only logs; Acquire carries on once the count reaches 20.
            if (!(stress < stressThreshold)) NZDebug.Error("Future::Stress over 20 - something went wrong. (current : " + stress + ")");

            if (exceptionOnMainThread && NZAsyncManager.isMainThread) {
                NZDebug.Error("This API cannot be performed on main-thread. You may consider to use async version of it.");
                throw new InvalidOperationException("This API cannot be performed on main-thread. You may consider to use async version of it.");
            }

            // An already filled Future returns without taking the lock.
            if (!hasValue) {
                lock (m) {
                    stress++;
                    while (!hasValue) {
                        // Wait releases m while sleeping so Produce can take it; the 50 ms timeout
                        // brings the loop back to flush queued actions even without a pulse.
                        System.Threading.Monitor.Wait(m, 50);
                        // Runs main-thread work queued in the meantime, so a result delivered
                        // through QueueOnMainThread, as NZRequestContext.Produce does, can arrive
                        // while the main thread is the one waiting.
                        NZApplication.asyncManager.FlushQueuedActions();
                        // with the desktop broker GalraLin's answers also wait for the main thread, which waits here
                        if (NZAsyncManager.isMainThread && InterfaceBroker.impl is InterfaceBrokerNative) GalraLin.Internal.NZLifecycleListener.Notify(GalraLin.Internal.NZLifecycleEvent.Update);
                    }
                }
            }

            NZDebug.Verbose("Future<" + typeof(T).Name + ">::EndAcquire");
            return storage;
        }
    }

    internal sealed class Async {
        public static void RunAsync<T>(Func<NZResult<T>> task, Action<NZResult<T>> callback) {
            if (NZApplication.asyncManager == null) {
                NZDebug.Error("AsyncManager.instance is null");
                return;
            }

            // The task runs through asyncManager.RunAsync; an exception becomes a ClientException
            // result holding e.ToString(), and TestEnv.safeRelease runs after each attempt, thrown
            // or not.
            NZApplication.asyncManager.RunAsync(() => {
                NZResult<T> result;
                try {
                    result = task();
                }
                catch (Exception e) {
                    result = new NZResult<T>(NZResult.NZResultCode.ClientException, e.ToString());
                }
                finally {
                    TestEnv.safeRelease();
                }

                // The callback is queued for the main thread; a null callback drops the result.
                NZApplication.asyncManager.QueueOnMainThread(() => {
                    if (callback != null) callback(result);
                });
            });
        }

        public static void RunAsync<T>(Func<NZResult<T>> task, Action<NZResult, T> callback) {
            if (NZApplication.asyncManager == null) {
                NZDebug.Error("AsyncManager.instance is null");
                return;
            }

            NZApplication.asyncManager.RunAsync(() => {
                NZResult<T> result;
                try {
                    result = task();
                }
                catch (Exception e) {
                    result = new NZResult<T>(NZResult.NZResultCode.ClientException, e.ToString());
                }
                finally {
                    TestEnv.safeRelease();
                }

                NZApplication.asyncManager.QueueOnMainThread(() => {
                    // Same flow as above, but the callback gets the result and result.content as
                    // separate arguments.
                    if (callback != null) callback(result, result.content);
                });
            });
        }
        public static void RunAsync(Func<NZResult> task, Action<NZResult> callback) {
            if (NZApplication.asyncManager == null) {
                NZDebug.Error("AsyncManager.instance is null");
                return;
            }

            NZApplication.asyncManager.RunAsync(() => {
                NZResult result;
                try {
                    result = task();
                }
                catch (Exception e) {
                    result = new NZResult(NZResult.NZResultCode.ClientException, e.ToString());
                }
                finally {
                    TestEnv.safeRelease();
                }

                NZApplication.asyncManager.QueueOnMainThread(() => {
                    if (callback != null) callback(result);
                });
            });
        }

        public static void RunAsync<T>(Func<T> task, Action<T> callback) {
            if (NZApplication.asyncManager == null) {
                NZDebug.Error("AsyncManager.instance is null");
            }

            NZApplication.asyncManager.RunAsync(() => {
                // The task's value is passed on as is, with no NZResult wrapping.
                var result = task();

                NZApplication.asyncManager.QueueOnMainThread(() => {
                    if (callback != null) callback(result);
                });
            });
        }


        public static Future<NZResult<T>> RunAsync<T>(Func<NZResult<T>> task) {
            if (NZApplication.asyncManager == null) {
                NZDebug.Error("AsyncManager.instance is null");
                return null;
            }

            // The Future is returned at once; the caller reads the result with Acquire, which
            // blocks until the worker calls Produce.
            var ft = new Future<NZResult<T>>();
            NZApplication.asyncManager.RunAsync(() => {
                NZResult<T> result;
                try {
                    result = task();
                }
                catch (Exception e) {
                    result = new NZResult<T>(NZResult.NZResultCode.ClientException, e.ToString());
                }
                finally {
                    TestEnv.safeRelease();
                }
                // Produce runs on the worker thread rather than through the main-thread queue.
                ft.Produce(result);
            });
            return ft;
        }
        public static Future<NZResult> RunAsync(Func<NZResult> task) {
            if (NZApplication.asyncManager == null) {
                NZDebug.Error("AsyncManager.instance is null");
                return null;
            }

            var ft = new Future<NZResult>();
            NZApplication.asyncManager.RunAsync(() => {
                NZResult result;
                try {
                    result = task();
                }
                catch (Exception e) {
                    result = new NZResult(NZResult.NZResultCode.ClientException, e.ToString());
                }
                finally {
                    TestEnv.safeRelease();
                }

                ft.Produce(result);
            });
            return ft;
        }

        public static Future<T> RunAsync<T>(Func<T> task) {
            if (NZApplication.asyncManager == null) {
                NZDebug.Error("AsyncManager.instance is null");
                return null;
            }

            var ft = new Future<T>();
            NZApplication.asyncManager.RunAsync(() => {
                T result = task();
                ft.Produce(result);
            });
            return ft;
        }

        public static Future<object> RunAsync(System.Action task) {
            if (NZApplication.asyncManager == null) {
                NZDebug.Error("AsyncManager.instance is null");
                return null;
            }

            var ft = new Future<object>();
            NZApplication.asyncManager.RunAsync(() => {
                task();
                // An Action has no value, so a fresh object marks completion.
                ft.Produce(new object());
            });
            return ft;
        }
    }
}
