/*
 * Builds a snapshot of the shared core model for the UI when constructed. Each study becomes a
 * record of chart series and totals, and the land uses are passed through. Land and built-area
 * series group parcels by use and take each use's name and colour. Road series group transit items
 * by road width and take colours from a standard palette in turn. Colours go out as rgba strings,
 * and later changes to the model are not reflected until a new message is built.
 */
using QuaveNex.Core.Models;
using AIQ.Primitives.Extensions;
using System.Collections.Generic;
using System.Linq;
using System;
using QuaveNex.Core.Constants;

namespace QuaveNex.RhinoInterface.HTML_UI.MessageToUI
{
    /// <summary>
    /// One chart slice: a label, a summed value and an rgba colour string.
    /// </summary>
    public record GraphData(string Label, double Data, string Color);
    /// <summary>
    /// TotalArea is filled from the developable area, TotalBuiltArea from the built area, and
    /// LandCoverage from the coverage ratio.
    /// </summary>
    public record StudyAreasDataForUI(
        string StudyName, 
        List<GraphData> RoadLengthData, 
        List<GraphData> RoadAreaData, 
        List<GraphData> UrbanLandAreaData,
        List<GraphData> UrbanBuiltAreaData,
        double TotalArea,
        double TotalBuiltArea,
        double FAR,
        double LandCoverage);
    public class ModelStateMessage : IMessageToUI
    {
        public ModelStateMessage()
        {
            // The singleton is read once here, so this message is a snapshot of the model at this
            // moment.
            StudyAreaDataForUI = CoreModelSingelton.Instance.Studies.Select(x => ConvertToStudyForUI(x)).ToList();
            Landuses = CoreModelSingelton.Instance.Landuses;
        }

        private static StudyAreasDataForUI ConvertToStudyForUI(StudyArea study)
        {
            return new StudyAreasDataForUI(
                study.Name, 
                ExtractRoadLengthGraphData(study.Metrics), 
                ExtractRoadAreaGraphData(study.Metrics), 
                ExtractLandUseGraphData(study.Metrics),
                ExtractBuiltUseGraphData(study.Metrics),
                study.Metrics.DevelopableArea,
                study.Metrics.BuiltArea,
                study.Metrics.FAR,
                study.Metrics.CoverageRatio);
        }

        private static List<GraphData> ExtractLandUseGraphData(Core.Metrics.StudyAreaMetrics metrics)
        {
            List<GraphData> data = new List<GraphData>();
            // Each distinct use gives one entry, in the order its first parcel appears; with no
            // parcels the list is empty.
            foreach (var group in metrics.ParcelMetrics.GroupBy(p => p.Use))
            {
                data.Add(new GraphData(group.Key.Name, group.Sum(u => u.Area), ColorToRGBA(group.Key.Color)));
            }
            return data;
        }

        /// <summary>
        /// Writes each colour channel as its byte value and alpha from 0 to 1, e.g. opaque red gives
        /// rgba(255, 0, 0, 1).
        /// </summary>
        private static string ColorToRGBA(System.Drawing.Color color)
        {
            // The invariant culture keeps a dot as the decimal separator, so a half-transparent
            // alpha is written as 0.5… rather than 0,5… on comma-decimal systems.
            return $"rgba({color.R}, {color.G}, {color.B}, {(color.A / 255d).ToString(System.Globalization.CultureInfo.InvariantCulture)})";
        }

        private static List<GraphData> ExtractBuiltUseGraphData(Core.Metrics.StudyAreaMetrics metrics)
        {
            List<GraphData> data = new List<GraphData>();
            // Same grouping and order as the land-use series, so both charts list uses in the same
            // order.
            foreach (var group in metrics.ParcelMetrics.GroupBy(p => p.Use))
            {
                data.Add(new GraphData(group.Key.Name, group.Sum(u => u.BUA), ColorToRGBA(group.Key.Color)));
            }
            return data;
        }

        private static List<GraphData> ExtractRoadLengthGraphData(Core.Metrics.StudyAreaMetrics metrics)
        {
            // Rounding to one decimal merges near-equal widths, e.g. 7.96 and 8.04 both become 8
            // and share one slice.
            var roadWidthGrouping = metrics.TransitMetrics.GroupBy(p => Math.Round(p.RoadWidth, 1));
            List<GraphData> data = new List<GraphData>();
            int i = 0;
            foreach (var group in roadWidthGrouping)
            {
                // Wraps the palette index: with N standard colours, the (N+1)th width group reuses
                // the first colour.
                if(i > AppColours.StandardColors.Count -1)
                {
                    i = 0;
                }
                var color = AppColours.StandardColors[i].ToRGB();
                i++;
                data.Add(new GraphData(group.Key.ToString(), group.Sum(u => u.RunningLength), ColorToRGBA(color)));
            }
            return data;
        }

        private static List<GraphData> ExtractRoadAreaGraphData(Core.Metrics.StudyAreaMetrics metrics)
        {
            // Grouping and colour order match the road length series, so a given width gets the
            // same colour in both charts.
            var roadWidthGrouping = metrics.TransitMetrics.GroupBy(p => Math.Round(p.RoadWidth, 1));
            List<GraphData> data = new List<GraphData>();
            int i = 0;
            foreach (var group in roadWidthGrouping)
            {
                if(i > AppColours.StandardColors.Count -1)
                {
                    i = 0;
                }
                var color = AppColours.StandardColors[i].ToRGB();
                i++;
                data.Add(new GraphData(group.Key.ToString(), group.Sum(u => u.Area), ColorToRGBA(color)));
            }
            return data;
        }

        public string Type { get; } = "ModelStateMessage";
        public List<StudyAreasDataForUI> StudyAreaDataForUI { get; private set; }
        
        public List<Landuse> Landuses { get; private set; }
    }
}
