/*
 * Declares Word interop types: the document collection with its Open method, and enums for the
 * export format and for which bookmarks an export creates. Open takes all sixteen arguments by ref
 * as variants, and only the file name is not marked optional.
 */
using System.Collections;
using System.Reflection;
using System.Runtime.InteropServices;
namespace Microsoft.Office.Interop.Word
{
    [TypeIdentifier, DefaultMember("Item"), Guid("0002096C-0000-0000-C000-000000000046")]
    [ComImport]
    public interface Documents : IEnumerable
    {
        /// <summary>
        /// Each argument is a ref object, so values are passed as boxed variants rather than typed
        /// parameters.
        /// </summary>
        [DispId(0x13)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Document Open([In, MarshalAs(UnmanagedType.Struct)] ref object FileName, [In, MarshalAs(UnmanagedType.Struct), Optional] ref object ConfirmConversions, [Optional, MarshalAs(UnmanagedType.Struct), In] ref object ReadOnly, [In, MarshalAs(UnmanagedType.Struct), Optional] ref object AddToRecentFiles, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object PasswordDocument, [Optional, In, MarshalAs(UnmanagedType.Struct)] ref object PasswordTemplate, [Optional, In, MarshalAs(UnmanagedType.Struct)] ref object Revert, [Optional, In, MarshalAs(UnmanagedType.Struct)] ref object WritePasswordDocument, [Optional, In, MarshalAs(UnmanagedType.Struct)] ref object WritePasswordTemplate, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object Format, [In, MarshalAs(UnmanagedType.Struct), Optional] ref object Encoding, [Optional, In, MarshalAs(UnmanagedType.Struct)] ref object Visible, [Optional, In, MarshalAs(UnmanagedType.Struct)] ref object OpenAndRepair, [MarshalAs(UnmanagedType.Struct), Optional, In] ref object DocumentDirection, [MarshalAs(UnmanagedType.Struct), Optional, In] ref object NoEncodingDialog, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object XMLTransform);
    }
    [Guid("42A64EC8-BC68-3DBC-8BF0-58A8CBA4AB3E"), TypeIdentifier("00020905-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Word.WdExportCreateBookmarks")]
    public enum WdExportCreateBookmarks
    {
        wdExportCreateNoBookmarks = 0,
        wdExportCreateHeadingBookmarks = 1,
        wdExportCreateWordBookmarks = 2
    }

    [TypeIdentifier("00020905-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Word.WdExportFormat"), Guid("5D7E6F43-3E57-353C-95E1-52E9783BE2BE")]
    public enum WdExportFormat
    {
        /// <summary>
        /// Word's export format values start at 0x11, while Excel's XlFixedFormatType uses 0 for
        /// PDF, so casting between the two enums gives wrong values.
        /// </summary>
        wdExportFormatPDF = 0x11,
        wdExportFormatXPS = 0x12
    }

}
