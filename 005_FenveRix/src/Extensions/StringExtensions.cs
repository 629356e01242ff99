/*
 * String helpers for Base64 over UTF-8, digit extraction, case-insensitive substring search and
 * stripping non-digits.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace FenveRix.Extensions
{
    public static class StringExtensions
    {
        public static string Base64Encode(this string value)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(value));
        }

        public static string Base64Decode(this string value)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(value));
        }

        /// <summary>
        /// Joins all digits into one number, so "a1b2" gives 12; no digits, or too many for an int,
        /// gives 0 because TryParse fails.
        /// </summary>
        public static int GetNumbers(this string input)
        {
            int result = 0;
            int.TryParse(new string(input.ToCharArray().Where(c => char.IsDigit(c)).ToArray()), out result);
            return result;
        }

        /// <summary>
        /// Both sides are lowercased with the current culture; an empty search list gives false
        /// here and true for ContainsAll.
        /// </summary>
        public static bool ContainsAny(this string str, System.Collections.Generic.IEnumerable<string> searchTerms)
            => searchTerms.Any(searchTerm => str.ToLower().Contains(searchTerm.ToLower()));

        public static bool ContainsAll(this string str, System.Collections.Generic.IEnumerable<string> searchTerms)
            => searchTerms.All(searchTerm => str.ToLower().Contains(searchTerm.ToLower()));

        /// <summary>
        /// Removes every non-digit, so "+1 (555) 12" becomes "155512". A null input makes Replace
        /// throw ArgumentNullException, which derives from ArgumentException, so the method returns
        /// null.
        /// </summary>
        public static string TrimPhoneNumber(this string str)
        {
            string res = null;
            try
            {
                Regex myRegex = new Regex(@"[^\d]");
                res = myRegex.Replace(str, "");
            }
            catch (ArgumentException)
            {
            }

            return res;
        }
    }
}
