/*
 * Static front for the game-server session singleton: Request wraps a URI, header and body into a
 * session request, and the listener methods add or remove message and connection-state handlers on
 * that same session. Request runs no authorization or argument checks here and forwards the
 * session's result and content unchanged; a null callback is allowed.
 */
using System;
using System.Collections.Generic;

using GalraLin.Common;
using GalraLin.Internal;

namespace GalraLin.SDK
{
	public class NZGameServer
	{
		public enum NZGameServerConnectionState
		{
			/// <summary>
			/// States delivered, together with an NZResult, to listeners registered through
			/// RegisterGameServerConnectionListener.
			/// </summary>
			Connected, Disconnected, ConnectionFailed
		}

		[ResponseId ("response")]
		public static void Request (string uri, Dictionary<string,object> header, Dictionary<string,object> body, long timeout, Action<NZResult,Dictionary<string,object>> callback)
		{
			NZDebug.Verbose ("NZGameServer::Request : " + uri);
			NZGameServerSession.instance.SendRequest (new NZSessionRequest (uri, header, body), (NZResult result, Dictionary<string, object> content) => {
				if (callback != null) {
					callback (result, content);
				}
			});
		}

		public static void RegisterGameServerMessageListener (Action<string,Dictionary<string,object>> listener)
		{
			NZGameServerSession.instance.RegisterGameServerMessageListener (listener);
		}

		public static void UnregisterGameServerMessageListener (Action<string,Dictionary<string,object>> listener)
		{
			NZGameServerSession.instance.UnregisterGameServerMessageListener (listener);
		}

		public static void RegisterGameServerConnectionListener (Action<NZGameServerConnectionState,NZResult> listener)
		{
			NZGameServerSession.instance.RegisterGameServerConnectionListener (listener);
		}

		public static void UnregisterGameServerConnectionListener (Action<NZGameServerConnectionState,NZResult> listener)
		{
			NZGameServerSession.instance.UnregisterGameServerConnectionListener (listener);
		}
	}
}
