using System.IO;
using System.Linq;

namespace ERP.Domain.Utilities.String
{
    public static class StringExtensions
    {
        /// <summary>The text with every character that a file name can't hold replaced by '_'.</summary>
        public static string MakeValidFileName(this string text) {
            if (text == null) return null;
            char[] invalid = Path.GetInvalidFileNameChars().Concat(new[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' }).ToArray();
            return new string(text.Select(c => invalid.Contains(c) ? '_' : c).ToArray());
        }

        /// <summary>The text cut to at most maxLength characters.</summary>
        public static string Truncate(this string text, int maxLength) {
            if (string.IsNullOrEmpty(text) || text.Length <= maxLength) return text;
            return text.Substring(0, maxLength);
        }

        /// <summary>The first length characters (all of a shorter text).</summary>
        public static string Left(this string text, int length) => text.Truncate(length);

        /// <summary>The last length characters (all of a shorter text).</summary>
        public static string Right(this string text, int length) {
            if (string.IsNullOrEmpty(text) || text.Length <= length) return text;
            return text.Substring(text.Length - length);
        }

        /// <summary>The text without leading and trailing white space; null stays null.</summary>
        public static string Strip(this string text) => text?.Trim();

        public static bool IsNullOrEmpty(this string text) => string.IsNullOrEmpty(text);
    }
}
