/*
 * Declares a two-value enum that tells a road's start apart from its end.
 */
using QuaveNex.Core.Extensions;
using QuaveNex.Core.ModelEditActions;
using BH.oM.Base.Attributes;
using BH.oM.Geometry;

namespace QuaveNex.Core.Models
{   
    enum RoadEnd { Start, End }
}
