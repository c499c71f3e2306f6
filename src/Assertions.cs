using System;

namespace GalvoNex.DotNetExtensions {
    internal static class Assertions {
        /// <summary>
        /// The caller goes on only when the condition holds; otherwise an exception carrying the
        /// message is thrown.
        /// </summary>
        public static void Assert(bool condition, string message) {
            if (!condition) throw new InvalidOperationException(message);
        }
    }
}
