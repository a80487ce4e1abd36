/*
 * Converts between raw values and percentages of a min–max range and offers rounding extensions on
 * double. The one-argument overloads fix the range to 0..100 and pass straight through to the
 * three-argument ones.
 */
using System;

namespace TordeLio.CommonMiddleware.CommonUtility.Net {
    public static class MathHelpers {
        #region Constants

        /// <summary>
        ///     Represents integer value zero
        /// </summary>
        private const int ZERO = 0;

        /// <summary>
        ///     Represents integer value one
        /// </summary>
        private const int ONE = 1;

        /// <summary>
        ///     Represents integer value four
        /// </summary>
        private const int FOUR = 4;

        /// <summary>
        /// Represents integer value fifty
        /// </summary>
        private const int FIFTY = 50;
        /// <summary>
        /// Represents integer value 100
        /// </summary>
        private const int HUNDRED = 100;

        /// <summary>
        /// Represents double value 100
        /// </summary>
        private const double HUNDRED_DOUBLE = 100.0;
        #endregion

        #region PublicMethods
        /// <summary>
        /// Calculates the percentage of current value compared to max. Assumes min value is zero
        /// </summary>
        /// <param name="currentValue"></param>
        /// <returns></returns>
        public static double CalculatePercentageValue(double currentValue) {
            // With the range 0..100 the result is just currentValue rounded to one decimal, e.g.
            // 42.37 gives 42.4.
            return CalculatePercentageValue(currentValue, ZERO, HUNDRED_DOUBLE);
        }

        /// <summary>
        ///  Calculates the percentage of current value compared to max and min
        /// </summary>
        /// <param name="currentValue"></param>
        /// <param name="minValue"></param>
        /// <param name="maxValue"></param>
        /// <returns></returns>
        public static double CalculatePercentageValue(double currentValue, double minValue, double maxValue) {
            double result = ZERO;
            // Equal bounds would divide by zero, so that case returns 0. Results are not clamped:
            // current 30 in 20..70 gives 10*100/50 = 20.0, while 80 gives 120.0. Math.Abs keeps
            // the denominator positive when max is below min.
            if (maxValue != minValue) {
                result = (currentValue - minValue) * HUNDRED_DOUBLE / (Math.Abs(maxValue - minValue));
            }
            return Math.Round(result, ONE);
        }

        /// <summary>
        /// Calculates the value from percentage value
        /// </summary>
        /// <param name="percentageValue"></param>
        /// <returns></returns>
        public static double CalculateValueFromPercentage(double percentageValue) {
            return CalculateValueFromPercentage(percentageValue, ZERO, HUNDRED_DOUBLE);
        }

        /// <summary>
        /// Calculates the value from percentage value
        /// </summary>
        /// <param name="percentageValue"></param>
        /// <returns></returns>
        public static double CalculateValueFromPercentage(double percentageValue, double minValue, double maxValue) {
            double result = ZERO;
            if (maxValue != minValue) {
                // Equal bounds return 0 rather than minValue; otherwise the value is offset from
                // minValue by the given share of the range's width.
                result = minValue + percentageValue * (Math.Abs(maxValue - minValue)) / HUNDRED_DOUBLE;
            }
            // Rounds to a whole number with Math.Round's default to-even rule: 25 percent of
            // 20..70 is 20 + 12.5 = 32.5, which becomes 32.
            return Math.Round(result, ZERO);
        }

        /// <summary>
        /// Rounds the number.
        /// </summary>
        /// <param name="toRound">The input end.</param>
        /// <returns>The rounded double value with precision equal to FOUR.</returns>
        public static double Round(this double toRound) {
            // Rounds to four decimals, e.g. 1.234567 becomes 1.2346, with ties going to the even
            // digit as in Math.Round.
            return Round(toRound, FOUR);
        }

        /// <summary>
        /// Rounds the number.
        /// </summary>
        /// <param name="toRound">The input end.</param>
        /// <param name="precision">The rounding precision</param>
        /// <returns>The rounded double value with precision equal to <paramref name="precision"/>.</returns>
        public static double Round(this double toRound, int precision) { 
            return Math.Round(toRound, precision);
        }
        #endregion
    }
}
