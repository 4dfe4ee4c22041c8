/*
 * Receives the viewer control's event calls through the __GdViewerCnt interface and passes each
 * one on to a matching .NET delegate. Every method checks its own delegate field and returns doing
 * nothing when that field is null, so an event with no subscriber is dropped. Parameters that
 * arrive by ref are passed to the delegate by ref, so a handler can change them and the caller
 * sees the new values. The delegate fields and the cookie are public and start out null or zero.
 */
namespace GdPicturePro5
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// FHidden marks the type as hidden from type library browsers. ClassInterfaceType.None
    /// generates no class interface, so COM callers reach it only through the implemented
    /// __GdViewerCnt interface.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class __GdViewerCnt_SinkHelper : __GdViewerCnt
    {
        /// <summary>
        /// Each event method has one delegate field of its own. These fields are public, so code
        /// outside the class assigns or combines handlers directly, and a field left null makes its
        /// method do nothing.
        /// </summary>
        public __GdViewerCnt_PdfPasswordRequestEventHandler m_PdfPasswordRequestDelegate;
        public __GdViewerCnt_PrintPageEventHandler m_PrintPageDelegate;
        public __GdViewerCnt_DataReceivedEventHandler m_DataReceivedDelegate;
        public __GdViewerCnt_ZoomChangeEventHandler m_ZoomChangeDelegate;
        public __GdViewerCnt_BeforeZoomChangeEventHandler m_BeforeZoomChangeDelegate;
        public __GdViewerCnt_ScrollControlEventHandler m_ScrollControlDelegate;
        public __GdViewerCnt_RotationEventHandler m_RotationDelegate;
        public __GdViewerCnt_PageChangeEventHandler m_PageChangeDelegate;
        public __GdViewerCnt_FileDropEventHandler m_FileDropDelegate;
        public __GdViewerCnt_FilesDropEventHandler m_FilesDropDelegate;
        public __GdViewerCnt_PictureChangeEventHandler m_PictureChangeDelegate;
        public __GdViewerCnt_PictureChangedEventHandler m_PictureChangedDelegate;
        public __GdViewerCnt_DisplayEventHandler m_DisplayDelegate;
        public __GdViewerCnt_KeyPressControlEventHandler m_KeyPressControlDelegate;
        public __GdViewerCnt_KeyUpControlEventHandler m_KeyUpControlDelegate;
        public __GdViewerCnt_KeyDownControlEventHandler m_KeyDownControlDelegate;
        public __GdViewerCnt_MouseMoveControlEventHandler m_MouseMoveControlDelegate;
        public __GdViewerCnt_ClickControlEventHandler m_ClickControlDelegate;
        public __GdViewerCnt_ClickMenuEventHandler m_ClickMenuDelegate;
        public __GdViewerCnt_DblClickControlEventHandler m_DblClickControlDelegate;
        public __GdViewerCnt_MouseDownControlEventHandler m_MouseDownControlDelegate;
        public __GdViewerCnt_MouseUpControlEventHandler m_MouseUpControlDelegate;
        public __GdViewerCnt_MouseWheelControlEventHandler m_MouseWheelControlDelegate;
        public __GdViewerCnt_ResizeControlEventHandler m_ResizeControlDelegate;
        public __GdViewerCnt_PaintControlEventHandler m_PaintControlDelegate;
        /// <summary>
        /// The constructor sets this to zero, and none of the methods in this class read or change
        /// it.
        /// </summary>
        public int m_dwCookie;

        /// <summary>
        /// Password is passed by reference so a handler can fill it in. When no handler is set, the
        /// string goes back to the caller unchanged.
        /// </summary>
        public void PdfPasswordRequest(ref string Password)
        {
            if (this.m_PdfPasswordRequestDelegate != null)
            {
                this.m_PdfPasswordRequestDelegate(ref Password);
            }
        }

        /// <summary>
        /// The device context handle and the tag are passed as plain ints and by value, so a
        /// handler cannot send anything back through them.
        /// </summary>
        public void PrintPage(int hDC, int lTag)
        {
            if (this.m_PrintPageDelegate != null)
            {
                this.m_PrintPageDelegate(hDC, lTag);
            }
        }

        /// <summary>
        /// The three ints go to the handler unchanged and by value, with no checks on their ranges.
        /// </summary>
        public void DataReceived(int fd, int receivedLen, int tag)
        {
            if (this.m_DataReceivedDelegate != null)
            {
                this.m_DataReceivedDelegate(fd, receivedLen, tag);
            }
        }

        public void ZoomChange()
        {
            if (this.m_ZoomChangeDelegate != null)
            {
                this.m_ZoomChangeDelegate();
            }
        }

        /// <summary>
        /// BeforeZoomChange and ZoomChange use separate fields, so a handler assigned to one of
        /// them never receives the other event.
        /// </summary>
        public void BeforeZoomChange()
        {
            if (this.m_BeforeZoomChangeDelegate != null)
            {
                this.m_BeforeZoomChangeDelegate();
            }
        }

        public void ScrollControl()
        {
            if (this.m_ScrollControlDelegate != null)
            {
                this.m_ScrollControlDelegate();
            }
        }

        /// <summary>
        /// FlipType is passed by value, so the handler cannot change the rotation that is reported.
        /// </summary>
        public void Rotation(RotateFlipType FlipType)
        {
            if (this.m_RotationDelegate != null)
            {
                this.m_RotationDelegate(FlipType);
            }
        }

        public void PageChange()
        {
            if (this.m_PageChangeDelegate != null)
            {
                this.m_PageChangeDelegate();
            }
        }

        public void FileDrop(string FileName)
        {
            if (this.m_FileDropDelegate != null)
            {
                this.m_FileDropDelegate(FileName);
            }
        }

        /// <summary>
        /// The array and the count are forwarded as they arrive. This method does not compare the
        /// count with the array's length, and a handler can replace the array through the ref.
        /// </summary>
        public void FilesDrop(ref Array FileNames, int FileNameCount)
        {
            if (this.m_FilesDropDelegate != null)
            {
                this.m_FilesDropDelegate(ref FileNames, FileNameCount);
            }
        }

        public void PictureChange()
        {
            if (this.m_PictureChangeDelegate != null)
            {
                this.m_PictureChangeDelegate();
            }
        }

        /// <summary>
        /// PictureChange and PictureChanged are separate events with separate fields, and each
        /// needs its own handler.
        /// </summary>
        public void PictureChanged()
        {
            if (this.m_PictureChangedDelegate != null)
            {
                this.m_PictureChangedDelegate();
            }
        }

        public void Display()
        {
            if (this.m_DisplayDelegate != null)
            {
                this.m_DisplayDelegate();
            }
        }

        /// <summary>
        /// KeyAscii is passed by ref, so a handler can replace the key value, or set it to zero,
        /// before control returns to the caller.
        /// </summary>
        public void KeyPressControl(ref short KeyAscii)
        {
            if (this.m_KeyPressControlDelegate != null)
            {
                this.m_KeyPressControlDelegate(ref KeyAscii);
            }
        }

        /// <summary>
        /// KeyCode and Shift are both passed by ref, so a handler can rewrite the key or the
        /// modifier state the caller sees afterwards.
        /// </summary>
        public void KeyUpControl(ref short KeyCode, ref short Shift)
        {
            if (this.m_KeyUpControlDelegate != null)
            {
                this.m_KeyUpControlDelegate(ref KeyCode, ref Shift);
            }
        }

        public void KeyDownControl(ref short KeyCode, ref short Shift)
        {
            if (this.m_KeyDownControlDelegate != null)
            {
                this.m_KeyDownControlDelegate(ref KeyCode, ref Shift);
            }
        }

        /// <summary>
        /// Button, Shift and the float coordinates are all passed by ref, so a handler may alter
        /// any of them. MouseDownControl and MouseUpControl follow the same pattern.
        /// </summary>
        public void MouseMoveControl(ref short Button, ref short Shift, ref float X, ref float Y)
        {
            if (this.m_MouseMoveControlDelegate != null)
            {
                this.m_MouseMoveControlDelegate(ref Button, ref Shift, ref X, ref Y);
            }
        }

        public void ClickControl()
        {
            if (this.m_ClickControlDelegate != null)
            {
                this.m_ClickControlDelegate();
            }
        }

        /// <summary>
        /// MenuId is passed by ref, so the handler can change the chosen menu id that goes back to
        /// the caller.
        /// </summary>
        public void ClickMenu(ref int MenuId)
        {
            if (this.m_ClickMenuDelegate != null)
            {
                this.m_ClickMenuDelegate(ref MenuId);
            }
        }

        public void DblClickControl()
        {
            if (this.m_DblClickControlDelegate != null)
            {
                this.m_DblClickControlDelegate();
            }
        }

        public void MouseDownControl(ref short Button, ref short Shift, ref float X, ref float Y)
        {
            if (this.m_MouseDownControlDelegate != null)
            {
                this.m_MouseDownControlDelegate(ref Button, ref Shift, ref X, ref Y);
            }
        }

        public void MouseUpControl(ref short Button, ref short Shift, ref float X, ref float Y)
        {
            if (this.m_MouseUpControlDelegate != null)
            {
                this.m_MouseUpControlDelegate(ref Button, ref Shift, ref X, ref Y);
            }
        }

        /// <summary>
        /// The wheel delta is passed by value, unlike the other mouse events, so a handler cannot
        /// change it.
        /// </summary>
        public void MouseWheelControl(short delta)
        {
            if (this.m_MouseWheelControlDelegate != null)
            {
                this.m_MouseWheelControlDelegate(delta);
            }
        }

        public void ResizeControl()
        {
            if (this.m_ResizeControlDelegate != null)
            {
                this.m_ResizeControlDelegate();
            }
        }

        public void PaintControl()
        {
            if (this.m_PaintControlDelegate != null)
            {
                this.m_PaintControlDelegate();
            }
        }

        /// <summary>
        /// Because the constructor is internal, only code in this assembly can create a sink. It
        /// sets the cookie to zero and every delegate to null, so all events stay silent until
        /// handlers are assigned.
        /// </summary>
        internal __GdViewerCnt_SinkHelper()
        {
            this.m_dwCookie = 0;
            this.m_PdfPasswordRequestDelegate = null;
            this.m_PrintPageDelegate = null;
            this.m_DataReceivedDelegate = null;
            this.m_ZoomChangeDelegate = null;
            this.m_BeforeZoomChangeDelegate = null;
            this.m_ScrollControlDelegate = null;
            this.m_RotationDelegate = null;
            this.m_PageChangeDelegate = null;
            this.m_FileDropDelegate = null;
            this.m_FilesDropDelegate = null;
            this.m_PictureChangeDelegate = null;
            this.m_PictureChangedDelegate = null;
            this.m_DisplayDelegate = null;
            this.m_KeyPressControlDelegate = null;
            this.m_KeyUpControlDelegate = null;
            this.m_KeyDownControlDelegate = null;
            this.m_MouseMoveControlDelegate = null;
            this.m_ClickControlDelegate = null;
            this.m_ClickMenuDelegate = null;
            this.m_DblClickControlDelegate = null;
            this.m_MouseDownControlDelegate = null;
            this.m_MouseUpControlDelegate = null;
            this.m_MouseWheelControlDelegate = null;
            this.m_ResizeControlDelegate = null;
            this.m_PaintControlDelegate = null;
        }
    }
}
