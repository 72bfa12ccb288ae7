/*
 * Gives arcs a midpoint query, the point at normalised parameter 0.5.
 */
using BH.oM.Geometry;

namespace QuaveNex.BHoM.Geometry.Extensions
{ 
    public static class ArcExtensions
    {
        public static Point Mid(this Arc arc)
        {
            return BH.Engine.Geometry.Query.PointAtParameter(arc, 0.5d);
        }
    }
}
