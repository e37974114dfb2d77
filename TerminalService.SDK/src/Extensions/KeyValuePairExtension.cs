/*
 * Adds a pair to the list only when both key and value are non-null. Otherwise it silently does
 * nothing. Duplicate keys are still appended.
 */
using System.Collections.Generic;

namespace TerminalService.SDK.Extensions
{
    public static class KeyValuePairExtension
    {
        public static void TryAdd<TKey, TValue>(this List<KeyValuePair<TKey, TValue>> keyValuePair, TKey key, TValue value)
        {
            if (key == null)
            {
                return;
            }
            if (value == null)
            {
                return;
            }

            keyValuePair.Add(new KeyValuePair<TKey, TValue>(key, value));
        }
    }
}
