using BH.oM.Geometry;

namespace QuaveNex.BHoM.Geometry.Comparers
{
    /// <summary>
    /// Points are equal when their coordinates match after rounding to the given number of decimals.
    /// </summary>
    public class PointComparer : IEqualityComparer<Point>
    {
        public static PointComparer Instance { get; } = new PointComparer(6);

        private readonly int _decimals;

        public PointComparer(int decimals)
        {
            _decimals = decimals;
        }

        private (double, double, double) Key(Point p) => (Math.Round(p.X, _decimals), Math.Round(p.Y, _decimals), Math.Round(p.Z, _decimals));

        public bool Equals(Point a, Point b) => ReferenceEquals(a, b) || (a != null && b != null && Key(a).Equals(Key(b)));

        public int GetHashCode(Point p) => Key(p).GetHashCode();
    }
}
