/*
 * Carries the inputs for a building edit: the envelope mesh and its ID, the footprint ID, the
 * floor-to-floor height, the floor count and the floor plate surfaces. They are either passed in
 * directly or read off an existing Building.
 */
using QuaveNex.Core.Models;
using BH.oM.Geometry;

namespace QuaveNex.Core.ModelEditActions.Configs
{
    public record BuildingActionConfig
    {
        public Mesh EnvelopeMesh;
        public Guid EnvelopeId;
        public Guid FootprintId;
        public double FloorToFloorHt;
        public int FloorCount;
        public List<PlanarSurface> FloorPlates;

        /// <summary>
        /// Stores each value as given, with no checks; the floor plate list is kept by reference.
        /// </summary>
        public BuildingActionConfig(
            Mesh envelopeMesh,
            Guid envelopeId,
            Guid footprintId,
            double floorToFloorHt,
            int floorCount,
            List<PlanarSurface> floorPlates)
        {
            EnvelopeMesh = envelopeMesh;
            EnvelopeId = envelopeId;
            FootprintId = footprintId;
            FloorToFloorHt = floorToFloorHt;
            FloorPlates = floorPlates;
            FloorCount = floorCount;
        }

        /// <summary>
        /// Floor plates are computed by building.GetFloorPlates() when this config is built.
        /// </summary>
        public BuildingActionConfig(Building building) : this(building.Envelope, building.EnvelopeId,
            building.FootprintId, building.FloorToFloorHeight, building.FloorCount, building.GetFloorPlates())
        {
        }
    }
}
