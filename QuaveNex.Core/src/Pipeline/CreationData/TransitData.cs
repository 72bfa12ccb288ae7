using BH.oM.Geometry;

namespace QuaveNex.Core.Pipeline.CreationData
{
    /// <summary>
    /// Data record for transit parameters
    /// </summary>
    public class TransitData(ICurve centerline, Guid id, double roadWidth)
    {
        /// <summary>
        /// Public mutable fields; RoadWidth is stored as given, with no range check here.
        /// </summary>
        public ICurve Centerline = centerline;
        public Guid ID = id;
        public double RoadWidth = roadWidth;
    }
}
