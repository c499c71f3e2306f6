using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace GalvoNex.DotNetExtensions {
    /// <summary>
    /// Provides the framework for the MultimediaXpert application translation files.
    /// </summary>
    internal static class Translator {
        public const string LanguageFilePrefix = "AppTranslation_";
        public const string DefaultLanguage = "en-US";

        private static Dictionary<string, string>? table;

        static readonly char[] TrimStartChars = new char[] { ' ', '.', ',', '*', ')' };
        static readonly char[] TrimEndChars = new char[] { ' ', '.', ',', '…', ':', '²', '³', '(', '™', '©', '®', '\u00A0' };

        /// <summary>
        /// Lookup order is the full culture file (AppTranslation_de-AT.txt), then the two-letter
        /// file (AppTranslation_de.txt), then the first file matching de-??. For "en" and "en-US"
        /// nothing is loaded, so table stays null and T returns its input unchanged.
        /// </summary>
        static Translator() {
            var cultureName = CultureInfo.CurrentUICulture.Name;
            if (cultureName != "en" && cultureName != DefaultLanguage) {
                var languageFilePath = Path.Combine(ApplicationHelper.ProjectDirectory, LanguageFilePrefix + cultureName + ".txt");
                if (!File.Exists(Paths.L(languageFilePath, true))) {
                    var twoLetterName = cultureName.Left(2);
                    languageFilePath = Path.Combine(ApplicationHelper.ProjectDirectory, LanguageFilePrefix + twoLetterName + ".txt");
                    if (File.Exists(Paths.L(languageFilePath, true))) {
                        cultureName = twoLetterName;
                    }
                    else {
                        foreach (var filename in Directory.EnumerateFiles(ApplicationHelper.ProjectDirectory, LanguageFilePrefix + twoLetterName + "-??.txt")) {
                            languageFilePath = filename;
                            // Takes the five characters before ".txt": Length - 9, so
                            // "..._de-DE.txt" gives "de-DE".
                            cultureName = filename.Substring(filename.Length - 2 - 1 - 2 - 4, 5);
                            break;
                        }
                    }
                }
                if (File.Exists(Paths.L(languageFilePath, true))) {
                    var lines = File.ReadAllLines(Paths.L(languageFilePath, true));
                    // File layout: line 0 is the module header, line 1 is "Culture: <name>", then
                    // pairs of a source line and its translation. Blank lines between pairs are
                    // skipped. The file must not end with an unpaired source line.
                    Assertions.Assert(lines[0] == "Module: Multimedia Xpert", "Module name in file matches");
                    var culture = lines[1].RemoveStart("Culture:").TrimStart();
                    Assertions.Assert(culture == cultureName, "Culture in file matches the one in filename");
                    table = new Dictionary<string, string>();
                    var i = 2;
                    while (i < lines.Length) {
                        if (lines[i].IsVisible()) {
                            table[ConvertBack(lines[i])] = ConvertBack(lines[i + 1]);
                            i += 1;
                        }
                        i += 1;
                    }

                }
            }
        }

        /// <summary>
        /// Exception arguments are replaced in place by their Message. Placeholders are filled
        /// after translation, so a translation must keep the same {n} markers.
        /// </summary>
        public static string T(string usEnglish, params object[] arguments) {
            var translation = T(usEnglish);

            if (arguments != null && arguments.Length > 0) {
                for (int j = 0; j < arguments.Length; j++) {
                    if (arguments[j] is Exception ex)
                        arguments[j] = ex.Message;
                }
            }

            return string.Format(translation, arguments!);
        }

        private static string ConvertBack(string line) {
            DetermineTranslationBoundaries(line, out int from, out int to);
            // Both sides of each pair are trimmed the same way, and a literal \n becomes a line
            // break.
            return line.Substring(from, to - from).Replace("\\n", Environment.NewLine);
        }

        public static string T(string text) {
            if (table != null) {
                bool hasKey = table.TryGetValue(text, out var s);
                if (hasKey) return s!;
            }

            return text;
        }

        /// <summary>
        /// Removes control characters and explanations at the end of some messages to Support.
        /// </summary>
        public static void DetermineTranslationBoundaries(string text, out int from, out int to) {
            // Example: "- Save file... ***" becomes "Save file". The leading "- " is skipped, "
            // ***" is cut, and the trailing dots are trimmed.
            from = 0;
            while (from < text.Length && TrimStartChars.Contains(text[from]))
                from++;
            if (text.Mid(from, 2) == "- ") {
                from += 2;
            }

            to = text.Length;
            if (text.EndsWith(" ***")) {
                to -= 4;
            }
            while (to > from && TrimEndChars.Contains(text[to - 1]))
                to--;
        }
    }
}
