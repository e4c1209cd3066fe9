/*
 * Tests whether a regex pattern matches anywhere in a string, with an overload that takes regex
 * options.
 */
using System;
using System.Text.RegularExpressions;

namespace ZALNERA.SSO.Utility
{
    public class RegexUtils
    {
        public static bool ContainsRegex(string input, string pattern)
        {
            return ContainsRegex(input, pattern, RegexOptions.None);
        }

        public static bool ContainsRegex(string input, string pattern, RegexOptions options)
        {
            // A null or empty input or pattern returns false without running the regex. An invalid
            // pattern still throws.
            if (String.IsNullOrEmpty(input)
                || String.IsNullOrEmpty(pattern))
                return false;

            bool matched = false;
            MatchCollection list = Regex.Matches(input, pattern, options);
            // Matches only yields successful matches, so the first item found returns true.
            foreach (Match matchObj in list)
            {
                if (matchObj.Success)
                {
                    matched = true;
                    break;
                }
            }
            return matched;
        }
    }
}
