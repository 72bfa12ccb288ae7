/*
 * Places building footprints along a primary axis of a site and turns them into buildings.
 * Generate shrinks the site inward by the setback and gets the axis. It passes both to
 * GenerateFootprints, which walks the axis in steps of the building width and sizes each footprint
 * by how far the shrunk zone reaches on either side. The footprints are then stacked into floors
 * to meet the required floor area, and the results are wrapped in a BuildingLayout.
 */
using QuaveNex.Core.Factories.Models;
using QuaveNex.Core.Models;
using QuaveNex.Core.Pipeline.CreationData;
using QuaveNex.BHoM.Geometry.Extensions;
using AIQ.Primitives.Extensions;
using BH.Engine.Geometry;
using BH.oM.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using VectorExtensions = QuaveNex.BHoM.Geometry.Extensions.VectorExtensions;

namespace QuaveNex.Core.Factories;

public class PrimarySiteAxisBuildingFactory : BuildingLayoutFactoryBase
{
    private PrimaryAxisBuildingData _config;

    public PrimarySiteAxisBuildingFactory(PrimaryAxisBuildingData config)
    {
        _config = config;
    }

    public BuildingLayout? Generate(ICurve site, Guid? siteId = null)
    {
        // A negative offset moves the boundary inward by Setback; a null result ends with no
        // layout.
        var buildableZone = site.OffsetAndMaintainClosure(-_config.Setback);
        
        if (buildableZone == null)
            return null;

        var primaryAxis = GeneratePrimarySiteAxis(site);

        if (primaryAxis == null || buildableZone == null)
            return null;

        // Each polygon becomes a one-segment PolyCurve, the form the massing step takes.
        List<PolyCurve> footprints = GenerateFootprints(primaryAxis, buildableZone)
            .Select(x => BH.Engine.Geometry.Create.PolyCurve(new List<ICurve> { x })).ToList();

        // The asked floor area follows the target mode, as in the peripheral factory. Floors per
        // building are floored, e.g. 20 / 3 gives 6.
        List<Building> buildings = GenerateMassingForTargetGFA(
            footprints,
            (int)Math.Floor(_config.MaxHeight / _config.FloorHeight),
            GetRequiredGFA(_config.TargetMode, _config.TargetGFA, _config.TargetFAR, site.IArea()))
            .Select(x => CreateBuilding(x, _config.FloorHeight)).ToList();

        return new BuildingLayout(site, buildableZone, buildings, siteId);
    }

    private List<Polygon> GenerateFootprints(Polyline primaryAxis, ICurve buildableZone)
    {
        List<Polygon> footprints = new();

        double lengthOfPrimaryAxis = primaryAxis.Length();
        // Lengths become axis parameters in 0..1 by dividing by the axis length, so an axis of 100
        // with width 10 gives a step of 0.1.
        double scaledBuildingWidth = _config.BuildingWidth / lengthOfPrimaryAxis;
        double stepParameter = scaledBuildingWidth;
        double scaledSetback = _config.Setback / lengthOfPrimaryAxis;

        // The bound keeps each window [i, i + width] inside the setback at both ends: with axis
        // 100, setback 5 and width 10, i starts at 0.05 and must stay below 0.85.
        for (double i = scaledSetback; i < (1 - scaledSetback - stepParameter); i += stepParameter)
        {
            var firstPoint = primaryAxis.PointAtParameter(i);
            var secondPoint = primaryAxis.PointAtParameter(i + scaledBuildingWidth);

            // Points from the second point back to the first, and its length is the chord of the
            // step; it later shifts the cross line back to form the footprint's other side.
            var offsetDirVector = BH.Engine.Geometry.Create.Vector(firstPoint) - BH.Engine.Geometry.Create.Vector(secondPoint);
            var unitPerpendicular = offsetDirVector.Rotate(90.0.DegreesToRadians(), Vector.ZAxis).Unitized();

            // A ray of MaxLength goes out from the first point on each side; the longest piece
            // inside the zone gives how deep the zone reaches, or 0 if the ray misses it.
            var topPoint = firstPoint.Translate(unitPerpendicular * _config.MaxLength);
            var topIntersect = new Line {Start = firstPoint, End = topPoint }.LineBooleanIntersection(buildableZone)
                .MaxBy(x => x.Length())?.Length() ?? 0;

            var botPoint = firstPoint.Translate(-unitPerpendicular * _config.MaxLength);
            var botIntersect = new Line {Start = firstPoint, End = botPoint }.LineBooleanIntersection(buildableZone)
                .MaxBy(x => x.Length())?.Length() ?? 0;

            var maxLengthOfTwoSides = _config.MaxLength / 2;

            // Both depths are trimmed to half of MaxLength only when both sides exceed that half;
            // otherwise the measured depths stand.
            if (topIntersect > maxLengthOfTwoSides && botIntersect > maxLengthOfTwoSides)
            {
                topIntersect = botIntersect = maxLengthOfTwoSides;
            }

            if (topIntersect + botIntersect < _config.MinLength)
                continue;

            // The cross line is rebuilt at the second point with the same depths and clipped
            // again, so the footprint fits the zone at both ends of the step.
            var topPointSecond = secondPoint.Translate(unitPerpendicular * topIntersect);
            var botPointSecond = secondPoint.Translate(-unitPerpendicular * botIntersect);

            var lineIntersection = new Line {Start = topPointSecond, End = botPointSecond }
                .LineBooleanIntersection(buildableZone).MaxBy(x => x.Length());
            
            // A missing clip counts as negative infinity, so it is skipped just like a short one.
            if (!((lineIntersection?.Length() ?? double.NegativeInfinity) < _config.MinLength))
            {
                var pointForFootprint1 = lineIntersection!.End
                    .Translate(offsetDirVector);

                var pointForFootprint2 = lineIntersection.Start
                    .Translate(offsetDirVector);

                var footprint =
                    BH.Engine.Geometry.Create.Polygon(new List<Point>
                    {
                        lineIntersection.Start, lineIntersection.End, pointForFootprint1, pointForFootprint2
                    });

                // A footprint that crosses any earlier one is dropped.
                var intersections = footprint.ICurveIntersections(footprints.Cast<ICurve>());

                if (!intersections.Any())
                {
                    footprints.Add(footprint);
                }

                // Any candidate that passed the length check, placed or not, moves i one extra
                // step, leaving a gap of one building width before the next candidate.
                i = i + stepParameter;
            }
        }

        return footprints;
    }
}
