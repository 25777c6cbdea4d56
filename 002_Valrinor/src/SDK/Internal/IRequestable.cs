/*
 * Declares the service link: blocking or callback requests built from a typed context and raw
 * request, URI-keyed notification handlers, and protocol details.
 */
using System;

namespace Valrinor.SDK.Internal
{
    internal interface IRequestable
    {
        void RegisterNotiHandler(string uri, Action<NZRawResult> callback);
        void UnregisterNotiHandler(string uri);
        NZRawResult SynchronousRequest<T>(NZRequestContext<T> ctx, NZRawRequest req);
        void AsynchronousRequest<T>(NZRequestContext<T> ctx, NZRawRequest req, Action<NZRawResult> callback);
        bool isAsyncSupported { get; }
        String protocolVersion { get; }
    }
}
