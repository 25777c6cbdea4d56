/*
 * Keeps a table from URI to callback and routes each published message to the callback registered
 * under its scheme. Registering, removing and dispatching all lock on the same dictionary.
 * Publishing defers the lookup to the main thread, so the handler that runs is whichever one is
 * registered when the queued job executes, not when PublishMessage was called.
 */
using System;
using System.Collections.Generic;
using Valrinor.Base;

namespace Valrinor.SDK.Internal.Broker
{
	class NotificationHandler
	{
		private Dictionary<string, Action<NZRawResult>> notiHandlers { get; set; }

		public NotificationHandler()
		{
			notiHandlers = new Dictionary<string, Action<NZRawResult>>();
		}

		public void RegisterNotificationHandler(string uri, Action<NZRawResult> callback)
		{
			NZLockGuard.Lock(notiHandlers, "NotificationHandler::RegisterNotiHandler", () => {
				// Indexer assignment means registering a uri again replaces the earlier callback
				// instead of throwing.
				notiHandlers[uri] = callback;
			});
		}

		public void UnregisterNotificationHandler(string uri)
		{
			NZLockGuard.Lock(notiHandlers, "NotificationHandler::UnregisterNotiHandler",() =>{
				if (!notiHandlers.ContainsKey(uri)) NZDebug.Warning("NotificationHandler::RegisterNotiHandler - uri(" + uri + ") not registered.");
				// Remove on an absent key just returns false, so removing twice only logs a
				// warning.
				notiHandlers.Remove(uri);
			});
		}

		public void PublishMessage(NZRawResult message)
		{
			NZApplication.asyncManager.QueueOnMainThread(() => {
				NZLockGuard.Lock(notiHandlers, "NotificationHandler::OnNotiMessage", () => {
					if (notiHandlers.ContainsKey(message.scheme)) notiHandlers[message.scheme](message);
					else NZDebug.Warning("NotificationHandler::OnNotiMessage - Unregistered uri " + message.scheme);
				});
			});
		}
	}
}
