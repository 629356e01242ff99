/*
 * Keeps one process-wide set of header names and values that can be added, removed and read.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace TempoMobile.WebClient.Headers
{
    internal static class HeadersManager
    {
        private static Dictionary<string, string> _headers = new Dictionary<string, string>();

        public static void AddHeader(string key, string value)
        {
            _headers[key] = value;
        }

        public static void DeleteHeader(string key)
        {
            if (_headers.Keys.Contains(key))
                _headers.Remove(key);
        }

        /// <summary>
        /// Wraps the live dictionary rather than copying it, so later changes show through this
        /// view.
        /// </summary>
        public static ReadOnlyDictionary<string, string> Headers => new ReadOnlyDictionary<string, string>(_headers);
    }
}
