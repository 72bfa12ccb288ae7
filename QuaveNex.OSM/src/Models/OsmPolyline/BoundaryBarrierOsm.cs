/*
 * Turns a tagged OSM way into a boundary or barrier polyline. FromOsmWay takes the value of the
 * first boundary/barrier key present as the type and builds the centerline from the way's nodes.
 * It returns null when neither key has a non-empty value.
 */
using System.Drawing;
using BH.oM.Geometry;
using BH.Engine.Geometry;
using BH.Engine.Base;
using QuaveNex.OSM.Extensions;
using OsmSharp;

namespace QuaveNex.OSM.Models.OsmPolyline;

public class BoundaryBarrierOsm : IOsmPolyline
{
  public Polyline Centerline { get; init; }
  public string Type { get; init; }
  public long? Id { get; init; }
  public Color Color { get; init; }

  public BoundaryBarrierOsm(Polyline centerline, string type, long? id, Color color)
  {
    Centerline = centerline; Type = type; Id = id; Color = color;
  }

  public static IOsmPolyline FromOsmWay(Way way, List<Node> allNodes, List<string> typeFilter = null)
  {
    if (way.Tags == null)
    {
      return null;
    }

    string? value = string.Empty;
    // Stops at the first key present; a missing key sets value to null, which the check below
    // rejects.
    foreach (string key in Keys.BoundaryBarrier)
    {
      if (way.Tags.TryGetValue(key, out value)) break;
    }

    if (value is null || value == string.Empty)
      return null;

    // Type holds the tag value, so barrier=fence yields "fence". The color is always
    // Colors.BoundaryBarrier, whatever the type.
    return new BoundaryBarrierOsm(BH.Engine.Geometry.Create.Polyline(way.ToBHoMPoints(allNodes)), value, way.Id,
      Colors.BoundaryBarrier);
  }
}
