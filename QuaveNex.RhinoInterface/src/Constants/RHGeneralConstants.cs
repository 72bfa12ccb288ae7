using System.Drawing;
using Rhino.DocObjects;

namespace QuaveNex.RhinoInterface.Constants
{
    /// <summary>
    /// Constants for working in RH SDK.
    /// </summary>
    public static class RHGeneralConstants
    {
        /// <summary>
        /// Mutable static; any caller can change it for every later use.
        /// </summary>
        public static int MaxGraphBarSize = 200;

        /// <summary>
        /// Only curves are accepted as building footprints.
        /// </summary>
        public static List<ObjectType> BuildingFootprintObjectTypes = new()
        {
            ObjectType.Curve
        };

        /// <summary>
        /// Closed 3D building input may be an extrusion, a brep or a mesh.
        /// </summary>
        public static List<ObjectType> BuildingEnvelopeObjectTypes = new()
        {
            ObjectType.Extrusion,
            ObjectType.Brep,
            ObjectType.Mesh
        };

        /// <summary>
        /// The default color used if no other specified.
        /// </summary>
        public static readonly Color DefaultColor = Color.Gray;


    }
}
