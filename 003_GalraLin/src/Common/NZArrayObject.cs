/*
 * Wraps an object array that is read by index, grows on write, and is serialized to JSON by
 * ToString.
 */
using System;

namespace GalraLin.Common {
  public class NZArrayObject {
    protected object[] m_array;

    public object[] array {
      get {
        return m_array;
      }
    }

    public NZArrayObject() {
      m_array = new object[0];
    }

    public NZArrayObject(object[] array) {
      m_array = array;
    }

    /// <summary>
    /// Returns null for negative or out-of-range indexes instead of throwing.
    /// </summary>
    public object getAttribute(int index) {
      try {
      if (index >= 0 && m_array.Length > index) {
        return m_array[index];
      }
      } catch (Exception e) {
        NZDebug.Exception(e);
      }

      return null;
    }

    protected bool setAttribute(int index, object attribute) {
      try {
        if (index >= 0) {
          if (m_array.Length <= index) {
            // Grows to exactly index+1: length 2 and index 4 give length 5, with slots 2 and 3
            // null. Negative indexes return false.
            Array.Resize(ref m_array, index + 1);
          }

          m_array[index] = attribute;
          return true;
        }
      } catch (Exception e) {
        NZDebug.Exception(e);
      }

      return false;
    }

    public override string ToString() {
      return NZJson.ObjectToJson(array);
    }
  }
}
