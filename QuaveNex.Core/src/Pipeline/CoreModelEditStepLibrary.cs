/*
 * Applies edits to the shared core model held by CoreModelSingelton: parcels, roads,
 * rights-of-way, dividers, buildings, study areas and land uses. Most methods gather inputs, pass
 * them with an EditType to an action class (ParcelAction, RoadAction, DividerAction,
 * BuildingAction, StudyAreaAction, LanduseActions), and let that class change the model. A few
 * methods change the singleton's lists directly. The Try methods report success by comparing a
 * collection count before and after the action. RecalculateParcelsAndRoadRoWs rebuilds every
 * parcel from road RoW geometry and study boundaries, and carries old uses forward by parcel
 * centroid.
 */
using QuaveNex.BHoM.Geometry.Extensions;
using QuaveNex.Core.Models;
using QuaveNex.Core.ModelEditActions;
using QuaveNex.Core.ModelEditActions.Configs;
using QuaveNex.Core.Pipeline.CreationData;
using BH.Engine.Geometry;
using BH.oM.Geometry;
using EditType = QuaveNex.Core.Constants.Enums.EditType;

namespace QuaveNex.Core.Pipeline
{
    public static class CoreModelEditStepLibrary
    {
        /// <summary>
        /// Gives each parcel the land use of the nearest sample point, measured from the
        /// control-point centroid of the parcel boundary. For example, with point A 3 units away
        /// and point B 7 units away, the parcel takes A's use. If two points are equally close,
        /// MinBy keeps the first one in the list.
        /// </summary>
        public static void EditParcelUsesByClosestPoint(List<(Point point, LanduseData data)> landuseData)
        {
            // Each LanduseData is resolved to a Landuse once, before the loop, so the loop over
            // parcels only compares distances.
            List<(Point point, Landuse landuse)> usesByPoint = landuseData.Select(x => (x.point, CoreModelSingelton.Instance.GetUse(x.data))).ToList();

            // With no points, every parcel keeps its use; without this return, MinBy over an empty
            // sequence of value tuples would throw.
            if (usesByPoint.Count == 0)
                return;

            foreach (Parcel parcel in CoreModelSingelton.Instance.Parcels)
            {
                (Point point, Landuse landuse) closestData = usesByPoint.MinBy(data => data.point.Distance(parcel.Boundary.ControlPointCentroid()));
                parcel.LandUse = closestData.landuse;
            }
        }
        public static void ClearCoreModel()
        {
            CoreModelSingelton.Instance.ClearModel();
        }

        public static void RefreshStudyAreaMetrics()
        {
            CoreModelSingelton.Instance.RefreshStudyAreaMetrics();
        }

        /// <summary>
        /// Edits only the parcels whose client model ids are listed, passing use as the new use;
        /// all other action inputs are null.
        /// </summary>
        public static void UpdateParcelUse(List<Guid> clientModelIDs, string use)
        {
            ParcelAction pAction = new ();
            pAction.Run(EditType.Edit, null, clientModelIDs, use, null, null);
        }

        public static bool TryRemoveRoad(IEnumerable<TransitData> transitData)
        {
            // The count is read before the removal so the result can show whether any road was
            // actually removed.
            int count = CoreModelSingelton.Instance.Roads.Count;
            RoadAction.Run(transitData.ToList(), EditType.Remove);

            return count > CoreModelSingelton.Instance.Roads.Count;
        }

        /// <summary>
        /// Cuts every parcel by the divider curves and the study boundaries together.
        /// </summary>
        public static void DivideParcelsAndTransit()
        {
            // Dividers and study boundaries together form the cutting curves; null curves are
            // dropped.
            List<ICurve> divisionBounds = CoreModelSingelton.Instance.Dividers.Select(d => d.Curve).Concat(
                                                    CoreModelSingelton.Instance.Studies.Select(s => s.Boundary)).Where(x => x != null).ToList();
            // With no cutting curves there is nothing to divide, so ParcelAction is not run.
            if (divisionBounds.Count == 0)
                return;

            ParcelAction pAction = new();
            pAction.Run(EditType.Divide, null, CoreModelSingelton.Instance.Parcels.Select(p => p.ClientModelId).ToList(), null, divisionBounds, null);
        }

        public static void AddOrUpdateRoad(List<TransitData> transitData)
        {
            RoadAction.Run(transitData, EditType.Add);
        }

        public static void RecalculateParcelsAndRoadRoWs()
        {
            // Prior uses must be read before the parcels are cleared, or the rebuilt parcels would
            // have no uses to inherit by centroid.
            List<(Landuse landuse, Point centroid)> priorUses = GetPriorUses(CoreModelSingelton.Instance.Parcels);

            CoreModelSingelton.Instance.Parcels.Clear();
            CoreModelSingelton.Instance.ROWs.Clear();

            CalculateParcelAndRoadBoundaries(CoreModelSingelton.Instance.Roads, out List<PlanarSurface> roadSrfs, out List<PlanarSurface> internalParcelSrfs);

            // Road outlines are unioned so overlapping roads are subtracted from the study areas
            // as one shape.
            List<PolyCurve> roadUnion = BH.Engine.Geometry.Compute.BooleanUnion(roadSrfs.Select(x => x.ExternalBoundary), Tolerance.Distance).ToList();
            // Overlapping study boundaries are merged into one region first; each region minus the
            // road union becomes a parcel surface with no holes.
            List<PlanarSurface> externalParcelSrfs = BH.Engine.Geometry.Compute.BooleanUnion(CoreModelSingelton.Instance.Studies.Where(s => s.Boundary != null).Select(s => s.Boundary), Tolerance.Distance).
                                          SelectMany(crv => BH.Engine.Geometry.Compute.BooleanDifference(crv, roadUnion, Tolerance.Distance)).Select(x => new PlanarSurface(x, new List<ICurve>())).ToList();

            ParcelAction pAction = new();
            // Parcels enclosed by roads and parcels on the study edge are added in one run, so
            // both sets are matched against the same prior uses.
            pAction.Run(EditType.Add, internalParcelSrfs.Concat(externalParcelSrfs).ToList(), null, null, null, priorUses);

            RoadAction.Run(roadSrfs, EditType.Add);
        }

        /// <summary>
        /// Pairs each parcel's use with its centroid, using the same centroid measure as
        /// EditParcelUsesByClosestPoint.
        /// </summary>
        private static List<(Landuse landuse, Point centroid)> GetPriorUses(List<Parcel> parcels)
        {
            return parcels.Select(p => (p.LandUse, p.Boundary.ControlPointCentroid())).ToList();
        }

        /// <summary>
        /// Unions the non-null RoW surfaces; each hole in the union is an area enclosed by roads
        /// and becomes a parcel candidate. A road outline that lies inside a hole is cut out of
        /// that candidate, so the result is parcels with road islands removed.
        /// </summary>
        public static void CalculateParcelAndRoadBoundaries(List<Road> roads, out List<PlanarSurface> roadSrfs, out List<PlanarSurface> parcelSrfs)
        {
            roadSrfs = roads.Select(x => x.RoW).Where(x=>x!=null).ToList().BooleanUnion();

            List<ICurve> innerBounds = roadSrfs.SelectMany(x => x.InternalBoundaries).ToList();
            List<ICurve> outerBounds = roadSrfs.Select(x=>x.ExternalBoundary).ToList();

            parcelSrfs = new List<PlanarSurface>();

            foreach (ICurve parcelCrv in innerBounds)
            {
                // Finds road outlines enclosed by this hole, such as a loop road inside a block.
                List<ICurve> roadsContainedByParcelCandidate = outerBounds.Where(x=>parcelCrv.IIsContaining(x)).ToList();

                if(roadsContainedByParcelCandidate.Count == 0)
                {
                    parcelSrfs.Add(BH.Engine.Geometry.Create.PlanarSurface(parcelCrv));                    
                }
                else
                {
                    List<PlanarSurface> boundaries = BH.Engine.Geometry.Create.PlanarSurface(parcelCrv).BooleanDifference(roadsContainedByParcelCandidate);
                    parcelSrfs.AddRange(boundaries);
                }
            }
        }

        /// <summary>
        /// Builds road and parcel surfaces from valid roads without first unioning the RoW
        /// surfaces. Each RoW hole is trimmed by the roads that cross it, then road outline unions
        /// are split into road curves and enclosed-area curves. Any road lying wholly inside a
        /// parcel curve is then run through CalculateParcelAndRoadBoundaries, and the results are
        /// appended.
        /// </summary>
        public static void CalculateParcelAndRoadBoundaries2(List<Road> roads, out List<PlanarSurface> roadSrfs, out List<PlanarSurface> parcelSrfs)
        {
            // Only roads passing IsValid are used, as a road that is not valid may have no RoW.
            List<Road> validRoads = roads.Where(r => r.IsValid()).ToList();
            List<ICurve> roadOuterBoundaries = validRoads.Select(r => r.RoW.ExternalBoundary).ToList();
            List<ICurve> roadInnerBoundaries = validRoads.SelectMany(r => r.RoW.InternalBoundaries).ToList();

            List<ICurve> parcelBoundaries = new List<ICurve>();
            foreach (ICurve innerBoundary in roadInnerBoundaries)
            {
                // A road counts only if its outline actually intersects the hole; a road lying
                // wholly inside the hole is not caught here.
                List<Road> overlappingRoads = validRoads.Where(b => b.RoW.ExternalBoundary.ICurveIntersections(innerBoundary).Count > 0).ToList();
                if (overlappingRoads.Count > 0)
                {
                    List<ICurve> overlappingRoadOuterBoundaries = overlappingRoads.Select(x => x.RoW.ExternalBoundary).ToList();
                    List<ICurve> overlappingRoadInnerBoundaries = overlappingRoads.SelectMany(x => x.RoW.InternalBoundaries).ToList();

                    // Removes the crossing road outlines from the hole.
                    List<PolyCurve> trimmedBounds = BH.Engine.Geometry.Compute.BooleanDifference(innerBoundary, overlappingRoadOuterBoundaries, Tolerance.Distance).ToList();

                    // Parts of the crossing roads' own holes that fall inside this hole are added
                    // back, because subtracting the road outlines also removed them.
                    List<PolyCurve> overlappingHoleParts = overlappingRoadInnerBoundaries.SelectMany(x => BH.Engine.Geometry.Compute.BooleanIntersection(x, innerBoundary, Tolerance.Distance)).ToList();
                    List<PolyCurve> boundaries = BH.Engine.Geometry.Compute.BooleanUnion(trimmedBounds.Concat(overlappingHoleParts ?? new List<PolyCurve>()), Tolerance.Distance);
                    parcelBoundaries.AddRange(boundaries);
                }
                else
                {
                    parcelBoundaries.Add(innerBoundary);
                }
            }

            // Pieces built from different holes may overlap, so they are merged before use.
            parcelBoundaries = BH.Engine.Geometry.Compute.BooleanUnion(parcelBoundaries, Tolerance.Distance).Cast<ICurve>().ToList();
            List<PolyCurve> roadUnions = BH.Engine.Geometry.Compute.BooleanUnion(roadOuterBoundaries, Tolerance.Distance).ToList();
            // A union is kept as road only if some road has an outline segment midpoint within
            // tolerance of it and the union contains that road's centerline midpoint; otherwise it
            // is an area enclosed by roads.
            List<PolyCurve> roadCrvs = roadUnions.Select(x => (crv: x, road: FindOneRoadThatCreatedThisBoundary(x, validRoads))).Where(x => x.road != null && BH.Engine.Geometry.Query.IIsContaining(x.crv, new List<Point>() { x.road.Centerline.Mid() })).Select(x => x.crv).ToList();
            // Unions not taken as road become parcel curves, together with the boundaries built
            // from the holes.
            List<ICurve> parcelCrvs = roadUnions.Where(pCrv => !roadCrvs.Contains(pCrv)).Where(crv => crv != null).Cast<ICurve>().ToList();
            parcelCrvs.AddRange(parcelBoundaries);

            // Every parcel curve is passed as a possible hole of each road surface.
            roadSrfs = roadCrvs.Select(r => BH.Engine.Geometry.Create.PlanarSurface(r, parcelCrvs)).ToList();
            // Road outlines that lie inside a parcel curve become holes in that parcel surface.
            parcelSrfs = parcelCrvs.Select(x => new PlanarSurface(x, CurvesContainedBy(x, roadOuterBoundaries))).ToList();

            List<Road> allOtherRoadsWithinParcels = validRoads.Where(x=>IsWithinAnyCurve(x.RoW.ExternalBoundary, parcelCrvs)).ToList();
            if (allOtherRoadsWithinParcels.Count > 0)
            {
                CalculateParcelAndRoadBoundaries(allOtherRoadsWithinParcels, out List<PlanarSurface> newRoadSrfs, out List<PlanarSurface> parcels);
                roadSrfs.AddRange(newRoadSrfs);
                parcelSrfs.AddRange(parcels);
            }
        }

        private static bool IsWithinAnyCurve(ICurve curve, List<ICurve> containmentCurves)
        {
            return containmentCurves.Exists(x => x.IIsContaining(curve));
        }

        private static List<ICurve> CurvesContainedBy(ICurve curve, List<ICurve> curvesToCheck)
        {
            List<ICurve> contained = new();
            foreach (ICurve c in curvesToCheck)
            {
                if (curve.IIsContaining(c))
                    contained.Add(c);
            }

            return contained;
        }

        /// <summary>
        /// Returns the first road whose RoW outline has a segment midpoint within
        /// Tolerance.Distance of the boundary, or null if no road does.
        /// </summary>
        private static Road FindOneRoadThatCreatedThisBoundary(ICurve boundary, List<Road> roads)
        {
            foreach (Road road in roads)
            {
                List<Point> mids = road.RoW.ExternalBoundary.ISubParts().Select(x => x.Mid()).ToList();
                Point matchingPoint = mids.Find(x=>BH.Engine.Geometry.Query.IDistance(x, boundary) < Tolerance.Distance);

                if(matchingPoint != null)
                    return road;
            }
            return null;
        }

        /// <summary>
        /// Returns true only if the divider count went down; a removal that matches nothing returns
        /// false.
        /// </summary>
        public static bool TryRemoveDividers(List<DividerData> dividerData)
        {
            int count = CoreModelSingelton.Instance.Dividers.Count;
            new DividerAction().Run(dividerData, EditType.Remove);

            return CoreModelSingelton.Instance.Dividers.Count < count;
        }

        public static void AddDividers(List<DividerData> dividerData)
        {
            new DividerAction().Run(dividerData, EditType.Add);
        }

        public static void AddOrUpdateBuilding(List<Building> buildings)
        {
            CoreModelSingelton.Instance.Buildings.AddRange(buildings);
        }

        /// <summary>
        /// Turns each BuildingData into an add config, taking the floor count from Floors.Count and
        /// passing Guid.Empty as the third argument.
        /// </summary>
        public static void AddOrUpdateBuilding(List<BuildingData> buildingData)
        {
            List<BuildingActionConfig> configs= new ();
            foreach (BuildingData data in buildingData)
            {
                BuildingActionConfig config = new(data.Envelope, 
                                                data.EnvelopeId, 
                                                Guid.Empty, 
                                                data.FloorHt, 
                                                data.Floors.Count, 
                                                data.Floors);
                configs.Add(config);
            }

            BuildingAction.Run(configs, EditType.Add);
        }

        /// <summary>
        /// Removes every building whose EnvelopeId is listed and returns how many were removed,
        /// which is 0 when nothing matches.
        /// </summary>
        public static int TryDeleteBuildings(List<BuildingData> buildingData)
        {
            List<Guid> ids = buildingData.Select(x => x.EnvelopeId).ToList();
            return CoreModelSingelton.Instance.Buildings.RemoveAll(bld => ids.Contains(bld.EnvelopeId));
        }

        public static void AddOrUpdateStudyArea(List<StudyData> studyData)
        {
            AddOrUpdateStudyArea(studyData.Select(d=>(d.Boundary, d.Id, d.Name)).ToList());
        }

        /// <summary>
        /// Adding and updating study areas both use EditType.Edit.
        /// </summary>
        public static void AddOrUpdateStudyArea(List<(ICurve boundary, Guid id, string name)> studyData)
        {
            StudyAreaAction.Run(studyData, EditType.Edit);
        }

        /// <summary>
        /// Removal needs only the ids, so each entry has a null boundary and an empty name.
        /// </summary>
        public static void DeleteStudyAreas(List<Guid> guids)
        {
            List<(ICurve boundary, Guid id, string name)> studyData = new();
            
            guids.ForEach(id => studyData.Add((null, id, string.Empty)));

            StudyAreaAction.Run(studyData, EditType.Remove);
        }

        public static void RefreshBuildingUse()
        {
            // Wraps each existing building in a config and runs UpdateUse over all of them in one
            // call.
            BuildingAction.Run(CoreModelSingelton.Instance.Buildings.Select(b=>new BuildingActionConfig(b)).ToList(),EditType.UpdateUse);
        }

        public static void ReplaceParcelUse(Landuse oldUse, Landuse newUse)
        {
            // Matching parcels are collected into a list first, then each is given the new use.
            CoreModelSingelton.Instance.Parcels.Where(x=>x.LandUse == oldUse).ToList().ForEach(x => x.LandUse = newUse);
        }

        public static void ReplaceBuildingUse(Landuse oldUse, Landuse newUse)
        {
            CoreModelSingelton.Instance.Buildings.Where(x => x.Use == oldUse).ToList().ForEach(x => x.Use = newUse);
        }

        /// <summary>
        /// Removes existing buildings on every host parcel named by a layout, so those parcels hold
        /// no old buildings.
        /// </summary>
        public static void RemoveBuildingsOnParcels(List<Factories.Models.BuildingLayout> layoutsToAdd)
        {
            IEnumerable<Guid> hostParcelIds = layoutsToAdd.Select(x => x.HostParcelCoreModelId);
            // ToList copies the matches so removing from Buildings does not change the sequence
            // being enumerated.
            CoreModelSingelton.Instance.Buildings.Where(x=> hostParcelIds.Contains(x.HostParcelCoreModelId)).ToList().ForEach(x=>
            {
                CoreModelSingelton.Instance.Buildings.Remove(x);
            });
        }

        public static void StoreHistory()
        {
            HistoryAction.StoreState();
        }

        /// <summary>
        /// ClearAll is run before Edit, both with the same list, so the order of these two calls
        /// matters.
        /// </summary>
        public static void SetLanduses(List<LanduseData> landuseData)
        {
            LanduseActions.Run(landuseData, EditType.ClearAll);
            LanduseActions.Run(landuseData, EditType.Edit);
        }
    }
}
