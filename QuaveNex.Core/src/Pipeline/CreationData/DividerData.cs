using BH.oM.Geometry;

namespace QuaveNex.Core.Pipeline.CreationData
{
    /// <summary>
    /// Data record for division parameters
    /// </summary>
    public class DividerData(ICurve curve, Guid id)
    {
        /// <summary>
        /// Public mutable fields, so any holder can swap the curve or ID after construction.
        /// </summary>
        public ICurve Curve = curve;
        public Guid ID = id;
    }
}
