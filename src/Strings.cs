using System;
using System.Collections.Generic;
using System.Text;

namespace GalvoNex.DotNetExtensions {
    internal static class Strings {
        /// <summary>
        /// like <c>String.IsNullOrWhiteSpace()</c>.
        /// </summary>
        public static bool IsInvisible(this string? str) => string.IsNullOrWhiteSpace(str);

        public static bool IsVisible(this string? str) => !string.IsNullOrWhiteSpace(str);

        public static string Left(this string? str, int length) {
            if (str == null) {
                return "";
            } else if (length >= str.Length) {
                return str;
            } else return str.Substring(0, length);
        }

        public static string Mid(this string? str, int index, int length) {
            if (str == null) return "";
            // Both ends are clamped to [0, Length], so an out-of-range index or a negative length
            // gives a shorter or empty string instead of throwing. For example, "abcdef".Mid(4, 5)
            // gives "ef".
            var a = Ints.MinMax(index, 0, str.Length);
            var b = Ints.MinMax(index + length, 0, str.Length);
            return str.Substring(a, Math.Max(b - a, 0));
        }

        public static string Right(this string? str, int length) {
            if (str == null) return "";
            else if (str.Length <= length) return str;
            else return str.Substring(str.Length - length);
        }

        /// <summary>
        /// An index at or past the end gives an empty string; a negative index throws from
        /// Substring.
        /// </summary>
        public static string Rest(this string? str, int index) {
            if (str == null) return string.Empty;
            else if (index >= str.Length) {
                return string.Empty;
            } else return str.Substring(index);
        }

        /// <summary>
        /// Returns Length when the substring is not found, so Rest(Pos(s) + 1) then yields an empty
        /// string.
        /// </summary>
        public static int Pos(this string str, string subString, int startIndex = 0) {
            int pos = str.IndexOf(subString, startIndex);
            if (pos == -1) pos = str.Length;
            return pos;
        }

        /// <summary>
        /// Null gives an empty string, not a pair of quotes.
        /// </summary>
        public static string Quote(this string? str) {
            if (str == null) return string.Empty;
            var sb = new StringBuilder("\"");
            foreach (char c in str) {
                switch (c) {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default: sb.Append(c); break;
                }
            }
            sb.Append("\"");
            return sb.ToString();
        }

        /// <summary>
        /// Embedded quotes are doubled: a"b becomes "a""b".
        /// </summary>
        public static string QuoteDos(this string str) {
            return "\"" + str.Replace("\"", "\"\"") + "\"";
        }
        public static string[] Split(this string? str, string delimiter, StringSplitOptions options = StringSplitOptions.None) {
            if (str == null) return new string[0];
            return str.Split(new string[] { delimiter }, options);
        }

        public static string RemoveStart(this string? str, string start, StringComparison comparisonType = StringComparison.CurrentCulture) {
            if (str != null && str.StartsWith(start, comparisonType)) {
                return str.Remove(0, start.Length);
            } else {
                return str;
            }
        }

        /// <summary>
        /// Null, empty and whitespace-only items are skipped, so delimiters are never doubled:
        /// Join(", ", "a", null, "b") gives "a, b".
        /// </summary>
        public static string Join(string delimiter, params object?[] objects) {
            var sb = new StringBuilder();
            foreach(var obj in objects) {
                var str = Convert.ToString(obj);
                if (str.IsVisible()) {
                    if (sb.Length > 0) sb.Append(delimiter);
                    sb.Append(str);
                }
            }
            return sb.ToString();
        }

        public static string? ToNullIfInvisible(this string? str) => string.IsNullOrWhiteSpace(str) ? null : str;
    }
}
