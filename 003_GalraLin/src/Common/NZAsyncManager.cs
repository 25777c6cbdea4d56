/*
 * Moves work between threads: RunAsync runs actions on the thread pool, QueueOnMainThread collects
 * actions that OnUpdate later runs on the thread that calls it, and OnDisable and OnEnable gate
 * both paths.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace GalraLin.Common {
  public sealed class NZAsyncManager {
    /// <summary>
    /// This queue is static and synchronized, so every instance and thread shares it, while
    /// _disabled belongs to each instance.
    /// </summary>
    static Queue _mainThreadactions = Queue.Synchronized(new Queue());
    bool _disabled = false;

    public void QueueOnMainThread(Action action) {
      NZDebug.Enter("NZAsyncManager::QueueOnMainThread");

      if (_disabled)
        return;

      _mainThreadactions.Enqueue(action);

      NZDebug.Leave("NZAsyncManager::QueueOnMainThread");
    }

    public void RunAsync(Action action) {
      NZDebug.Enter("NZAsyncManager::RunAsync");

      if (_disabled)
        return;

      if (action == null)
        return;

      // _disabled is checked again when the worker starts, so work queued before OnDisable is
      // skipped.
      ThreadPool.QueueUserWorkItem(state => {
        if (!_disabled) {
          action();
        }
      });

      NZDebug.Leave("NZAsyncManager::RunAsync");
    }

    public void OnEnable() {
      NZDebug.Enter("NZAsyncManager::OnEnable");
      _disabled = false;
      NZDebug.Leave("NZAsyncManager::OnEnable");
    }

    public void OnDisable() {
      NZDebug.Enter("NZAsyncManager::OnDisable");
      _disabled = true;

      _mainThreadactions.Clear();

      NZDebug.Leave("NZAsyncManager::OnDisable");
    }

    public void OnUpdate() {
      // Actions enqueued while the queue drains run in the same pass; each failure is logged and
      // the remaining actions still run.
      while (_mainThreadactions.Count > 0) {
        var action = _mainThreadactions.Dequeue() as Action;

        if (action != null) {
          try {
            action();
          } catch (Exception e) {
            NZDebug.Exception(e);
          }
        }
      }
    }
  }
}
