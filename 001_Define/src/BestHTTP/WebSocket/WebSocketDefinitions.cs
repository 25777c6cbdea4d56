/*
 * Callback signatures for WebSocket events, including text, binary, close and error, and the
 * interface for negotiated extensions.
 */
using System;
using BestHTTP.WebSocket.Frames;

namespace BestHTTP.WebSocket
{
    public delegate void OnWebSocketBinaryDelegate(WebSocket webSocket, byte[] data);

    /// <summary>
    /// Receives the close code as a ushort together with a text reason.
    /// </summary>
    public delegate void OnWebSocketClosedDelegate(WebSocket webSocket, ushort code, string message);

    public delegate void OnWebSocketErrorDelegate(WebSocket webSocket, Exception ex);

    public delegate void OnWebSocketErrorDescriptionDelegate(WebSocket webSocket, string reason);

    public delegate void OnWebSocketIncompleteFrameDelegate(WebSocket webSocket, WebSocketFrameReader frame);

    public delegate void OnWebSocketMessageDelegate(WebSocket webSocket, string message);

    public delegate void OnWebSocketOpenDelegate(WebSocket webSocket);
}

namespace BestHTTP.WebSocket.Extensions
{
    /// <summary>
    /// An extension adds its offer to an HTTPRequest, returns a bool from parsing a
    /// WebSocketResponse, can return a changed header byte from an incoming flag, and encodes or
    /// decodes payload bytes. Decode also receives the frame header byte.
    /// </summary>
    public interface IExtension
    {
        void AddNegotiation(HTTPRequest request);

        bool ParseNegotiation(WebSocketResponse resp);

        byte GetFrameHeader(WebSocketFrame writer, byte inFlag);

        byte[] Encode(WebSocketFrame writer);

        byte[] Decode(byte header, byte[] data);
    }
}
