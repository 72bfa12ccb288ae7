using ClosedXML.Excel;
using QuaveNex.Core.Extensions;

namespace QuaveNex.Core.Helpers
{
    /// <summary>
    /// Writes a value (or an R1C1 formula) into cells and styles them from an IXLStyleData.
    /// </summary>
    internal static class ExcelExtensions
    {
        internal static void SetContents(this IXLCell cell, object value, IXLStyleData style, string formula = null)
        {
            // Excel holds no NaN or infinity: a ratio over zero is written as #DIV/0!.
            cell.Value = value is double d && !double.IsFinite(d) ? XLError.DivisionByZero : XLCellValue.FromObject(value);
            if (formula != null)
                cell.FormulaR1C1 = formula;

            cell.Style.NumberFormat.NumberFormatId = style.formatId;
            if (!style.FillColour.IsEmpty)
                cell.Style.Fill.SetBackgroundColor(XLColor.FromColor(style.FillColour));
            if (style.FontSize.HasValue)
                cell.Style.Font.FontSize = style.FontSize.Value;
            cell.Style.Font.Bold = style.BoldFont;
            cell.Style.Alignment.WrapText = style.Wrap;
            cell.Style.Alignment.Horizontal = style.HorizontalAlign;
        }

        internal static void SetContents(this IXLCells cells, object value, IXLStyleData style)
        {
            foreach (IXLCell cell in cells)
                cell.SetContents(value, style);
        }

        internal static IXLCells Cells(this IXLWorksheet sheet, int row, int firstColumn, int lastColumn)
            => sheet.Range(row, firstColumn, row, lastColumn).Cells();
    }
}
