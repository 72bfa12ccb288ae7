/*
 * Declares the set of end cap styles: none, butt or round.
 */
namespace QuaveNex.BHoM.Geometry.Extensions
{
    public enum EndCapType { None, Butt, Round }

}
