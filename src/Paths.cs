namespace GalvoNex.DotNetExtensions {
    internal static class Paths {
        /// <summary>
        /// Gives the long-path form (\\?\ prefix) of a path that reaches Windows' limit of 260
        /// characters for a file or 248 for a folder; any other path is returned unchanged.
        /// </summary>
        public static string L(string path, bool isFile) {
            if (path.Length < (isFile ? 260 : 248)) return path;
            return @"\\?\" + path;
        }
    }
}
