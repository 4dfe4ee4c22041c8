/*
 * Declares the Excel workbook members for closing it, reaching its sheets and exporting it to PDF
 * or XPS. The export format is required, while file name, quality and page range are optional
 * variants.
 */
using System.Runtime.InteropServices;
namespace Microsoft.Office.Interop.Excel
{
    [Guid("000208DA-0000-0000-C000-000000000046"), TypeIdentifier]
    [ComImport]
    public interface _Workbook
    {
        /// <summary>
        /// LCIDConversion(3) places the locale identifier after the three optional arguments in the
        /// unmanaged call.
        /// </summary>
        [LCIDConversion(3), DispId(0x115)]
        void Close([In, Optional, MarshalAs(UnmanagedType.Struct)] object SaveChanges, [Optional, MarshalAs(UnmanagedType.Struct), In] object Filename, [Optional, MarshalAs(UnmanagedType.Struct), In] object RouteWorkbook);
        Sheets Sheets { [return: MarshalAs(UnmanagedType.Interface)] [DispId(0x1d5)] get; }
        [DispId(0x9bd)]
        void ExportAsFixedFormat([In] XlFixedFormatType Type, [Optional, MarshalAs(UnmanagedType.Struct), In] object Filename, [Optional, MarshalAs(UnmanagedType.Struct), In] object Quality, [Optional, MarshalAs(UnmanagedType.Struct), In] object IncludeDocProperties, [Optional, In, MarshalAs(UnmanagedType.Struct)] object IgnorePrintAreas, [Optional, In, MarshalAs(UnmanagedType.Struct)] object From, [Optional, In, MarshalAs(UnmanagedType.Struct)] object To, [Optional, MarshalAs(UnmanagedType.Struct), In] object OpenAfterPublish, [Optional, In, MarshalAs(UnmanagedType.Struct)] object FixedFormatExtClassPtr);
    }
}
