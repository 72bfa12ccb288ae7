/*
 * Declares a builder class that has no members and does nothing.
 */
using BH.oM.Geometry;

namespace QuaveNex.BHoM.Geometry.Models;

public class PolysurfaceBuilder
{
}
