// Stand-in for CoordinateSharp, which no registry serves: only what QuaveNex.OSM's WayExtensions.ToMeterPointPackage
// calls (new Coordinate(lat, lon).UTM.Easting/Northing). The UTM projection is handed to ProjNET.
// Own code written from the caller.
using ProjNet.CoordinateSystems;
using ProjNet.CoordinateSystems.Transformations;

namespace CoordinateSharp
{
    /// <summary>A WGS84 position, latitude first, with its UTM coordinates in metres.</summary>
    public class Coordinate
    {
        public Coordinate(double latitude, double longitude)
        {
            int zone = Math.Clamp((int)Math.Floor((longitude + 180) / 6) + 1, 1, 60);
            var utm = ProjectedCoordinateSystem.WGS84_UTM(zone, latitude >= 0);
            var p = new CoordinateTransformationFactory()
                .CreateFromCoordinateSystems(GeographicCoordinateSystem.WGS84, utm)
                .MathTransform.Transform(new[] { longitude, latitude });
            UTM = new UniversalTransverseMercator(p[0], p[1]);
        }

        public UniversalTransverseMercator UTM { get; }
    }

    public record UniversalTransverseMercator(double Easting, double Northing);
}
