using System;

namespace GalvoNex.DotNetExtensions {
    internal static class Ints {
        /// <summary>
        /// Clamps the value into [min, max].
        /// </summary>
        public static int MinMax(int value, int min, int max) => Math.Max(min, Math.Min(value, max));
    }
}
