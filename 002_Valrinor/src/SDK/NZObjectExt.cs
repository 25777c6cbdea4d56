/*
 * Typed lookups on the SDK's dictionary-backed records. Each returns the stored value as the
 * requested type, or the caller's default when the key is missing or the cast fails.
 */
using System;
using System.Collections.Generic;
using Valrinor.Base;

namespace Valrinor.SDK
{
	internal static class NZObjectExt {
	    public static TReturn GetValueOrDefault<TKey, TReturn>(this NZObject<TKey,object> dictionary, TKey key, TReturn defaultValue) {
	    	if ( typeof(TReturn).IsEnum ) {
	    		return dictionary.GetEnumValueOrDefault(key, defaultValue);
	    	}

	        object value;
	        if (dictionary.TryGetValue(key, out value)) {
	            try {
	                // Numbers go through Convert because a boxed long can't be unboxed as int: a
	                // stored 42L read as int gives 42 here. Other types are cast directly, and
	                // only InvalidCastException falls back to the default.
	                return typeof(TReturn) == typeof(long) ? (TReturn)(object) Convert.ToInt64(value) : typeof(TReturn) == typeof(int) ? (TReturn)(object) Convert.ToInt32(value) : (TReturn) value;
	            }
	            catch (InvalidCastException) {
	                NZDebug.Debug("InvalidCasting : " + key + " / " + value.ToString() + " / " + value.GetType().Name + " -> " + typeof(TReturn).Name);
	                return  defaultValue;
	            }
	        }
	        else {
	            NZDebug.Debug("KeyNotFound : " + key.ToString());
	            return defaultValue;
	        }
	    }

	    public static TReturn GetEnumValueOrDefault<TKey, TReturn>(this NZObject<TKey,object> dictionary, TKey key, TReturn defaultValue) {

	    	string value = dictionary.GetValueOrDefault(key, string.Empty);
	        // Names are matched ignoring case, so "show" yields Show. A missing or non-string
	        // value matches no name, so defaultValue is returned.
	        foreach (string name in Enum.GetNames(typeof(TReturn))) {
	            if (name.ToLower() == value.ToLower())
	            	return (TReturn) Enum.Parse(typeof(TReturn), name);
	        }
	        return defaultValue;
	    }
	}
}
