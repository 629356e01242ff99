/*
 * Copies every pair into the target dictionary in place and returns it for chaining;
 * Dictionary.Add throws ArgumentException on a key already present, so a duplicate aborts partway
 * and keeps the pairs added before it.
 */
using System.Collections.Generic;

namespace FenveRix.Extensions
{
    public static class DiccionaryExtensions
    {
        public static Dictionary<string, string> AddRange(this Dictionary<string, string> originalDictionary, Dictionary<string, string> newDataDictionary)
        {
            foreach (var item in newDataDictionary)
            {
                originalDictionary.Add(item.Key, item.Value);
            }
            return originalDictionary;
        }
    }
}
