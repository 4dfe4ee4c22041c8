/*
 * Declares the part of the Excel application object used here: its workbook collection, alert and
 * visibility switches, window handle and Quit.
 */
using System.Reflection;
using System.Runtime.InteropServices;
namespace Microsoft.Office.Interop.Excel
{
    [Guid("000208D5-0000-0000-C000-000000000046")]
    [ComImport, DefaultMember("_Default"), TypeIdentifier]
    public interface _Application
    {
        Workbooks Workbooks { [return: MarshalAs(UnmanagedType.Interface)] [DispId(572)] get; }
        bool DisplayAlerts { [DispId(343), LCIDConversion(0)] get; [DispId(343), LCIDConversion(0)] [param: In] set; }
        [DispId(0x12e)]
        void Quit();
        bool Visible { [LCIDConversion(0), DispId(558)] get; [LCIDConversion(0), DispId(558)] [param: In] set; }
        int Hwnd { [DispId(0x79e)] get; }
    }
}
