/*
 * Converts DateTime to and from whole milliseconds since the Unix epoch, with no time-zone
 * conversion; fractions are truncated.
 */
using System;

namespace GalraLin.Common {
  class NZDateTime {
    public static long GetMilliSeconds(DateTime dateTime) {
      return (long)(dateTime - new DateTime(1970, 1, 1)).TotalMilliseconds;
    }

    public static DateTime FromMilliSeconds(long milliSeconds) {
      return new DateTime(1970, 1, 1).AddMilliseconds(milliSeconds);
    }
  }
}
