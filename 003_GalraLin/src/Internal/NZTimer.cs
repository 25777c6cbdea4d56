/*
 * A repeating interval polled once per frame: isDone turns true when the interval has passed and
 * then starts the next one.
 */
using System;

namespace GalraLin.Internal {
  internal sealed class NZTimer {
    readonly int _interval;
    int _due;

    internal NZTimer(int milliseconds) {
      _interval = milliseconds;
      _due = Environment.TickCount + milliseconds;
    }

    internal bool isDone {
      get {
        if (Environment.TickCount - _due < 0)
          return false;
        _due = Environment.TickCount + _interval;
        return true;
      }
    }
  }
}
