/*
 * Keeps the shared core model's building list in step with a list of building configs, matching
 * buildings to configs by envelope id and to parcels by whether a parcel's outer boundary contains
 * a plan point. Configs whose envelope ids match have their buildings removed, created or given a
 * new use. The land use comes from the containing parcel, or Undefined when none contains the
 * point.
 */
using BH.Engine.Geometry;
using BH.oM.Geometry;
using QuaveNex.BHoM.Geometry;
using QuaveNex.Core.Constants.Enums;
using QuaveNex.Core.Models;
using QuaveNex.Core.ModelEditActions.Configs;
using QuaveNex.Core.SerializableFormats;
using QuaveNex.SitePlan_GH.Utilities;
using BH.Engine.Spatial;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuaveNex.Core.ModelEditActions
{
    public class AutoBuildingAction
                : IModelEditAction
    {
        // ------------------------------
        // process
        // ------------------------------
        private static void EditUse(List<BuildingActionConfig> configs)
        {
            // Ids are gathered once so each building is checked against every config in one pass.
            var ids = configs.Select(c => c.EnvelopeId).ToList();
            foreach (var building in CoreModelSingelton.Instance.Buildings
                .Where(b => ids.Contains(b.EnvelopeId)).ToList())
            {
                // Find returns the first parcel in list order whose outer boundary contains the
                // building origin; with overlapping parcels the earlier one wins.
                var parcel = CoreModelSingelton.Instance.Parcels.Find(p =>
                    p.Boundary.ExternalBoundary.IIsContaining(new List<Point> { building.Origin }));
                building.Use = parcel == null ? AppLanduses.Undefined : parcel.LandUse;
            }
        }

        // ------------------------------
        // Core Model Actions
        // ------------------------------
        private static void TryAddToCoreModel(List<BuildingActionConfig> configs)
        {
            foreach (var c in configs)
            {
                // The parcel test runs in plan: a mesh bounded by (0,0,0) and (10,20,30) gives
                // centre (5,10,15), projected to (5,10,0).
                var origin = c.EnvelopeMesh.Bounds().Centre().ProjectToXY();
                var parcel = CoreModelSingelton.Instance.Parcels.FirstOrDefault(p =>
                    p.Boundary.ExternalBoundary.IIsContaining(new List<Point> { origin }));

                var use = parcel != null ? parcel.LandUse : AppLanduses.Undefined;

                // The new building gets the parcel's use but no host parcel id.
                var building = new Building(c.EnvelopeMesh, c.FloorPlates, c.FloorToFloorHt, c.EnvelopeId, use, c.FootprintId);
                CoreModelSingelton.Instance.Buildings.Add(building);
            }
        }


        private static bool TryEditInCoreModel(Building building)
        {
            var parcel = CoreModelSingelton.Instance.Parcels.FirstOrDefault(p =>
                                p.Boundary.ExternalBoundary.IIsContaining(new List<Point> { building.Origin }));

            building.HostParcelCoreModelId = parcel?.CoreModelId ?? Guid.Empty;

            // True means no parcel contains the origin and the host id was left as Guid.Empty.
            return building.HostParcelCoreModelId == Guid.Empty;
        }


        private static bool TryRemoveFromCoreModel(List<BuildingActionConfig> configs)
        {
            var guids = configs.Select(c => c.EnvelopeId).ToList();
            // RemoveAll returns how many buildings matched, so true means at least one was
            // removed.
            var removed = CoreModelSingelton.Instance.Buildings.RemoveAll(bldg => guids.Contains(bldg.EnvelopeId));
            return removed > 0;
        }


    }
}
