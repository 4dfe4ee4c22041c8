/*
 * Declares a minimal COM view of a workbook's sheet collection, offering only its count and a
 * foreach enumerator obtained through the standard new-enum DispId.
 */
using System.Collections;
using System.Reflection;
using System.Runtime.InteropServices;
namespace Microsoft.Office.Interop.Excel
{
    [Guid("000208D7-0000-0000-C000-000000000046"), TypeIdentifier, DefaultMember("_Default")]
    [ComImport]
    public interface Sheets : IEnumerable
    {
        int Count { [DispId(0x76)] get; }
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        [DispId(-4)]
        IEnumerator GetEnumerator();
    }
}
