/*
 * Reads typed values from NZObject dictionaries with a fallback default. GetValueOrDefault sends
 * enum targets to GetEnumValueOrDefault, which matches stored text against the enum's names. Int64
 * and Int32 targets go through Convert, and other targets use a direct cast. A missing key or an
 * InvalidCastException logs a debug line and returns the default.
 */
using System;
using System.Collections.Generic;
using GalraLin.Common;

namespace GalraLin.SDK
{
    internal static class SKObjectExt
    {
        public static TReturn GetValueOrDefault<TKey, TReturn>(this NZObject<TKey, object> dictionary, TKey key, TReturn defaultValue)
        {
            if (typeof(TReturn).IsEnum == true)
            {
                return GetEnumValueOrDefault(dictionary, key, defaultValue);
            }
            else
            {
                Object valueAsObj;
                if (dictionary.TryGetValue(key, out valueAsObj))
                {
                    try
                    {
                        TReturn returnVal;
                        // Convert lets numbers of another boxed type be read. For example, a
                        // stored Int64 5 read as Int32 gives 5, where a direct unboxing cast would
                        // throw. Only InvalidCastException is caught, so an OverflowException from
                        // Convert reaches the caller.
                        if (typeof(TReturn) == typeof(Int64))
                            returnVal = (TReturn)(object)System.Convert.ToInt64(valueAsObj);
                        else if (typeof(TReturn) == typeof(Int32))
                            returnVal = (TReturn)(object)System.Convert.ToInt32(valueAsObj);
                        else
                            returnVal = (TReturn)valueAsObj;

                        return returnVal;
                    }
                    catch (InvalidCastException)
                    {
                        NZDebug.Debug("InvalidCasting : " + key + " / " + valueAsObj + " / " + valueAsObj.GetType().Name + " -> " + typeof(TReturn).Name);
                        return defaultValue;
                    }
                }
                else
                {
                    NZDebug.Debug("KeyNotFound : " + key);
                    return defaultValue;
                }
            }
        }

        public static TReturn GetEnumValueOrDefault<TKey, TReturn>(this NZObject<TKey, object> dictionary, TKey key, TReturn defaultValue)
        {
            // A missing or non-string value reads as "", which matches no name and gives the
            // default.
            string text = dictionary.GetValueOrDefault(key, String.Empty);

            foreach (var name in Enum.GetNames(typeof(TReturn)))
            {
                // Matching ignores case, so stored "beta" selects a member named Beta.
                if (name.ToLower() == text.ToLower())
                    return (TReturn)Enum.Parse(typeof(TReturn), name);
            }

            return defaultValue;
        }
    }
}
