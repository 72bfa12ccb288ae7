/*
 * Lines the inside of a site with a band of buildings. It offsets the boundary inward, chops the
 * band centreline into solid runs of at most MaxLength separated by gaps, and thickens each run to
 * BuildingWidth. It then drops pieces that cross earlier ones and lets the base class assign floor
 * counts toward the required GFA. It returns null when either inward offset fails.
 */
using QuaveNex.BHoM.Geometry.Extensions;
using QuaveNex.Core.Pipeline.CreationData;
using BH.oM.Geometry;
using BH.Engine.Geometry;
using QuaveNex.BHoM.Geometry;
using QuaveNex.Core.Models;

namespace QuaveNex.Core.Factories
{
    public class PeripheralBuildingFactory : BuildingLayoutFactoryBase
    {
        private AutoPeripheralBuildingData _config;
        public PeripheralBuildingFactory(AutoPeripheralBuildingData config)
        {
            _config = config;
        }

        public new Factories.Models.BuildingLayout? Generate(ICurve site, Guid? siteId = null)
        {
            var innerSetbackEdge = site.OffsetAndMaintainClosure(-_config.Setback);

            if (innerSetbackEdge is null)
                return null;

            // Offsets to the centreline of the building band, Setback plus half the width, then
            // thickens both sides by half the width so the outer face sits on the setback line.
            // The gap between pieces is fixed at 10. A site too narrow for the band gives null too.
            var buildingCentreline = site.OffsetAndMaintainClosure(-(_config.Setback + _config.BuildingWidth / 2));

            if (buildingCentreline is null)
                return null;

            // Each run is thickened with butt ends, so the footprint ends are square at the cut
            // points.
            List<PolyCurve> buildingFootprints = ApplySolidVoidPattern(buildingCentreline, _config.MaxLength, 10)
                .Select(f => f.Thicken((_config.BuildingWidth) / 2, QuaveNex.BHoM.Geometry.Extensions.EndCapType.Butt, Vector.ZAxis))
                .Cast<PolyCurve>().ToList();

            buildingFootprints = RemoveClashes(buildingFootprints);

            double requiredGFA = GetRequiredGFA(_config.TargetMode, _config.TargetGFA, _config.TargetFAR, site.IArea());

            // The floor cap is whole storeys under MaxHeight, e.g. 20 over 3.6 is 5.55, which
            // floors to 5.
            var buildingSpecsWithFloorCount = GenerateMassingForTargetGFA(buildingFootprints, (int)Math.Floor(_config.MaxHeight / _config.FloorHeight), requiredGFA);

            // Specs for which CreateBuilding gives null are dropped, so the layout can hold fewer
            // buildings than footprints.
            List<Building> buildings = buildingSpecsWithFloorCount.Select(spec => CreateBuilding(spec, _config.FloorHeight)).Where(x => x != null).ToList();

            return new Factories.Models.BuildingLayout(site, innerSetbackEdge, buildings, siteId ?? Guid.NewGuid());
        }

        /// <summary>
        /// Greedy filter in list order: the first footprint is always kept, and each later one is
        /// dropped if it intersects any footprint already kept.
        /// </summary>
        private List<PolyCurve> RemoveClashes(List<PolyCurve> buildingFootprints)
        {
            if (buildingFootprints.Count == 0)
                return buildingFootprints;

            var nonClashingFootprints = new List<PolyCurve> { };
            for (var i = 0; i < buildingFootprints.Count; i++)
            {
                var footprint = buildingFootprints[i];

                footprint.ControlPoints();

                if (footprint.ICurveIntersections(nonClashingFootprints).Count > 0)
                    continue;

                nonClashingFootprints.Add(footprint);
            }

            return nonClashingFootprints;
        }


        public static List<ICurve> ApplySolidVoidPattern(ICurve curve, double solidsLength, double gapLength)
        {
            // Absolute values keep the loop below advancing even if negative lengths are passed.
            solidsLength = Math.Abs(solidsLength);
            gapLength = Math.Abs(gapLength);

            var curveLength = curve.ILength();

            // A curve no longer than one solid run is returned whole, with no gaps.
            if (curveLength <= solidsLength)
                return new List<ICurve> { curve };

            // Cut positions, e.g. curve 50, solids 20, gap 10: the list starts at 0, then adds 10
            // and 30, then 40 and 60. The loop ends at 60, and the filter below removes 60,
            // leaving 0, 10, 30 and 40.
            var positions = new List<double> { 0 };
            for (var lengthCovered = 0.0; lengthCovered < curveLength; lengthCovered += solidsLength + gapLength)
            {
                positions.Add(lengthCovered + gapLength);
                positions.Add(lengthCovered + gapLength + solidsLength);
            }

            List<Point> cutterPoints = positions.Where(pos => pos < curveLength).Select(pos => curve.IPointAtLength(pos)).ToList();

            // The split pieces alternate gap and solid, and only the odd-indexed ones are kept as
            // building runs.
            return curve.ISplitAtPoints(cutterPoints).Where((x, i) => int.IsOddInteger(i)).ToList();
        }
    }
}
