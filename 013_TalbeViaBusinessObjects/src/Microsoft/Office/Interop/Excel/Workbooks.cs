/*
 * Declares the Excel workbook collection with only its Open method, which takes a file path and
 * fourteen optional variant arguments that callers may leave out.
 */
using System.Collections;
using System.Reflection;
using System.Runtime.InteropServices;
namespace Microsoft.Office.Interop.Excel
{
    [Guid("000208DB-0000-0000-C000-000000000046"), TypeIdentifier, DefaultMember("_Default")]
    [ComImport]
    public interface Workbooks : IEnumerable
    {
        /// <summary>
        /// LCIDConversion(15) makes the marshaler pass the locale identifier as the sixteenth
        /// unmanaged argument, after all fifteen declared parameters.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Interface)]
        [LCIDConversion(15), DispId(0x783)]
        Workbook Open([In, MarshalAs(UnmanagedType.BStr)] string Filename, [Optional, MarshalAs(UnmanagedType.Struct), In] object UpdateLinks, [MarshalAs(UnmanagedType.Struct), Optional, In] object ReadOnly, [Optional, In, MarshalAs(UnmanagedType.Struct)] object Format, [Optional, In, MarshalAs(UnmanagedType.Struct)] object Password, [Optional, In, MarshalAs(UnmanagedType.Struct)] object WriteResPassword, [In, Optional, MarshalAs(UnmanagedType.Struct)] object IgnoreReadOnlyRecommended, [Optional, In, MarshalAs(UnmanagedType.Struct)] object Origin, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Delimiter, [Optional, In, MarshalAs(UnmanagedType.Struct)] object Editable, [In, MarshalAs(UnmanagedType.Struct), Optional] object Notify, [Optional, In, MarshalAs(UnmanagedType.Struct)] object Converter, [Optional, In, MarshalAs(UnmanagedType.Struct)] object AddToMru, [Optional, In, MarshalAs(UnmanagedType.Struct)] object Local, [MarshalAs(UnmanagedType.Struct), Optional, In] object CorruptLoad);
    }
}
