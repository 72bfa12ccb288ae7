/*
 * Picks one item from a sequence by a 0–1 fraction and rotates a sequence by a signed offset. Both
 * copy the input into a list before indexing, except that a zero shift hands back the input
 * untouched.
 */
using System.Collections;

namespace QuaveNex.BHoM.Geometry.Extensions
{
    public static class IEnumerableExtensions
    {
        public static T? SelectByParameter<T>(this IEnumerable<T> list, double parameter, out int? index)
        {
            List<T> values = list.ToList();
            int count = values.Count;
            index = null;

            if (count == 0)
            {
                return default;
            }

            parameter = Math.Clamp(parameter, 0, 1);

            // Maps the clamped fraction onto indices 0..count-1, rounding down: 5 items and 0.6
            // give floor(2.4) = 2, and only 1.0 reaches the last item.
            index = (int)Math.Floor(parameter * (count - 1));
            return values[index.Value];
        }

        public static IEnumerable<T> ShiftList<T>(this IEnumerable<T> list, int shiftAmount)
        {
            if (shiftAmount == 0)
            {
                return list; // No shift needed
            }

            List<T> values = list.ToList();
            int count = values.Count;
            if (count == 0)
            {
                return values; // Empty list, no shift needed
            }

            if (shiftAmount < 0)
            {
                // Turns a negative shift into the matching forward shift: count 5 and -7 give -7 %
                // 5 = -2, then 5 - 2 = 3.
                shiftAmount = count + (shiftAmount % count);
            }
            shiftAmount %= count; // Ensure shiftAmount is within the bounds of the list
            // Rotates left, so the item at index shiftAmount comes first and the skipped items
            // move to the end.
            return values.Skip(shiftAmount).Concat(values.Take(shiftAmount));
        }
    }
}
