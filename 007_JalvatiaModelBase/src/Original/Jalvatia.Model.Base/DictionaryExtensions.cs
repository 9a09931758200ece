/*
 * Adds two extension methods that callers use like built-in members: TryAdd inserts only a new
 * key, and Deconstruct lets a pair unpack into key and value.
 */
using System.Collections.Generic;

namespace Jalvatia.Model.Base
{
    /// <summary>Dictionary.TryAdd and KeyValuePair deconstruction, which .NET Framework 4.8 does not have.</summary>
    public static class DictionaryExtensions
    {
        public static bool TryAdd<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            // A key that is already present keeps its old value and the call returns false.
            if (dictionary.ContainsKey(key))
                return false;
            dictionary.Add(key, value);
            return true;
        }

        public static void Deconstruct<TKey, TValue>(this KeyValuePair<TKey, TValue> pair, out TKey key, out TValue value)
        {
            key = pair.Key;
            value = pair.Value;
        }
    }
}
