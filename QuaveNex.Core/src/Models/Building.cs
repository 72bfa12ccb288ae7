/*
 * Models a building as an envelope mesh plus floor plates stored bottom to top, each paired with a
 * floor id. Every constructor funnels into the JSON constructor. That constructor drops null or
 * near-zero-area plates, sorts the rest by centroid height and derives Origin from the envelope's
 * bounds. Transformed rebuilds a copy through the same path, and the area helpers read those
 * plates.
 */
using QuaveNex.BHoM.Geometry.Extensions;
using BH.Engine.Geometry;
using BH.oM.Geometry;
using Newtonsoft.Json;

namespace QuaveNex.Core.Models
{
    public class Building
    {
        public int FloorCount { get; set; }
        public double FloorToFloorHeight { get; set; }
        public Guid FootprintId { get; init; }
        public Point Origin { get; private set; }
        public Mesh Envelope { get; private set; }
        public Guid EnvelopeId { get; set; } = Guid.Empty;
        public Landuse Use { get; set; }

        /// <summary>
        /// The constructor leaves this sorted by the Z of each footprint's control-point centroid,
        /// so the first entry is the lowest floor. Assigning it directly skips that filtering and
        /// sorting.
        /// </summary>
        public List<(PlanarSurface footprint, Guid floorId)> FloorPlates { get; set; }
        public Guid HostParcelCoreModelId { get; set; } = Guid.Empty;

        /// <summary>
        /// HostParcelCoreModelId is not carried over, so the copy starts with Guid.Empty.
        /// </summary>
        public Building(Building building, Mesh envelope, List<(PlanarSurface footprint, Guid floorId)> floorPlates)
            : this(envelope, floorPlates, building.FloorToFloorHeight, building.EnvelopeId, building.Use, building.FootprintId) { }

        /// <summary>
        /// Plates given without ids get Guid.Empty as their floor id.
        /// </summary>
        public Building(Mesh envelope, List<PlanarSurface> floorPlates, double floorToFloorHeight, Guid envelopeId = default, Landuse use = default, Guid footprintId = default)
            : this(envelope, floorPlates.Select(x => (x, Guid.Empty)).ToList(), floorToFloorHeight, envelopeId, use, footprintId)
        {
        }

        [JsonConstructor]
        public Building(Mesh envelope, List<(PlanarSurface footprint, Guid floorId)> floorPlates, double floorToFloorHeight, Guid envelopeId = default, Landuse use = default, Guid footprintId = default)
        {
            Use = use;

            Envelope = envelope;
            FloorToFloorHeight = floorToFloorHeight;
            // Plates with an absolute area of 1e-6 or less are dropped. For example, plates whose
            // centroid Z values are 6, 0 and 3 end up ordered 0, 3, 6.
            FloorPlates = floorPlates
                .Where(p => p.footprint != null && Math.Abs(p.footprint.Area()) > 1e-6)
                .OrderBy(p => p.footprint.ControlPointCentroid().Z)
                .ToList();
            FootprintId = footprintId;
            EnvelopeId = envelopeId;
            Origin = CalculateOrigin(envelope);
            FloorCount = floorPlates.Count;
        }

        /// <summary>
        /// Floor ids are kept and the constructor re-sorts the plates, so a transform that flips Z
        /// reverses their order.
        /// </summary>
        public Building Transformed(TransformMatrix transform)
        {
            Mesh transformedEnvelope = Envelope.Transform(transform);
            List<(PlanarSurface footprint, Guid floorId)> transformedFootprints = FloorPlates.Select(x => (x.footprint.Transform(transform), x.floorId)).ToList();

            return new Building(this, transformedEnvelope, transformedFootprints);
        }

        public static Point CalculateOrigin(Mesh envelope)
        {
            // Takes the centre of the envelope's bounding box, projected to the XY plane. For
            // example, bounds from (0,0,0) to (10,20,30) give centre (5,10,15) before projection.
            return envelope.Bounds().Centre().ProjectToXY();
        }

        public double BUA()
        {
            // Sums the absolute area of every plate, so three plates of 100 give 300.
            return FloorPlates.Sum(p => Math.Abs(p.footprint.IArea()));
        }

        public double FootprintArea()
        {
            double area = 0.0;
            if (FloorPlates.Any())
            {
                // After the constructor's sort this is the lowest plate. With no plates the result
                // is 0.
                area = FloorPlates.First().footprint.Area();
            }

            return Math.Abs(area);
        }

        /// <summary>
        /// Uses the first parcel whose external boundary contains Origin. If no parcel matches, or
        /// the match has a null LandUse, it returns AppLanduses.Undefined.
        /// </summary>
        public Landuse FindHostParcelUse() => CoreModelSingelton.Instance.Parcels.Find(p => p.Boundary.ExternalBoundary.IIsContaining(new List<Point>() { Origin }))?.LandUse ?? AppLanduses.Undefined;

        internal List<PlanarSurface> GetFloorPlates()
        {
            return FloorPlates.Select(x => x.footprint).ToList();
        }
    }
}
