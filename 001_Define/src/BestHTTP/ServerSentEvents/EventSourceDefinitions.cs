/*
 * Callback signatures and connection states for a server-sent events client; each callback
 * receives the EventSource that raised it, so one handler can serve several sources.
 */
namespace BestHTTP.ServerSentEvents
{
    public delegate void OnErrorDelegate(EventSource eventSource, string error);

    public delegate void OnEventDelegate(EventSource eventSource, Message message);

    public delegate void OnGeneralEventDelegate(EventSource eventSource);

    public delegate void OnMessageDelegate(EventSource eventSource, Message message);

    /// <summary>
    /// Returns a bool, so the handler gives an answer for each retry.
    /// </summary>
    public delegate bool OnRetryDelegate(EventSource eventSource);

    public delegate void OnStateChangedDelegate(EventSource eventSource, States oldState, States newState);

    public enum States
    {
        Initial,
        Connecting,
        Open,
        Retrying,
        Closing,
        Closed
    }
}
