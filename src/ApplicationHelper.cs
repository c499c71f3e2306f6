using System;

namespace GalvoNex.DotNetExtensions {
    internal static class ApplicationHelper {
        /// <summary>
        /// The application's base folder, where the translation files lie.
        /// </summary>
        public static string ProjectDirectory => AppDomain.CurrentDomain.BaseDirectory;
    }
}
