/*
 * Provides static entry points that send generic service requests through NZCore and add or remove
 * listeners for pushes delivered over the session connection. Each push listener is wrapped so
 * that the connection's two-argument callback can drive the caller's one-argument listener.
 * listenerPair remembers each wrapper so the same instance can be removed later.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using GalraLin.SDK;
using GalraLin.Internal;

namespace GalraLin.SDK
{

	public sealed class NZSession
	{
		/// <summary>
		/// Sends a service request with providing header and body
		/// </summary>
		/// <param name="uri">Uri of the request</param>
		/// <param name="header">Headers to be sent</param>
		/// <param name="body">Body to be sent</param>
		/// <param name="timeOut">Timeout in seconds</param>
		/// <param name="callback">Response callback</param>
		[ResponseId("response")]
		public static void
		Request
		( string uri
		, Dictionary<string, object> header
		, Dictionary<string, object> body
		, long timeOut
		, Action<NZResult, Dictionary<string, object>> callback)
		{
			// An empty or null uri stops here and the request is never sent. AssertCallback is
			// given the InvalidParameter result and a null dictionary for the callback.
			if ( NZCore.instance.AssertCallback(!string.IsNullOrEmpty(uri), new NZResult(NZResult.NZResultCode.InvalidParameter, "request is null"), (Dictionary<string, object>)null, callback) )
				return;

			var request = new NZSessionRequest(uri, header, body);
			NZCore.instance.SendRequest(request, callback);
		}

		static Dictionary<Action<Dictionary<string, object>>, Action<string, Dictionary<string, object>>> listenerPair { get; set; }

		/// <summary>
		/// Registers a listener for remote push delivered from Valrinor service when any push item(s) come in.
		/// </summary>
		/// <param name="listener"> Listener to invoke when Valrinor service delivers push.</param>
		public static void RegisterOnlinePushListener(Action<Dictionary<string, object>> listener)
		{
			if (listenerPair == null) listenerPair = new Dictionary<Action<Dictionary<string, object>>, Action<string, Dictionary<string, object>>>();

			// The wrapper drops the uri and passes only the message, so listeners never see which
			// uri a push came on.
			Action<string, Dictionary<string, object>> pair = (string uri, Dictionary<string, object> message) =>
			{
				listener(message);
			};

			// A listener that is already registered keeps its existing wrapper.
			if (listener != null && listenerPair.ContainsKey(listener))
				return;

			// A null listener makes this indexer throw ArgumentNullException before anything is
			// added to the connection.
			listenerPair[listener] = pair;

			NZCore.instance.sessionConnection.AddOnlinePushListener(pair);
		}

		/// <summary>
		/// Unregisters a remote push listener
		/// </summary>
		/// <param name="listener">Listener to unregister</param>
		public static void UnregisterOnlinPushListener(Action<Dictionary<string, object>> listener)
		{
			Action<string, Dictionary<string, object>> pair;
			// Null or never-registered listeners return quietly. Removal needs the stored wrapper,
			// because a new lambda would not match the one added to the connection.
			if (listenerPair == null || listener == null || !listenerPair.TryGetValue(listener, out pair))
				return;
			listenerPair.Remove(listener);
			NZCore.instance.sessionConnection.RemoveOnlinePushListener(pair);
		}
	}
}
