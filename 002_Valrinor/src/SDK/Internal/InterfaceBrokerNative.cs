/*
 * Serves SDK requests by calling into the GalraLin and LorraVio assemblies through reflection.
 * Create loads both assemblies, hands the shared JSON settings and log sinks to NZPlatform,
 * signals StartOfWorld and spawns a persistent GameObject whose component forwards Update and
 * EndOfWorld lifecycle events. AsynchronousRequest answers from NZMock when a mock exists.
 * Otherwise it queues DispatchedJob on the main thread, which maps a scheme's host such as
 * Session.login to a type matching nzSession and a member login. DispatchedJob converts the
 * request content into typed arguments and wraps the SDK callback with CreateAction1 or
 * CreateAction2, so results return as NZRawResult. Notification URIs are bound directly to
 * GalraLin listeners.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.IO;

namespace Valrinor.SDK.Internal
{
    internal sealed class InterfaceBrokerNative : IRequestable
    {
        static InterfaceBrokerDummy mockupImpl = new InterfaceBrokerDummy();

        private static Assembly implAssembly { get; set; }
        private static Assembly unityAssembly { get; set; }
        /// <summary>
        /// DispatchedJob searches these assemblies in list order. The first assembly with a
        /// matching type that has a matching method or property handles the request.
        /// </summary>
        private static List<Assembly> assemblies { get; set; }

        /// <summary>
        /// Requests are served only through AsynchronousRequest, because SynchronousRequest throws.
        /// </summary>
        public bool isAsyncSupported { get { return true; } }
        public string protocolVersion { get { return ProtocolVersion.V2; } }

		#region Initializeation

		/// <summary>
		/// Each call overwrites the static assembly fields and creates another ValrinorNative
		/// GameObject.
		/// </summary>
		public static InterfaceBrokerNative Create()
        {
            InterfaceBrokerNative instance = new InterfaceBrokerNative();
            instance.Initialize();

            return instance;
        }

        private void Initialize()
        {
            Base.NZDebug.Verbose("InterfaceBrokerNative::Initialize()");
			// Each assembly is located through a type it is known to contain, so no file name
			// lookup is involved.
			implAssembly = Assembly.GetAssembly(typeof(GalraLin.Common.NZDebug));
			unityAssembly = Assembly.GetAssembly(typeof(LorraVio.Tag));



			if (implAssembly == null) Base.NZDebug.Error("Failed to load 'GalraLin'");
            else Base.NZDebug.Verbose("ImplAssembly : " + implAssembly);

            if (unityAssembly == null) Base.NZDebug.Error("Failed to load 'LorraVio'");
            else Base.NZDebug.Verbose("UnityAssembly : " + unityAssembly);

            // The order puts GalraLin before LorraVio, so a GalraLin type wins when both
            // assemblies hold a matching name.
            assemblies = new List<Assembly>() { implAssembly, unityAssembly };

			var json  = "";

			// In the editor the JSON is read straight from the project folder. In a player build
			// it must be packed under Resources as Valrinor/ValrinorSharedData; otherwise
			// Resources.Load returns null and reading .text throws.
			if (Application.isEditor) json = System.IO.File.ReadAllText("Assets/Resources/Valrinor/ValrinorSharedData.json");
			else json = Resources.Load<TextAsset>("Valrinor/ValrinorSharedData").text;

			// The settings and log hooks are assigned before StartOfWorld is notified, so the
			// platform already has them when it handles that event.
			GalraLin.Internal.NZPlatform.SharedData = json;
			GalraLin.Internal.NZPlatform.LogException = (e) => Base.NZDebug.Exception(e);
			GalraLin.Internal.NZPlatform.LogOutput = (e) => Base.NZDebug.Verbose(e);
			GalraLin.Internal.NZPlatform.LogDebug = (e) => Base.NZDebug.Debug(e);
			GalraLin.Internal.NZPlatform.LogWarning = (e) => Base.NZDebug.Warning(e);
			GalraLin.Internal.NZPlatform.LogError = (e) => Base.NZDebug.Error(e);

			GalraLin.Internal.NZLifecycleListener.Notify(GalraLin.Internal.NZLifecycleEvent.StartOfWorld);

			// DontDestroyOnLoad keeps the object across scene loads, so Update notifications
			// continue between scenes.
			var go = new GameObject("ValrinorNative");
			UnityEngine.Object.DontDestroyOnLoad(go);
			go.AddComponent<InterfaceBrokerNativeObject>();
        }
		#endregion

        private class InterfaceBrokerNativeObject : MonoBehaviour
        {
			/// <summary>
			/// Unity calls OnDisable when the component or its GameObject is disabled or destroyed,
			/// including at shutdown, which is when EndOfWorld goes out.
			/// </summary>
			void OnDisable()
			{
				GalraLin.Internal.NZLifecycleListener.Notify(GalraLin.Internal.NZLifecycleEvent.EndOfWorld);
			}

			/// <summary>
			/// Sends one Update lifecycle event per frame while the object is active.
			/// </summary>
			void Update()
			{
				GalraLin.Internal.NZLifecycleListener.Notify(GalraLin.Internal.NZLifecycleEvent.Update);
			}
		}

		#region Asynchronous

		/// <summary>
		/// Mocks are keyed by scheme. Their content is cast to T, so a mock whose content has
		/// another type throws InvalidCastException here. A mocked request completes through
		/// ctx.Produce and never calls callback.
		/// </summary>
		public void AsynchronousRequest<T>(NZRequestContext<T> ctx, NZRawRequest req, Action<NZRawResult> callback)
        {
            var mockResult = Mock.NZMock.GetResult(req.scheme);
            if (mockResult != null)
            {
                Base.NZDebug.Verbose("MockupResponse : " + ctx.uri);
                ctx.Produce(new NZResult<T>() { code = mockResult.code, description = mockResult.description, content = (T)mockResult.content });
            }
            else
            {
                // Any exception from dispatch, including NotImplementedException for an unknown
                // scheme, is logged and turned into an error result for callback.
                NZApplication.asyncManager.QueueOnMainThread(() =>
                {
                    try
                    {
                        DispatchedJob(req, callback);
                    }
                    catch (Exception e)
                    {
                        Base.NZDebug.Exception(e);
                        callback(NZRawResult.CreateFromException(e));
                    }
                });
            }
       }

        public void DispatchedJob(NZRawRequest req, Action<NZRawResult> callback)
        {
            // System.Uri lowercases the host, so a host Session.login gives klass "nzsession" and
            // method "login". Case-insensitive matching then finds the real names. A host without
            // a dot throws IndexOutOfRangeException at the second Split.
            var uri = new Uri(req.scheme);
            var klass = "nz" + uri.Host.Split('.')[0];
            var method = uri.Host.Split('.')[1];

            Base.NZDebug.Verbose("SCHEME  : " + klass + "::" + method);

            foreach (var asm in assemblies)
            {
                if (assemblies == null) continue;
                // Only the first type whose name matches, ignoring case, is used.
                var impl = asm.GetTypes().Where(x => String.Compare(x.Name, klass, true) == 0).FirstOrDefault();
                if (impl == null) continue;

                // Overloads are not told apart: the first public method whose name matches, static
                // or instance, is taken.
                var metod = impl.GetMethods().Where(x => String.Compare(x.Name, method, true) == 0).FirstOrDefault();

                if (metod != null)
                {
                    // Slots for parameters the request omits stay null.
                    var parameters = new object[metod.GetParameters().Length];

                    if (req.content != null)
                    {
                        foreach (var param in req.content)
                        {
                            // Request keys match parameter names ignoring case. A key with no such
                            // parameter is logged and dropped.
                            var targetParameter = metod.GetParameters().Where(x => String.Compare(x.Name, param.Key, true) == 0).FirstOrDefault();
                            if (targetParameter == null)
                            {
                                Base.NZDebug.Warning("Missing argument : " + param.Key);
                                continue;
                            }

                            if (targetParameter.ParameterType.IsEnum)
                            {
                                Base.NZDebug.Verbose("Convert Enum Parameter / TargetType : " + targetParameter.ParameterType.Name);
                                // A list of names is joined with commas, which Enum.Parse reads as
                                // combined flag values. For example, ["A","B"] becomes "A,B", the
                                // bitwise OR of A and B.
                                if (param.Value is List<string>)
                                {
                                    var pp = param.Value as List<string>;
                                    var tp = String.Join(",", pp.ToArray());
                                    parameters[targetParameter.Position] = Enum.Parse(targetParameter.ParameterType, tp);
                                }
                                else parameters[targetParameter.Position] = Enum.Parse(targetParameter.ParameterType, param.Value.ToString());
                            }
                            else if (targetParameter.ParameterType.IsSubclassOf(typeof(GalraLin.SDK.NZObject<string, object>)))
                            {
                                Base.NZDebug.Verbose("NZObject : " + param.Value.GetType().FullName);

                                // The parameter type needs a public constructor taking
                                // Dictionary<string, object>. Without one, GetConstructor returns
                                // null and Invoke throws.
                                var ctarguments = new Type[] { typeof(Dictionary<string, object>) };
                                var params_out = new object[] { param.Value };
                                var ctorInfo = targetParameter.ParameterType.GetConstructor(ctarguments);

                                parameters[targetParameter.Position] = ctorInfo.Invoke(params_out);
                            }
                            else if (targetParameter.ParameterType.IsGenericType && targetParameter.ParameterType.GetGenericArguments()[0].IsSubclassOf(typeof(GalraLin.SDK.NZObject<string, object>)))
                            {
                                Base.NZDebug.Verbose("List<NZObject>");

                                var listValue = Activator.CreateInstance(targetParameter.ParameterType);

                                foreach (var value in (System.Collections.IEnumerable)param.Value)
                                {
                                    Base.NZDebug.Verbose(value.GetType().Name);
                                    Base.NZDebug.Verbose(value.ToString());
                                    Base.NZDebug.Verbose(targetParameter.ParameterType.GetGenericArguments()[0].FullName);

                                    // Each element must be a Dictionary<string, object>; any other
                                    // element makes this cast throw.
                                    foreach (var k in (Dictionary<string, object>)value)
                                    {
                                        Base.NZDebug.Verbose(k.Key + " : " + k.Value);
                                    }

                                    var cparams = new object[] { value };
                                    // Each element dictionary is passed to the element type's
                                    // constructor, and the new object is added to the list through
                                    // a reflected Add call.
                                    listValue.GetType().InvokeMember("Add", BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, listValue, new object[] { Activator.CreateInstance(targetParameter.ParameterType.GetGenericArguments()[0], new object[] { value }) });
                                }

                                parameters[targetParameter.Position] = Convert.ChangeType(listValue, targetParameter.ParameterType);

                            }
                            else parameters[targetParameter.Position] = param.Value;

                            if (param.Value != null)
                                Base.NZDebug.Verbose(targetParameter.Position.ToString() + " => " + parameters[targetParameter.Position].ToString());
                            else
                                Base.NZDebug.Verbose(targetParameter.Position.ToString() + " => null");
                        }
                    }

                    // A last parameter named exactly "callback" (the comparison is case-sensitive)
                    // is taken as the SDK result callback. Any value the request supplied for it
                    // is overwritten below.
                    if (metod.GetParameters().Length != 0 && metod.GetParameters().Last().Name == "callback")
                    {
                        var callbackParameter = metod.GetParameters().Last();
                        var responseKey = "";
                        // ResponseIdAttribute on the method gives the key under which
                        // CreateAction2 nests the response. The key stays empty when the attribute
                        // is absent.
                        var responseIdAttribute = (GalraLin.SDK.ResponseIdAttribute)metod.GetCustomAttributes(typeof(GalraLin.SDK.ResponseIdAttribute), true).FirstOrDefault();
                        if (responseIdAttribute != null) responseKey = responseIdAttribute.id;

                        Base.NZDebug.Verbose("ResponseKey : " + responseKey);

                        // The callback's arity picks the adapter: one type argument gives
                        // Action<T1> from CreateAction1, two give Action<T1,T2> from
                        // CreateAction2, and any other count leaves the slot null. Both adapters
                        // must stay public, because GetMethod without binding flags finds only
                        // public methods.
                        int argCount = callbackParameter.ParameterType.GetGenericArguments().Length;
                        var action = (object)null;

                        if (argCount == 1)
                        {
                            action = typeof(InterfaceBrokerNative).GetMethod("CreateAction1").MakeGenericMethod(callbackParameter.ParameterType.GetGenericArguments()[0]).Invoke(this, new object[] { callback, responseKey });
                        }
                        else if (argCount == 2)
                        {
                            action = typeof(InterfaceBrokerNative).GetMethod("CreateAction2").MakeGenericMethod(callbackParameter.ParameterType.GetGenericArguments()[0], callbackParameter.ParameterType.GetGenericArguments()[1]).Invoke(this, new object[] { callback, responseKey });
                        }

                        parameters[parameters.Length - 1] = action;
                    }

                    if (metod.IsStatic)
                    {
                        try
                        {
                            var returned = metod.Invoke(null, parameters);
                            // a call without a callback (Pause, IsEnablePush) answers at once, with what it returns
                            if (metod.GetParameters().Length == 0 || metod.GetParameters().Last().Name != "callback")
                                callback(NZRawResult.CreateFromRawData(NZResult.NZResultCode.Success, "", new Dictionary<string, object>() { { GetResponseKey(metod), returned } }));
                            // Callback-style static methods return here and answer later through
                            // the adapter installed above.
                            return;
                        }
                        catch (Exception e)
                        {
                            Base.NZDebug.Error("Exception from GalraLin");
                            // The rethrown exception reaches the catch in AsynchronousRequest,
                            // which reports it to callback.
                            throw e;
                        }
                    }
                    else
                    {
                        if (metod.DeclaringType.IsSubclassOf(typeof(GalraLin.SDK.NZObject<string, object>)))
                        {
                            // the record the call is made on comes under its class name (Promotion.apply: "promotion"); its constructor is internal
                            var invokeInstance = metod.DeclaringType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new Type[] { typeof(Dictionary<string, object>) }, null).Invoke(new object[] { req.content[uri.Host.Split('.')[0]] });
                            // Nothing is sent from here, so an instance method like this answers
                            // only through its callback parameter.
                            var invokeResult = metod.Invoke(invokeInstance, parameters);
                            return;
                        }
                        else
                        {
                            // Other declaring types need a public parameterless constructor, and a
                            // fresh instance is made for every request.
                            var instance = Activator.CreateInstance(metod.DeclaringType);
                            Base.NZDebug.Verbose(instance.ToString());
                            metod.Invoke(instance, parameters);
                            return;
                        }
                    }
                }
                else // 메소드를 찾지 못한 경우, Property에서 찾아본다.
                {
                    // Strips a leading "get", so hosts ending in getuserid or userid both look up
                    // a property named UserId.
                    var refinedName = method;
                    if (refinedName.StartsWith("get")) refinedName = refinedName.Substring(3);

                    var prop = impl.GetProperties(BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance).Where(x => String.Compare(x.Name, refinedName, true) == 0).FirstOrDefault();

                    if (prop != null)
                    {
                        Base.NZDebug.Verbose("RefinedName : " + refinedName);
                        var result = (object)null;
                        
                        // Static properties are read directly. Instance properties are read from
                        // an object constructed with req.content, so their type needs a
                        // constructor accepting it.
                        if (prop.GetGetMethod().IsStatic)
                            result = prop.GetValue(null, null);
                        else
                        {
                            var instance = Activator.CreateInstance(prop.DeclaringType, new object[] { req.content });
                            result = prop.GetValue(instance, null);
                        }

                        // An NZObject value is flattened to its dictionary before it is
                        // serialized.
                        if (result is GalraLin.SDK.NZObject<string, object>) result = (Dictionary<string, object>)((GalraLin.SDK.NZObject<string, object>)result).GetDictionary();

                        var callbackResultParameter = new Dictionary<string, object>();
                        // The key is the property name, unless ResponseIdAttribute supplies
                        // another id.
                        var refineKey = GetResponseKey(prop);

                        callbackResultParameter[refineKey] = result;
                        // as for callback results: the facade reads what its JSON gives (ints, typed arrays)
                        var raw = NZRawResult.CreateFromRawData(NZResult.NZResultCode.Success, "", Base.NZJson.JsonToObject<Dictionary<string, object>>(Base.NZJson.ObjectToJson(callbackResultParameter)));

                        callback(raw);

                        return;
                    }
                }
            }

            // Reached when no assembly has a matching type that holds a matching method or
            // property.
            throw new NotImplementedException("Implementation Not Found : " + uri);
        }

        /// <summary>
        /// Falls back to the member name: a method Pause answers under "Pause" unless
        /// ResponseIdAttribute gives another id.
        /// </summary>
        private string GetResponseKey(MemberInfo member)
        {
            var retKey = member.Name;
            var responseIdAttribute = (GalraLin.SDK.ResponseIdAttribute)member.GetCustomAttributes(typeof(GalraLin.SDK.ResponseIdAttribute), true).FirstOrDefault();
            if (responseIdAttribute != null) retKey = responseIdAttribute.id;

            return retKey;
        }

        private object RefineObject(object value)
        {
            if (value is GalraLin.SDK.NZObject<string, object>)
            {
                var nzo = (GalraLin.SDK.NZObject<string, object>)value;
                return RefineResponse((Dictionary<string, object>)nzo.GetDictionary());
            }
            else if (value.GetType().IsGenericType && value.GetType().GetGenericArguments()[0].IsSubclassOf(typeof(GalraLin.SDK.NZObject<string, object>)))
            {
                var source = (List<object>)value;
                var results = new List<Dictionary<string, object>>();

                foreach (var var in source)
                {
                    results.Add((Dictionary<string, object>)RefineObject(var));
                }

                return results;
            }
            else
                return value;
        }

        private Dictionary<string, object> RefineResponse(Dictionary<string, object> value)
        {
            var results = new Dictionary<string, object>();

            foreach (var keyValue in value)
            {
                results[keyValue.Key] = RefineObject(keyValue.Value);
            }

            return results;
        }

        /// <summary>
        /// Builds the Action&lt;T1&gt; handed to a one-argument SDK callback. T1 must be GalraLin's
        /// NZResult or a subtype, otherwise the cast throws and is only logged, leaving callback
        /// uncalled. The content passed on is null.
        /// </summary>
        public object CreateAction1<T1>(Action<NZRawResult> callback, string responseKey)
        {
            return new Action<T1>((x) =>
            {
                try
                {
                    var result = (GalraLin.SDK.NZResult)(object)x;
                    callback(NZRawResult.CreateFromRawData(result.code, result.description, null));
                }
                catch (Exception e)
                {
                    Base.NZDebug.Exception(e);
                }
            });        
        }

        /// <summary>
        /// Builds the Action&lt;T1,T2&gt; for a two-argument callback. x supplies the code and
        /// description, and y supplies the content, which is normalized to a dictionary.
        /// </summary>
        public object CreateAction2<T1,T2>(Action<NZRawResult> callback, string responseKey)
        {
            return new Action<T1, T2>((x,y) =>
            {
                NZRawResult raw = null;
                try
                {
                    var result = (GalraLin.SDK.NZResult)(object)x;

                    Base.NZDebug.Verbose(x.ToString());
                    Base.NZDebug.Verbose(y == null ? "null" : y.ToString()); // a refused call may answer without content

					Dictionary<string, object> response = null;

					// An NZObject payload becomes its dictionary round-tripped through JSON. It is
					// nested under responseKey when one is set, so with key "user" the content
					// reads {"user": {...}}.
					if (y != null && y.GetType().IsSubclassOf(typeof(GalraLin.SDK.NZObject<string, object>)))
					{
						Base.NZDebug.Verbose("ResponseType : NZObject");

						var nzo = (GalraLin.SDK.NZObject<string, object>)(object)y;

						Base.NZDebug.Verbose(Base.NZJson.ObjectToJson((Dictionary<string, object>)nzo.GetDictionary()));

						response = Base.NZJson.JsonToObject<Dictionary<string, object>>(Base.NZJson.ObjectToJson((Dictionary<string, object>)nzo.GetDictionary()));
						if (!String.IsNullOrEmpty(responseKey)) response = new Dictionary<string, object>()
						{
							{ responseKey, response }
						};
					}
					else if (y != null && y.GetType().IsGenericType && y.GetType().GetGenericArguments()[0].IsSubclassOf(typeof(GalraLin.SDK.NZObject<string, object>)))
					{
						Base.NZDebug.Verbose("ResponseType : List<NZObject>");
						List<object> res = new List<object>();

						// Each list element is round-tripped through JSON the same way before it
						// is collected.
						foreach (var r in (System.Collections.IEnumerable)(object)y)
						{
							var rr = (GalraLin.SDK.NZObject<string, object>)r;
							res.Add(Base.NZJson.JsonToObject<Dictionary<string, object>>(Base.NZJson.ObjectToJson((Dictionary<string, object>)rr.GetDictionary())));
						}

						if (!String.IsNullOrEmpty(responseKey)) response = new Dictionary<string, object>()
						{
							{ responseKey, res }
						};
					}
					else
					{
						// For other payloads, a key stores y as it is. Without a key, y is
						// serialized and parsed back as a dictionary, with an empty dictionary
						// used when parsing yields null.
						if(!String.IsNullOrEmpty(responseKey)) response = new Dictionary<string, object>()
						{
							{ responseKey, y }
						};
						else
							response = Base.NZJson.JsonToObject<Dictionary<string, object>>(Base.NZJson.ObjectToJson(y)) ?? new Dictionary<string, object>();
					}

					foreach (var keyPair in response)
					{
						// Top-level NZObject values are replaced by their dictionaries so they
						// serialize as plain maps.
						if (keyPair.Value is GalraLin.SDK.NZObject<string, object>)
						{
							
							response[keyPair.Key] = (Dictionary<string, object>)((GalraLin.SDK.NZObject<string, object>)keyPair.Value).GetDictionary();
						}
					}

					Base.NZDebug.Verbose(Base.NZJson.ObjectToJson(response));
                    raw = NZRawResult.CreateFromRawData(result.code, result.description, Base.NZJson.JsonToObject<Dictionary<string, object>>(Base.NZJson.ObjectToJson(response)));
                    callback(raw);
                }
                catch (Exception e)
                {
                    Base.NZDebug.Exception(e);
                    // raw is assigned just before callback runs, so an exception thrown inside
                    // callback itself is logged but not reported a second time.
                    if (raw == null) callback(NZRawResult.CreateFromException(e));
                }
            });
        }

        #endregion

        #region Synchronoous

        public NZRawResult SynchronousRequest<T>(NZRequestContext<T> ctx, NZRawRequest req)
        {
            // Always throws NotImplementedException.
            throw new NotImplementedException();
        }

        #endregion

        #region Notification

        /// <summary>
        /// Binds only three URIs and ignores any other without a warning. Each callback goes
        /// straight to a GalraLin listener, so it runs whenever and wherever GalraLin invokes that
        /// listener.
        /// </summary>
        public void RegisterNotiHandler(string uri, Action<NZRawResult> callback)
        {
            Base.NZDebug.Verbose("RegisterNotiHandler : " + uri);

            if (uri == "Noti://Session.notifyOnlinePushMessage")
            {
                GalraLin.SDK.NZSession.RegisterOnlinePushListener((msg) =>
                {
                    callback(NZRawResult.CreateFromRawData(NZResult.NZResultCode.Success, "", new Dictionary<string, object>() { { "message", msg } }));
                });
            }
            else if (uri == "Noti://GameServer.notifyGameServerMessage")
            {
                GalraLin.SDK.NZGameServer.RegisterGameServerMessageListener((_uri, msg) =>
                {
                    callback(NZRawResult.CreateFromRawData(NZResult.NZResultCode.Success, "", new Dictionary<string, object>() { { "uri", _uri }, { "message", msg } }));
                });
            }
            else if (uri == "Noti://GameServer.notifyConnectionState")
            {
                // connectionState is sent as the enum's name and connectionResult as the result's
                // dictionary.
                GalraLin.SDK.NZGameServer.RegisterGameServerConnectionListener((state, result) =>
                {
                    callback(NZRawResult.CreateFromRawData(NZResult.NZResultCode.Success, "", 
                        new Dictionary<string, object>()
                        {
                            { "connectionState", state.ToString() }, { "connectionResult", 
								(Dictionary<string, object>)result.GetDictionary()
							}
                        }));
                });

            }
        }

        /// <summary>
        /// Only logs: listeners bound by RegisterNotiHandler stay registered with GalraLin.
        /// </summary>
        public void UnregisterNotiHandler(string uri)
        {
            Base.NZDebug.Verbose("UnregisterNotiHandler : " + uri);
        }

		#endregion
	}
}
