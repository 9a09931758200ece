using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Jalvatia.Simulation.UI
{
    /// <summary>
    /// 코드가 쓰는 .NET Core 메서드 중 net48 에 없는 것
    /// </summary>
    internal static class CompatExtensions
    {
        public static bool Remove<TKey, TValue>(this ConcurrentDictionary<TKey, TValue> dic, TKey key, out TValue value)
        {
            return dic.TryRemove(key, out value);
        }

        public static bool TryAdd<TKey, TValue>(this Dictionary<TKey, TValue> dic, TKey key, TValue value)
        {
            if (dic.ContainsKey(key))
                return false;
            dic.Add(key, value);
            return true;
        }

        public static string[] Split(this string str, string separator)
        {
            return str.Split(new[] { separator }, StringSplitOptions.None);
        }
    }
}
