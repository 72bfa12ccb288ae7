/*
 * Holds the OSM tag keys used by the model as string constants and groups them into ordered lookup
 * lists, several of which pair a tag key or a highway value with a color from Colors. The lists
 * are exposed through getter-only properties, but each is an ordinary mutable List shared across
 * the whole process. A caller that adds or removes entries therefore changes them for every later
 * reader.
 */
using System.Drawing;

namespace QuaveNex.OSM;

public static class Keys
{
  //material (tag with primary color)
  public const string Landuse = "landuse";
  public const string Highway = "highway";
  public const string Width = "width";
  public const string Building = "building";

  public const string Height = "building";
  public const string Levels = "building";

  //supersede building/ landuse (tags with secondary color)
  //Natural closed
  public const string Natural = "natural";
  public const string Geological = "geological";
  public const string Water = "water";
  public const string Waterway = "waterway";

  //manmade
  public const string Place = "place";
  public const string Tourism = "tourism";
  public const string Amenity = "amenity";
  public const string Shop = "shop";
  public const string Healthcare = "healthcare";
  public const string Craft = "craft";
  public const string Military = "military";
  public const string Historic = "historic";
  public const string Office = "office";
  public const string Sport = "sport";
  public const string Telecom = "telecom";

  //Barriers and boundaries
  public const string Power = "power";
  public const string Boundary = "boundary";
  public const string Barrier = "barrier";

  //Transit
  public const string AerialWay = "aerialway";
  public const string Aeroway = "aeroway";
  public const string Railway = "railway";

  /// <summary>
  /// Pairs each transit tag key with its line color. The "highway" entry is written as a literal
  /// rather than through the Highway constant, so renaming that constant leaves this entry
  /// unchanged.
  /// </summary>
  public static List<(string tagKey, Color color)> TransitKeys { get; } = new()
  {
    ("highway", Colors.Roads),
    ("aerialway", Colors.Aerialway),
    ("aeroway", Colors.Aeroway),
    ("railway", Colors.Railway)
  };

  /// <summary>
  /// Maps highway tag values to colors. Motor roads and their _link variants use Roads, while
  /// living_street, service, pedestrian, track and the walking ways use Paths. Cycleway alone uses
  /// Cycleway, so a way with highway=service and one with highway=footway draw alike.
  /// </summary>
  public static List<(string tagValue, Color color)> RoadTypesAndColors { get; } = new()
  {
    ("motorway", Colors.Roads),
    ("trunk", Colors.Roads),
    ("primary", Colors.Roads),
    ("secondary", Colors.Roads),
    ("tertiary", Colors.Roads),
    ("unclassified", Colors.Roads),
    ("residential", Colors.Roads),
    ("motorway_link", Colors.Roads),
    ("trunk_link", Colors.Roads),
    ("primary_link", Colors.Roads),
    ("secondary_link", Colors.Roads),
    ("tertiary_link", Colors.Roads),
    ("living_street", Colors.Paths),
    ("service", Colors.Paths),
    ("pedestrian", Colors.Paths),
    ("track", Colors.Paths),
    ("bus_guideway", Colors.Roads),
    ("escape", Colors.Roads),
    ("raceway", Colors.Roads),
    ("road", Colors.Roads),
    ("busway", Colors.Roads),
    ("footway", Colors.Paths),
    ("bridleway", Colors.Paths),
    ("steps", Colors.Paths),
    ("corridor", Colors.Paths),
    ("path", Colors.Paths),
    ("via_ferrata", Colors.Paths),
    ("cycleway", Colors.Cycleway),
  };

  /// <summary>
  /// Order decides the type: BoundaryBarrierOsm.FromOsmWay checks these keys in list order and
  /// stops at the first one present. A way tagged both boundary=administrative and barrier=wall
  /// therefore gets the type "administrative".
  /// </summary>
  public static List<string> BoundaryBarrier { get; } = new()
  {
    Boundary,
    Barrier
  };

  /// <summary>
  /// Pairs the closed natural-area tag keys with their fill colors. Water and Waterway both map to
  /// DarkBlue, so the two draw identically.
  /// </summary>
  public static List<(string tagKey, Color color)> NaturalClosedTagsAndColors { get; } = new()
  {
    (Natural, Colors.Natural),
    (Geological, Colors.Geological),
    (Water, Colors.Water),
    (Waterway, Colors.WaterWay)
  };

  /// <summary>
  /// Both keys here also appear in SupercedingLanduseTagsAndColors below, which adds a color to
  /// each of them.
  /// </summary>
  public static List<string> SupercedingBuildingUseTags { get; } = new()
  {
    Tourism, Amenity
  };

  /// <summary>
  /// Pairs manmade-use tag keys with the colors that take the place of a plain landuse or building
  /// fill.
  /// </summary>
  public static List<(string tagKey, Color color)> SupercedingLanduseTagsAndColors { get; } = new()
  {
    (Amenity, Colors.Amenity),
    (Shop, Colors.Shop),
    (Healthcare, Colors.Healthcare),
    (Craft, Colors.Craft),
    (Military, Colors.Military),
    (Historic, Colors.Historic),
    (Office, Colors.Office),
    (Tourism, Colors.Tourism),
    (Sport, Colors.Sport),
    (Telecom, Colors.Telecom)
  };
}
