namespace GalvoNex.DotNetExtensions {
    internal static class Doubles {
        /// <summary>
        /// Both bounds are included.
        /// </summary>
        public static bool IsInRange(this double value, double min, double max) => value >= min && value <= max;
    }
}
