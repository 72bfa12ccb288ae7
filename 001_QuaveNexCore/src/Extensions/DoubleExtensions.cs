namespace QuaveNex.Core.Extensions
{
    public static class DoubleExtensions
    {
        /// <summary>
        /// The absolute tolerance lets a negative tolerance behave like a positive one.
        /// </summary>
        public static bool AlmostZero(this double number, double tolerance = 0.00001)
        {
            return Math.Abs(number) < Math.Abs(tolerance);
        }

        /// <summary>
        /// Unlike AlmostZero, a negative tolerance here makes this always false.
        /// </summary>
        public static bool AlmostEquals(this double number, double other, double tolerance = 0.00001)
        {
            return Math.Abs(number - other) < tolerance;
        }
    }
}
