/*
 * Wraps a Rhino mesh envelope with a floor-to-floor height and a Rhino object id, and converts it
 * into core BuildingData. Instances come from three paths: Create takes a mesh object as it is,
 * FromExisting rebuilds only objects whose id matches a building already in the core model
 * singleton and reuses its stored height, and FromRhinoObject either meshes and rescales an
 * envelope object or extrudes a footprint curve. ToCoreModelData then slices the mesh into
 * per-floor contours. Factories return null for unsupported input, and the collection overload
 * filters those nulls out.
 */
using System.Collections.Generic;
using System.Linq;
using QuaveNex.Core.Models;
using QuaveNex.Core.Pipeline.CreationData;
using QuaveNex.RhinoBhomInterop;
using QuaveNex.RhinoInterface.Constants;
using QuaveNex.RhinoInterface.Helpers;
using QuaveNex.UI.Helpers;
using Rhino.DocObjects;
using Rhino.Geometry;
using BuildingData= QuaveNex.Core.Pipeline.CreationData.BuildingData;
using ICurve = BH.oM.Geometry.ICurve;
using PlanarSurface = BH.oM.Geometry.PlanarSurface;

namespace QuaveNex.RhinoInterface.Models
{
    public class RhinoBuildingData
    {
        private readonly Mesh _envelopeMesh;
        private readonly double _floorToFloorHeight;
        public readonly System.Guid ID;

        private RhinoBuildingData(Mesh envelopeMesh, double floorToFloorHeight, System.Guid meshID)
        {
            _envelopeMesh = envelopeMesh;
            _floorToFloorHeight = floorToFloorHeight;
            ID = meshID;
        }

        public static RhinoBuildingData Create(RhinoObject obj, double floorToFloorHt)
        {
            // Any geometry other than a Mesh gives null here; no conversion from Brep or Extrusion
            // is tried, unlike FromRhinoObject.
            if (!(obj.Geometry is Mesh envelopeMesh))
                return null;

            return new RhinoBuildingData(envelopeMesh, floorToFloorHt, obj.Id);
        }

        public static IEnumerable<RhinoBuildingData> FromExisting(IEnumerable<RhinoObject> objs)
        {
            return objs.Select(obj => FromExisting(obj)).Where(x => x != null);
        }

        public static RhinoBuildingData FromExisting(RhinoObject obj)
        {
            if (!(obj.Geometry is Mesh addedEnvMesh))
                return null;

            // Matching is on EnvelopeId, so only a mesh already registered as a building envelope
            // is accepted, and that building's FloorToFloorHeight is used.
            var existingBuilding =
                CoreModelSingelton.Instance.Buildings.Find(b => b.EnvelopeId == obj.Id);

            return existingBuilding == null
                ? null
                : new RhinoBuildingData(addedEnvMesh, existingBuilding.FloorToFloorHeight, obj.Id);
        }

        public BuildingData ToCoreModelData()
        {
            var envelope = _envelopeMesh.ToBHoM();

            // GetContours is given the floor height as its spacing; each contour becomes a planar
            // surface with an empty list of inner curves, so no holes.
            var contours = GeometryHelpers.GetContours(_envelopeMesh, _floorToFloorHeight);
            var contourPolylines = contours.Select(c => c.ToBHoM()).ToList();
            var bhContours = contourPolylines.Select(c => new PlanarSurface(c, new List<ICurve>())).ToList();

            // ID is the Rhino object id, or Guid.Empty when the envelope was extruded from a
            // footprint.
            return new BuildingData(envelope, bhContours, ID, System.Guid.Empty, _floorToFloorHeight);
        }

        public static RhinoBuildingData FromRhinoObject(RhinoObject obj, int floorCount, double floorHeight)
        {
            // Object types listed in BuildingEnvelopeObjectTypes take the envelope path;
            // everything else is treated as a footprint, which still yields null unless the
            // geometry is a Curve.
            return RHGeneralConstants.BuildingEnvelopeObjectTypes.Contains(obj.ObjectType) 
                ? FromEnvelopeRhinoObject(obj, floorCount, floorHeight) 
                : FromFootprintRhinoObject(obj, floorCount, floorHeight);
        }

        private static RhinoBuildingData FromEnvelopeRhinoObject(RhinoObject obj, int floorCount, double floorHeight)
        {
            Mesh envelopeMesh;
            // Mesh, Brep and Extrusion are the only accepted geometries; Brep and Extrusion are
            // meshed through GeometryHelpers, and any other type returns null.
            switch (obj.Geometry)
            {
                case Mesh mesh:
                    envelopeMesh = mesh.DuplicateMesh();
                    break;
                case Brep brep:
                    envelopeMesh = GeometryHelpers.ConvertToMesh(brep);
                    break;
                case Extrusion extrusion:
                    envelopeMesh = GeometryHelpers.ConvertToMesh(extrusion);
                    break;
                default:
                    return null;
            }

            // The mesh is scaled to the full height, for example 6 floors at 3 give 18. For mesh
            // input a copy is rescaled, so the document's own mesh stays as it was.
            GeometryHelpers.RescaleMesh(envelopeMesh, floorCount *floorHeight);
            // The per-storey height is stored, not the total, so later contouring cuts one contour
            // per floor.
            return new RhinoBuildingData(envelopeMesh,floorHeight, obj.Id);
        }

        private static RhinoBuildingData FromFootprintRhinoObject(RhinoObject obj, int floorCount, double floorHeight)
        {
            if (!(obj.Geometry is Curve curve))
                return null;

            // The curve is extruded upward from the WorldXY plane and capped; for example, 4
            // floors at 3.5 give a height of 14.
            var ext = Extrusion.Create(curve, Plane.WorldXY, floorCount * floorHeight, true);
            var envelopeMesh = GeometryHelpers.ConvertToMesh(ext);

            // The extruded envelope has no document object of its own yet, so its id is
            // Guid.Empty.
            return new RhinoBuildingData(envelopeMesh, floorHeight, System.Guid.Empty);
        }
    }
}
