/*
 * Totals the centreline length of roads sharing one rounded width and the area that length covers
 * at that width.
 */
using static QuaveNex.Core.Constants.Enums;
using QuaveNex.Core.Models;
using BH.Engine.Geometry;
using System.Linq;

namespace QuaveNex.Core.Metrics
{
    public class TransitMetrics
    {
        public double RoadWidth { get; private set; }

        public double RunningLength { get; private set; }

        public TransitType Type { get; private set; }

        public double Area { get; private set; }

        public TransitMetrics(IGrouping<double, Road> transitGroupedByWidth)
        {
            RoadWidth = transitGroupedByWidth.Key;
            RunningLength = transitGroupedByWidth.Sum(r => r.Centerline.Length());
            // Uses the group key, not each road's own width: roads 100 and 50 long keyed 7.2 give
            // an Area of 1080.
            Area = RunningLength * RoadWidth;
        }
    }
}
