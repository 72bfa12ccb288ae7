/*
 * Builds a three-table Excel summary of a project (land use, transit and study areas) on a single
 * worksheet. The constructor does the arithmetic up front: it groups the project-wide parcels by
 * use, reads transit and per-study metrics from the study named "All", and keeps the results as
 * private row records. WriteExcelFile then lays the tables out one below another. Areas and
 * lengths go in as plain values, while percentages, totals and ratios go in as R1C1 formula
 * strings from the small helpers at the end, so they are worked out in the sheet from the cells
 * they reference.
 */
using AIQ.Primitives;
using AIQ.Primitives.Extensions;
using QuaveNex.Core.Constants;
using QuaveNex.Core.Extensions;
using QuaveNex.Core.Helpers;
using QuaveNex.Core.Metrics;
using ClosedXML.Excel;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace QuaveNex.Core.Models
{
    public class ProjectReport
    {


        /// <summary>
        /// Row shapes for the three tables, one record per table. Each holds the figures for one
        /// data row before it is written.
        /// </summary>
        private record LandUseSummaryDataRow(string Landuse, double Area, Color Colour, double AreaPctg, double BuiltArea, double BuiltPctg, double FAR);
        private record TransitSummaryDataRow(string TransitType, Color Colour, double RunningLength, double RunningLengthPctg, double TransitArea, double TransitAreaPctg);
        private record StudySummaryDataRow(string StudyName, Color Colour, double BoundedArea, double ParcelArea, double ParcelAreaPctg, double TransitArea, double TransitAreaPctg, double BuiltArea, double BuiltAreaPctg, double FAR);

        /// <summary>
        /// Path that WriteExcelFile passes to SaveAs.
        /// </summary>
        public string ExcelPath { get; set; }


        public StudyAreaMetrics ProjectWideStudy { get; set; }
        /// <summary>
        /// Filled once by the constructor and read by WriteExcelFile to know how many rows each
        /// table has and what goes in them.
        /// </summary>
        private List<LandUseSummaryDataRow> _landUseSummary { get; set; }
        private List<TransitSummaryDataRow> _transitSummary { get; set; }
        private List<StudySummaryDataRow> _studyAreasSummary { get; set; }


        /// <summary>
        /// Styles come in sets of heading, sub-heading and percentage sub-heading per table, told
        /// apart by fill colour; the last two are for ordinary data cells.
        /// </summary>
        IXLStyleData TableSubHeadingStyle_LandUse = new IXLStyleData(ExcelConstants._2dp_NumberFormatId, Color.PeachPuff, null, true, true, XLAlignmentHorizontalValues.Center);
        IXLStyleData TableSubHeadingStyle_Pctg_LandUse = new IXLStyleData(10, Color.PeachPuff, null, true, true, XLAlignmentHorizontalValues.Center);
        IXLStyleData TableHeadingStyle_LandUse = new IXLStyleData(XLPredefinedFormat.General, Color.PeachPuff, 16, true, true, XLAlignmentHorizontalValues.Left);

        IXLStyleData TableSubHeadingStyle_StudyArea = new IXLStyleData(ExcelConstants._2dp_NumberFormatId, Color.LightPink, null, true, true, XLAlignmentHorizontalValues.Center);
        IXLStyleData TableSubHeadingStyle_Pctg_StudyArea = new IXLStyleData(9, Color.LightPink, null, true, true, XLAlignmentHorizontalValues.Center);
        IXLStyleData TableHeadingStyle_StudyArea = new IXLStyleData(XLPredefinedFormat.General, Color.LightPink, 16, true, true, XLAlignmentHorizontalValues.Left);

        IXLStyleData TableSubHeadingStyle_Transit = new IXLStyleData(ExcelConstants._2dp_NumberFormatId, Color.Silver, null, true, true, XLAlignmentHorizontalValues.Center);
        IXLStyleData TableSubHeadingStyle_Pctg_Transit = new IXLStyleData(9, Color.Silver, null, true, true, XLAlignmentHorizontalValues.Center);
        IXLStyleData TableHeadingStyle_Transit = new IXLStyleData(XLPredefinedFormat.General, Color.Silver, 16, true, true, XLAlignmentHorizontalValues.Left);


        IXLStyleData AreaLengthDataStyle = new IXLStyleData(4, Color.Empty, null, false, true, XLAlignmentHorizontalValues.Left);
        IXLStyleData PercentageDataStyle = new IXLStyleData(10, Color.Empty, null, false, true, XLAlignmentHorizontalValues.Left);



        /// <summary>
        /// The studies list must contain a study named exactly "All"; otherwise First throws
        /// InvalidOperationException, after the land use rows are already built. Land use comes
        /// from projectWideStudy, while the transit table comes from the "All" study's own metrics.
        /// </summary>
        public ProjectReport(string excelFilePath, StudyAreaMetrics projectWideStudy, List<StudyArea> studies)
        {
            ProjectWideStudy = projectWideStudy;
            ExcelPath = excelFilePath;


            BuildLandUseData(projectWideStudy);

            BuildTransitData(studies.First(s => s.Name == "All"));

            BuildStudyAreasData(studies);
        }

        private void BuildStudyAreasData(List<StudyArea> studies)
        {
            // The whole-project study is the one named exactly "All", as in the constructor.
            var totalBuiltAreaEntireProject = studies.First(s => s.Name == "All").Metrics.BuiltArea;
            var totalDevelopableAreaEntireProject = studies.First(s => s.Name == "All").Metrics.DevelopableArea;

            _studyAreasSummary = new List<StudySummaryDataRow>();
            foreach (var study in studies)
            {
                // AlmostZero avoids dividing by a near-zero project total and yields 0 instead.
                // Example: a study with 1250 built area against 5000 for "All" gives 0.25, and the
                // "All" row itself gives 1.
                var builtAreaPctg = totalBuiltAreaEntireProject.AlmostZero() ? 0.0 : study.Metrics.BuiltArea / totalBuiltAreaEntireProject;
                var developableAreaPctg = totalDevelopableAreaEntireProject.AlmostZero() ? 0.0 : study.Metrics.DevelopableArea / totalDevelopableAreaEntireProject;
                // Adds up every transit entry of this study. The transit share in the row below is
                // measured against the study's own bounded area, not the project's, and every row
                // gets the same Aqua colour.
                var transitAreaTotal = study.Metrics.TransitMetrics.Sum(tm => tm.Area);

                var summaryRow = new StudySummaryDataRow(study.Name, System.Drawing.Color.Aqua, study.Metrics.BoundedArea, study.Metrics.DevelopableArea, developableAreaPctg, transitAreaTotal, transitAreaTotal / study.Metrics.BoundedArea, study.Metrics.BuiltArea, builtAreaPctg, study.Metrics.FAR);
                _studyAreasSummary.Add(summaryRow);

            }
        }

        private void BuildTransitData(StudyArea fullProjectStudy)
        {
            // Each transit entry becomes one row in its existing order. Shares are taken against
            // the sums of that same list, so with lengths 300 and 700 the rows get 0.3 and 0.7.
            var transitData = fullProjectStudy.Metrics.TransitMetrics;

            _transitSummary = new List<TransitSummaryDataRow>();
            var totalTransitArea = transitData.Sum(t => t.Area);
            var totalTransitLength = transitData.Sum(t => t.RunningLength);

            foreach (var transit in transitData)
            {
                // The colour is black with alpha rising by 10 per row: 10, 20, 30 and so on, up
                // to 255 from the 26th transit row on.
                var summaryRow = new TransitSummaryDataRow($"{transit.Type.ToString()} - {transit.RoadWidth}m", Color.FromArgb(Math.Min(255, (_transitSummary.Count + 1) * 10), 0, 0, 0), transit.RunningLength, transit.RunningLength / totalTransitLength, transit.Area, transit.Area / totalTransitArea);
                _transitSummary.Add(summaryRow);
            }
        }

        private void BuildLandUseData(StudyAreaMetrics projectWideStudy)
        {
            // Parcels sharing the same Use key form one row, and the key supplies both the row
            // name and its colour. GroupBy is deferred, so each Sum below and the loop regroup the
            // parcels again.
            var landuseGroupings = projectWideStudy.ParcelMetrics.GroupBy(p => p.Use);

            _landUseSummary = new List<LandUseSummaryDataRow>();

            var totalLandAreaOfEntireProject = landuseGroupings.Sum(grp => grp.Sum(parcel => parcel.Area));
            var totalBuiltAreaOfEntireProject = landuseGroupings.Sum(grp => grp.Sum(parcel => parcel.BUA));

            foreach (var grp in landuseGroupings)
            {
                var areaForThisLanduse = grp.Sum(parcel => parcel.Area);
                var builtAreaForThisLanduse = grp.Sum(parcel => parcel.BUA);

                // Example: uses with land areas 600 and 400 get 0.6 and 0.4. When the total is 0
                // the division gives NaN, which Clamp passes through unchanged, so the next line
                // turns it into 0.
                var landAreaPctg = Math.Clamp(areaForThisLanduse / totalLandAreaOfEntireProject, 0, 1);
                landAreaPctg = double.IsNaN(landAreaPctg) ? 0.0 : landAreaPctg;

                var builtAreaPctg = Math.Clamp(builtAreaForThisLanduse / totalBuiltAreaOfEntireProject, 0, 1);
                builtAreaPctg = double.IsNaN(builtAreaPctg) ? 0.0 : builtAreaPctg;
                // The FAR column holds the project-wide ratio, not a per-use one; built areas 900
                // and 300 over 1000 of land put 1.2 on every row.
                var row = new LandUseSummaryDataRow(grp.Key.Name, areaForThisLanduse, grp.Key.Color, landAreaPctg, builtAreaForThisLanduse, builtAreaPctg, totalBuiltAreaOfEntireProject / totalLandAreaOfEntireProject);

                _landUseSummary.Add(row);
            }
        }
        public void WriteExcelFile()
        {
            var workbook = new XLWorkbook();

            var sheet = workbook.AddWorksheet("Sheet1");

            // Tables start at row 5. A padding of 2 after each totals row leaves one blank row
            // before the next heading.
            var startingRow = 5;
            var totalsRowPadding = 2;

            //Add Landuse data
            sheet.Cell(startingRow, 1).SetContents("LANDUSE SUMMARY", TableHeadingStyle_LandUse);
            // Gives columns 2 to 7 the heading style too, so the heading band spans the full table
            // width.
            sheet.Cells(startingRow, 2, 7).SetContents("", TableHeadingStyle_LandUse);

            startingRow++;
            sheet.Cell(startingRow, 1).SetContents("Landuse", TableSubHeadingStyle_LandUse);
            sheet.Cell(startingRow, 2).SetContents("Colour", TableSubHeadingStyle_LandUse);
            sheet.Cell(startingRow, 3).SetContents("Land Area", TableSubHeadingStyle_LandUse);
            sheet.Cell(startingRow, 4).SetContents("Percentage", TableSubHeadingStyle_LandUse);
            sheet.Cell(startingRow, 5).SetContents("Built Area", TableSubHeadingStyle_LandUse);
            sheet.Cell(startingRow, 6).SetContents("Built Area Percentage", TableSubHeadingStyle_LandUse);
            sheet.Cell(startingRow, 7).SetContents("FAR", TableSubHeadingStyle_LandUse);

            startingRow++;

            for (int i = 0; i < _landUseSummary.Count; i++)
            {
                // Data starts on the row after the sub-headings. endTotalI reduces to startingRow
                // + Count - 1, which is the last data row for every i.
                var realI = i + startingRow;
                var endTotalI = realI + _landUseSummary.Count - i - 1;
                sheet.Cell(realI, 1).Value = _landUseSummary[i].Landuse;
                // The colour column carries only a background fill and no text.
                sheet.Cell(realI, 2).Style.Fill.SetBackgroundColor(XLColor.FromColor(_landUseSummary[i].Colour));

                sheet.Cell(realI, 3).SetContents(_landUseSummary[i].Area, AreaLengthDataStyle);
                sheet.Cell(realI, 3).GetFormattedString();
                // With three uses on rows 7 to 9, row 8 gets IFERROR(R8C3/SUM(R7C3:R9C3),0), the
                // use's share of the column total, or 0 when that total is 0.
                sheet.Cell(realI, 4).SetContents("", PercentageDataStyle, BuildPercentageFormula(realI, 3, startingRow, endTotalI, 3));
                sheet.Cell(realI, 5).SetContents(_landUseSummary[i].BuiltArea, AreaLengthDataStyle);
                sheet.Cell(realI, 6).SetContents("", PercentageDataStyle, BuildPercentageFormula(realI, 5, startingRow, endTotalI, 5));
                // The per-use FAR in the sheet is built area over land area of the same row,
                // column 5 over column 3.
                sheet.Cell(realI, 7).SetContents("", AreaLengthDataStyle, BuildRatioFormula(realI, 5, realI, 3));
            }

            //add Landuse total summary
            startingRow += _landUseSummary.Count;
            // This is the first data row of the table just written, and the row
            // above is the last. Both are reused below as the bounds of the transit table.
            var firstDataRow = startingRow - _landUseSummary.Count;
            var lastDataRow = startingRow - 1;

            sheet.Cell(startingRow, 1).SetContents("Total", TableSubHeadingStyle_LandUse);
            sheet.Cell(startingRow, 2).SetContents("", TableSubHeadingStyle_LandUse);
            sheet.Cell(startingRow, 3).SetContents("", TableSubHeadingStyle_LandUse, BuildTotalFormula(firstDataRow, lastDataRow, 3));
            // Summing the percentage column gives the combined share, which comes to 1 whenever
            // the column total is non-zero.
            sheet.Cell(startingRow, 4).SetContents("", TableSubHeadingStyle_Pctg_LandUse, BuildTotalFormula(firstDataRow, lastDataRow, 4));
            sheet.Cell(startingRow, 5).SetContents("", TableSubHeadingStyle_LandUse, BuildTotalFormula(firstDataRow, lastDataRow, 5));
            sheet.Cell(startingRow, 6).SetContents("", TableSubHeadingStyle_Pctg_LandUse, BuildTotalFormula(firstDataRow, lastDataRow, 6));
            // The project FAR: total built area over total land area on this row.
            sheet.Cell(startingRow, 7).SetContents("", TableSubHeadingStyle_LandUse, BuildRatioFormula(startingRow, 5, startingRow, 3));

            //empty row
            startingRow += totalsRowPadding;

            //Add transit area data
            sheet.Cell(startingRow, 1).SetContents("TRANSIT AREA SUMMARY", TableHeadingStyle_Transit);
            sheet.Cells(startingRow, 2, 7).SetContents("", TableHeadingStyle_Transit);

            startingRow++;
            sheet.Cell(startingRow, 1).SetContents("Transit Type", TableSubHeadingStyle_Transit);
            sheet.Cell(startingRow, 2).SetContents("Colour", TableSubHeadingStyle_Transit);
            sheet.Cell(startingRow, 3).SetContents("Running Length", TableSubHeadingStyle_Transit);
            sheet.Cell(startingRow, 4).SetContents("Running Length Percentage", TableSubHeadingStyle_Transit);
            sheet.Cell(startingRow, 5).SetContents("Area", TableSubHeadingStyle_Transit);
            sheet.Cell(startingRow, 6).SetContents("Area Percentage", TableSubHeadingStyle_Transit);
            sheet.Cell(startingRow, 7).SetContents("", TableSubHeadingStyle_Transit);

            startingRow++;

            for (int i = 0; i < _transitSummary.Count; i++)
            {
                var realI = i + startingRow;
                // Here the bound is the transit totals row itself, one past the last data row.
                // Each percentage divides by the single total cell, which in turn sums the data
                // above it.
                var endTotalI = startingRow + _transitSummary.Count;
                sheet.Cell(realI, 1).Value = _transitSummary[i].TransitType;
                sheet.Cell(realI, 2).Style.Fill.SetBackgroundColor(XLColor.FromColor(_transitSummary[i].Colour));

                sheet.Cell(realI, 3).SetContents(_transitSummary[i].RunningLength, AreaLengthDataStyle);
                // With four transit rows on rows 21 to 24, row 22 gets
                // IFERROR(R22C3/SUM(R25C3:R25C3),0).
                sheet.Cell(realI, 4).SetContents("", PercentageDataStyle, BuildPercentageFormula(realI, 3, endTotalI, endTotalI, 3));
                sheet.Cell(realI, 5).SetContents(_transitSummary[i].TransitArea, AreaLengthDataStyle);
                sheet.Cell(realI, 6).SetContents("", PercentageDataStyle, BuildPercentageFormula(realI, 5, endTotalI, endTotalI, 5));

            }

            //add Transit total summary
            startingRow += _transitSummary.Count;
            // Same bounds pattern as the land use totals, now for the transit data rows.
            firstDataRow = startingRow - _transitSummary.Count;
            lastDataRow = startingRow - 1;

            sheet.Cell(startingRow, 1).SetContents("Total", TableSubHeadingStyle_Transit);
            sheet.Cell(startingRow, 2).SetContents("", TableSubHeadingStyle_Transit);
            sheet.Cell(startingRow, 3).SetContents("", TableSubHeadingStyle_Transit, BuildTotalFormula(firstDataRow, lastDataRow, 3));
            sheet.Cell(startingRow, 4).SetContents("", TableSubHeadingStyle_Pctg_Transit, BuildTotalFormula(firstDataRow, lastDataRow, 4));
            sheet.Cell(startingRow, 5).SetContents("", TableSubHeadingStyle_Transit, BuildTotalFormula(firstDataRow, lastDataRow, 5));
            sheet.Cell(startingRow, 6).SetContents("", TableSubHeadingStyle_Pctg_Transit, BuildTotalFormula(firstDataRow, lastDataRow, 6));
            sheet.Cell(startingRow, 7).SetContents("", TableSubHeadingStyle_Transit);

            //empty row
            startingRow += totalsRowPadding;

            sheet.Cell(startingRow, 1).SetContents("STUDY AREA SUMMARY", TableHeadingStyle_StudyArea);
            // The study table is ten columns wide, so its heading band runs to column 10 rather
            // than 7.
            sheet.Cells(startingRow, 2, 10).SetContents("", TableHeadingStyle_StudyArea);

            startingRow++;
            sheet.Cell(startingRow, 1).SetContents("Study Name", TableSubHeadingStyle_StudyArea);
            sheet.Cell(startingRow, 2).SetContents("Colour", TableSubHeadingStyle_StudyArea);
            sheet.Cell(startingRow, 3).SetContents("Bounded Area", TableSubHeadingStyle_StudyArea);
            sheet.Cell(startingRow, 4).SetContents("Parcel Area", TableSubHeadingStyle_StudyArea);
            sheet.Cell(startingRow, 5).SetContents("Parcel Area Percentage (of entire proect)", TableSubHeadingStyle_StudyArea);
            sheet.Cell(startingRow, 6).SetContents("Transit Area", TableSubHeadingStyle_StudyArea);
            sheet.Cell(startingRow, 7).SetContents("Transit Area Percentage (of entire proect)", TableSubHeadingStyle_StudyArea);
            sheet.Cell(startingRow, 8).SetContents("Built Area", TableSubHeadingStyle_StudyArea);
            sheet.Cell(startingRow, 9).SetContents("Built Area Percentage (of entire proect)", TableSubHeadingStyle_StudyArea);
            sheet.Cell(startingRow, 10).SetContents("FAR (of this study area)", TableSubHeadingStyle_StudyArea);

            startingRow++;

            for (int i = 0; i < _studyAreasSummary.Count; i++)
            {
                var realI = i + startingRow;
                // Every percentage in this table divides by the row of the whole-project study.
                var totalRow = startingRow + _studyAreasSummary.FindIndex(s => s.StudyName == "All");
                sheet.Cell(realI, 1).Value = _studyAreasSummary[i].StudyName;
                sheet.Cell(realI, 2).Style.Fill.SetBackgroundColor(XLColor.FromColor(_studyAreasSummary[i].Colour));

                sheet.Cell(realI, 3).SetContents(_studyAreasSummary[i].BoundedArea, AreaLengthDataStyle);
                sheet.Cell(realI, 4).SetContents(_studyAreasSummary[i].ParcelArea, AreaLengthDataStyle);
                // If "All" is at index 0 and the table starts at row 30, row 32 gets
                // IFERROR(R32C4/SUM(R30C4:R30C4),0), a share of the whole project's parcel area.
                sheet.Cell(realI, 5).SetContents("", PercentageDataStyle, BuildPercentageFormula(realI, 4, totalRow, totalRow, 4));
                sheet.Cell(realI, 6).SetContents(_studyAreasSummary[i].TransitArea, AreaLengthDataStyle);
                sheet.Cell(realI, 7).SetContents("", PercentageDataStyle, BuildPercentageFormula(realI, 6, totalRow, totalRow, 6));
                sheet.Cell(realI, 8).SetContents(_studyAreasSummary[i].BuiltArea, AreaLengthDataStyle);
                sheet.Cell(realI, 9).SetContents("", PercentageDataStyle, BuildPercentageFormula(realI, 8, totalRow, totalRow, 8));
                sheet.Cell(realI, 10).SetContents(_studyAreasSummary[i].FAR, AreaLengthDataStyle);

                // FAR in the sheet is built area over parcel area of the same row, column 8 over
                // column 4.
                sheet.Cell(realI, 10).SetContents("", AreaLengthDataStyle, BuildRatioFormula(realI, 8, realI, 4));
            }


            // Every column defaults to width 12; column 1 is widened for names and column 2
            // narrowed for the colour swatch.
            sheet.ColumnWidth = 12;
            sheet.Column(1).Width = 30;
            sheet.Column(2).Width = 7;

            workbook.SaveAs(ExcelPath);
        }

        /// <summary>
        /// R1C1 reference to one cell divided by another, e.g. (8,5,8,3) gives "R8C5/R8C3".
        /// </summary>
        private string BuildRatioFormula(int numeratorRow, int numeratorCol, int denominatorRow, int denominatorCol)
        {
            return $"R{numeratorRow}C{numeratorCol}/R{denominatorRow}C{denominatorCol}";
        }

        /// <summary>
        /// Divides one cell by the sum of a column range; passing the same start and end row makes
        /// the sum a single cell.
        /// </summary>
        private string BuildPercentageFormula(int itemRow, int itemColumn, int totalStartRow, int totalEndRow, int totalColumn)
        {
            var formula = $"R{itemRow}C{itemColumn}/{BuildTotalFormula(totalStartRow, totalEndRow, totalColumn)}";

            //Handle division by 0 (ie total is 0 )
            formula = AddIfError(formula, 0.0);

            return formula;
        }

        /// <summary>
        /// Wraps the formula so that any error, such as division by zero, shows returnValue
        /// instead, e.g. "IFERROR(R8C3/SUM(R7C3:R9C3),0)".
        /// </summary>
        private string AddIfError(string formula, double returnValue)
        {
            return $"IFERROR({formula},{returnValue})";
        }

        /// <summary>
        /// Inclusive vertical range sum in one column, e.g. (7,9,3) gives "SUM(R7C3:R9C3)".
        /// </summary>
        private string BuildTotalFormula(int startRow, int endRow, int column)
        {
            return $"SUM(R{startRow}C{column}:R{endRow}C{column})";
        }

    }
}
