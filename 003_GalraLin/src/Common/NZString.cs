/*
 * Text helpers for log output.
 */
using System.Collections.Generic;

namespace GalraLin.Common {
  public static class NZString {
    public static string GetStringFromList<T>(List<T> list) {
      return list == null ? "null" : "[" + string.Join(",", list) + "]";
    }
  }
}
