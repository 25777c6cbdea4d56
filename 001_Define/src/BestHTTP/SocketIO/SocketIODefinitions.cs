/*
 * Error codes, callback signatures, a JSON encoder contract and transport enums for the Socket.IO
 * client.
 */
using System.Collections.Generic;

namespace BestHTTP.SocketIO
{
    /// <summary>
    /// Numbered from 0: UnknownTransport is 0 and Custom is 6.
    /// </summary>
    public enum SocketIOErrors
    {
        UnknownTransport = 0,
        UnknownSid,
        BadHandshakeMethod,
        BadRequest,
        Internal,
        User,
        Custom
    }
}

namespace BestHTTP.SocketIO.Events
{
    public delegate void SocketIOAckCallback(Socket socket, Packet packet, params object[] args);

    public delegate void SocketIOCallback(Socket socket, Packet packet, params object[] args);
}

namespace BestHTTP.SocketIO.JsonEncoders
{
    /// <summary>
    /// Works on lists of values, unlike the SignalR encoder of the same name, which decodes to a
    /// dictionary.
    /// </summary>
    public interface IJsonEncoder
    {
        List<object> Decode(string json);

        string Encode(List<object> obj);
    }
}

namespace BestHTTP.SocketIO.Transports
{
    public enum TransportStates
    {
        Connecting,
        Opening,
        Open,
        Closed,
        Paused
    }

    public enum TransportTypes
    {
        Polling,
        WebSocket
    }
}
