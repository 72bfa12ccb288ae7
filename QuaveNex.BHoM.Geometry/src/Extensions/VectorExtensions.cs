using BH.Engine.Geometry;
using BH.oM.Geometry;

namespace QuaveNex.BHoM.Geometry.Extensions
{
    /// <summary>
    /// Extension methods for <see cref="Vector"/>.
    /// </summary>
    public static class VectorExtensions
    {
        /// <summary>
        /// Returns a unitized copy of the vector. If the vector has zero length,
        /// returns <c>new Vector(0,0,0)</c>.
        /// </summary>
        public static Vector Unitized(this Vector v)
        {
            var length = v.Length();
            // An exact zero-length check avoids division by zero; very short vectors are still
            // divided.
            if (length == 0)
                return Create.Vector(0, 0, 0);

            // Example: (3, 4, 0) has length 5 and becomes (0.6, 0.8, 0).
            var x = v.X / length;
            var y = v.Y / length;
            var z = v.Z / length;
            return Create.Vector(x, y, z);
        }
    }
}
