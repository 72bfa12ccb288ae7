using BH.oM.Geometry;

namespace QuaveNex.Core.Extensions
{
    public static class IEnumerableExtensions
    {
        /// <summary>
        /// Wraps any object in a list in one line
        /// </summary>
        public static List<T> ObjectToList<T>(this T obj)
        {
            return new() { obj };
        }

        /// <summary>
        /// Copies first, so the input list keeps its order.
        /// </summary>
        public static List<T> Reversed<T>(this List<T> list)
        {
            List<T> reversedList = new(list);
            reversedList.Reverse();
            return reversedList;
        }


    }

}
