using System;

namespace SoldeRa.Utilities
{
    /// <summary>
    /// Conversions between network levels (0..255), percentages (0..100) and ramp rates.
    /// </summary>
    public class CBusFormula
    {
        //lowest level that counts as a dimmed light
        public const int level_lowest_dim = 0;

        /// <summary>
        /// 0..255 to 0..100, rounded: 128 gives 50.
        /// </summary>
        public static int levelToPercent(int level)
        {
            return (int)Math.Round(level * 100 / 255.0, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// 0..100 to 0..255, rounded: 50 gives 128.
        /// </summary>
        public static int percentToLevel(int percent)
        {
            return (int)Math.Round(percent * 255 / 100.0, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Clamps to 0..100.
        /// </summary>
        public static int cropPercentage(int percent)
        {
            return Math.Max(0, Math.Min(100, percent));
        }

        /// <summary>
        /// The wire's ramp is already in seconds; below 0 gives 0.
        /// </summary>
        public static double getRampRateSecs(int ramp)
        {
            return Math.Max(0, ramp);
        }
    }
}
