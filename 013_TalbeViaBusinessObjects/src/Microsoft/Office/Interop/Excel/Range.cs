/*
 * Declares a late-bound COM view of an Excel cell range with only its count, enumeration, Value
 * indexer, column and row sub-ranges and R1C1 formula.
 */
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// InterfaceIsIDispatch routes every call through IDispatch::Invoke by DispId, so the declared
    /// members need not follow the full interface layout.
    /// </summary>
    [Guid("00020846-0000-0000-C000-000000000046"), TypeIdentifier, InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [ComImport]
    public interface Range : IEnumerable
    {
        int Count { [DispId(0x76), MethodImpl(MethodImplOptions.PreserveSig)] get; }
        /// <summary>
        /// DispId -4 is the standard new-enum member, and the custom marshaler wraps the returned
        /// COM enumerator as an IEnumerator so foreach works.
        /// </summary>
        [DispId(-4), MethodImpl(MethodImplOptions.PreserveSig)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        IEnumerator GetEnumerator();
        /// <summary>
        /// IndexerName makes this indexer the Value property, taking an optional variant argument.
        /// </summary>
        [IndexerName("Value")]
        object this[[In, Optional, MarshalAs(UnmanagedType.Struct)] object RangeValueDataType] { [return: MarshalAs(UnmanagedType.Struct)] [DispId(6), MethodImpl(MethodImplOptions.PreserveSig)] get; [param: Optional, MarshalAs(UnmanagedType.Struct), In] [DispId(6), MethodImpl(MethodImplOptions.PreserveSig)] set; }
        Range Columns { [return: MarshalAs(UnmanagedType.Interface)] [DispId(0xf1), MethodImpl(MethodImplOptions.PreserveSig)] get; }
        Range Rows { [return: MarshalAs(UnmanagedType.Interface)] [DispId(0x102), MethodImpl(MethodImplOptions.PreserveSig)] get; }
        object FormulaR1C1 { [return: MarshalAs(UnmanagedType.Struct)] [MethodImpl(MethodImplOptions.PreserveSig), DispId(0x108)] get; [param: In, MarshalAs(UnmanagedType.Struct)] [MethodImpl(MethodImplOptions.PreserveSig), DispId(0x108)] set; }
    }
}
