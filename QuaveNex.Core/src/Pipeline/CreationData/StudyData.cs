using BH.oM.Geometry;

namespace QuaveNex.Core.Pipeline.CreationData
{
    /// <summary>
    /// Data record for study generation parameters
    /// </summary>
    public record StudyData(ICurve Boundary, Guid Id, string Name);
}
