using System;
using System.Text.RegularExpressions;

namespace BetBotPro.ViewModels.Helpers
{
    public static class StringExtensions
    {
        /// <summary>
        /// The first length characters, or the whole text when it is shorter.
        /// </summary>
        public static string Left(this string text, int length) => text.Length <= length ? text : text.Substring(0, length);

        /// <summary>
        /// The last length characters, or the whole text when it is shorter.
        /// </summary>
        public static string Right(this string text, int length) => text.Length <= length ? text : text.Substring(text.Length - length);

        /// <summary>
        /// Scraped page text with its entities decoded and each run of white space made one space,
        /// trimmed.
        /// </summary>
        public static string RegexTextOnly(this string text) => Regex.Replace(System.Net.WebUtility.HtmlDecode(text), @"\s+", " ").Trim();

        /// <summary>
        /// Whether value occurs in the text under the given comparison; false for a null text.
        /// </summary>
        public static bool ContainsExt(this string text, string value, StringComparison comparison) => text != null && text.IndexOf(value, comparison) >= 0;
    }
}
