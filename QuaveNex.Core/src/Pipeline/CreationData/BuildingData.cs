using BH.oM.Geometry;

namespace QuaveNex.Core.Pipeline.CreationData
{
    /// <summary>
    /// Data record for building generation parameters
    /// </summary>
    public record BuildingData(Mesh Envelope, List<PlanarSurface> Floors, Guid EnvelopeId, Guid FloorId, double FloorHt);
}
