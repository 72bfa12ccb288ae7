namespace QuaveNex.Core.Comparer
{
    /// <summary>
    /// Treats two doubles as equal when they round to the same value at the given decimals.
    /// </summary>
    public class DoubleAsDecimalComparer(int decimals) : IEqualityComparer<double>
    {
        public bool Equals(double x, double y) => Math.Round(x, decimals) == Math.Round(y, decimals);

        public int GetHashCode(double obj) => Math.Round(obj, decimals).GetHashCode();
    }
}
