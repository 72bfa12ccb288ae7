/*
 * Holds one integer constant used as a spreadsheet number format id.
 */
namespace QuaveNex.Core.Constants
{
    internal class ExcelConstants
    {
        internal const int _2dp_NumberFormatId = 2;
    }
}
