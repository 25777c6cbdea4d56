/*
 * Shared types for the SignalR client: connection and transport states, message and request kinds,
 * protocol versions, and the callbacks and interfaces for authentication, hubs, JSON encoding and
 * server messages. State-change callbacks receive both the old and the new state.
 * OnPrepareRequestDelegate and an authentication provider's PrepareRequest both take a request
 * together with its RequestTypes kind. Hubs take client messages through Call and receive method
 * calls and server messages through OnMethod and OnMessage.
 */
using System.Collections.Generic;
using BestHTTP.SignalR.Messages;

namespace BestHTTP.SignalR
{
    public enum ConnectionStates
    {
        Initial,
        Authenticating,
        Negotiating,
        Connecting,
        Connected,
        Reconnecting,
        Closed
    }

    /// <summary>
    /// Each IServerMessage reports one of these through its Type property.
    /// </summary>
    public enum MessageTypes
    {
        KeepAlive,
        Data,
        Multiple,
        Result,
        Failure,
        MethodCall,
        Progress
    }

    public delegate void OnClosedDelegate(Connection connection);

    public delegate void OnConnectedDelegate(Connection connection);

    public delegate void OnErrorDelegate(Connection connection, string error);

    public delegate void OnNonHubMessageDelegate(Connection connection, object data);

    public delegate void OnPrepareRequestDelegate(Connection connection, HTTPRequest req, RequestTypes type);

    public delegate void OnStateChanged(Connection connection, ConnectionStates oldState, ConnectionStates newState);

    /// <summary>
    /// Backed by a byte: Protocol_2_0 is 0 and Protocol_2_2 is 2.
    /// </summary>
    public enum ProtocolVersions : byte
    {
        Protocol_2_0,
        Protocol_2_1,
        Protocol_2_2
    }

    public enum RequestTypes
    {
        Negotiate,
        Connect,
        Start,
        Poll,
        Send,
        Reconnect,
        Abort,
        Ping
    }

    public enum TransportTypes
    {
        WebSocket,
        ServerSentEvents,
        LongPoll
    }
}

namespace BestHTTP.SignalR.Authentication
{
    /// <summary>
    /// A provider is started with StartAuthentication and reports its result through the success
    /// and failure events; IsPreAuthRequired is a flag that callers can read before starting it.
    /// </summary>
    public interface IAuthenticationProvider
    {
        event OnAuthenticationSuccededDelegate OnAuthenticationSucceded;

        event OnAuthenticationFailedDelegate OnAuthenticationFailed;

        bool IsPreAuthRequired { get; }

        void StartAuthentication();

        void PrepareRequest(HTTPRequest request, RequestTypes type);
    }

    public delegate void OnAuthenticationFailedDelegate(IAuthenticationProvider provider, string reason);

    public delegate void OnAuthenticationSuccededDelegate(IAuthenticationProvider provider);
}

namespace BestHTTP.SignalR.Hubs
{
    /// <summary>
    /// A hub holds its Connection through a settable property; Call takes a ClientMessage and
    /// returns a bool.
    /// </summary>
    public interface IHub
    {
        Connection Connection { get; set; }

        bool Call(ClientMessage msg);

        bool HasSentMessageId(ulong id);

        void Close();

        void OnMethod(MethodCallMessage msg);

        void OnMessage(IServerMessage msg);
    }

    public delegate void OnMethodCallCallbackDelegate(Hub hub, MethodCallMessage methodCall);

    /// <summary>
    /// The params array lets handlers receive the method's arguments as a variable-length object
    /// array.
    /// </summary>
    public delegate void OnMethodCallDelegate(Hub hub, string method, params object[] args);

    public delegate void OnMethodFailedDelegate(Hub hub, ClientMessage originalMessage, FailureMessage error);

    public delegate void OnMethodProgressDelegate(Hub hub, ClientMessage originialMessage, ProgressMessage progress);

    public delegate void OnMethodResultDelegate(Hub hub, ClientMessage originalMessage, ResultMessage result);
}

namespace BestHTTP.SignalR.JsonEncoders
{
    /// <summary>
    /// Encodes any object to a string and decodes JSON into a string-keyed dictionary.
    /// </summary>
    public interface IJsonEncoder
    {
        string Encode(object obj);

        IDictionary<string, object> DecodeMessage(string json);
    }
}

namespace BestHTTP.SignalR.Messages
{
    public interface IHubMessage
    {
        ulong InvocationId { get; }
    }

    /// <summary>
    /// Parse takes the already-decoded data as a plain object.
    /// </summary>
    public interface IServerMessage
    {
        MessageTypes Type { get; }

        void Parse(object data);
    }
}

namespace BestHTTP.SignalR.Transports
{
    public delegate void OnTransportStateChangedDelegate(TransportBase transport, TransportStates oldState, TransportStates newState);
}
