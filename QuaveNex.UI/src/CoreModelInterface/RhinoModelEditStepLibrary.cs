/*
 * Moves data between a Rhino document and the core model in both directions. The Extract methods
 * read objects from fixed app layers into plain data records: divider polylines, building meshes
 * grouped with their floor outlines, study area polylines, road centerlines whose width comes from
 * the layer name, and parcel centroids tagged with a land use. ReplaceRhinoModel goes the other
 * way: with RhinoEventHandler.EventLock raised, it rewrites roads, parcels, study areas and
 * buildings from CoreModel. Each write step stores the new Rhino object id back on its core model
 * object so later edits can be matched, and empty app layers are then pruned. Building and study
 * extraction also clear the matching CoreModel collections as a side effect.
 */
using QuaveNex.Core.Models;
using QuaveNex.Core.Constants;
using QuaveNex.Core.Pipeline.CreationData;
using BH.oM.Geometry;
using BH.Engine.Geometry;
using BH.Engine.Data;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using QuaveNex.UI.Constants;
using Rhino.Geometry.Collections;
using Rhino.ApplicationSettings;
using QuaveNex.UI.Helpers;
using QuaveNex.Core.Constants.Enums;
using QuaveNex.UI.Actions;
using QuaveNex.Core.Pipeline.CoreData;
using QuaveNex.UI.RhinoBHoMInterop;
using QuaveNex.Core.Extensions;

namespace QuaveNex.UI.CoreModelInterface
{
    /// <summary>
    /// Stateless helpers; all state read or written lives in the RhinoDoc passed in and in the
    /// static CoreModel.
    /// </summary>
    internal class RhinoModelEditStepLibrary
    {
        /// <summary>
        /// Returns an empty list when the divider layer is absent, otherwise one record per
        /// polyline-convertible curve on it.
        /// </summary>
        public static List<DividerData> ExtractDividerData(RhinoDoc doc)
        {
            var dividerLayerIndex = doc.Layers.FindByFullPath("QuaveNex::ParcelDivider", LayerConstants.DefaultLayerIndex);
            var dividerData = new List<DividerData>();

            if (dividerLayerIndex == LayerConstants.DefaultLayerIndex)
            {
                return dividerData;
            }

            // Matches the exact layer index, so objects on sublayers of the divider layer are not
            // picked up.
            var dividerLayObjects = doc.Objects.Where(o => o.Attributes.LayerIndex == dividerLayerIndex).ToList();
            foreach (var rhinoObject in dividerLayObjects)
            {
                // Check if it's a polyline
                if (rhinoObject.Geometry is Rhino.Geometry.Curve rhinoCurve && rhinoCurve.TryGetPolyline(out Rhino.Geometry.Polyline polyline))
                {
                    // Populate our simple data class
                    dividerData.Add(new DividerData(polyline.ToBHoMPolyline(), rhinoObject.Id));
                }
            }

            return dividerData;
        }

        /// <summary>
        /// CoreModel.Buildings is replaced with an empty list before anything is read, even when
        /// the method returns early for a missing layer.
        /// </summary>
        public static List<BuildingData> ExtractBuildingCreationDataFromRhino(RhinoDoc doc)
        {
            List<BuildingData> buildingCreations = new List<BuildingData>();
            CoreModel.Buildings = new List<Building>();
            var envelopeLayer = doc.Layers.FindByFullPath(LayerConstants.BuildingMassLayer, true);

            var floorLayer = doc.Layers.FindByFullPath(LayerConstants.BuildingFloorOutlineLayer, true);

            if (envelopeLayer == LayerConstants.DefaultLayerIndex || floorLayer == LayerConstants.DefaultLayerIndex)
            {
                return buildingCreations;
            }

            // Only meshes count as envelopes and only curves count as floor outlines; other object
            // types on these layers are ignored.
            var envelopes = doc.Objects.Where(o => o.Attributes.LayerIndex == envelopeLayer
            && o.ObjectType == Rhino.DocObjects.ObjectType.Mesh).ToList();

            var floors = doc.Objects.Where(o => o.Attributes.LayerIndex == floorLayer
            && o.ObjectType == Rhino.DocObjects.ObjectType.Curve).ToList();

            // Keys are envelope objects; each list holds that building's outlines in document
            // enumeration order, which decides which two outlines set the floor height below.
            Dictionary<RhinoObject, List<RhinoObject>> buildingFloorPair = new Dictionary<RhinoObject, List<RhinoObject>>();

            foreach (var floor in floors)
            {
                var testPoint = (floor.Geometry as Rhino.Geometry.Curve).PointAtStart;
                // Each floor outline goes to the envelope mesh nearest its start point, so an
                // outline drawn nearer a neighbouring mass is grouped with that building. MinBy
                // returns null when the layer holds no meshes; such an outline has no building and
                // is skipped.
                var matchedParent = envelopes.MinBy(m => (m.Geometry as Rhino.Geometry.Mesh).ClosestPoint(testPoint).DistanceTo(testPoint));
                if (matchedParent == null)
                {
                    continue;
                }
                if (buildingFloorPair.ContainsKey(matchedParent))
                {
                    buildingFloorPair[matchedParent].Add(floor);
                }
                else
                {
                    // First outline for this envelope starts its group via ObjectToList.
                    buildingFloorPair.Add(matchedParent, floor.ObjectToList());
                }
            }

            foreach (var item in buildingFloorPair)
            {
                var env = (item.Key.Geometry as Rhino.Geometry.Mesh).ToBHoM();
                // Each outline becomes a PlanarSurface with an empty opening list, so floor plates
                // carry no holes.
                var floorProfiles = item.Value.Select(f => (f.Geometry as Rhino.Geometry.Curve).ToBHoM()).Select(c => new PlanarSurface(c, new List<ICurve>())).ToList();

                // With two or more outlines, the height is the difference in lowest Z between the
                // first two in the group. For example, outlines at Z 0 and 3.5 give 0 - 3.5 =
                // -3.5, made 3.5 by Abs. A single outline falls back to the envelope's full
                // bounding box height, so a mass from Z 0 to 12 gives 12.
                var floorHeightFromProfile = floorProfiles.Count > 1 ? floorProfiles[0].IBounds().Min.Z - floorProfiles[1].IBounds().Min.Z : env.Bounds().Height();
                floorHeightFromProfile = Math.Abs(floorHeightFromProfile);

                // Guid.Empty is passed for the second id.
                BuildingData buildingData = new BuildingData
                    (env, floorProfiles, item.Key.Id, Guid.Empty, floorHeightFromProfile);

                buildingCreations.Add(buildingData);
            }
            return buildingCreations;
        }

        public static List<StudyData> ExtractStudyAreasFromRhino(RhinoDoc doc)
        {
            // Study areas in CoreModel are cleared before reading, so the document becomes the
            // only source for them.
            CoreModel.ResetStudyAreas();
            List<StudyData> studyData = new List<StudyData>();
            var studyLayerIndex = doc.Layers.FindByFullPath(LayerConstants.StudyAreaLayer, true);

            if (studyLayerIndex == LayerConstants.DefaultLayerIndex)
            {
                return studyData;
            }

            // Each child layer of the study area layer is treated as one study area, and the layer
            // name becomes its name. This mirrors OutputStudyAreasToRhino, which writes to
            // StudyAreaLayer::Name.
            var studyAreaLayerIndices = doc.Layers[studyLayerIndex].GetChildren().Select(lay => lay.Index).ToList();

            foreach (var index in studyAreaLayerIndices)
            {
                // Only the first curve that converts to a polyline is used; any further curves on
                // the same layer are ignored.
                var sa = doc.Objects.Where(o => o.Attributes.LayerIndex == index).FirstOrDefault(s => s.Geometry is Rhino.Geometry.Curve && (s.Geometry as Rhino.Geometry.Curve).TryGetPolyline(out _));
                if (sa != null)
                {
                    (sa.Geometry as Rhino.Geometry.Curve).TryGetPolyline(out var polyline);

                    studyData.Add(new StudyData(polyline.ToBHoMPolyline(), sa.Id, doc.Layers[index].Name));
                }

            }

            return studyData;
        }

        /// <summary>
        /// Centerlines sit on child layers of QuaveNex::Roads::CL, and each child layer name is
        /// read as the road width.
        /// </summary>
        public static List<TransitData> ExtractTransitFromRhino(RhinoDoc doc)
        {
            List<TransitData> transits = new List<TransitData>();

            var roadCLLayerIndex = doc.Layers.FindByFullPath("QuaveNex::Roads::CL", LayerConstants.DefaultLayerIndex);
            if (roadCLLayerIndex == LayerConstants.DefaultLayerIndex)
            {
                return transits;
            }

            var detailedRoadsLayers = doc.Layers[roadCLLayerIndex].GetChildren();

            // GetChildren can return null when there are no children, so both null and empty lead
            // to an empty result.
            if (detailedRoadsLayers == null || detailedRoadsLayers.Length == 0)
            {
                return transits;
            }

            var layerIndices = detailedRoadsLayers.Select(lay => lay.Index).ToList();

            foreach (var layerIndex in layerIndices)
            {
                var curves = doc.Objects.Where(o => o.Attributes.LayerIndex == layerIndex).ToList();
                // A layer whose name does not parse as a number is skipped entirely, with all its
                // curves. A name such as "12.5" gives a width of 12.5. The Round(1) that follows
                // matches the rounding OutputRoadsToRhino uses before naming these layers.
                if (double.TryParse(doc.Layers[layerIndex].Name, out var width))
                {
                    width = width.Round(1);
                    foreach (var curve in curves)
                    {
                        var rhinoCurve = curve.Geometry as Rhino.Geometry.Curve;

                        // Skip if this is not a curve
                        if (rhinoCurve is null)
                        {
                            continue;
                        }

                        // Curves that ToBHoM2DegreeCrv cannot convert come back null and are
                        // dropped.
                        var curveBHoM = (rhinoCurve.ToBHoM2DegreeCrv());

                        if (curveBHoM != null)
                        {
                            transits.Add(new TransitData(curveBHoM, curve.Id, width));
                        }
                    }
                }
            }

            return transits;
        }

        /// <summary>
        /// Steps run in a fixed order: roads, parcels, study areas, buildings, then pruning.
        /// Pruning comes last so that layers just filled are not removed.
        /// </summary>
        public static void ReplaceRhinoModel(RhinoDoc doc, bool includingBuildings = false)
        {
            // The previous lock value is saved and restored afterwards, rather than set back to
            // false, so a caller that already held the lock keeps it.
            bool previousLock = RhinoEventHandler.EventLock;
            RhinoEventHandler.EventLock = true;

            OutputRoadsToRhino(doc);
            OutputParcelsToRhino(doc);
            OutputStudyAreasToRhino(doc);
            BakeRhinoBuilding(doc);
            RemoveEmptyAppLayers(doc);

            doc.Views.Redraw();
            RhinoEventHandler.EventLock = previousLock;
            // Runs after the lock is restored so the handler's queue and tracked objects start
            // fresh after the rewrite.
            RhinoEventHandler.ResetEventQueueAndObjects();
        }

        private static void RemoveEmptyAppLayers(RhinoDoc doc)
        {
            // Ensures the root app layer exists so the lookup below finds it;
            // DeleteLayerAndChildrenIfEmpty then decides what is removed.
            LayerHelpers.CreateOrGetLayerIndex(doc, "QuaveNex");
            var appLayerIndex = doc.Layers.FindByFullPath("QuaveNex", LayerConstants.DefaultLayerIndex);

            if (appLayerIndex == LayerConstants.DefaultLayerIndex)
            {
                return;
            }
            var appLayer = doc.Layers[appLayerIndex];

            LayerHelpers.DeleteLayerAndChildrenIfEmpty(doc, appLayer);
        }


        /// <summary>
        /// Deletes every object on the Buildings layer and on all of its descendant layers; the
        /// layers themselves remain.
        /// </summary>
        public static void DeleteAllRhinoBuilding(RhinoDoc doc)
        {
            var buildingParentLayerIndex = doc.Layers.FindByFullPath("QuaveNex::Buildings", LayerConstants.DefaultLayerIndex);
            if (buildingParentLayerIndex == LayerConstants.DefaultLayerIndex)
            {
                return;
            }

            // GetChildren(true) returns descendants at every depth; a null result becomes an empty
            // list so the parent layer is still included.
            var layers = doc.Layers[buildingParentLayerIndex].GetChildren(true)?.ToList() ?? new List<Layer>();
            layers.Add(doc.Layers[buildingParentLayerIndex]);
            var buildingLayerIndices = layers.Where(lay => lay is not null).Select(x => x.Index).ToList();
            // The trailing ToList forces the lazy Select to run; without it no Delete call would
            // execute.
            doc.Objects.Where(o => buildingLayerIndices.Contains(o.Attributes.LayerIndex)).
                Select(obj => doc.Objects.Delete(obj, true, true)).ToList();
        }

        /// <summary>
        /// Existing building objects are deleted first, so each bake replaces the previous one
        /// instead of adding duplicates.
        /// </summary>
        internal static void BakeRhinoBuilding(RhinoDoc doc)
        {
            DeleteAllRhinoBuilding(doc);

            var floorLayerIndex = LayerHelpers.CreateOrGetLayerIndex(Rhino.RhinoDoc.ActiveDoc,
                QuaveNex.UI.Constants.LayerConstants.BuildingFloorOutlineLayer, 
                QuaveNex.UI.Constants.LayerConstants.BuildingFloorOutlineColour);
            var envelopeLayerIndex = LayerHelpers.CreateOrGetLayerIndex(Rhino.RhinoDoc.ActiveDoc,
                QuaveNex.UI.Constants.LayerConstants.BuildingMassLayer, 
                QuaveNex.UI.Constants.LayerConstants.BuildingMassColour);

            var floorObjAttributes = new ObjectAttributes { LayerIndex = floorLayerIndex };
            // ColorFromObject makes the per-building colour set below visible instead of the layer
            // colour.
            var envelopeObjAttributes = new ObjectAttributes { LayerIndex = envelopeLayerIndex, ColorSource = ObjectColorSource.ColorFromObject };

            //Envelopes
            foreach (var building in QuaveNex.Core.Models.CoreModel.Buildings)
            {
                var mesh = building.Envelope.ToRhino();

                // The same attributes instance is reused for every building; ObjectColor is
                // assigned only when the building's use has an entry in BuildingColours.
                if (QuaveNex.Core.Constants.AppColours.BuildingColours.TryGetValue(building.Use, out Color bldColor))
                {
                    envelopeObjAttributes.ObjectColor = bldColor;
                }

                // The new mesh id is stored on the building so the envelope can be found in the
                // document later.
                building.EnvelopeId = doc.Objects.AddMesh(mesh, envelopeObjAttributes);

                for (int j = 0; j < building.FloorPlates.Count; j++)
                {
                    // Only the external boundary of each floor plate is baked as a curve.
                    var crv = building.FloorPlates[j].Item1.ExternalBoundary.ToRhino();
                    var floorId = doc.Objects.AddCurve(crv, floorObjAttributes);
                    // FloorPlates holds tuples, so the element is rebuilt with the same surface
                    // and the new curve id, then written back by index.
                    building.FloorPlates[j] = (building.FloorPlates[j].Item1, floorId);
                }
            }
        }

        private static void OutputRoadsToRhino(RhinoDoc doc)
        {
            // The whole Roads layer tree is deleted first, so old outlines and centerlines do not
            // survive a rewrite.
            LayerHelpers.DeleteLayerAndChildren(doc, "QuaveNex::Roads");

            LayerHelpers.CreateOrGetLayerIndex(doc, "QuaveNex::Roads::Outline");
            var roadIndex = LayerHelpers.CreateOrGetLayerIndex(RhinoDoc.ActiveDoc, "QuaveNex::Roads::Outline", QuaveNex.UI.Constants.LayerConstants.RoadColour);

            var roadOutlineObjAttributes = new ObjectAttributes { LayerIndex = roadIndex };

            // Right-of-way breps go to the outline layer; their object ids are not kept on the
            // core model.
            CoreModel.ROWs.Select(row => row.ToRhino()).ToList()
                .ForEach(brep => doc.Objects.AddBrep(brep, roadOutlineObjAttributes));

            foreach (var road in QuaveNex.Core.Models.CoreModel.Roads)
            {
                // Width is rounded with Round(1), the same rounding ExtractTransitFromRhino
                // applies to widths parsed from layer names.
                var roundedWidth = road.Width.Round(1);
                var clLayerName = LayerHelpers.GenerateRoadCLLayer(roundedWidth);

                var index = LayerHelpers.CreateOrGetLayerIndex(doc, clLayerName);
                var CLObjAttributes = new ObjectAttributes { LayerIndex = index };
                // The new centerline id is stored on the road for later matching.
                road.CenterLineId = doc.Objects.AddCurve(road.Centerline.ToRhino(), CLObjAttributes);
            }
        }

        private static void OutputStudyAreasToRhino(RhinoDoc doc)
        {
            var studies = Core.Models.CoreModel.Studies;
            List<(Rhino.Geometry.Curve, ObjectAttributes)> outlines = new List<(Rhino.Geometry.Curve, ObjectAttributes)>();

            foreach (var sa in studies)
            {
                var layerFullPath = LayerConstants.StudyAreaLayer + "::" + sa.Name;
                LayerHelpers.CreateOrGetLayerIndex(doc, layerFullPath);
                var studyAreasLayerIndex = LayerHelpers.CreateOrGetLayerIndex(RhinoDoc.ActiveDoc, layerFullPath, QuaveNex.UI.Constants.LayerConstants.StudyAreaColour);
                var studyAreaObjAttributes = new ObjectAttributes { LayerIndex = studyAreasLayerIndex, };

                // Deletes everything on this study's layer plus the object recorded under the
                // study's current Id. FindId returns null when that object is gone, and RemoveAll
                // drops those nulls before deleting.
                var saObjs = doc.Objects.Where(obj => obj.Attributes.LayerIndex == studyAreasLayerIndex).ToList();
                saObjs.Add(doc.Objects.FindId(sa.Id));
                saObjs.RemoveAll(o => o == null);
                saObjs.ForEach(o => doc.Objects.Delete(o, true, true));

                // A study with no boundary has its old objects removed but gets no new outline,
                // and its Id is left unchanged.
                if (sa.Boundary != null)
                {
                    var rhinoOutline = sa.Boundary.ToRhino();
                    outlines.Add((rhinoOutline, studyAreaObjAttributes));
                    // The new outline id replaces the study's Id.
                    sa.Id = doc.Objects.Add(rhinoOutline, studyAreaObjAttributes);
                }
            }
        }

        private static void OutputParcelsToRhino(RhinoDoc doc)
        {
            // Attributes for every land use are built first, which also creates and colours each
            // parcel layer before any object is added.
            var parcelAttributesByLanduse = GetParcelAttributesForAllUses(doc);
            var parcelLayerNames = QuaveNex.UI.Helpers.LayerHelpers.GetParcelRhinoLayerNames();
            var presentParcelLayers = doc.Layers.Select(l => l.Name).ToList();
            // Parcel layers are matched by full path against the names from
            // GetParcelRhinoLayerNames, and all objects on them are deleted before the rebuild.
            var beforeDeleteBreps = doc.Layers
                        .Where(layer => parcelLayerNames.Contains(layer.FullPath))
                        .SelectMany(lay => doc.Objects.FindByLayer(lay))
                        .ToList();
            //Delete parcel objects
            beforeDeleteBreps
                .ForEach(obj => doc.Objects.Delete(obj, quiet: true, ignoreModes: true));

            foreach (var parcel in Core.Models.CoreModel.Parcels)
            {
                var brep = parcel.Boundary.ToRhino();

                if (brep != null)
                {
                    // The dictionary holds an entry for every Landuse value, so this lookup cannot
                    // miss. A parcel whose boundary converts to null is skipped and keeps its old
                    // Id.
                    parcel.Id = doc.Objects.AddBrep(brep, parcelAttributesByLanduse[parcel.LandUse]);
                }
            }
        }

        /// <summary>
        /// Returns one attributes object per Landuse enum value, each pointing at that use's parcel
        /// layer.
        /// </summary>
        private static Dictionary<Landuse, ObjectAttributes> GetParcelAttributesForAllUses(RhinoDoc doc)
        {
            var luseValues = Enum.GetValues(typeof(Landuse)).Cast<Landuse>().ToList();

            Dictionary<Landuse, ObjectAttributes> attributesByUse = new Dictionary<Landuse, ObjectAttributes>();

            foreach (Landuse luseVal in luseValues)
            {
                ObjectAttributes attributes = GetParcelAttributesByUse(doc, luseVal);
                attributesByUse.Add(luseVal, attributes);
            }

            return attributesByUse;
        }

        private static ObjectAttributes GetParcelAttributesByUse(RhinoDoc doc, Landuse use)
        {
            var fullPath = QuaveNex.UI.Helpers.LayerHelpers.GetParcelRhinoLayerName(use);
            int parcelLayerIndex = LayerHelpers.CreateOrGetLayerIndex(doc, fullPath, QuaveNex.Core.Constants.AppColours.LandUseColours[use]);
            // The colour is set explicitly after the lookup as well, so an existing layer is also
            // brought to the colour in LandUseColours.
            LayerHelpers.SetLayerColour(doc, parcelLayerIndex, QuaveNex.Core.Constants.AppColours.LandUseColours[use]);

            return new ObjectAttributes { LayerIndex = parcelLayerIndex };
        }

        /// <summary>
        /// Returns one centroid and land use pair per parcel Brep found on any parcel layer.
        /// </summary>
        internal static List<(BH.oM.Geometry.Point pt, Landuse use)> ExtractRhinoLanduseData(RhinoDoc doc)
        {
            //Get parcel layers
            var parcelLayIndices = QuaveNex.UI.Helpers.LayerHelpers.GetParcelRhinoLayerNames()
                .Select(name => doc.Layers.FindByFullPath(name, LayerConstants.DefaultLayerIndex)).ToList();

            //Get parcel objects
            var parcelObjs = doc.Objects.Where(obj => parcelLayIndices.Contains(obj.Attributes.LayerIndex) && obj.ObjectType == ObjectType.Brep).ToList();

            List<(BH.oM.Geometry.Point, Landuse)> landuseData = new List<(BH.oM.Geometry.Point, Landuse)>();

            foreach (var obj in parcelObjs)
            {
                // The area centroid stands in for the parcel, so the land use can be matched back
                // by location. Compute returns null for a degenerate Brep, which is skipped.
                var areaProperties = Rhino.Geometry.AreaMassProperties.Compute(obj.Geometry as Rhino.Geometry.Brep);
                if (areaProperties == null)
                {
                    continue;
                }
                // The area centroid stands in for the parcel. For a concave parcel it can fall
                // outside the boundary itself.
                var centroid = areaProperties.Centroid;
                // The land use is read from the layer's short name, not its full path.
                var layerName = doc.Layers[obj.Attributes.LayerIndex].Name;
                landuseData.Add((centroid.ToBHoM(), ParseLanduse(layerName)));
            }

            return landuseData;
        }

        /// <summary>
        /// The name must match a Landuse member exactly, or be numeric, for Enum.TryParse to
        /// succeed; anything else, such as a misspelt name, gives Landuse.Undefined.
        /// </summary>
        private static Landuse ParseLanduse(string use)
        {
            return Enum.TryParse(use, out Landuse res) ? res : Landuse.Undefined;
        }
    }
}
