/*
 * Result of a layout factory: the site boundary, a setback boundary, the placed buildings and the
 * host parcel id, which is replaced by a new Guid when passed null.
 */
using QuaveNex.Core.Models;
using BH.Engine.Geometry;
using BH.oM.Geometry;

namespace QuaveNex.Core.Factories.Models
{
    public class BuildingLayout
    {
        /// <summary>
        /// Unlike the other members, the id can be reassigned after construction.
        /// </summary>
        public Guid HostParcelCoreModelId { get; set; }
        public ICurve SiteBoundary { get; }
        public ICurve SetBackBoundary { get; }
        public List<Building> Buildings { get; }

        public BuildingLayout(ICurve siteBoundary, ICurve setBackBoundary, List<Building> buildings, Guid? hostParcelCoreModelId)
        {
            SiteBoundary = siteBoundary;
            SetBackBoundary = setBackBoundary;
            Buildings = buildings;
            HostParcelCoreModelId = hostParcelCoreModelId ?? Guid.NewGuid();
        }
    }
}
