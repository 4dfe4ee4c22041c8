/*
 * Groups Win32 constants as .NET enums: window and combo box style bits, z-order insertion
 * handles, common file dialog messages and notification codes, and folder view identifiers. None
 * of the enums has behavior; their values matter only once converted to the integers exchanged
 * with native calls or window messages.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace CustomControls.OS
{
    #region WIN API
    /// <summary>
    /// Window styles.
    /// </summary>
    public enum WindowStyles : long
    {
        WS_OVERLAPPED = (long)0,        // WS_OVERLAPPED
        /// <summary>
        /// Because the enum is a long, 0x80000000 stays positive (2147483648). Narrowing it to a
        /// 32-bit int unchecked sets the sign bit and gives -2147483648.
        /// </summary>
        WS_POPUP = (long)0x80000000,    // WS_POPUP
        WS_CHILD = (long)0x40000000,    // WS_CHILD
        WS_MINIMIZE = (long)0x20000000, // WS_MINIMIZE
        WS_VISIBLE = (long)0x10000000,  // WS_VISIBLE
        WS_DISABLED = (long)0x8000000,  // WS_DISABLED
        WS_CLIPSIBLINGS = (long)0x4000000,  // WS_CLIPSIBLINGS
        WS_CLIPCHILDREN = (long)0x2000000,  // WS_CLIPCHILDREN
        WS_MAXIMIZE = (long)0x1000000,  // WS_MAXIMIZE
        WS_CAPTION = (long)0xC00000,    // WS_CAPTION
        WS_BORDER = (long)0x800000,     // WS_BORDER
        WS_DLGFRAME = (long)0x400000,   // WS_DLGFRAME
        WS_VSCROLL = (long)0x200000,    // WS_VSCROLL
        WS_HSCROLL = (long)0x100000,    // WS_HSCROLL
        WS_SYSMENU = (long)0x80000,     // WS_SYSMENU
        WS_THICKFRAME = (long)0x40000,  // WS_THICKFRAME
        WS_GROUP = (long)0x20000,       // WS_GROUP
        WS_TABSTOP = (long)0x10000,     // WS_TABSTOP

        /// <summary>
        /// WS_MINIMIZEBOX shares 0x20000 with WS_GROUP, and WS_MAXIMIZEBOX shares 0x10000 with
        /// WS_TABSTOP, so ToString may print either name of a pair.
        /// </summary>
        WS_MINIMIZEBOX = (long)0x20000, // WS_MINIMIZEBOX
        WS_MAXIMIZEBOX = (long)0x10000, // WS_MAXIMIZEBOX


        WS_TILED = WS_OVERLAPPED,   // WS_TILED
        WS_ICONIC = WS_MINIMIZE,    // WS_ICONIC
        WS_SIZEBOX = WS_THICKFRAME, // WS_SIZEBOX

    // Common Window Styles

        WS_POPUPWINDOW = (WS_POPUP |    // WS_POPUPWINDOW
                        WS_BORDER |
                        WS_SYSMENU),

        /// <summary>
        /// Combines to 0xCF0000: 0xC00000 | 0x80000 | 0x40000 | 0x20000 | 0x10000, with
        /// WS_OVERLAPPED adding 0.
        /// </summary>
        WS_OVERLAPPEDWINDOW = (WS_OVERLAPPED |  // WS_OVERLAPPEDWINDOW
                            WS_CAPTION |
                            WS_SYSMENU |
                            WS_THICKFRAME |
                            WS_MINIMIZEBOX |
                            WS_MAXIMIZEBOX),

        WS_TILEDWINDOW = WS_OVERLAPPEDWINDOW,   // WS_TILEDWINDOW

        WS_CHILDWINDOW = WS_CHILD               // WS_CHILDWINDOW
    }

    /// <summary>
    /// Combobox styles.
    /// </summary>
    public enum ComboBoxStyles : long
    {
        CBS_SIMPLE = 0x0001L,
        CBS_DROPDOWN = 0x0002L,
        /// <summary>
        /// CBS_DROPDOWNLIST (3) equals CBS_SIMPLE | CBS_DROPDOWN, so the low two bits form a single
        /// type field. Testing style &amp; CBS_DROPDOWN alone is also nonzero for a drop-down list.
        /// </summary>
        CBS_DROPDOWNLIST = 0x0003L,
        CBS_OWNERDRAWFIXED = 0x0010L,
        CBS_OWNERDRAWVARIABLE = 0x0020L,
        CBS_AUTOHSCROLL = 0x0040L,
        CBS_OEMCONVERT = 0x0080L,
        CBS_SORT = 0x0100L,
        CBS_HASSTRINGS = 0x0200L,
        CBS_NOINTEGRALHEIGHT = 0x0400L,
        CBS_DISABLENOSCROLL = 0x0800L,
        CBS_UPPERCASE = 0x2000L,
        CBS_LOWERCASE = 0x4000L,
    }
    #endregion

    #region PERSO

    /// <summary>
    /// Z order constants.
    /// </summary>
    public enum ZOrderPos
    {
        HWND_TOP = 0,
        HWND_BOTTOM = 1,
        /// <summary>
        /// The negative members are sentinel handles, not real windows; when widened to a handle,
        /// -1 becomes all ones.
        /// </summary>
        HWND_TOPMOST = -1,
        HWND_NOTOPMOST = -2
    }

    public enum DialogChangeProperties
    {
        /// <summary>
        /// CDM_FIRST is WM_USER (0x400) plus 100, giving 0x464. Each message below is an offset
        /// from it; for example, CDM_GETFOLDERPATH is 0x466.
        /// </summary>
        CDM_FIRST = 0x0400 + 100,
        CDM_GETSPEC = CDM_FIRST + 0x0000,
        CDM_GETFILEPATH = CDM_FIRST + 0x0001,
        CDM_GETFOLDERPATH = CDM_FIRST + 0x0002,
        CDM_GETFOLDERIDLIST = CDM_FIRST + 0x0003,
        CDM_SETCONTROLTEXT = CDM_FIRST + 0x0004,
        CDM_HIDECONTROL = CDM_FIRST + 0x0005,
        CDM_SETDEFEXT = CDM_FIRST + 0x0006
    }

    /// <summary>
    /// Default view type
    /// </summary>
    public enum DefaultViewType
    {
        /// <summary>
        /// Uses the same numbers as FolderViewMode (Icons matches Icon, Tiles matches Title at
        /// 0x702E), so a cast between the two enums keeps the value.
        /// </summary>
        Icons = 0x7029,
        List = 0x702B,
        Details = 0x702C,
        Thumbnails = 0x702D,
        Tiles = 0x702E
    }

    /// <summary>
    /// Folder view mode
    /// </summary>
    public enum FolderViewMode
    {
        Default = 0x7028,
        Icon = 0x7029,
        SmallIcon = 0x702A,
        List = 0x702B,
        Details = 0x702C,
        Thumbnails = 0x702D,
        Title = 0x702E,
        Thumbstrip = 0x702F
    }

    /// <summary>
    /// dialog change status
    /// </summary>
    public enum DialogChangeStatus : long
    {
        /// <summary>
        /// 0xFFFFFDA7 is the 32-bit pattern of -601, but held in a long it stays positive
        /// (4294966695). It therefore equals a uint NMHDR.code once widened, but not an int code of
        /// -601. Later codes count downward; for example, CDN_FILEOK is 0xFFFFFDA2.
        /// </summary>
        CDN_FIRST = (long)0xFFFFFDA7,
        CDN_INITDONE = (long)0xFFFFFDA7 - 0x0000,
        CDN_SELCHANGE = (long)0xFFFFFDA7 - 0x0001,
        CDN_FOLDERCHANGE = (long)0xFFFFFDA7 - 0x0002,
        CDN_SHAREVIOLATION = (long)0xFFFFFDA7 - 0x0003,
        CDN_HELP = (long)0xFFFFFDA7 - 0x0004,
        CDN_FILEOK = (long)0xFFFFFDA7 - 0x0005,
        CDN_TYPECHANGE = (long)0xFFFFFDA7 - 0x0006
    }
    #endregion
}
