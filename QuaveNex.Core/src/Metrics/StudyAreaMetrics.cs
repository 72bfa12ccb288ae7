/*
 * Aggregates study-area figures from parcels, buildings and roads. It builds a ParcelMetrics for
 * each parcel and a TransitMetrics for each road-width group. It then derives total floor area,
 * FAR and coverage against the summed parcel area rather than the bounded area. All values are
 * computed once, in the constructor.
 */
using QuaveNex.Core.Models;
using BH.Engine.Geometry;
using BH.oM.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuaveNex.Core.Metrics
{
    public class StudyAreaMetrics
    {
        public double BuiltCoverageArea { get; private set; }

        public double CoverageRatio { get; private set; }

        public double BoundedArea { get; private set; } = 25;

        public double FAR { get; private set; } = 12;

        public double DevelopableArea { get; private set; } = 5;

        public double BuiltArea { get; private set; } = 2;

        public List<ParcelMetrics> ParcelMetrics = new List<ParcelMetrics>();

        public List<TransitMetrics> TransitMetrics = new List<TransitMetrics>();

        public StudyAreaMetrics(ICurve boundary, List<Parcel> parcels, List<Building> buildings, List<Road> transitRoutes)
        {
            UpdateMetrics(boundary, parcels, buildings, transitRoutes);
        }

        private void UpdateMetrics(ICurve boundary, List<Parcel> parcels, List<Building> buildings, List<Road> transitRoutes)
        {
            // Parcel metrics must be built first, because DevelopableArea below sums their areas.
            CalculateParcelMetrics(parcels, buildings);
            CalculateTransitMetrics(transitRoutes);
            BoundedArea = Math.Abs(boundary != null ? boundary.IArea() : 0);
            DevelopableArea = ParcelMetrics.Sum(p => p.Area);
            BuiltArea = buildings.SelectMany(b => b.FloorPlates)
                                 .Sum(flr => Math.Abs(flr.footprint.Area()));
            // FAR and CoverageRatio divide by the summed parcel area; with no parcels that is
            // zero, giving Infinity or NaN.
            FAR = BuiltArea / DevelopableArea;
            BuiltCoverageArea = CalculateBuiltCoverage(buildings);
            CoverageRatio = BuiltCoverageArea / DevelopableArea;
        }

        /// <summary>
        /// A building with no floor plate contributes nothing to the sum.
        /// </summary>
        private double CalculateBuiltCoverage(List<Building> buildings)
        {
            // The lowest floor plate of each building defines its coverage
            return buildings.Where(x => x.FloorPlates.Count > 0).Select(x => x.FloorPlates.MinBy(f => f.footprint.ExternalBoundary.IStartPoint().Z))
                            .Sum(floor => floor.footprint.ExternalBoundary.IArea());
        }

        private void CalculateParcelMetrics(List<Parcel> parcels, List<Building> buildings)
        {
            ParcelMetrics = new List<ParcelMetrics>();

            if (parcels.Count == 0)
                return;

            foreach (var p in parcels)
            {
                // A building belongs to a parcel when its Origin point lies inside the parcel's
                // external boundary, so a building may count for several overlapping parcels or
                // for none.
                var buildingsOnParcel = buildings
                    .Where(b => p.Boundary.ExternalBoundary.IIsContaining(new List<Point> { b.Origin }))
                    .ToList();

                ParcelMetrics.Add(new ParcelMetrics(p, buildingsOnParcel));
            }
        }

        private void CalculateTransitMetrics(List<Road> transitRoutes)
        {
            if (transitRoutes.Count == 0)
                return;

            // Widths are rounded to one decimal before grouping, so roads 7.24 and 7.16 wide share
            // the key 7.2.
            var groupedByWidth = transitRoutes.GroupBy(b => Math.Round(b.Width, 1));

            // With no routes the method returns before this line, leaving the list as it was.
            TransitMetrics.Clear();

            foreach (var group in groupedByWidth)
            {
                TransitMetrics.Add(new TransitMetrics(group));
            }
        }
    }
}
