/*
 * Declares sequential-layout structs that mirror native Win32 records, so marshaled pointers to
 * non-client size calculations and common-dialog notifications can be read field by field in
 * declaration order.
 */
using System;
using System.Runtime.InteropServices;

namespace CustomControls.OS
{
    #region proj
    [StructLayout(LayoutKind.Sequential)]
    public struct NCCALCSIZE_PARAMS
    {
        public RECT rgrc1;
        public RECT rgrc2;
        public RECT rgrc3;
        public IntPtr lppos;
    }
    [StructLayout(LayoutKind.Sequential)]
    public struct NMHDR
    {
        public IntPtr hwndFrom;
        public UIntPtr idFrom;
        public uint code;
    }
    /// <summary>
    /// Starts with the full NMHDR header, so a notification pointer can first be read as NMHDR and,
    /// once its code is checked, reread as OFNOTIFY.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct OFNOTIFY
    {
        public NMHDR hdr;
        public IntPtr OPENFILENAME;
        public IntPtr fileNameShareViolation;
    }
    #endregion
}
