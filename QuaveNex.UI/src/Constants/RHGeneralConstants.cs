/*
 * Shared Rhino settings: a graph bar size limit, the object types accepted as building footprints
 * or envelopes, and a gray fallback colour.
 */
using System.Drawing;
using Rhino.DocObjects;

namespace QuaveNex.UI.Constants;

public static class RHGeneralConstants
{
    public static int MaxGraphBarSize = 200;
    #region Building Selection
    public static List<ObjectType> BuildingFootprintObjectTypes = new List<ObjectType> { ObjectType.Curve };

    /// <summary>
    /// Envelopes accept blocks, breps or meshes, while footprints accept only curves.
    /// </summary>
    public static List<ObjectType> BuildingEnvelopeObjectTypes = new List<ObjectType>
    {
        ObjectType.InstanceReference,
        ObjectType.Brep,
        ObjectType.Mesh
    };

    #endregion

    public static readonly Color DefaultColor = Color.Gray;
}
