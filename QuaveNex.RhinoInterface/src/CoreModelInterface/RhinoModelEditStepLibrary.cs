/*
 * Reads the application's layers in a Rhino document into creation-data records (dividers,
 * buildings, study areas, road centrelines, land uses) and writes the shared core model back into
 * those layers. Each extractor finds a layer by path, filters document objects by layer index, and
 * silently skips objects of the wrong geometry type. The building and study-area extractors reset
 * their collections on CoreModelSingelton.Instance before reading. The output methods delete what
 * is on their layers, add fresh objects, and write the new Rhino object ids back onto the model
 * items. ReplaceRhinoModel runs the writers in a fixed order while the event lock is held.
 */
namespace QuaveNex.RhinoInterface.CoreModelInterface;

using QuaveNex.Core.Models;
using QuaveNex.Core.Pipeline.CreationData;
using QuaveNex.RhinoBhomInterop;
using QuaveNex.RhinoInterface.Constants;
using QuaveNex.RhinoInterface.Helpers;

using BH.Engine.Data;
using BH.Engine.Geometry;

using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;

using System.Drawing;

/// <summary>
/// Stateless collection of static methods; every method works on the document passed in or on the
/// core model singleton.
/// </summary>
internal class RhinoModelEditStepLibrary
{
    /// <summary>
    /// Returns an empty list when the divider layer is missing. Only curves that convert to a
    /// polyline become dividers, and each keeps its Rhino object id.
    /// </summary>
    public static List<DividerData> ExtractDividerData(RhinoDoc doc)
    {
        var dividerLayerIndex = doc.Layers.FindByFullPath("AIQ Urban Model::ParcelDivider", RhinoMath.UnsetIntIndex);

        var dividerData = new List<DividerData>();
        if (dividerLayerIndex == RhinoMath.UnsetIntIndex)
        {
            return dividerData;
        }

        var dividerRhinoObjects = doc.Objects.Where(o => o.Attributes.LayerIndex == dividerLayerIndex).ToList();
        foreach (var divider in dividerRhinoObjects)
        {
            if (divider.Geometry is not Curve dividerCurve)
            {
                continue;
            }

            if (!dividerCurve.TryGetPolyline(out var dividerLine))
            {
                continue;
            }

            dividerData.Add(new DividerData(dividerLine.ToBHoMPolyline(), divider.Id));
        }

        return dividerData;
    }

    /// <summary>
    /// Buildings on the model singleton are cleared first, even when the layers are missing and an
    /// empty list is returned. Outline curves are grouped under envelope meshes, and one
    /// BuildingData is produced per mesh that received at least one outline. Meshes with no outline
    /// produce nothing.
    /// </summary>
    public static List<BuildingData> ExtractBuildingCreationDataFromRhino(RhinoDoc doc)
    {
        var data = new List<BuildingData>();
        CoreModelSingelton.Instance.Buildings = new();
        var envelopeLayer = doc.Layers.FindByFullPath(LayerConstants.BuildingMassLayer, true);
        var floorLayer = doc.Layers.FindByFullPath(LayerConstants.BuildingFloorOutlineLayer, true);

        if (envelopeLayer == LayerConstants.DefaultLayerIndex || floorLayer == LayerConstants.DefaultLayerIndex)
        {
            return data;
        }

        var meshes = doc.Objects.Where(o => o.Attributes.LayerIndex == envelopeLayer && o.ObjectType == Rhino.DocObjects.ObjectType.Mesh).ToList();
        var curves = doc.Objects.Where(o => o.Attributes.LayerIndex == floorLayer && o.ObjectType == Rhino.DocObjects.ObjectType.Curve).ToList();
        // Keyed by the mesh object. Each list keeps outlines in the order doc.Objects enumerates
        // them, and that order feeds the floor height below.
        var buildingFloorMapping = new Dictionary<Rhino.DocObjects.RhinoObject, List<Rhino.DocObjects.RhinoObject>>();
        foreach (var floorPlateCurve in curves)
        {
            var testPoint = ((Curve)floorPlateCurve.Geometry).PointAtStart;

            // Each floor outline is assigned to whichever mesh lies closest to its start point, so
            // an outline is never left unassigned while at least one mesh exists, even if it sits
            // outside every mass. With no mesh at all, the outline is skipped.
            var parentMesh = meshes.MinBy(m => ((Mesh)m.Geometry).ClosestPoint(testPoint).DistanceTo(testPoint));
            if (parentMesh is null)
            {
                continue;
            }

            if (buildingFloorMapping.ContainsKey(parentMesh))
            {
                buildingFloorMapping[parentMesh].Add(floorPlateCurve);
            }
            else
            {
                buildingFloorMapping.Add(parentMesh, new(1) { floorPlateCurve });
            }
        }

        foreach (var pair in buildingFloorMapping)
        {
            var envelopeMesh = ((Mesh)pair.Key.Geometry).ToBHoM();
            // Each outline becomes a planar surface with no inner holes.
            var floorPlates = pair.Value.Select(f => ((Curve)f.Geometry).ToBHoM()).Select(c => new BH.oM.Geometry.PlanarSurface(c, new List<BH.oM.Geometry.ICurve>())).ToList();

            // With two or more outlines, the height is the gap between the lowest Z of the first
            // two in the list; for example, plates at Z 3 and 0 give 3, and at 0 and 3 give -3,
            // made positive on the next line. A single outline falls back to the envelope mesh's
            // bounding-box height.
            var floorHeight = floorPlates.Count > 1 ? floorPlates[0].IBounds().Min.Z - floorPlates[1].IBounds().Min.Z : BH.Engine.Geometry.Query.Bounds(envelopeMesh).Height();
            floorHeight = Math.Abs(floorHeight);

            var buildingData = new BuildingData(envelopeMesh, floorPlates, pair.Key.Id, Guid.Empty, floorHeight);
            data.Add(buildingData);
        }

        return data;
    }

    /// <summary>
    /// Study areas on the singleton are reset before reading. Each direct child layer of the
    /// study-area layer yields at most one study, named after that child layer. A null child array
    /// is treated as empty.
    /// </summary>
    public static List<StudyData> ExtractStudyAreasFromRhino(RhinoDoc doc)
    {
        CoreModelSingelton.Instance.ResetStudyAreas();
        var studyData = new List<StudyData>();
        var studyAreaLayerIndex = doc.Layers.FindByFullPath(LayerConstants.StudyAreaLayer, true);

        if (studyAreaLayerIndex == LayerConstants.DefaultLayerIndex)
        {
            return studyData;
        }

        var studyAreaChildIndices = (doc.Layers[studyAreaLayerIndex].GetChildren() ?? new Layer[0]).Select(lay => lay.Index).ToList();

        foreach (var index in studyAreaChildIndices)
        {
            // Only the first object on the layer that is a curve convertible to a polyline is
            // used; any others are ignored.
            var studyAreaInRhino = doc.Objects.Where(o => o.Attributes.LayerIndex == index).FirstOrDefault(s => s.Geometry is Curve c && c.TryGetPolyline(out _));
            if (studyAreaInRhino is null)
            {
                continue;
            }

            ((Curve)studyAreaInRhino.Geometry).TryGetPolyline(out var studyPolyline);
            // The polyline is fetched again because the filter above discarded it. That conversion
            // already succeeded for this object, so studyPolyline is filled.
            studyData.Add(new StudyData(studyPolyline.ToBHoMPolyline(), studyAreaInRhino.Id, doc.Layers[index].Name));
        }

        return studyData;
    }

    /// <summary>
    /// Each child layer of the centreline layer encodes a road width in its name. Every curve on
    /// that layer becomes a TransitData with that width and its object id.
    /// </summary>
    public static List<TransitData> ExtractTransitFromRhino(RhinoDoc doc)
    {
        var data = new List<TransitData>();
        var roadLayerParent = doc.Layers.FindByFullPath("AIQ Urban Model::Roads::CL", RhinoMath.UnsetIntIndex);
        if (roadLayerParent == RhinoMath.UnsetIntIndex)
        {
            return data;
        }

        var roadLayers = doc.Layers[roadLayerParent].GetChildren();
        if (roadLayers is null || roadLayers.Length == 0)
        {
            return data;
        }

        var roadLayerIndices = roadLayers.Select(lay => lay.Index).ToList();
        foreach (var index in roadLayerIndices)
        {
            var roadCLs = doc.Objects.Where(o => o.Attributes.LayerIndex == index).ToList();

            // Layers whose name does not parse as a number are skipped with all their curves.
            // double.TryParse here uses the current culture's number format.
            if (!double.TryParse(doc.Layers[index].Name, out var width))
            {
                continue;
            }

            // Format value
            width = width.Round(1);

            foreach (var roadCL in roadCLs)
            {
                var cl = roadCL.Geometry as Curve;
                if (cl is null)
                {
                    continue;
                }

                // Curves for which ToBHoM2DegreeCrv returns null are dropped.
                var bhomCurve = cl.ToBHoM2DegreeCrv();
                if (!(bhomCurve is null))
                {
                    data.Add(new(bhomCurve, roadCL.Id, width));
                }
            }
        }

        return data;
    }

    /// <summary>
    /// Rewrites the Rhino layers from the core model. The previous lock value is restored, rather
    /// than plain false, so a caller that already held the lock keeps it.
    /// </summary>
    public static void ReplaceRhinoModel(RhinoDoc doc, bool includingBuildings = false)
    {
        var previousEventLock = RhinoEventHandler.EventLock;
        RhinoEventHandler.EventLock = true;

        // Roads, parcels and study areas are written first, and buildings only on request.
        OutputRoadsToRhino(doc);
        OutputParcelsToRhino(doc);
        OutputStudyAreasToRhino(doc);
        if (includingBuildings)
        {
            BakeRhinoBuilding(doc);
        }
        // Runs after all writers so it only sees layers that stayed empty once every object was
        // added.
        RemoveEmptyAppLayers(doc);
        doc.Views.Redraw();

        RhinoEventHandler.EventLock = previousEventLock;
    }

    /// <summary>
    /// The root layer is created if absent so the lookup below finds it. The helper then decides,
    /// from its contents, whether to delete it and its children.
    /// </summary>
    private static void RemoveEmptyAppLayers(RhinoDoc doc)
    {
        LayerHelpers.CreateOrGetLayerIndex(doc, "AIQ Urban Model");
        var appLayerIndex = doc.Layers.FindByFullPath("AIQ Urban Model", RhinoMath.UnsetIntIndex);
        if (appLayerIndex == RhinoMath.UnsetIntIndex)
        {
            return;
        }

        LayerHelpers.DeleteLayerAndChildrenIfEmpty(doc, doc.Layers[appLayerIndex]);
    }

    /// <summary>
    /// Clears existing building objects first so a re-bake does not duplicate them. It then adds
    /// one mesh per building and one curve per floor plate, storing the new ids on the model.
    /// </summary>
    internal static void BakeRhinoBuilding(RhinoDoc doc)
    {
        DeleteAllRhinoBuilding(doc);

        // Bake geo into Rhino
        var floorOutlineLayer = LayerHelpers.CreateOrGetLayerIndex(RhinoDoc.ActiveDoc, LayerConstants.BuildingFloorOutlineLayer, LayerConstants.BuildingFloorOutlineColour);
        var massLayer = LayerHelpers.CreateOrGetLayerIndex(RhinoDoc.ActiveDoc, LayerConstants.BuildingMassLayer, LayerConstants.BuildingMassColour);

        var floorOutlineAttributes = new ObjectAttributes
        {
            LayerIndex = floorOutlineLayer,
        };

        var envObjectAttributes = new ObjectAttributes
        {
            LayerIndex = massLayer,
            ColorSource = Rhino.DocObjects.ObjectColorSource.ColorFromObject,
        };

        var bldgs = CoreModelSingelton.Instance.Buildings;
        foreach (var bldg in bldgs)
        {
            var env = bldg.Envelope.ToRhino();
            // The attributes object is shared across buildings, so its colour is set before each
            // AddMesh to take that building's use colour.
            envObjectAttributes.ObjectColor = bldg.Use.GetBuildingColor(150, 0.3);
            bldg.EnvelopeId = doc.Objects.AddMesh(env, envObjectAttributes);

            for (var i = 0; i < bldg.FloorPlates.Count; i++)
            {
                var floorOutline = bldg.FloorPlates[i].Item1.ExternalBoundary.ToRhino();
                var floorOutlineId = doc.Objects.AddCurve(floorOutline, floorOutlineAttributes);

                // The floor plate entry is replaced with the same surface paired with the new
                // curve id, so later edits can find the baked outline.
                bldg.FloorPlates[i] = new(bldg.FloorPlates[i].Item1, floorOutlineId);
            }
        }
    }

    /// <summary>
    /// Deletes every object on the Buildings layer and on all of its nested child layers. Nothing
    /// happens if that layer does not exist.
    /// </summary>
    public static void DeleteAllRhinoBuilding(RhinoDoc doc)
    {
        // Remove existing floor outlines or mass
        var bldgLayerIndex = doc.Layers.FindByFullPath("AIQ Urban Model::Buildings", RhinoMath.UnsetIntIndex);
        if (bldgLayerIndex == RhinoMath.UnsetIntIndex)
        {
            return;
        }

        var childLayers = doc.Layers[bldgLayerIndex].GetChildren(true)?.ToList() ?? new();
        // The parent layer is added to the children so objects placed directly on it are removed
        // too.
        childLayers.Add(doc.Layers[bldgLayerIndex]);
        var buildingLayerIndices = childLayers.Where(lay => !(lay is null)).Select(x => x.Index).ToList();
        var buildingObjsinRhino = doc.Objects.Where(o => buildingLayerIndices.Contains(o.Attributes.LayerIndex)).ToList();
        // Delete is called with quiet and ignoreModes set, so locked or hidden objects are removed
        // as well. ToList forces the lazy Select to run; without it no object would be deleted.
        _ = buildingObjsinRhino.Select(obj => doc.Objects.Delete(obj, true, true)).ToList();
    }

    /// <summary>
    /// The whole Roads layer tree is removed and rebuilt. Right-of-way breps go on the Outline
    /// layer, and each centreline goes on a layer named from its width.
    /// </summary>
    private static void OutputRoadsToRhino(RhinoDoc doc)
    {
        LayerHelpers.DeleteLayerAndChildren(doc, "AIQ Urban Model::Roads");
        LayerHelpers.CreateOrGetLayerIndex(doc, "AIQ Urban Model::Roads::Outline");
        var roadOutlineLayerIndex = LayerHelpers.CreateOrGetLayerIndex(RhinoDoc.ActiveDoc, "AIQ Urban Model::Roads::Outline", LayerConstants.RoadColour);
        var roadOutlineObjAttributes = new ObjectAttributes() { LayerIndex = roadOutlineLayerIndex };

        var outlines = CoreModelSingelton.Instance.ROWs.Select(row => row.ToRhino()).ToList();
        outlines.ForEach(brep => doc.Objects.AddBrep(brep, roadOutlineObjAttributes));

        foreach (var road in CoreModelSingelton.Instance.Roads)
        {
            // The width is rounded the same way ExtractTransitFromRhino rounds a parsed layer
            // name.
            var clLayerName = LayerHelpers.GenerateRoadCLLayer(road.Width.Round(1));
            var clLayerIndex = LayerHelpers.CreateOrGetLayerIndex(doc, clLayerName);
            var clAttributes = new ObjectAttributes() { LayerIndex = clLayerIndex };
            // The new object id is stored so the road can be matched to its Rhino curve later.
            road.CenterLineId = doc.Objects.AddCurve(road.Centerline.ToRhino(), clAttributes);
        }
    }

    /// <summary>
    /// Each study area gets its own layer, named after the area, under the study-area layer. Its
    /// old geometry is removed before the boundary is added again.
    /// </summary>
    private static void OutputStudyAreasToRhino(RhinoDoc doc)
    {
        var studyAreas = CoreModelSingelton.Instance.Studies;
        var studyAreaCurves = new List<(Curve, ObjectAttributes)>();
        foreach (var area in studyAreas)
        {
            var saLayerName = LayerConstants.StudyAreaLayer + "::" + area.Name;
            LayerHelpers.CreateOrGetLayerIndex(doc, saLayerName);
            var studyAreasLayerIndex = LayerHelpers.CreateOrGetLayerIndex(RhinoDoc.ActiveDoc, saLayerName, LayerConstants.StudyAreaColour);
            var studyAreaAttributes = new ObjectAttributes
            {
                LayerIndex = studyAreasLayerIndex,
            };

            // Delete any objects in the studyaread layer that used to have that name
            var objsInLayer = doc.Objects.Where(obj => obj.Attributes.LayerIndex == studyAreasLayerIndex).ToList();
            // The object with the stored id is deleted as well, which covers an area whose curve
            // sits on another layer after a rename. FindId yields null when that id is not in the
            // document, and those nulls are removed next.
            objsInLayer.Add(doc.Objects.FindId(area.Id));
            objsInLayer.RemoveAll(o => o == null);
            objsInLayer.ForEach(o => doc.Objects.Delete(o, true, true));

            // An area without a boundary ends up with nothing drawn and keeps its old id.
            if (!(area.Boundary is null))
            {
                var rCurve = area.Boundary.ToRhino();
                studyAreaCurves.Add((rCurve, studyAreaAttributes));

                // Redo the id
                area.Id = doc.Objects.Add(rCurve, studyAreaAttributes);
            }
        }
    }

    /// <summary>
    /// Builds one attribute set per land use, which creates or recolours that use's layer. It then
    /// clears every parcel layer and adds one brep per parcel.
    /// </summary>
    private static void OutputParcelsToRhino(RhinoDoc doc)
    {
        // ToDictionary throws if two land-use entries compare equal as keys.
        var useAttribsMap = CoreModelSingelton.Instance.Landuses.ToDictionary(x => x, x => GetParcelAttributesByUse(doc, x));

        var parcelLayerIndices = LayerHelpers.GetParcelRhinoLayers(doc).Select(x => x.Index).ToList();

        var childRhinoObjects = doc.Objects.Where(x => parcelLayerIndices.Contains(x.Attributes.LayerIndex)).ToList();
        childRhinoObjects.ForEach(obj => doc.Objects.Delete(obj, true, true));

        foreach (var parcel in CoreModelSingelton.Instance.Parcels)
        {
            var brep = parcel.Boundary.ToRhino();
            if (brep is null)
            {
                continue;
            }

            // Get the right attribs
            var attribsFound = useAttribsMap.TryGetValue(parcel.LandUse, out var attribs);
            // A parcel whose land use has no entry is put in the first entry of the map. When
            // there are no land uses at all, every parcel is skipped.
            if (!attribsFound && useAttribsMap.Count > 0)
            {
                attribs = useAttribsMap.First().Value;
            }
            else if (!attribsFound)
            {
                continue;
            }

            // The new object id is written back so the parcel can be tied to its Rhino brep.
            parcel.ClientModelId = doc.Objects.AddBrep(brep, attribs);
        }
    }

    private static ObjectAttributes GetParcelAttributesByUse(RhinoDoc doc, Landuse use)
    {
        // Assign to landuse based layer
        var layerName = LayerHelpers.ConstructParcelRhinoLayerName(use);
        var index = LayerHelpers.CreateOrGetLayerIndex(doc, layerName, use.Color);
        // Colour is set explicitly as well, so a layer that already existed takes the land use's
        // current colour.
        LayerHelpers.SetLayerColour(doc, index, use.Color);
        return new() { LayerIndex = index };
    }

    /// <summary>
    /// Returns the built-in land uses merged with one use per parcel layer, named and coloured from
    /// the layer. It also outputs one point per parcel brep, tagged with the use that the parcel's
    /// layer name resolves to.
    /// </summary>
    internal static List<LanduseData> ExtractRhinoLanduseData(RhinoDoc doc, out List<(BH.oM.Geometry.Point, LanduseData)> useAtPoints)
    {
        var parcelLayIndices = LayerHelpers.GetParcelRhinoLayers(doc).Select(x => x.Index).ToList();
        var parcelObjs = doc.Objects.Where(obj => parcelLayIndices.Contains(obj.Attributes.LayerIndex) && obj.ObjectType == Rhino.DocObjects.ObjectType.Brep).ToList();

        // Colours are stored as packed ARGB integers.
        var landuses = AppLanduses.InitialUses.Select(x => new LanduseData(x.Name, x.Color.ToArgb(), x.Id)).ToList();

        // We need to update colours and date based on this rhino model. But we dont want to overwrite uses that are not actually
        // in the model, so we make sure everything in the model is there, and overwrite values.
        foreach (var ind in parcelLayIndices)
        {
            var layer = doc.Layers[ind];

            // Merrge this into use map
            var useData = new LanduseData(layer.Name, layer.Color.ToArgb(), Guid.NewGuid());

            // Comapre with existing use
            var matchingUseIndex = landuses.FindIndex(u => u.Name == useData.Name);

            // FindIndex returns -1 when nothing matches. A layer whose name matches a built-in use
            // overrides it, keeping that use's name but taking a fresh id.
            if (matchingUseIndex != -1)
            {
                landuses[matchingUseIndex] = useData;
                continue;
            }

            landuses.Add(useData);
        }

        // Get all use mappings
        useAtPoints = new List<(BH.oM.Geometry.Point, LanduseData)>();
        // Parcels on a layer whose name matches no land use fall back to this entry.
        var undefinedUseData = landuses.Find(u => u.Name == AppLanduses.Undefined.Name);
        foreach (var parcelObj in parcelObjs)
        {
            // Each parcel contributes one point, its area centroid, tagged with its land use. A brep
            // whose area properties can't be computed (null) is skipped.
            var areaProperties = AreaMassProperties.Compute(parcelObj.Geometry as Brep);
            if (areaProperties is null)
            {
                continue;
            }
            var centroid = areaProperties.Centroid;
            var layerName = doc.Layers[parcelObj.Attributes.LayerIndex].Name;
            // Matching compares the layer's short name, not its full path.
            var useMeta = landuses.Find(u => layerName.Equals(u.Name)) ?? undefinedUseData;
            useAtPoints.Add((centroid.ToBHoM(), useMeta));
        }

        return landuses;
    }
}
