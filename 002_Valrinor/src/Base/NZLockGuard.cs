/*
 * Runs an action while holding the monitor of the given object; the name only labels the caller.
 */
using System;

namespace Valrinor.Base
{
	public static class NZLockGuard
	{
		public static void Lock(object target, string name, Action action) { lock (target) { action(); } }

		public static void Lock(object target, Action action) { lock (target) { action(); } }
	}
}
