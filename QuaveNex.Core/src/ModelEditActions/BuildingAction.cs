/*
 * Applies building edits to the shared core model: removal, add, and use refresh, each selected by
 * an edit type and driven by configs keyed by envelope id. An add first removes every building
 * sharing a config's envelope id, so resubmitting a config replaces its building rather than
 * duplicating it. Parcels are found by testing a building's plan point against each parcel's outer
 * boundary.
 */
using BH.Engine.Geometry;
using BH.oM.Geometry;
using QuaveNex.BHoM.Geometry;
using static QuaveNex.Core.Constants.Enums;
using QuaveNex.Core.Models;
using QuaveNex.Core.ModelEditActions.Configs;
using BH.Engine.Spatial;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuaveNex.Core.ModelEditActions
{
    public class BuildingAction
                : IModelEditAction
    {
        public static void Run(List<BuildingActionConfig> configs, EditType editType)
        {
            // Edit types other than these three throw, so callers must pick one of them.
            switch (editType)
            {
                case EditType.Remove:
                    TryRemoveFromCoreModel(configs);
                    break;

                case EditType.Add:
                    // Removal must come first; otherwise the old and new building with the same
                    // envelope id would both stay in the list.
                    TryRemoveFromCoreModel(configs);
                    TryAddToCoreModel(configs);
                    break;

                case EditType.UpdateUse:
                    EditUse(configs);
                    break;

                default:
                    throw new NotImplementedException(nameof(BuildingAction) + $" Edit mode:{editType}");
            }
        }

        // ------------------------------
        // Core Model Actions
        // ------------------------------
        private static void EditUse(List<BuildingActionConfig> configs)
        {
            var ids = configs.Select(c => c.EnvelopeId).ToList();
            foreach (var building in CoreModelSingelton.Instance.Buildings
                .Where(b => ids.Contains(b.EnvelopeId)).ToList())
            {
                // Among all parcels containing the origin, the one with the smallest area is
                // chosen, so a parcel nested inside a larger one takes precedence.
                var parcel = CoreModelSingelton.Instance.Parcels
                    .Where(p => p.Boundary.ExternalBoundary.IIsContaining(new List<Point> { building.Origin }))
                    .MinBy(x => x.Area());
                
                if (parcel != null)
                {
                    building.Use = parcel.LandUse;
                    // Only this branch sets the host parcel id; the else branch leaves any earlier
                    // host id as it was.
                    building.HostParcelCoreModelId = parcel.CoreModelId;
                }
                else
                {
                    building.Use = AppLanduses.Undefined;
                }
            }
        }

        private static void TryAddToCoreModel(List<BuildingActionConfig> configs)
        {
            foreach (var c in configs)
            {
                // Unlike EditUse, the first containing parcel in list order is used and the host
                // parcel id is not set.
                var origin = c.EnvelopeMesh.Bounds().Centre().ProjectToXY();
                var parcel = CoreModelSingelton.Instance.Parcels.FirstOrDefault(p=> 
                    p.Boundary.ExternalBoundary.IIsContaining(new List<Point> { origin }));

                var use = parcel != null ? parcel.LandUse : AppLanduses.Undefined;
                
                var building = new Building(c.EnvelopeMesh, c.FloorPlates, c.FloorToFloorHt, c.EnvelopeId, use, c.FootprintId);
                CoreModelSingelton.Instance.Buildings.Add(building);
            }
        }

        private static bool TryEditInCoreModel(Building building)
        {
            var parcel = CoreModelSingelton.Instance.Parcels.FirstOrDefault(p =>
                                p.Boundary.ExternalBoundary.IIsContaining(new List<Point> { building.Origin }));

            building.HostParcelCoreModelId = parcel?.CoreModelId ?? Guid.Empty;

            // Returns true when no parcel contains the origin, leaving the host id as Guid.Empty.
            return building.HostParcelCoreModelId == Guid.Empty;
        }

        private static bool TryRemoveFromCoreModel(List<BuildingActionConfig> configs)
        {
            var guids = configs.Select(c => c.EnvelopeId).ToList();
            // The return value is true when at least one building matched a config's envelope id.
            var removed = CoreModelSingelton.Instance.Buildings.RemoveAll(bldg => guids.Contains(bldg.EnvelopeId));
            return removed > 0;
        }
    }
}
