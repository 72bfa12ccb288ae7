/*
 * Bridges Rhino document objects and the core model. It converts Rhino curves into BHoM curves and
 * forwards road, parcel and building lookups to the static CoreModel.
 */
using QuaveNex.Core.Models;
using QuaveNex.UI.RhinoBHoMInterop;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuaveNex.UI.Actions
{
    public static class RhinoToCoreModel
    {
        /// <summary>
        /// Throws for non-curve geometry or a degree above 2. It returns false when a degree 1 or 2
        /// curve is neither a polyline nor an arc, such as a free-form degree 2 NURBS curve, or
        /// when conversion yields null.
        /// </summary>
        public static bool TryExtractBHoMDeg2Crv(Rhino.DocObjects.RhinoObject obj, out BH.oM.Geometry.ICurve bhomCrv)
        {
            Rhino.Geometry.Curve rCrv = obj.Geometry as Rhino.Geometry.Curve;
            bhomCrv = null;

            if (rCrv == null)
                throw new Exception($"Not a curve");

            if (rCrv.Degree > 2)
                throw new Exception($"Curve degree is too high, please select line, polyline or arc only");

            // check if polyline
            if (rCrv.TryGetPolyline(out Rhino.Geometry.Polyline rPolyline))
            {
                // A single straight segment also passes TryGetPolyline, so lines come out as BHoM
                // polylines and never reach the arc branch.
                bhomCrv = rPolyline.ToBHoMPolyline();

                if (bhomCrv == null)
                    return false;

                return true;
            }

            // check if arc
            if (rCrv.TryGetArc(out Rhino.Geometry.Arc rArc))
            {
                bhomCrv = rArc.ToBHoM();

                if (bhomCrv == null)
                    return false;

                return true;
            }
            
            return false;
        }

        internal static bool TryFindRoad(Guid id, out Road road)
        {
           return CoreModel.TryFindRoad(id, out road);
        }

        internal static List<Parcel> GetParcels(List<Guid> ids)
        {
            if (ids == null) return new List<Parcel>();
            // Returns an empty list when ids or CoreModel.Parcels is null. Results follow the
            // order of CoreModel.Parcels, not of ids, and duplicate ids add no duplicate parcels.
            return CoreModel.Parcels?.Where(parcel => ids.Contains(parcel.Id))?.ToList() ?? new List<Parcel>();
        }

        internal static void RecalculateBuildingHostParcelIDs()
        {
            CoreModel.RecalculateBuildingHostParcelIDs();
        }

        internal static List<Building> FindBuildingsInParcels(List<Parcel> parcels)
        {
            return CoreModel.FindBuildingsInParcels(parcels);
        }

        internal static void ResetStudyAreas()
        {
            CoreModel.ResetStudyAreas();
        }
    }
}
