/*
 * Wraps a building envelope mesh and its floor-to-floor height, keyed by a Guid, and converts them
 * to core BuildingData with one floor plate per contour. Instances come only from the static
 * factories. Create and FromExisting take an existing mesh object, and FromExisting reads the
 * height from the matching core building. FromRhinoObject builds a mesh from a mesh, brep,
 * extrusion or footprint curve, sized by floorCount × floorHeight. ToCoreModelData is then called
 * to get the core form.
 */
using QuaveNex.Core.Models;
using QuaveNex.Core.Pipeline.CreationData;
using QuaveNex.UI.Constants;
using QuaveNex.UI.Helpers;
using QuaveNex.UI.RhinoBHoMInterop;
using Rhino.DocObjects;
using Rhino.Geometry;
using ts = QuaveNex.UI.RhinoBHoMInterop;

namespace QuaveNex.UI.Models;
public class RhinoBuildingData
{
    private readonly Mesh _envelopeMesh;
    private readonly double _floorToFloorHeight;

    /// <summary>
    /// Id of the source Rhino object, or Guid.Empty for meshes built from footprint curves.
    /// </summary>
    public readonly Guid ID;

    //constructor is private, instances are created through the factory methods
    #region Constructors

    private RhinoBuildingData(Mesh envelopeMesh, double floorToFloorHeight, Guid meshID)
    {
        _envelopeMesh = envelopeMesh;
        _floorToFloorHeight = floorToFloorHeight;
        ID = meshID;
    }

    //factory methods

    /// <summary>
    /// Creates a RhinoBuildingData object from a Rhino object
    /// </summary>
    /// <param name="obj">the rhino object used to create the data</param>
    /// <param name="floorToFloorHt">floor-to-floor height to be used to calculate floor count</param>
    /// <returns>a RhinoBuildingData object</returns>
    public static RhinoBuildingData? Create(RhinoObject obj, double floorToFloorHt)
    {
        //we know the rhino object is a mesh b/c that's the only type we are allowing the user to select

        if (obj.Geometry is not Mesh mesh) return null;

        // The mesh is stored as is, not rescaled, unlike on the FromRhinoObject path.
        return new RhinoBuildingData(mesh, floorToFloorHt, obj.Id);
    }

    public static IEnumerable<RhinoBuildingData> FromExisting(IEnumerable<RhinoObject> objs)
    {
        // Lazy: each enumeration reruns the core-model lookup for every object, and objects
        // without a mesh or a matching building are dropped.
        return objs
            .Select(obj => FromExisting(obj))
            .Where(x => x != null);
    }

    public static RhinoBuildingData? FromExisting(RhinoObject obj)
    {
        if (obj.Geometry is not Mesh mesh) return null;
        // Buildings are matched through EnvelopeId, so only meshes registered as a building
        // envelope yield data.
        Building? building = CoreModel.Buildings.Find(b => b.EnvelopeId == obj.Id);
        if (building is null) return null;

        return new RhinoBuildingData(mesh, building.FloorToFloorHeight, obj.Id);
    }
    #endregion  

    public BuildingData ToCoreModelData()
    {
        // Contours are taken at _floorToFloorHeight spacing, and each becomes a BHoM planar
        // surface with an empty list of inner curves.
        List<BH.oM.Geometry.PlanarSurface> floorPlates = GeometryHelpers.GetContours(_envelopeMesh, _floorToFloorHeight)
            .Select(c => c.ToBHoM())
            .Select(c => new BH.oM.Geometry.PlanarSurface(c,new List<BH.oM.Geometry.ICurve>() ))
            .ToList();
        return new BuildingData(_envelopeMesh.ToBHoM(), floorPlates, ID, Guid.Empty, _floorToFloorHeight);
    }

    public static RhinoBuildingData? FromRhinoObject(RhinoObject obj, int floorCount, double floorHeight)
    { 

        // Anything that is not an envelope type falls to the footprint path, which returns null
        // unless the geometry is a curve.
        if (RHGeneralConstants.BuildingEnvelopeObjectTypes.Contains(obj.ObjectType))
        {
            return FromEnvelopeRhinoObject(obj, floorCount, floorHeight);
        } else
        {
            return FromFootprintRhinoObject(obj, floorCount, floorHeight);
        }
    }

    private static RhinoBuildingData? FromEnvelopeRhinoObject(RhinoObject obj, int floorCount, double floorHeight)
    {
        Mesh mesh;
        if (obj.Geometry is Mesh meshObj)
        {
            mesh = meshObj;
        } else if (obj.Geometry is Brep brepObj) 
        {
            mesh = GeometryHelpers.ConvertToMesh(brepObj);
        } else if (obj.Geometry is Extrusion extrusionObj)
        {
            mesh = GeometryHelpers.ConvertToMesh(extrusionObj);
        } else
        {
            return null;
        }

        // The target height is floorCount × floorHeight; for example, 10 floors of 3.5 give 35.
        GeometryHelpers.RescaleMesh(mesh, floorCount * floorHeight);

        List<BH.oM.Geometry.PlanarSurface> floorPlates = GeometryHelpers.GetContours(mesh, floorHeight)
            .Select(c => c.ToBHoM())
            .Select(c => new BH.oM.Geometry.PlanarSurface(c, new List<BH.oM.Geometry.ICurve>()))
            .ToList();

        return new RhinoBuildingData(mesh, floorHeight, obj.Id);
    }

    private static RhinoBuildingData? FromFootprintRhinoObject(RhinoObject obj, int floorCount, double floorHeight)
    {
        //validation should have already happened in the input preview pipeline step

        var curve = obj.Geometry as Rhino.Geometry.Curve;

        if (curve is null) return null;

        // The cap flag closes the extrusion at top and bottom, giving a solid of height floorCount
        // × floorHeight on the world XY plane.
        Extrusion rhExtrusion = Extrusion.Create(curve, Plane.WorldXY,  floorCount * floorHeight,true);
        
        var mesh = GeometryHelpers.ConvertToMesh(rhExtrusion);

        return new RhinoBuildingData(mesh, floorHeight, Guid.Empty);
    }
}
