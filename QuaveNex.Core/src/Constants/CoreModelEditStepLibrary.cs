/*
 * A static library of model edit steps that change the shared CoreModel state. Most methods turn
 * simple inputs such as ids, curves or land uses into (curve, id) tuples and pass them, with an
 * EditType, to the parcel, road, divider, building and study-area action runners; removals and use
 * edits pass null curves alongside the ids. RecalculateParcelsAndRoadRoWs rebuilds parcels and
 * road rights-of-way from road and study geometry. It first saves each old parcel's land use with
 * its centroid and hands that list to the parcel action. The Try methods report success by
 * comparing a collection's count before and after the edit.
 */
using QuaveNex.Core.Extensions;
using QuaveNex.Core.ModelEditActions;
using QuaveNex.Core.ModelEditActions.Configs;
using QuaveNex.Core.Models;
using BH.Engine.Geometry;
using BH.oM.Geometry;
using Enums;
using System;
using System.Collections.Generic;
using static QuaveNex.Core.Extensions.Enums;
using static System.Linq.Enumerable;

namespace QuaveNex.Core.Constants
{
    public class CoreModelEditStepLibrary
    {
        /// <summary>
        /// Gives each parcel the land use of the entry whose point lies nearest its boundary's
        /// control-point centroid. For example, with entries 3 and 5 units away, the parcel takes
        /// the use of the 3-unit entry; on a tie MinBy keeps the first. The empty check is needed
        /// because MinBy throws on an empty sequence of value tuples.
        /// </summary>
        public static void EditParcelUsesByClosestPoint(List<(Point, Landuse use)> landuseData)
        {
            if (landuseData.Count == 0)
                return;
            foreach(Parcel parcel in CoreModel.Parcels)
            {
                (Point, Landuse use) minEntry = landuseData.MinBy((data) => BH.Engine.Geometry.Query.Distance(data.Item1, parcel.Boundary.ControlPointCentroid()));
                parcel.LandUse = minEntry.Item2;
            }
        }

        public static void ClearCoreModel()
        {
            CoreModel.ClearModel();
        }

        public static void RefreshStudyAreaMetrics()
        {
            CoreModel.RefreshStudyAreaMetrics();
        }

        public static void UpdateParcelUse(List<Guid> parcelIds, Landuse use)
        {
            List<(ICurve, Guid)> parcelData = new();
            foreach (Guid id in parcelIds)
                parcelData.Add((null, id));
            new ParcelAction().Run(parcelData, EditType.Edit, use);
        }

        /// <summary>
        /// Returns true only if the road count fell. For example, 4 roads before and 3 after gives
        /// true; ids that match no road leave the count unchanged and give false.
        /// </summary>
        public static bool TryRemoveRoad(IEnumerable<Guid> ids)
        {
            int initCount = CoreModel.Roads.Count;
            List<(ICurve, Guid)> data = new();
            foreach (var item in ids)
                data.Add((null, item));
            RoadAction.Run(data, EditType.Remove);
            return initCount > CoreModel.Roads.Count;
        }

        /// <summary>
        /// Divider curves and study boundaries together act as cutting curves, and null curves are
        /// dropped. If none remain, nothing is divided. Parcels are divided first, then road
        /// centerlines, then the stored rights-of-way.
        /// </summary>
        public static void DivideParcelsAndTransit()
        {
            List<ICurve> dividers = CoreModel.Dividers.Select((d) =>d.Curve).Cast<ICurve>().ToList();
            dividers.AddRange(CoreModel.Studies.Select((s) => s.Boundary));                
            dividers.RemoveAll(x => x==null);
            if (dividers.Count == 0)
                return;
            List <(ICurve, Guid)> parcelData = CoreModel.Parcels.Select((p) => (p.Boundary.ExternalBoundary, p.Id)).ToList();
            new ParcelAction().Run(parcelData, EditType.Divide, dividerData: dividers);
            RoadAction.Run(CoreModel.Roads.Select((rd) => ((ICurve)rd.Centerline, rd.CenterLineId)).ToList(), EditType.Divide, 0);
            RoadAction.Run(CoreModel.ROWs, EditType.Divide);
        }

        public static void AddOrUpdateRoad(List<TransitCreationData> transitData)
        {
            // Inputs are grouped by road width because each RoadAction.Run call takes a single
            // width. For example, widths 6, 6 and 8 give two calls: one with two roads and one
            // with a single road.
            var dataGroups = transitData.GroupBy((data) => data.RoadWidth);
            foreach (var group in dataGroups)
                AddOrUpdateRoad(group.AsEnumerable().Select((g) => (g.Centerline, g.Id)).ToList(), group.Key);
        }

        public static void AddOrUpdateRoad(List<(ICurve,Guid)> centerLineAndIds,double width)
        {
            RoadAction.Run(centerLineAndIds, EditType.Add, width);
        }

        public static void RecalculateParcelsAndRoadRoWs()
        {
            // Prior uses must be captured before the parcel list is cleared, otherwise the old
            // land uses would be lost. The new parcels are added with empty ids and an Undefined
            // use, and the saved (use, centroid) pairs are passed as topupUse.
            List<(Landuse, Point)> priorUses = GetPriorUses(CoreModel.Parcels);
            CoreModel.Parcels.Clear();
            CoreModel.ROWs.Clear();
            CalculateParcelAndRoadBoundaries(out List<PlanarSurface> roadRoWs, out List<ICurve> parcelBoundaries);

            List<(ICurve,Guid)> parcelData = parcelBoundaries.Select(x => (x,Guid.Empty)).ToList();
            new ParcelAction().Run(parcelData, EditType.Add, Landuse.Undefined, topupUse: priorUses);
            RoadAction.Run(roadRoWs, EditType.Add);
        }

        private static List<(Landuse,Point)> GetPriorUses(List<Parcel>parcels)
        {
            return parcels.Select((p) => (p.LandUse, p.Boundary.ControlPointCentroid())).ToList();
        }

        /// <summary>
        /// Inner road boundaries that cross any road outer boundary are trimmed against those
        /// outlines. The outer boundaries are then unioned. Union regions containing some road's
        /// centerline midpoint become road regions, and the remaining regions plus the trimmed
        /// inner boundaries become parcel outlines. Study boundaries, unioned and with the road
        /// union subtracted, add further parcels.
        /// </summary>
        private static void CalculateParcelAndRoadBoundaries(out List<PlanarSurface> roadRoWs, out List<ICurve> parcelBoundaries)
        {
            const double tolerance = 1e-06;
            // This is a lazy query, so it is re-evaluated against CoreModel.Roads each time it is
            // enumerated: once per inner boundary in the loop and again in the union.
            IEnumerable<ICurve> roadOuterBoundaries = CoreModel.Roads.Select((r) => r.RoW.ExternalBoundary);
            List<ICurve> roadInnerBoundaries = CoreModel.Roads.SelectMany((r) => r.RoW.InternalBoundaries).ToList();
            var trimmedInnerBoundaries = new List<ICurve>();
            foreach (var innerBoundary in roadInnerBoundaries)
            {
                var touchingOutlines = roadOuterBoundaries.Where(b => BH.Engine.Geometry.Query.ICurveIntersections(b, innerBoundary, tolerance).Count > 0).ToList();
                if (touchingOutlines.Count > 0)
                {
                    var diffs =BH.Engine.Geometry.Compute.BooleanDifference(innerBoundary, touchingOutlines, tolerance).ToList();
                    trimmedInnerBoundaries.AddRange(diffs);
                }
                else
                    trimmedInnerBoundaries.Add(innerBoundary);
            }
            roadInnerBoundaries = trimmedInnerBoundaries;
            List<PolyCurve> roadUnion = BH.Engine.Geometry.Compute.BooleanUnion(roadOuterBoundaries, tolerance).ToList();
            // The midpoint at parameter 0.5 serves as a sample point for deciding which union
            // region holds each road.
            List<Point> roadPoints = CoreModel.Roads.Select((r) => BH.Engine.Geometry.Query.PointAtParameter(r.Centerline, 0.5)).ToList();
            List<PolyCurve> roadCrvs = roadUnion.Where((pCrv) => roadPoints.Any((pt) => BH.Engine.Geometry.Query.IsContaining(pCrv, new List<Point>() { pt }, true, tolerance))).ToList();
            List<ICurve> parcelCrvs = roadUnion.Where((pCrv) => !roadCrvs.Contains(pCrv)).Where((crv) => crv != null).Cast<ICurve>().ToList();
            parcelCrvs.AddRange(roadInnerBoundaries);


            var studyCrvs = CoreModel.Studies.Where(s => s.Boundary != null).Select(s => s.Boundary).ToList();

            var parcels = BH.Engine.Geometry.Compute.BooleanUnion(studyCrvs, tolerance).SelectMany(
                                   (crv) => BH.Engine.Geometry.Compute.BooleanDifference(crv, roadUnion,tolerance)).ToList();

            // Each road surface uses its road region as the outline and all parcel curves as
            // candidate openings.
            var roads = roadCrvs.Select((r) => BH.Engine.Geometry.Create.PlanarSurface(r, parcelCrvs, tolerance)).ToList();
            parcelBoundaries = parcelCrvs.Concat(parcels).ToList();
            roadRoWs = roads;
        }

        /// <summary>
        /// Returns true only if at least one divider was removed, judged by the count dropping.
        /// </summary>
        public static bool TryRemoveDividers(List<Guid> dividerIds)
        {
            int initCount = CoreModel.Dividers.Count;
            List<(ICurve, Guid)> dividerData = new();
            dividerIds.ForEach((id) => dividerData.Add((null, id)));
            new DividerAction().Run(dividerData, EditType.Remove);           
            return CoreModel.Dividers.Count < initCount;
        }

        public static void AddDividers(List<DividerCreationData> divData)
        {
            AddDividers(divData.Select((d)=>(d.Polyline,d.Id)).ToList());
        }

        public static void AddDividers(List<(ICurve,Guid)> plineObjs)
        {            
            new DividerAction().Run(plineObjs, EditType.Add);
        }

        /// <summary>
        /// Every building in the list shares the same floor height and floor count. The default
        /// third argument is passed unchanged to each config.
        /// </summary>
        public static void AddOrUpdateBuilding(List<(Mesh,Guid, List<PlanarSurface>)> buildingData, double ffHt, int floorCount)
        {
            List<BuildingActionConfig>buildingActionData = new List<BuildingActionConfig>();
            foreach (var item in buildingData)
            {
                BuildingActionConfig config = new BuildingActionConfig(item.Item1, item.Item2, default, ffHt, floorCount, item.Item3);
                buildingActionData.Add(config);
            }
            BuildingAction.Run(buildingActionData,EditType.Add);
        }

        /// <summary>
        /// Removes matching buildings directly from CoreModel.Buildings, not through
        /// BuildingAction. It returns true if at least one building's EnvelopeId was in the list.
        /// </summary>
        public static bool TryDeleteBuildings(List<Guid> envelopeIds)
        {
            return (CoreModel.Buildings.RemoveAll(bld => envelopeIds.Contains(bld.EnvelopeId))) > 0;
        }

        public static void AddOrUpdateStudyArea(List<StudyCreationData> studyData)
        {
            AddOrUpdateStudyArea(studyData.Select((d)=>(d.Boundary,d.Id,d.Name)).ToList());
        }

        /// <summary>
        /// Both adding and updating go through EditType.Edit.
        /// </summary>
        public static void AddOrUpdateStudyArea(List<(ICurve,Guid,string)> studyData)
        {
            StudyAreaAction.Run(studyData, EditType.Edit);
        }

        /// <summary>
        /// Only the ids carry data here; each is paired with a null curve and an empty name.
        /// </summary>
        public static void DeleteStudyAreas(List<Guid> guids)
        {
            List<(ICurve, Guid, string)> studyData = new();
            guids.ForEach((id) => studyData.Add((null, id, string.Empty)));
            StudyAreaAction.Run(studyData, EditType.Remove);
        }

        /// <summary>
        /// Keeps only inputs whose id matches an existing study area and attaches that area's
        /// current name. Unknown ids are dropped silently.
        /// </summary>
        public static List<(ICurve, Guid, string)> BuildStudyDataForValidStudies(List<(ICurve, Guid)> plineObjs)
        {
            List<(ICurve, Guid, string)> studyData = new();
            foreach (var item in plineObjs)
            {
                if (CoreModel.TryGetStudyArea(item.Item2, out StudyArea study))
                    studyData.Add((item.Item1, item.Item2, study.Name));
            }
            return studyData;
        }

        /// <summary>
        /// Each building is added in its own call, with its own floor height and a floor count
        /// equal to its number of floors.
        /// </summary>
        public static void AddOrUpdateBuilding(List<BuildingCreationData> buildingData)
        {           
            buildingData.ForEach((data) => AddOrUpdateBuilding(
               (data.Envelope, data.EnvelopeId, data.Floors).ObjectToList(), data.FloorHt, data.Floors.Count));
        }

        /// <summary>
        /// Rebuilds a config from each existing building and runs the UpdateUse edit on all of
        /// them.
        /// </summary>
        public static void RefreshBuildingUse()
        {
            BuildingAction.Run(
                CoreModel.Buildings.Select((b) => new BuildingActionConfig(b)).ToList(),
                EditType.UpdateUse);                
        }
    }
}
