/*
 * Reads a small OSM XML document through OSMFileReader. It checks how the ways are sorted into
 * model classes, their projection to UTM metres, the tag lookup for one way, and the
 * false-and-null result for a missing file. WriteFile puts the shared Osm text in a fresh
 * temporary file, which the test deletes when it ends.
 */
using QuaveNex.OSM;
using Xunit;

namespace QuaveNex.Tests;

public class OsmTests
{
    // Nodes near Berlin (UTM zone 33N); a residential highway with a width, an unlisted highway value,
    // a building, a landuse area and a river.
    const string Osm = """
        <?xml version="1.0" encoding="UTF-8"?>
        <osm version="0.6">
          <node id="1" lat="52.520" lon="13.400"/><node id="2" lat="52.521" lon="13.401"/>
          <node id="3" lat="52.521" lon="13.400"/><node id="4" lat="52.522" lon="13.402"/>
          <way id="10"><nd ref="1"/><nd ref="2"/><tag k="highway" v="residential"/><tag k="width" v="7"/></way>
          <way id="11"><nd ref="2"/><nd ref="4"/><tag k="highway" v="proposed"/></way>
          <way id="12"><nd ref="1"/><nd ref="2"/><nd ref="3"/><nd ref="1"/><tag k="building" v="yes"/><tag k="height" v="12"/></way>
          <way id="13"><nd ref="1"/><nd ref="2"/><nd ref="4"/><nd ref="1"/><tag k="landuse" v="grass"/></way>
          <way id="14"><nd ref="3"/><nd ref="4"/><tag k="waterway" v="river"/></way>
        </osm>
        """;

    /// <summary>
    /// A GUID in the name gives each call its own path.
    /// </summary>
    static string WriteFile()
    {
        string path = Path.Combine(Path.GetTempPath(), $"osmtest_{Guid.NewGuid():N}.osm");
        File.WriteAllText(path, Osm);
        return path;
    }

    [Fact]
    public void ReaderSortsWaysIntoClassesInUtmMetres()
    {
        string path = WriteFile();
        Assert.True(OSMFileReader.TryMakeOSMModelFromFile(path, out var model));

        // Only the listed highway value is kept (way 11 "proposed" has no road colour).
        var road = Assert.Single(model.Highways);
        // The width tag "7" is read as the number 7.0, and the residential road gets the road
        // colour.
        Assert.Equal((10L, "highway", "residential", 7.0, Colors.Roads), (road.Id.Value, road.Type, road.SubType, road.Width.Value, road.Color));
        // Node 1 (52.52 N, 13.40 E) in UTM 33N, checked against an independent Krüger-series computation.
        Assert.Equal(391440.03, road.Centerline.ControlPoints[0].X, 0.05);
        Assert.Equal(5820079.67, road.Centerline.ControlPoints[0].Y, 0.05);
        // Node 2 lies 0.001 degrees east of node 1, which comes to about 391510.34 − 391440.03 =
        // 70.31 m in X.
        Assert.Equal(391510.34, road.Centerline.ControlPoints[1].X, 0.05);

        var building = Assert.Single(model.Buildings);
        // The way lists four node references, but the last repeats the first, so the boundary has
        // three vertices.
        Assert.Equal((12L, "yes", 12.0, 3), (building.Id.Value, building.Key, building.Height.Value, building.Boundary.Vertices.Count));
        var parcel = Assert.Single(model.LandParcels);
        // A landuse value with no colour of its own gets the default landuse colour.
        Assert.Equal((13L, "grass", Colors.DefaultLanduse), (parcel.Id.Value, parcel.Type, parcel.Color));
        var river = Assert.Single(model.Waterways);
        Assert.Equal((14L, "river", 2), (river.Id.Value, river.Type, river.Centerline.ControlPoints.Count));
        // No other class picks up any of these ways.
        Assert.Empty(model.NaturalAreas.Concat<object>(model.MiscAreas).Concat(model.NaturalOpen).Concat(model.BoundaryBarrier).Concat(model.Power));

        // The tags of way 10 come back as key/value pairs in the order they appear in the file.
        Assert.Equal(new List<(string, string)> { ("highway", "residential"), ("width", "7") }, OSMFileReader.FindObjectTags(path, 10));
        File.Delete(path);
    }

    [Fact]
    public void MissingFileGivesFalseAndNull()
    {
        string path = Path.Combine(Path.GetTempPath(), "no_such_file.osm");
        // A missing file gives false with a null model, and the tag lookup also gives null rather
        // than throwing.
        Assert.False(OSMFileReader.TryMakeOSMModelFromFile(path, out var model));
        Assert.Null(model);
        Assert.Null(OSMFileReader.FindObjectTags(path, 10));
    }
}
