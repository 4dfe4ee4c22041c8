/*
 * Declares the managed form of two COM dispatch interfaces, __GdViewer and __GdViewerCnt, and one
 * delegate type for each of their members. The two interfaces carry the same 25 void members with
 * the same DispIds and parameter lists, and differ only in their GUIDs. Every method has no
 * managed body: the runtime's COM interop supplies it and routes each call through IDispatch by
 * DispId, so the DispId, not the declaration order, ties a member to its COM counterpart. Each
 * interface has a matching set of delegates, prefixed __GdViewerCnt_ or __GdViewer_, whose
 * signatures copy the member of the same name, including its marshaling attributes.
 */
namespace GdPicturePro5
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// InterfaceType 2 is ComInterfaceType.InterfaceIsIDispatch, so members have no vtable slots
    /// and are reached only through IDispatch::Invoke with their DispId; reordering them is
    /// harmless, but renumbering one breaks its binding. TypeLibType 0x1090 combines the
    /// FDispatchable, FNonExtensible and FHidden flags. The GUID must match the COM side exactly,
    /// or a query for this interface will not find the object.
    /// </summary>
    [ComImport, Guid("C6BC22E2-FC7D-4C19-B5D0-A0AEDE7201B9"), InterfaceType((short) 2), TypeLibType((short) 0x1090)]
    public interface __GdViewer
    {
        /// <summary>
        /// DispIds run from 1 to 25 and each is used exactly once in this interface; some are
        /// written in hex and some in decimal, for example 0x16 here on BeforeZoomChange is 22 and
        /// 0x19 on PdfPasswordRequest is 25.
        /// </summary>
        [DispId(1), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void DataReceived([In] int nPercentProgress, [In] int nLeftToTransfer, [In] int nTotalLength);
        /// <summary>
        /// PreserveSig together with InternalCall and MethodCodeType.Runtime means the runtime
        /// provides the implementation and no managed code runs in these declarations.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x16)]
        void BeforeZoomChange();
        [DispId(15), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void ClickControl();
        /// <summary>
        /// MenuItem is passed by reference with In and Out, so a value written to it by the callee
        /// is copied back to the COM caller after the call returns.
        /// </summary>
        [DispId(0x15), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void ClickMenu([In, Out] ref int MenuItem);
        [DispId(0x10), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void DblClickControl();
        [DispId(10), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Display();
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(6)]
        void FileDrop([In, MarshalAs(UnmanagedType.BStr)] string sFilePath);
        /// <summary>
        /// The file paths arrive as a COM SAFEARRAY marshaled to System.Array, which carries its
        /// own bounds; nFilesCount is a separate value, and the code does not check it against the
        /// array's length.
        /// </summary>
        [DispId(7), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void FilesDrop([In, Out] ref Array sFilesPath, [In] int nFilesCount);
        /// <summary>
        /// KeyAscii and shift are both in/out shorts, so the callee may change either one, and the
        /// changed values travel back to the caller once the call returns.
        /// </summary>
        [DispId(13), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void KeyDownControl([In, Out] ref short KeyAscii, [In, Out] ref short shift);
        /// <summary>
        /// Only the key code travels here, as an in/out short, with no shift argument, unlike
        /// KeyDownControl and KeyUpControl.
        /// </summary>
        [DispId(11), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void KeyPressControl([In, Out] ref short KeyAscii);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(12)]
        void KeyUpControl([In, Out] ref short KeyAscii, [In, Out] ref short shift);
        /// <summary>
        /// All four arguments are by-reference in/out: Button and shift as 16-bit integers and X
        /// and Y as single-precision floats, so a callee can rewrite the reported position before
        /// it returns. MouseMoveControl and MouseUpControl below share this exact signature.
        /// </summary>
        [DispId(0x11), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void MouseDownControl([In, Out] ref short Button, [In, Out] ref short shift, [In, Out] ref float X, [In, Out] ref float Y);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(14)]
        void MouseMoveControl([In, Out] ref short Button, [In, Out] ref short shift, [In, Out] ref float X, [In, Out] ref float Y);
        [DispId(0x12), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void MouseUpControl([In, Out] ref short Button, [In, Out] ref short shift, [In, Out] ref float X, [In, Out] ref float Y);
        /// <summary>
        /// UpDown is a plain input short, so nothing the callee does to it reaches the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x18)]
        void MouseWheelControl([In] short UpDown);
        [DispId(5), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void PageChange();
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(20)]
        void PaintControl();
        /// <summary>
        /// Password is an in/out BSTR: the callee may assign a new string, which is marshaled back
        /// as a BSTR for the caller to read after the call returns; leaving it untouched returns
        /// the incoming value.
        /// </summary>
        [DispId(0x19), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void PdfPasswordRequest([In, Out, MarshalAs(UnmanagedType.BStr)] ref string Password);
        [DispId(8), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void PictureChange();
        [DispId(9), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void PictureChanged();
        /// <summary>
        /// Both page values are plain ints passed by value, so they serve only as input to the
        /// callee.
        /// </summary>
        [DispId(0x17), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void PrintPage([In] int nPage, [In] int nPageLeft);
        [DispId(0x13), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void ResizeControl();
        /// <summary>
        /// RotateFlipType is an enum in this same namespace, and it is marshaled as its underlying
        /// integer value.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(4)]
        void Rotation([In] RotateFlipType nRotation);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(3)]
        void ScrollControl();
        [DispId(2), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void ZoomChange();
    }

    /// <summary>
    /// Same dispatch and type-library flags as __GdViewer, and a member list identical in names,
    /// DispIds and parameters; only the GUID differs, and that GUID alone decides which COM
    /// interface a caller is bound to.
    /// </summary>
    [TypeLibType((short) 0x1090), InterfaceType((short) 2), Guid("A3C813E3-9C01-4704-BCA1-A40E75948878"), ComImport]
    public interface __GdViewerCnt
    {
        /// <summary>
        /// Keep each DispId in step with the COM definition for this GUID; matching __GdViewer's
        /// numbers does not help if this interface's own numbering differs.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(1)]
        void DataReceived([In] int nPercentProgress, [In] int nLeftToTransfer, [In] int nTotalLength);
        [DispId(0x16), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void BeforeZoomChange();
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(15)]
        void ClickControl();
        [DispId(0x15), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void ClickMenu([In, Out] ref int MenuItem);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x10)]
        void DblClickControl();
        [DispId(10), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Display();
        [DispId(6), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void FileDrop([In, MarshalAs(UnmanagedType.BStr)] string sFilePath);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(7)]
        void FilesDrop([In, Out] ref Array sFilesPath, [In] int nFilesCount);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(13)]
        void KeyDownControl([In, Out] ref short KeyAscii, [In, Out] ref short shift);
        [DispId(11), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void KeyPressControl([In, Out] ref short KeyAscii);
        [DispId(12), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void KeyUpControl([In, Out] ref short KeyAscii, [In, Out] ref short shift);
        [DispId(0x11), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void MouseDownControl([In, Out] ref short Button, [In, Out] ref short shift, [In, Out] ref float X, [In, Out] ref float Y);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(14)]
        void MouseMoveControl([In, Out] ref short Button, [In, Out] ref short shift, [In, Out] ref float X, [In, Out] ref float Y);
        [DispId(0x12), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void MouseUpControl([In, Out] ref short Button, [In, Out] ref short shift, [In, Out] ref float X, [In, Out] ref float Y);
        [DispId(0x18), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void MouseWheelControl([In] short UpDown);
        [DispId(5), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void PageChange();
        [DispId(20), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void PaintControl();
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x19)]
        void PdfPasswordRequest([In, Out, MarshalAs(UnmanagedType.BStr)] ref string Password);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(8)]
        void PictureChange();
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(9)]
        void PictureChanged();
        [DispId(0x17), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void PrintPage([In] int nPage, [In] int nPageLeft);
        [DispId(0x13), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void ResizeControl();
        [DispId(4), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Rotation([In] RotateFlipType nRotation);
        [DispId(3), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void ScrollControl();
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(2)]
        void ZoomChange();
    }

    /// <summary>
    /// ComVisible(false) keeps these delegate types out of any type library exported from the
    /// assembly, so they exist for managed code only. Each of the 25 delegates in this group
    /// matches the __GdViewerCnt member of the same name.
    /// </summary>
    [ComVisible(false)]
    public delegate void __GdViewerCnt_BeforeZoomChangeEventHandler();

    [ComVisible(false)]
    public delegate void __GdViewerCnt_ClickControlEventHandler();

    /// <summary>
    /// The parameter keeps ref with In and Out, so a handler that assigns MenuItem changes the
    /// variable the invoker passed.
    /// </summary>
    [ComVisible(false)]
    public delegate void __GdViewerCnt_ClickMenuEventHandler([In, Out] ref int MenuItem);

    /// <summary>
    /// All three values are by-value ints, matching DataReceived on both interfaces.
    /// </summary>
    [ComVisible(false)]
    public delegate void __GdViewerCnt_DataReceivedEventHandler([In] int nPercentProgress, [In] int nLeftToTransfer, [In] int nTotalLength);

    [ComVisible(false)]
    public delegate void __GdViewerCnt_DblClickControlEventHandler();

    [ComVisible(false)]
    public delegate void __GdViewerCnt_DisplayEventHandler();

    [ComVisible(false)]
    public delegate void __GdViewerCnt_FileDropEventHandler([In, MarshalAs(UnmanagedType.BStr)] string sFilePath);

    /// <summary>
    /// The ref Array parameter means a handler may replace the whole array, not only its elements;
    /// the count is still a separate by-value int.
    /// </summary>
    [ComVisible(false)]
    public delegate void __GdViewerCnt_FilesDropEventHandler([In, Out] ref Array sFilesPath, [In] int nFilesCount);

    /// <summary>
    /// Key and mouse delegates in this group keep the interface's by-reference shorts and floats,
    /// so the caller observes any value a handler writes.
    /// </summary>
    [ComVisible(false)]
    public delegate void __GdViewerCnt_KeyDownControlEventHandler([In, Out] ref short KeyAscii, [In, Out] ref short shift);

    [ComVisible(false)]
    public delegate void __GdViewerCnt_KeyPressControlEventHandler([In, Out] ref short KeyAscii);

    [ComVisible(false)]
    public delegate void __GdViewerCnt_KeyUpControlEventHandler([In, Out] ref short KeyAscii, [In, Out] ref short shift);

    [ComVisible(false)]
    public delegate void __GdViewerCnt_MouseDownControlEventHandler([In, Out] ref short Button, [In, Out] ref short shift, [In, Out] ref float X, [In, Out] ref float Y);

    [ComVisible(false)]
    public delegate void __GdViewerCnt_MouseMoveControlEventHandler([In, Out] ref short Button, [In, Out] ref short shift, [In, Out] ref float X, [In, Out] ref float Y);

    [ComVisible(false)]
    public delegate void __GdViewerCnt_MouseUpControlEventHandler([In, Out] ref short Button, [In, Out] ref short shift, [In, Out] ref float X, [In, Out] ref float Y);

    [ComVisible(false)]
    public delegate void __GdViewerCnt_MouseWheelControlEventHandler([In] short UpDown);

    [ComVisible(false)]
    public delegate void __GdViewerCnt_PageChangeEventHandler();

    [ComVisible(false)]
    public delegate void __GdViewerCnt_PaintControlEventHandler();

    /// <summary>
    /// The BStr marshaling attribute is copied from the interface member so that the delegate's
    /// parameter is described the same way as that member's.
    /// </summary>
    [ComVisible(false)]
    public delegate void __GdViewerCnt_PdfPasswordRequestEventHandler([In, Out, MarshalAs(UnmanagedType.BStr)] ref string Password);

    [ComVisible(false)]
    public delegate void __GdViewerCnt_PictureChangeEventHandler();

    [ComVisible(false)]
    public delegate void __GdViewerCnt_PictureChangedEventHandler();

    [ComVisible(false)]
    public delegate void __GdViewerCnt_PrintPageEventHandler([In] int nPage, [In] int nPageLeft);

    [ComVisible(false)]
    public delegate void __GdViewerCnt_ResizeControlEventHandler();

    /// <summary>
    /// The enum parameter matches Rotation on both interfaces, so one handler method can be used
    /// with either delegate type.
    /// </summary>
    [ComVisible(false)]
    public delegate void __GdViewerCnt_RotationEventHandler([In] RotateFlipType nRotation);

    [ComVisible(false)]
    public delegate void __GdViewerCnt_ScrollControlEventHandler();

    /// <summary>
    /// This is the last of the 25 delegates for __GdViewerCnt; the group starting at the next
    /// declaration repeats every signature for __GdViewer.
    /// </summary>
    [ComVisible(false)]
    public delegate void __GdViewerCnt_ZoomChangeEventHandler();

    /// <summary>
    /// Delegates in this group mirror __GdViewer's members one for one, with signatures identical
    /// to the __GdViewerCnt delegates; being distinct types, they are not interchangeable with
    /// them, although a method group converts to either.
    /// </summary>
    [ComVisible(false)]
    public delegate void __GdViewer_BeforeZoomChangeEventHandler();

    [ComVisible(false)]
    public delegate void __GdViewer_ClickControlEventHandler();

    /// <summary>
    /// Like its __GdViewerCnt twin, MenuItem is by-reference with In and Out.
    /// </summary>
    [ComVisible(false)]
    public delegate void __GdViewer_ClickMenuEventHandler([In, Out] ref int MenuItem);

    [ComVisible(false)]
    public delegate void __GdViewer_DataReceivedEventHandler([In] int nPercentProgress, [In] int nLeftToTransfer, [In] int nTotalLength);

    [ComVisible(false)]
    public delegate void __GdViewer_DblClickControlEventHandler();

    [ComVisible(false)]
    public delegate void __GdViewer_DisplayEventHandler();

    [ComVisible(false)]
    public delegate void __GdViewer_FileDropEventHandler([In, MarshalAs(UnmanagedType.BStr)] string sFilePath);

    /// <summary>
    /// Same by-reference Array plus separate by-value count as the interface's FilesDrop.
    /// </summary>
    [ComVisible(false)]
    public delegate void __GdViewer_FilesDropEventHandler([In, Out] ref Array sFilesPath, [In] int nFilesCount);

    [ComVisible(false)]
    public delegate void __GdViewer_KeyDownControlEventHandler([In, Out] ref short KeyAscii, [In, Out] ref short shift);

    [ComVisible(false)]
    public delegate void __GdViewer_KeyPressControlEventHandler([In, Out] ref short KeyAscii);

    [ComVisible(false)]
    public delegate void __GdViewer_KeyUpControlEventHandler([In, Out] ref short KeyAscii, [In, Out] ref short shift);

    /// <summary>
    /// Button, shift, X and Y stay by-reference, as in MouseDownControl on __GdViewer.
    /// </summary>
    [ComVisible(false)]
    public delegate void __GdViewer_MouseDownControlEventHandler([In, Out] ref short Button, [In, Out] ref short shift, [In, Out] ref float X, [In, Out] ref float Y);

    [ComVisible(false)]
    public delegate void __GdViewer_MouseMoveControlEventHandler([In, Out] ref short Button, [In, Out] ref short shift, [In, Out] ref float X, [In, Out] ref float Y);

    [ComVisible(false)]
    public delegate void __GdViewer_MouseUpControlEventHandler([In, Out] ref short Button, [In, Out] ref short shift, [In, Out] ref float X, [In, Out] ref float Y);

    [ComVisible(false)]
    public delegate void __GdViewer_MouseWheelControlEventHandler([In] short UpDown);

    [ComVisible(false)]
    public delegate void __GdViewer_PageChangeEventHandler();

    [ComVisible(false)]
    public delegate void __GdViewer_PaintControlEventHandler();

    /// <summary>
    /// The password travels by reference as a BSTR, so a handler can supply a new value.
    /// </summary>
    [ComVisible(false)]
    public delegate void __GdViewer_PdfPasswordRequestEventHandler([In, Out, MarshalAs(UnmanagedType.BStr)] ref string Password);

    [ComVisible(false)]
    public delegate void __GdViewer_PictureChangeEventHandler();

    [ComVisible(false)]
    public delegate void __GdViewer_PictureChangedEventHandler();

    [ComVisible(false)]
    public delegate void __GdViewer_PrintPageEventHandler([In] int nPage, [In] int nPageLeft);

    [ComVisible(false)]
    public delegate void __GdViewer_ResizeControlEventHandler();

    [ComVisible(false)]
    public delegate void __GdViewer_RotationEventHandler([In] RotateFlipType nRotation);

    [ComVisible(false)]
    public delegate void __GdViewer_ScrollControlEventHandler();

    /// <summary>
    /// ZoomChange takes no arguments; it is one of the eleven parameterless delegates in each
    /// group, alongside BeforeZoomChange, ClickControl, DblClickControl, Display, PageChange,
    /// PaintControl, PictureChange, PictureChanged, ResizeControl and ScrollControl.
    /// </summary>
    [ComVisible(false)]
    public delegate void __GdViewer_ZoomChangeEventHandler();
}
