using System;
using Valrinor.Base;
using System.Collections.Generic;

namespace Valrinor.SDK
{
    internal static class NZObjectExt
    {
        #region NZObject Extensions

        /// <summary>
        /// Looks up a key and casts to TReturn, returning the default on a missing key, a null value
        /// or a failed cast.
        /// </summary>
        public static TReturn GetValueOrDefault<TKey, TReturn>(
            this NZObject<TKey, object> dictionary,
            TKey key,
            TReturn defaultValue)
        {
            if (typeof(TReturn).IsEnum)
            {
                return GetEnumValueOrDefault<TKey, TReturn>(dictionary, key, defaultValue);
            }

            object value;
            if (dictionary.TryGetValue(key, out value) && value != null)
            {
                try
                {
                    // Numeric values may arrive as other integer types, so long goes through
                    // Convert rather than unboxing; other types must match exactly.
                    if (typeof(TReturn) == typeof(long))
                    {
                        return (TReturn)(object)Convert.ToInt64(value);
                    }
                    return (TReturn)value;
                }
                catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException)
                {
                    NZDebug.Debug("InvalidCasting : " + key.ToString() + " / " + value.ToString() + " / " + value.GetType().Name + " -> " + typeof(TReturn).Name);
                    return defaultValue;
                }
            }
            NZDebug.Debug("KeyNotFound : " + key.ToString());
            return defaultValue;
        }

        public static TReturn GetEnumValueOrDefault<TKey, TReturn>(
    this NZObject<TKey, object> dictionary,
    TKey key,
    TReturn defaultValue)
        {
            // Enum values are stored as strings and matched case-insensitively by name; a missing
            // key or a null value compares against the empty string and yields the default.
            string value = dictionary.GetValueOrDefault<TKey, string>(key, string.Empty);
            foreach (TReturn enumValue in Enum.GetValues(typeof(TReturn)))
            {
                if (enumValue.ToString().ToLower() == value.ToLower())
                {
                    return enumValue;
                }
            }

            return defaultValue;
        }

        #endregion

    }
}
