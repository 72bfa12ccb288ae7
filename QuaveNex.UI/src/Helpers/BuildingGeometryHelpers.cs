/*
 * Declares a helper class with no fields, methods or constructor logic.
 */
using QuaveNex.Core.Extensions;
using Rhino.Geometry.Intersect;

namespace QuaveNex.UI.Helpers;
public class BuildingGeometryHelpers
{
    public BuildingGeometryHelpers()
    {

    }
    
}
