/*
 * Immutable record that holds one parcel row's values as ready-made strings and compares instances
 * by value.
 */
using QuaveNex.Core;


namespace QuaveNex.UI
{
    public record VMActiveParcelsDetails(string Use, string TotalArea, string BUA, string CoveragePctg, string FAR);
}
