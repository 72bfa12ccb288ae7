/*
 * Bundles one ClosedXML cell style: a format id with optional fill and font size, plus bold, wrap
 * (default on) and horizontal alignment (default left).
 */
using ClosedXML.Excel;
using System.Drawing;

namespace QuaveNex.Core.Extensions
{
    record IXLStyleData (int formatId, Color FillColour = default, double? FontSize = null, bool BoldFont = false, bool Wrap = true, XLAlignmentHorizontalValues HorizontalAlign = XLAlignmentHorizontalValues.Left);
}
