/*
 * Fills a site with parallel rectangular slabs laid across a primary site axis. It steps along the
 * axis in parameter increments of one building width. At each stop it casts lines both ways
 * perpendicular to the axis, clips them to the setback zone, and sizes a strip one building width
 * deep from the reach. Strips shorter than MinLength, or crossing an earlier strip, are dropped,
 * and floor counts are then set against the required GFA.
 */
using QuaveNex.BHoM.Geometry.Extensions;
using QuaveNex.Core.Pipeline.CreationData;
using BH.oM.Geometry;
using BH.Engine.Geometry;
using QuaveNex.BHoM.Geometry;
using QuaveNex.Core.Models;
using PELSATIX.Primitives.Extensions;

namespace QuaveNex.Core.Factories
{
    public class RectangleBuildingFactory : BuildingLayoutFactoryBase
    {
        private AutoRectangleBuildingData _config;

        public RectangleBuildingFactory(AutoRectangleBuildingData config)
        {
            _config = config;
        }

        public new Factories.Models.BuildingLayout? Generate(ICurve site, Guid? siteId = null)
        {
            var setbackSite = site.OffsetAndMaintainClosure(-_config.Setback);

            if (setbackSite is null)
                return null;

            // A site for which no primary axis can be built yields null rather than an empty
            // layout.
            var primarySiteAxis = GeneratePrimarySiteAxis(site);

            if (primarySiteAxis is null || setbackSite is null)
                return null;

            // Each polygon is wrapped as a PolyCurve because the massing step takes PolyCurve
            // footprints.
            var footprints = GenerateFootprints(primarySiteAxis, setbackSite).Select(x => BH.Engine.Geometry.Create.PolyCurve(new[] { x })).ToList();


            // The asked floor area follows the target mode, as in the peripheral factory.
            var buildingSpecs = GenerateMassingForTargetGFA(footprints, (int)Math.Floor(_config.MaxHeight / _config.FloorHeight), GetRequiredGFA(_config.TargetMode, _config.TargetGFA, _config.TargetFAR, site.IArea())).Select(x => CreateBuilding(x, _config.FloorHeight)).ToList();


            return new Factories.Models.BuildingLayout(site, setbackSite, buildingSpecs, siteId ?? Guid.NewGuid());
        }

        private List<Polygon> GenerateFootprints(Polyline primaryAxis, ICurve buildableZone)
        {
            var footPrints = new List<Polygon>();

            double axisLength = primaryAxis.Length();

            // Widths are turned into axis parameters, e.g. axis 200 and width 15 give a step of
            // 0.075.
            double moveParamDistance = _config.BuildingWidth / axisLength;
            double boundingBoxHeightParam = moveParamDistance;

            // With setback 5 on that axis the start is 0.025, and the loop runs while the
            // parameter is below 0.9.
            double setbackDistance = _config.Setback / axisLength;

            for (double movementProgress = setbackDistance; movementProgress < 1 - setbackDistance - boundingBoxHeightParam; movementProgress += boundingBoxHeightParam)
            {
                Point startPoint = primaryAxis.PointAtParameter(movementProgress);
                Point endPoint = primaryAxis.PointAtParameter(movementProgress + moveParamDistance);

                // The vector runs from the end station back to the start, one building width along
                // the axis; rotated and unitized below, it becomes the perpendicular reach
                // direction.
                Vector direction = (startPoint - endPoint);
                Vector rotatedDirection = ((direction.Rotate(90.0.DegreesToRadians(), Vector.ZAxis)).Unitized());

                Point startExtendedUp = startPoint.Translate(rotatedDirection * _config.MaxLength);
                // The longest clipped piece of a MaxLength ray inside the buildable zone gives the
                // reach on that side, or 0 when there is no hit.
                Line? lineHitFromUp = BH.Engine.Geometry.Create.Line(startPoint, startExtendedUp).LineBooleanIntersection(buildableZone).MaxBy(x => x.Length());
                double hitFromUpLength = lineHitFromUp?.Length() ?? 0;

                Point startExtendedDown = startPoint.Translate((rotatedDirection * -1) * _config.MaxLength);
                Line? lineHitFromDown = BH.Engine.Geometry.Create.Line(startPoint, startExtendedDown).LineBooleanIntersection(buildableZone).MaxBy(x => x.Length());
                double hitFromDownLength = lineHitFromDown?.Length() ?? 0;


                // Both sides are capped at half MaxLength only when both exceed it. With MaxLength
                // 60, reaches 40 and 50 become 30 and 30, while 40 and 10 stay as they are.
                double maxHitLength = _config.MaxLength / 2;

                if (hitFromUpLength > maxHitLength && hitFromDownLength > maxHitLength)
                {
                    hitFromUpLength = hitFromDownLength = maxHitLength;
                }


                if ((hitFromUpLength + hitFromDownLength) < _config.MinLength)
                {
                    continue;
                }

                Point endTranslatedUp = endPoint.Translate(rotatedDirection * hitFromUpLength);
                Point endTranslatedDown = endPoint.Translate(rotatedDirection * -hitFromDownLength);

                // The reach found at the start station is re-tested across the end station, and
                // the longest piece inside the zone becomes the slab's edge.
                Line? lineHitFromEnd = BH.Engine.Geometry.Create.Line(endTranslatedUp, endTranslatedDown).LineBooleanIntersection(buildableZone).MaxBy(x => x.Length());

                // A missing hit counts as negative infinity, so the strip is skipped.
                if ((lineHitFromEnd?.Length() ?? double.NegativeInfinity) < _config.MinLength)
                {
                    continue;
                }

                // Shifting the end-station edge by the end-to-start vector gives the opposite
                // side, making a rectangle one building width deep.
                Point bodyFrameEnd = lineHitFromEnd.End + direction;
                Point bodyFrameStart = lineHitFromEnd.Start + direction;

                Polygon footprint = BH.Engine.Geometry.Create.Polygon(new List<Point> { lineHitFromEnd.Start, lineHitFromEnd.End, bodyFrameEnd, bodyFrameStart });

                if (!footprint.ICurveIntersections(footPrints.Cast<ICurve>()).Any())
                    footPrints.Add(footprint);

                // This extra step, added to the loop's own step, skips one building width after
                // each tried slab, e.g. 0.025, 0.175, 0.325 on the 200-long axis.
                movementProgress += moveParamDistance;

            }

            return footPrints;
        }
    }
}
