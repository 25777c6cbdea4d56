// Stand-in for the BestHTTP runtime (HTTPRequest, HTTPResponse, HTTPManager settings, HTTPRequestStates) over HttpClient.
// A sent request runs on a worker; the request is itself the coroutine (IEnumerator) that the engine steps on the main thread,
// and the outcome (State, Response, Exception) is taken over there when the answer or the error is in.
// The definition files of 001_Define/src/BestHTTP compile with this one; the types they only name are declared empty at the end.
using System;
using System.Collections;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace BestHTTP
{
	public enum HTTPRequestStates { Initial, Queued, Processing, Finished, Error, Aborted, ConnectionTimedOut, TimedOut }

	public static class HTTPManager
	{
		public static byte MaxConnectionPerServer { get; set; } = 4;
		public static TimeSpan ConnectTimeout { get; set; } = TimeSpan.FromSeconds(20);
		public static TimeSpan RequestTimeout { get; set; } = TimeSpan.FromSeconds(60);
		public static bool KeepAliveDefaultValue { get; set; } = true;
		public static bool IsCookiesEnabled { get; set; } = true;

		static HttpClient client;

		// Made on the first send, after the game has set the connection options above.
		internal static HttpClient Client
		{
			get
			{
				if (client == null)
				{
					SocketsHttpHandler handler = new SocketsHttpHandler
					{
						ConnectTimeout = ConnectTimeout,
						MaxConnectionsPerServer = Math.Max(1, (int)MaxConnectionPerServer),
						UseCookies = IsCookiesEnabled
					};
					client = new HttpClient(handler) { Timeout = Timeout.InfiniteTimeSpan };
				}
				return client;
			}
		}
	}

	public class HTTPResponse
	{
		readonly byte[] data;

		internal HTTPResponse(int statusCode, byte[] data) { StatusCode = statusCode; this.data = data; }

		public int StatusCode { get; private set; }
		public bool IsSuccess { get { return (StatusCode >= 200 && StatusCode < 300) || StatusCode == 304; } }
		public string DataAsText { get { return data == null ? "" : Encoding.UTF8.GetString(data); } }
	}

	public class HTTPRequest : IEnumerator
	{
		readonly HTTPMethods method;
		Task<HTTPResponse> task;
		CancellationTokenSource timeout;

		public HTTPRequest(Uri uri, HTTPMethods methodType)
		{
			Uri = uri;
			method = methodType;
			IsKeepAlive = HTTPManager.KeepAliveDefaultValue;
		}

		public Uri Uri { get; set; }
		public bool IsKeepAlive { get; set; }
		public byte[] RawData { get; set; }
		public HTTPRequestStates State { get; internal set; }
		public HTTPResponse Response { get; internal set; }
		public Exception Exception { get; internal set; }

		public byte[] GetEntityBody() { return RawData; }

		public HTTPRequest Send()
		{
			HttpRequestMessage msg = new HttpRequestMessage(new HttpMethod(method.ToString().ToUpperInvariant()), Uri);
			if (RawData != null) msg.Content = new ByteArrayContent(RawData);
			msg.Headers.ConnectionClose = !IsKeepAlive;
			timeout = new CancellationTokenSource(HTTPManager.RequestTimeout);
			State = HTTPRequestStates.Processing;
			task = Fetch(msg, timeout.Token);
			return this;
		}

		static async Task<HTTPResponse> Fetch(HttpRequestMessage msg, CancellationToken token)
		{
			using (HttpResponseMessage res = await HTTPManager.Client.SendAsync(msg, token).ConfigureAwait(false))
				return new HTTPResponse((int)res.StatusCode, await res.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false));
		}

		// Stepped by the coroutine scheduler on the main thread: true while the answer is out, then the outcome is taken over.
		public bool MoveNext()
		{
			if (task == null || !task.IsCompleted) return task != null;
			if (State == HTTPRequestStates.Processing)
			{
				if (task.Status == TaskStatus.RanToCompletion)
				{
					Response = task.Result;
					State = HTTPRequestStates.Finished;
				}
				else
				{
					Exception = task.Exception != null ? task.Exception.GetBaseException() : new OperationCanceledException();
					if (Exception is OperationCanceledException)
						State = timeout.IsCancellationRequested ? HTTPRequestStates.TimedOut : HTTPRequestStates.ConnectionTimedOut;
					else
						State = HTTPRequestStates.Error;
				}
			}
			return false;
		}

		public object Current { get { return null; } }
		public void Reset() { }
	}

	internal class ConnectionBase { }
}

namespace BestHTTP.ServerSentEvents
{
	public class EventSource { }
	public class Message { }
}

namespace BestHTTP.SignalR
{
	public class Connection { }
}

namespace BestHTTP.SignalR.Hubs
{
	public class Hub { }
}

namespace BestHTTP.SignalR.Messages
{
	public struct ClientMessage { }
	public class MethodCallMessage { }
	public class FailureMessage { }
	public class ProgressMessage { }
	public class ResultMessage { }
}

namespace BestHTTP.SignalR.Transports
{
	public class TransportBase { }
	public enum TransportStates { }
}

namespace BestHTTP.SocketIO
{
	public class Socket { }
	public class Packet { }
}

namespace BestHTTP.WebSocket
{
	public class WebSocket { }
	public class WebSocketResponse { }
}

namespace BestHTTP.WebSocket.Frames
{
	public class WebSocketFrame { }
	public class WebSocketFrameReader { }
}
