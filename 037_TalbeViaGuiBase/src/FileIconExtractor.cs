/*
 * Asks the Windows shell, through SHGetFileInfo, for the icon or type name that an extension is
 * registered with. Each method builds a dummy file name from the extension and passes
 * SHGFI_USEFILEATTRIBUTES, so the shell answers from the extension alone and the file need not
 * exist. The icon methods copy the shell's handle into a managed Icon and then release the native
 * handle with DestroyIcon. The description method falls back to a localized prefix plus the
 * upper-cased extension when the shell has no type name.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;

using TalbeVia.GuiBase;

namespace TalbeVia.GuiBase
{
	/// <summary>
	/// Returns icons associated with specified file extension
	/// </summary>
	public class FileIconExtractor
	{
		/// <summary>
		/// Returns large (32x32) icon for extension
		/// </summary>
		/// <param name="fileExt"></param>
		/// <returns></returns>
		public static Icon GetLargeIcon(string fileExt)
		{
			// For "avi" the shell is queried with "test.avi"; only the extension matters to the
			// lookup.
			string std = "test." + fileExt;
			SHFILEINFO shinfo = new SHFILEINFO();
			Win32.SHGetFileInfo(std,
				0,
				ref shinfo,
				(uint)Marshal.SizeOf(shinfo),
				Win32.SHGFI_USEFILEATTRIBUTES | Win32.SHGFI_ICON | Win32.SHGFI_LARGEICON);
			Icon value = null;
			// A zero handle means the shell found no icon, and the method then returns null.
			if (shinfo.hIcon != IntPtr.Zero)
			{
				// Icon.FromHandle does not take ownership of the handle, so the icon is cloned
				// before the handle is destroyed; the clone stays valid after the native icon is
				// freed.
				using (Icon shellIcon = Icon.FromHandle(shinfo.hIcon))
					value = (Icon)shellIcon.Clone();
				Win32.DestroyIcon(shinfo.hIcon);
			}
			return value;
		}
		
		/// <summary>
		/// Returns small (16x16) icon for extension
		/// </summary>
		/// <param name="fileExt"></param>
		/// <returns></returns>
		public static Icon GetSmallIcon(string fileExt)
		{
			string std = "test." + fileExt;
			SHFILEINFO shinfo = new SHFILEINFO();
			Win32.SHGetFileInfo(std,
				0,
				ref shinfo,
				(uint)Marshal.SizeOf(shinfo),
				Win32.SHGFI_USEFILEATTRIBUTES | Win32.SHGFI_ICON | Win32.SHGFI_SMALLICON);
			Icon value = null;
			if (shinfo.hIcon != IntPtr.Zero)
			{
				// Same clone-then-destroy step as for the large icon, so the caller owns only the
				// managed copy.
				using (Icon shellIcon = Icon.FromHandle(shinfo.hIcon))
					value = (Icon)shellIcon.Clone();
				Win32.DestroyIcon(shinfo.hIcon);
			}
			return value;
		}

        /// <summary>
        /// Возвращает описание (тип) файла для указанного расширения
        /// </summary>
        /// <param name="fileExt">Расширение, без ".", например "avi"</param>
        /// <returns></returns>
        public static String GetDescription(string fileExt)
        {
            string std = "test." + fileExt;
            SHFILEINFO shinfo = new SHFILEINFO();
            Win32.SHGetFileInfo(std,
                0,
                ref shinfo,
                (uint)Marshal.SizeOf(shinfo),
                Win32.SHGFI_USEFILEATTRIBUTES | Win32.SHGFI_TYPENAME);
            // With "avi" and no type name from the shell, the result is the localized "strFiles"
            // text followed by "AVI".
            if (String.IsNullOrEmpty(shinfo.szTypeName))
                return TalbeViaResourceManager.Instance.GetString("MessagesGroup", "strFiles")+fileExt.ToUpper();
            else
                return shinfo.szTypeName;
        }

        /// <summary>
        /// DLL-методы
        /// </summary>
        private class Win32
        {

            /// <summary>
            /// Flags are combined with bitwise OR in the uFlags argument; the large-icon flag is
            /// zero, so a large icon is what the shell returns when the small-icon bit is absent.
            /// </summary>
            public const uint SHGFI_ICON = 0x000000100;
            public const uint SHGFI_LARGEICON = 0x000000000;
            public const uint SHGFI_SMALLICON = 0x000000001;
            public const uint SHGFI_USEFILEATTRIBUTES = 0x000000010;
            public const uint SHGFI_DISPLAYNAME = 0x000000200;
            public const uint SHGFI_TYPENAME = 0x000000400;

            [DllImport("shell32.dll", EntryPoint = "SHGetFileInfo")]
            public static extern IntPtr SHGetFileInfo(string pszPath,
                uint dwFileAttributes,
                ref SHFILEINFO psfi,
                uint cbSizeFileInfo,
                uint uFlags);

            [DllImport("user32.dll", EntryPoint = "DestroyIcon")]
            public static extern bool DestroyIcon(IntPtr hIcon);
        }

        /// <summary>
        /// Structure needed to extract icon
        /// </summary>
        private struct SHFILEINFO
        {
            /// <summary>
            /// Field order and the fixed lengths 260 and 80 follow the native SHFILEINFO layout
            /// that SHGetFileInfo fills in; changing them breaks the marshalling.
            /// </summary>
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }
    }
}
