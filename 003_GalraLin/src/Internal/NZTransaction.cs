/*
 * Pairs a session request with its completion callback under a random transaction number. It can
 * also run a one-shot timer that hands the transaction to a timeout handler.
 */
using System;
using System.Timers;
using System.Collections.Generic;
using GalraLin.SDK;
using GalraLin.Common;

namespace GalraLin.Internal {
  public sealed class NZTransaction {
    private static readonly Random _random = new Random();
    /// <summary>
    /// Random is not thread-safe, so every construction shares one instance behind this lock.
    /// </summary>
    private static readonly object _randomLock = new object();

    private int _transactionNo;
    private NZSessionRequest _request;
    private Action<NZResult, Dictionary<string, object>> _callback;

    private System.Timers.Timer _timer;
    private Action<NZTransaction> _timeoutHandler;

    public int transactionNo {
      get {
        return _transactionNo;
      }
    }

    public NZSessionRequest request {
      get {
        return _request;
      }
    }

    public Action<NZResult, Dictionary<string, object>> callback {
      get {
        return _callback;
      }
    }

    public override string ToString() {
      return "{" + string.Format("\"transactionNo\":\"{0}\",\"request\":{1}", transactionNo, request) + "}";
    }

    internal NZTransaction(NZSessionRequest request, Action<NZResult, Dictionary<string, object>> callback) {
      lock (_randomLock) {
        _transactionNo = _random.Next();
      }
      // Next() is at most int.MaxValue - 1, so adding 1 gives a number from 1 to int.MaxValue
      // without overflow; the number is also written onto the request.
      _transactionNo += 1;

      request.transactionNo = _transactionNo;

      _request = request;
      _callback = callback;
    }

    /// <summary>
    /// Does nothing without a callback. Only the first call creates a timer, so later calls keep
    /// the first handler.
    /// </summary>
    public void StartTimeoutTimer(Action<NZTransaction> timeoutHandler) {
      try {
        if (_callback == null)
          return;

        if (_timer == null) {
          _timeoutHandler = timeoutHandler;
          // The timeout setting is in seconds, so 30 gives a 30000 ms interval. AutoReset false
          // makes the timer fire once, on a thread-pool thread.
          _timer = new System.Timers.Timer(NZCore.instance.sessionTimeoutFromInfodesk * 1000);
          _timer.Elapsed += new ElapsedEventHandler(OnTimeoutTimer);
          _timer.AutoReset = false;
          _timer.Enabled = true;
        }
      } catch (Exception e) {
        NZDebug.Exception(e);
      }
    }

    internal void StopTimeoutTimer() {
      try {
        if (_timer != null) {
          _timer.Enabled = false;
          _timer.Stop();
          _timer.Dispose();
          // Clearing the field lets a later StartTimeoutTimer create a fresh timer.
          _timer = null;
        }
      } catch (Exception e) {
        NZDebug.Exception(e);
      }
    }

    private void OnTimeoutTimer(object sender, ElapsedEventArgs elapsedEventArgs) {
      try {
        if (_timeoutHandler != null)
          _timeoutHandler(this);
      } catch (Exception e) {
        NZDebug.Exception(e);
      }
    }
  }
}
