// Stands in for the string helpers of the CMS's common library.
using System;

namespace Telnoren
{
    public static class StringExtensions
    {
        public static bool IgnoreCaseEquals(this string s, string value)
        {
            return string.Equals(s, value, StringComparison.OrdinalIgnoreCase);
        }

        public static bool IgnoreCaseStartsWith(this string s, string value)
        {
            return s != null && value != null && s.StartsWith(value, StringComparison.OrdinalIgnoreCase);
        }

        public static bool IgnoreCaseEndsWith(this string s, string value)
        {
            return s != null && value != null && s.EndsWith(value, StringComparison.OrdinalIgnoreCase);
        }
    }
}
