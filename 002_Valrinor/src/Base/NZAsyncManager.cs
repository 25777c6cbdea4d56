/*
 * Moves work between threads for the SDK facade: RunAsync runs an action on the thread pool,
 * QueueOnMainThread keeps an action until the main thread flushes the queue, either every frame
 * through MainThreadActionCoroutine or while a Future waits there. Flushing takes one action at a
 * time, so an action may itself wait on a Future and flush again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace Valrinor.Base
{
	public sealed class NZAsyncManager
	{
		public static int mainThreadId { get; set; }

		public static bool isMainThread { get { return Thread.CurrentThread.ManagedThreadId == mainThreadId; } }

		readonly Queue<Action> queue = new Queue<Action>();
		bool disabled;

		public void QueueOnMainThread(Action action)
		{
			if (disabled || action == null) return;
			lock (queue) queue.Enqueue(action);
		}

		public void RunAsync(Action action)
		{
			if (disabled || action == null) return;
			ThreadPool.QueueUserWorkItem(_ => action());
		}

		// Queued actions belong to the main thread; a Future waiting on another thread leaves them there.
		public void FlushQueuedActions()
		{
			while (isMainThread) {
				Action action;
				lock (queue) {
					if (queue.Count == 0) return;
					action = queue.Dequeue();
				}
				try { action(); } catch (Exception e) { NZDebug.Exception(e); }
			}
		}

		public IEnumerator MainThreadActionCoroutine()
		{
			while (!disabled) {
				FlushQueuedActions();
				yield return null;
			}
		}

		public void OnDisable()
		{
			disabled = true;
			lock (queue) queue.Clear();
		}
	}
}
