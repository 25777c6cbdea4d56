/*
 * Pairs asynchronous bridge requests with their replies: Request keeps the callback under the
 * request's txNo and sends it through OnRequest; ProcessResponse parses a reply with OnResponse
 * and hands it to the waiting callback on the main thread. Pushed notices carry no waiting
 * callback and are left to OnResponse.
 */
using System;
using System.Collections.Generic;
using Valrinor.Base;

namespace Valrinor.SDK.Internal.Broker
{
	internal abstract class RequestPool
	{
		readonly Dictionary<int, Action<NZRawResult>> pending = new Dictionary<int, Action<NZRawResult>>();

		public abstract void OnRequest(NZRawRequest request);

		public abstract NZRawResult OnResponse(string response);

		public void Request(NZRawRequest request, Action<NZRawResult> callback)
		{
			NZLockGuard.Lock(pending, "RequestPool::Request", () => {
				pending[request.txNo] = callback;
			});
			OnRequest(request);
		}

		public void ProcessResponse(string response)
		{
			var result = OnResponse(response);
			if (result.isNotiMessage)
				return;

			Action<NZRawResult> callback = null;
			NZLockGuard.Lock(pending, "RequestPool::ProcessResponse", () => {
				if (pending.TryGetValue(result.txNo, out callback))
					pending.Remove(result.txNo);
			});

			if (callback == null) {
				NZDebug.Error("RequestPool::ProcessResponse - no request for txNo " + result.txNo);
				return;
			}

			NZApplication.asyncManager.QueueOnMainThread(() => callback(result));
		}
	}
}
