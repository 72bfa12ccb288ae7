/*
 * Tolerance-based double comparisons with a default tolerance of 0.00001, where the ordered tests
 * build on AlmostEquals, plus degree and radian conversion.
 */
namespace AIQ.Primitives.Extensions
{
    public static class DoubleExtensions
    {
        public static bool AlmostZero(this double number, double tolerance = 0.00001)
        {
            // The sign of the tolerance is ignored, and the test is strict, so a value exactly at
            // the tolerance is not zero.
            return Math.Abs(number) < Math.Abs(tolerance);
        }

        public static bool AlmostEquals(this double number, double other, double tolerance = 0.00001)
        {
            return Math.Abs(number - other) < tolerance;
        }

        public static bool GreaterThanORAlmostEquals(this double number, double other, double tolerance = 0.00001)
        {
            // Passes if strictly greater or within tolerance, e.g. 0.999999 against 1 passes.
            return number > other || number.AlmostEquals(other, tolerance);
        }

        public static bool LessThanORAlmostEquals(this double number, double other, double tolerance = 0.00001)
        {
            return number < other || number.AlmostEquals(other, tolerance);
        }

        public static double DegreesToRadians(this double degrees) => degrees * Math.PI / 180;

        public static double RadiansToDegrees(this double radians) => radians * 180 / Math.PI;
    }
}
