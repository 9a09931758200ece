namespace Jalvatia.Animation.User
{
    /// <summary>Dictionary.TryAdd, which .NET Framework 4.8 does not have.</summary>
    internal static class DictionaryExtensions
    {
        public static bool TryAdd<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            if (dictionary.ContainsKey(key))
                return false;
            dictionary.Add(key, value);
            return true;
        }
    }
}
