/*
 * Typed lookups on a decoded JSON record for NZMapObject, as GalraLin.Common.NZDictionaryExtensions
 * does for GalraLin: each returns false when the record or key is missing, otherwise converts the value.
 */
using System;
using System.Collections.Generic;

namespace Valrinor.Base
{
	public static class NZDictionaryExtensions
	{
		static bool Has(Dictionary<string, object> dictionary, string key) { return dictionary != null && dictionary.ContainsKey(key); }

		public static bool GetAsInt32(Dictionary<string, object> dictionary, string key, ref int value)
		{
			if (!Has(dictionary, key)) return false;
			value = Convert.ToInt32(dictionary[key]);
			return true;
		}

		public static bool GetAsLong(Dictionary<string, object> dictionary, string key, ref long value)
		{
			if (!Has(dictionary, key)) return false;
			value = Convert.ToInt64(dictionary[key]);
			return true;
		}

		public static bool GetAsFloat(Dictionary<string, object> dictionary, string key, ref float value)
		{
			if (!Has(dictionary, key)) return false;
			value = Convert.ToSingle(dictionary[key]);
			return true;
		}

		public static bool GetAsDouble(Dictionary<string, object> dictionary, string key, ref double value)
		{
			if (!Has(dictionary, key)) return false;
			value = Convert.ToDouble(dictionary[key]);
			return true;
		}

		public static bool GetAsstring(Dictionary<string, object> dictionary, string key, ref string value)
		{
			if (!Has(dictionary, key)) return false;
			value = dictionary[key] as string;
			return true;
		}

		public static bool GetAsIntArray(Dictionary<string, object> dictionary, string key, out int[] value)
		{
			value = Has(dictionary, key) ? dictionary[key] as int[] : null;
			return Has(dictionary, key);
		}

		public static bool GetAsstringArray(Dictionary<string, object> dictionary, string key, out string[] value)
		{
			value = Has(dictionary, key) ? dictionary[key] as string[] : null;
			return Has(dictionary, key);
		}

		public static bool GetAsDictionary(Dictionary<string, object> dictionary, string key, out Dictionary<string, object> value)
		{
			value = Has(dictionary, key) ? dictionary[key] as Dictionary<string, object> : null;
			return Has(dictionary, key);
		}

		public static bool GetAsArrDictionary(Dictionary<string, object> dictionary, string key, out Dictionary<string, object>[] value)
		{
			value = Has(dictionary, key) ? dictionary[key] as Dictionary<string, object>[] : null;
			return Has(dictionary, key);
		}
	}
}
