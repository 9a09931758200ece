using System;
using System.Collections.Concurrent;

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

        public static string[] Split(this string str, string separator)
        {
            return str.Split(new[] { separator }, StringSplitOptions.None);
        }
    }
}
