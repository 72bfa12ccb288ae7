/*
 * Builds an in-memory model of an OSM extract. FromOsmSource takes the tagged ways and all nodes
 * from a stream source and splits the ways into closed and open. It offers each closed way to four
 * polygon factories and each open way to five polyline factories, keeping only the results that
 * are not null in typed lists. A way can appear in several lists if more than one factory returns
 * an object for it. GetModelObjects flattens the nine lists into one list.
 */
using QuaveNex.OSM.Extensions;
using QuaveNex.OSM.Models.OsmPolygon;
using QuaveNex.OSM.Models.OsmPolyline;
using OsmSharp;
using OsmSharp.Streams;

namespace QuaveNex.OSM.Models;

public class OsmModel
{
  /// <summary>
  /// Stores the lists as given, with no null checks. A null list passed here only fails later, when
  /// GetModelObjects calls Concat on it. The waterways parameter comes before boundaryBarrier,
  /// matching the argument order used in FromOsmSource.
  /// </summary>
  public OsmModel(List<TransitOsm> highways, List<LandParcelOsm> landParcels, List<BuildingOsm> buildings,
    List<NaturalClosedOsm> naturalAreas, List<MiscOsm> miscAreas, List<NaturalOpenOsm> naturalOpen,
    List<WaterwayOsm> waterways, List<BoundaryBarrierOsm> boundaryBarrier, List<PowerOsm> power)
  {
    Highways = highways;
    LandParcels = landParcels;
    Buildings = buildings;
    NaturalAreas = naturalAreas;
    MiscAreas = miscAreas;
    NaturalOpen = naturalOpen;
    BoundaryBarrier = boundaryBarrier;
    Power = power;
    Waterways = waterways;
  }

  public List<TransitOsm> Highways { get; set; }
  public List<LandParcelOsm> LandParcels { get; set; }

  public List<BuildingOsm> Buildings { get; set; }

  public List<NaturalClosedOsm> NaturalAreas { get; set; }
  public List<MiscOsm> MiscAreas { get; set; }
  public List<NaturalOpenOsm> NaturalOpen { get; set; }
  public List<BoundaryBarrierOsm> BoundaryBarrier { get; set; }
  public List<PowerOsm> Power { get; set; }
  public List<WaterwayOsm> Waterways { get; set; }

  /// <summary>
  /// Returns a new list each call, ordered highways, land parcels, buildings, natural areas, misc
  /// areas, natural open, boundary/barrier, power, then waterways. Adding to or removing from it
  /// leaves the model's own lists untouched.
  /// </summary>
  public List<IOsmObject> GetModelObjects()
  {
    return Highways.Cast<IOsmObject>().Concat(LandParcels).Concat(Buildings).Concat(NaturalAreas).Concat(MiscAreas)
      .Concat(NaturalOpen).Concat(BoundaryBarrier).Concat(Power).Concat(Waterways).ToList();
  }

  public static OsmModel FromOsmSource(XmlOsmStreamSource source)
  {
    // Only ways and nodes are read, so relations are ignored, as are ways without tags. The source
    // is enumerated here and again for nodes, so it must be able to restart.
    List<Way>? ways = source.Where(x => x is Way).Cast<Way>().Where(w => w.Tags is not null).ToList();
    List<Way>? closedWays = ways.Where(way => way.IsClosed()).ToList();
    List<Way>? openWays = ways.Where(way => !way.IsClosed()).ToList();
    // Every factory receives this full node list to resolve each way's node references into
    // coordinates.
    List<Node>? nodes = source.Where(x => x is Node).Cast<Node>().ToList();

    // The as cast turns a null result, or an object of another type, into null so the Where drops
    // it.
    var landParcelOsm = closedWays.Select(x => LandParcelOsm.FromOsmWay(x, nodes) as LandParcelOsm).Where(x => x != null)
      .ToList();
    var buildingWaysOsm = closedWays.Select(x => BuildingOsm.FromOsmWay(x, nodes) as BuildingOsm)
      .Where(x => x != null).ToList();
    var naturalWaysOsm = closedWays.Select(x => NaturalClosedOsm.FromOsmWay(x, nodes) as NaturalClosedOsm)
      .Where(x => x != null).ToList();
    var miscWaysOsm = closedWays.Select(x => MiscOsm.FromOsmWay(x, nodes) as MiscOsm).Where(x => x != null)
      .ToList();

    // Open ways feed only the polyline factories, so an unclosed way is never turned into an area.
    var naturalOpenOsm =
      openWays.Select(x => NaturalOpenOsm.FromOsmWay(x, nodes) as NaturalOpenOsm).Where(x => x != null)
        .ToList();
    var waterwayOsm = openWays.Select(x => WaterwayOsm.FromOsmWay(x, nodes) as WaterwayOsm).Where(x => x != null)
      .ToList();
    var highwaysOsm = openWays.Select(x => TransitOsm.FromOsmWay(x, nodes) as TransitOsm).Where(x => x != null)
      .ToList();
    var boundaryOsm = openWays.Select(x => BoundaryBarrierOsm.FromOsmWay(x, nodes) as BoundaryBarrierOsm)
      .Where(x => x != null).ToList();
    var powerOsm =
      openWays.Select(x => PowerOsm.FromOsmWay(x, nodes) as PowerOsm).Where(x => x != null)
        .ToList();


    // Arguments follow the constructor order, with waterwayOsm passed before boundaryOsm.
    return new OsmModel(highwaysOsm, landParcelOsm, buildingWaysOsm, naturalWaysOsm, miscWaysOsm, naturalOpenOsm, waterwayOsm,
      boundaryOsm, powerOsm);
  }
}
