/*
 * Reads typed values out of a Dictionary<string, object>. The plain readers return the type's
 * default when the dictionary is null or lacks the key. The ref and out overloads call those
 * readers and return whether the key exists. Scalars go through Convert, which converts between
 * numeric types and strings, while strings, arrays and dictionaries use an as-cast that yields
 * null on a type mismatch. Despite the class name, the methods take the dictionary as an ordinary
 * first argument.
 */
using System;
using System.Collections.Generic;

namespace GalraLin.Common {
  public static class NZDictionaryExtensions {
    /// <summary>
    /// Convert.ChangeType turns a stored long 5 into int 5 for T = int. It throws for a value that
    /// isn't IConvertible, for one that overflows, or for null when T is a value type.
    /// </summary>
    public static T GetAs<T>(Dictionary<string, object> dictionary, string key) {
      // A null key makes ContainsKey throw ArgumentNullException, whereas a null dictionary just
      // returns the default.
      if (dictionary == null || !dictionary.ContainsKey(key))
        return default(T);
      else
        return (T)Convert.ChangeType(dictionary[key], typeof(T));
    }

    /// <summary>
    /// Convert.ToInt32 parses numeric strings such as "12", maps null to 0, rounds 2.5 to 2 and 3.5
    /// to 4, and throws OverflowException for 3000000000.
    /// </summary>
    public static int GetAsInt32(Dictionary<string, object> dictionary, string key) {
      if (dictionary == null || !dictionary.ContainsKey(key))
        return default(int);
      else
        return Convert.ToInt32(dictionary[key]);
    }

    public static long GetAsLong(Dictionary<string, object> dictionary, string key) {
      if (dictionary == null || !dictionary.ContainsKey(key))
        return default(long);
      else
        return Convert.ToInt64(dictionary[key]);
    }

    /// <summary>
    /// Doubles are narrowed to float, so precision beyond about seven digits is lost.
    /// </summary>
    public static float GetAsFloat(Dictionary<string, object> dictionary, string key) {
      if (dictionary == null || !dictionary.ContainsKey(key))
        return default(float);
      else
        return Convert.ToSingle(dictionary[key]);
    }

    public static double GetAsDouble(Dictionary<string, object> dictionary, string key) {
      if (dictionary == null || !dictionary.ContainsKey(key))
        return default(double);
      else
        return Convert.ToDouble(dictionary[key]);
    }

    /// <summary>
    /// The as-cast gives null for a stored number 5, never the text "5".
    /// </summary>
    public static string GetAsString(Dictionary<string, object> dictionary, string key) {
      if (dictionary == null || !dictionary.ContainsKey(key))
        return default(string);
      else
        return dictionary[key] as string;
    }

    /// <summary>
    /// An object[] or long[] holding numbers yields null here, since only an actual int[] matches.
    /// </summary>
    public static int[] GetAsIntArray(Dictionary<string, object> dictionary, string key) {
      if (dictionary == null || !dictionary.ContainsKey(key))
        return default(int[]);
      else
        return dictionary[key] as int[];
    }

    public static string[] GetAsStringArray(Dictionary<string, object> dictionary, string key) {
      if (dictionary == null || !dictionary.ContainsKey(key))
        return default(string[]);
      else
        return dictionary[key] as string[];
    }

    public static Dictionary<string, object> GetAsDictionary(Dictionary<string, object> dictionary, string key) {
        if (dictionary == null || !dictionary.ContainsKey(key))
            return default(Dictionary<string, object>);
        else
            return dictionary[key] as Dictionary<string, object>;
    }

    /// <summary>
    /// Only a real Dictionary&lt;string, object&gt;[] matches; an object[] whose elements are
    /// dictionaries yields null.
    /// </summary>
    public static Dictionary<string, object> [] GetAsArrDictionary(Dictionary<string, object> dictionary, string key) {
      if (dictionary == null || !dictionary.ContainsKey(key))
        return default(Dictionary<string, object> []);
      else
        return dictionary[key] as Dictionary<string, object>[];
    }

    /// <summary>
    /// True means the key exists, not that conversion worked. A missing key leaves value untouched,
    /// while a present key may still throw inside GetAs.
    /// </summary>
    public static bool GetAs<T>(Dictionary<string, object> dictionary, string key, ref T value) {
      if (dictionary == null || !dictionary.ContainsKey(key))
        return false;
      else {
        value = GetAs<T>(dictionary, key);
        return true;
      }
    }

    public static bool GetAsInt32(Dictionary<string, object> dictionary, string key, ref int value) {
        if (dictionary == null || !dictionary.ContainsKey(key))
            return false;
        else {
            value = GetAsInt32(dictionary, key);
            return true;
        }
    }

    public static bool GetAsLong(Dictionary<string, object> dictionary, string key, ref long value) {
        if (dictionary == null || !dictionary.ContainsKey(key))
            return false;
        else {
            value = GetAsLong(dictionary, key);
            return true;
        }
    }

    public static bool GetAsFloat(Dictionary<string, object> dictionary, string key, ref float value) {
        if (dictionary == null || !dictionary.ContainsKey(key))
            return false;
        else {
            value = GetAsFloat(dictionary, key);
            return true;
        }
    }

    public static bool GetAsDouble(Dictionary<string, object> dictionary, string key, ref double value) {
        if (dictionary == null || !dictionary.ContainsKey(key))
            return false;
        else {
            value = GetAsDouble(dictionary, key);
            return true;
        }
    }

    /// <summary>
    /// When the key holds a non-string, this returns true and sets value to null.
    /// </summary>
    public static bool GetAsString(Dictionary<string, object> dictionary, string key, ref string value) {
        if (dictionary == null || !dictionary.ContainsKey(key))
            return false;
        else {
            value = GetAsString(dictionary, key);
            return true;
        }
    }

    public static bool GetAsIntArray(Dictionary<string, object> dictionary, string key, out int[] value) {
        // An out parameter must be assigned before any return, so value is null when the key is
        // missing.
        value = null;
        if (dictionary == null || !dictionary.ContainsKey(key))
            return false;
        else {
            value = GetAsIntArray(dictionary, key);
            return true;
        }
    }

    public static bool GetAsStringArray(Dictionary<string, object> dictionary, string key, out string[] value) {
        value = null;
        if (dictionary == null || !dictionary.ContainsKey(key))
            return false;
        else {
            value = GetAsStringArray(dictionary, key);
            return true;
        }
    }

    public static bool GetAsDictionary(Dictionary<string, object> dictionary, string key, out Dictionary<string, object> value) {
        value = null;
        if (dictionary == null || !dictionary.ContainsKey(key))
            return false;
        else {
            value = GetAsDictionary(dictionary, key);
            return true;
        }
    }

    public static bool GetAsArrDictionary(Dictionary<string, object> dictionary, string key, out Dictionary<string, object>[] value) {
        value = null;
        if (dictionary == null || !dictionary.ContainsKey(key))
            return false;
        else {
            value = GetAsArrDictionary(dictionary, key);
            return true;
        }
    }
  }
}
