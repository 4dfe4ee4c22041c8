/*
 * Lists the two quality levels Excel accepts when exporting a workbook to PDF or XPS.
 */
using System.Runtime.InteropServices;
namespace Microsoft.Office.Interop.Excel
{
    [TypeIdentifier("00020813-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Excel.XlFixedFormatQuality")]
    public enum XlFixedFormatQuality
    {
        xlQualityStandard = 0,
        xlQualityMinimum = 1
    }
}
