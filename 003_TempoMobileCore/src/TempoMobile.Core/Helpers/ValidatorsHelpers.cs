/*
 * Static input checks for the login flow: email and absolute http(s) URL validation, username
 * cleanup, detecting and stripping a trailing "forms" segment, and testing whether the API version
 * is 9.0.0 or later. Both regexes are built once, when the type initializes.
 */
using System;
using System.Text.RegularExpressions;

namespace TempoMobile.Core.Helpers
{
    public class ValidatorsHelpers
    {
        private const string Forms = "forms";

        private static Regex ValidEmailRegex = CreateValidEmailRegex();

        private static Regex CreateValidEmailRegex()
        {
            // Accepts a quoted local part, or one with no leading, trailing or doubled dots. Then
            // comes a domain that starts and ends alphanumeric and ends in a dot plus letters.
            // Matching ignores case.
            const string validEmailPattern = @"^(?!\.)(""([^""\r\\]|\\[""\r\\])*""|"
                + @"([-a-z0-9!#$%&'*+/=?^_`{|}~]|(?<!\.)\.)*)(?<!\.)"
                + @"@[a-z0-9][\w\.-]*[a-z0-9]\.[a-z][a-z\.]*[a-z]$";

            return new Regex(validEmailPattern, RegexOptions.IgnoreCase);
        }

        private static Regex CleanUsernameRegex = CreateCleanUsernameRegex();

        private static Regex CreateCleanUsernameRegex()
        {
            // Matches any character that is not a backslash, dot, ! ? " ' comma, hyphen, word
            // character, whitespace or @. Replacing the matches turns "jo#hn$" into "john".
            const string cleanUsernamePattern = @"[^\\.!?""',\-\w\s@]";
            return new Regex(cleanUsernamePattern, RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Regex.IsMatch throws ArgumentNullException for a null address.
        /// </summary>
        public static bool IsValidEmail(string pEmail)
        {
            return ValidEmailRegex.IsMatch(pEmail);
        }

        public static bool IsValidURL(string url)
        {
            bool isValid = false;
            if (!String.IsNullOrEmpty(url))
            {
                if (Uri.TryCreate(url, UriKind.Absolute, out Uri uriValue))
                {
                    isValid = url.StartsWith("http://", StringComparison.InvariantCultureIgnoreCase) ||
                                url.StartsWith("https://", StringComparison.InvariantCultureIgnoreCase);
                }
            }

            return isValid;
        }

        public static String CleanUsernameWithRegex(String username)
        {
            return CleanUsernameRegex.Replace(username, "");
        }

        public static string UrlHaveForms(string url)
        {
            if (!String.IsNullOrEmpty(url))
            {
                if (url.ToLower().EndsWith(Forms))
                {
                    url = url.ToLower().Replace(Forms, "");
                }
                else if (url.ToLower().EndsWith(Forms + "/"))
                {
                    url = url.ToLower().Replace(Forms + "/", "");
                }
            }

            return url;
        }

        public static bool IsUrlForms(string url)
        {
            if (!String.IsNullOrEmpty(url))
            {
                if (url.ToLower().EndsWith(Forms) || url.ToLower().EndsWith(Forms + "/"))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True when ApiAssemblyVersion is 9.0.0 or higher. An unparsable version string throws.
        /// </summary>
        public static bool IsRequiredFromVersion9()
        {
            var assemblyVersion = new Version(VersionSettings.ApiAssemblyVersion);
            var compareVersion = new Version("9.0.0");
            if (assemblyVersion < compareVersion)
            {
                return false;
            }

            return true;
        }
    }
}
