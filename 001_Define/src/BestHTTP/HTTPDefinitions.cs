/*
 * Core shared types of the HTTP library: request methods, protocol kinds, callback signatures for
 * header sending, redirects, progress and completion, and small interfaces for protocols and
 * periodic updates. Authentication, form encoding, log level and statistics options sit in their
 * own sub-namespaces.
 */
using System;
using System.Collections.Generic;

namespace BestHTTP
{
    internal delegate void HTTPConnectionRecycledDelegate(ConnectionBase conn);

    /// <summary>
    /// Backed by a byte; the six methods take the values 0 to 5.
    /// </summary>
    public enum HTTPMethods : byte
    {
        Get,
        Head,
        Post,
        Put,
        Delete,
        Patch
    }

    public interface IProtocol
    {
        bool IsClosed { get; }

        void HandleEvents();
    }

    public delegate void OnBeforeHeaderSendDelegate(HTTPRequest req);

    /// <summary>
    /// Returns a bool, so the handler gives an answer for each redirect rather than only observing
    /// it.
    /// </summary>
    public delegate bool OnBeforeRedirectionDelegate(HTTPRequest originalRequest, HTTPResponse response, Uri redirectUri);

    public delegate void OnDownloadProgressDelegate(HTTPRequest originalRequest, int downloaded, int downloadLength);

    public delegate void OnHeaderEnumerationDelegate(string header, List<string> values);

    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public delegate void OnUploadProgressDelegate(HTTPRequest originalRequest, long uploaded, long uploadLength);

    public enum SupportedProtocols
    {
        Unknown,
        HTTP,
        WebSocket,
        ServerSentEvents
    }
}

namespace BestHTTP.Authentication
{
    public enum AuthenticationTypes
    {
        Unknown,
        Basic,
        Digest
    }
}

namespace BestHTTP.Extensions
{
    public interface IHeartbeat
    {
        void OnHeartbeatUpdate(TimeSpan dif);
    }
}

namespace BestHTTP.Forms
{
    public enum HTTPFormUsage
    {
        Automatic,
        UrlEncoded,
        Multipart,
        Unity
    }
}

namespace BestHTTP.Logger
{
    /// <summary>
    /// Ordered by severity from All 0 to None 5, so levels compare numerically.
    /// </summary>
    public enum Loglevels : byte
    {
        All,
        Information,
        Warning,
        Error,
        Exception,
        None
    }
}

namespace BestHTTP.Statistics
{
    [Flags]
    public enum StatisticsQueryFlags : byte
    {
        Connections = 0x01,
        Cache = 0x02,
        Cookies = 0x04,
        /// <summary>
        /// 0xFF sets all eight bits, covering Connections, Cache and Cookies (0x07) plus the five
        /// unused bits.
        /// </summary>
        All = 0xFF
    }
}
