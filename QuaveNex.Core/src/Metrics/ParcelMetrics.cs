/*
 * Computes one parcel's area, external perimeter, land use, built area, FAR and coverage once, at
 * construction, from its boundary and the buildings passed in for it.
 */
using QuaveNex.Core.Models;
using BH.Engine.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuaveNex.Core.Metrics
{
    public class ParcelMetrics
    {
        public double Area;
        public double Perimeter;
        public Landuse Use;
        public double BUA;
        public double FAR;
        public double CoverageArea;
        public double CoverageRatio;

        public ParcelMetrics(Parcel parcel, List<Building> buildingsOnParcel)
        {
            CalculateParcelMetrics(parcel, buildingsOnParcel);
            Use = parcel.LandUse;
        }

        private void CalculateParcelMetrics(Parcel parcel, List<Building> buildingsOnParcel)
        {
            Area = Math.Abs(parcel.Boundary.Area());
            Perimeter = Math.Abs(BH.Engine.Spatial.Query.Length(parcel.Boundary.ExternalBoundary));
            Use = parcel.LandUse;
            BUA = buildingsOnParcel.Sum(b => b.BUA());
            // Area is absolute, so ratios stay positive whatever the boundary's winding; BUA 3000
            // on Area 1000 gives FAR 3.0, and a zero Area gives Infinity or NaN under double
            // division.
            FAR = BUA / Area;
            CoverageArea = buildingsOnParcel.Sum(b => b.FootprintArea());
            CoverageRatio = CoverageArea / Area;
        }
    }
}
