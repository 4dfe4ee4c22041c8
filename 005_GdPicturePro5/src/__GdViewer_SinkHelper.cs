/*
 * Receives viewer notifications through the __GdViewer interface and hands each one to a matching
 * public delegate field. Each of the 25 public methods checks its own delegate for null and, if
 * one is set, invokes it with the same arguments. An event with no handler attached therefore
 * returns without doing anything. Arguments passed by ref go to the handler as references, so a
 * handler can change values the caller reads back. Instances can only be created inside this
 * assembly, and callers attach handlers by assigning the public fields directly.
 */
namespace GdPicturePro5
{
    /// <summary>
    /// ClassInterfaceType.None stops COM interop from generating a class interface, so COM clients
    /// see only the interfaces the class implements. FHidden marks the type as hidden in the type
    /// library.
    /// </summary>
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    public sealed class __GdViewer_SinkHelper : __GdViewer
    {
        /// <summary>
        /// Each delegate field serves exactly one method below and is null until something assigns
        /// it. Because the fields are public, a handler can be replaced or removed at any time by
        /// plain assignment.
        /// </summary>
        public __GdViewer_PdfPasswordRequestEventHandler m_PdfPasswordRequestDelegate;
        public __GdViewer_PrintPageEventHandler m_PrintPageDelegate;
        public __GdViewer_DataReceivedEventHandler m_DataReceivedDelegate;
        public __GdViewer_ZoomChangeEventHandler m_ZoomChangeDelegate;
        public __GdViewer_BeforeZoomChangeEventHandler m_BeforeZoomChangeDelegate;
        public __GdViewer_ScrollControlEventHandler m_ScrollControlDelegate;
        public __GdViewer_RotationEventHandler m_RotationDelegate;
        public __GdViewer_PageChangeEventHandler m_PageChangeDelegate;
        public __GdViewer_FileDropEventHandler m_FileDropDelegate;
        public __GdViewer_FilesDropEventHandler m_FilesDropDelegate;
        public __GdViewer_PictureChangeEventHandler m_PictureChangeDelegate;
        public __GdViewer_PictureChangedEventHandler m_PictureChangedDelegate;
        public __GdViewer_DisplayEventHandler m_DisplayDelegate;
        public __GdViewer_KeyPressControlEventHandler m_KeyPressControlDelegate;
        public __GdViewer_KeyUpControlEventHandler m_KeyUpControlDelegate;
        public __GdViewer_KeyDownControlEventHandler m_KeyDownControlDelegate;
        public __GdViewer_MouseMoveControlEventHandler m_MouseMoveControlDelegate;
        public __GdViewer_ClickControlEventHandler m_ClickControlDelegate;
        public __GdViewer_ClickMenuEventHandler m_ClickMenuDelegate;
        public __GdViewer_DblClickControlEventHandler m_DblClickControlDelegate;
        public __GdViewer_MouseDownControlEventHandler m_MouseDownControlDelegate;
        public __GdViewer_MouseUpControlEventHandler m_MouseUpControlDelegate;
        public __GdViewer_MouseWheelControlEventHandler m_MouseWheelControlDelegate;
        public __GdViewer_ResizeControlEventHandler m_ResizeControlDelegate;
        public __GdViewer_PaintControlEventHandler m_PaintControlDelegate;
        /// <summary>
        /// Plain integer carried with the sink. The constructor sets it to 0, and nothing in this
        /// class reads or changes it afterwards.
        /// </summary>
        public int m_dwCookie;
        /// <summary>
        /// The string is passed by ref, so a handler can assign a new value to a, and that value is
        /// what the caller sees when the call returns.
        /// </summary>
        public void PdfPasswordRequest(ref string a)
        {
            // The null check is what makes an unhandled event harmless: invoking a null delegate
            // would throw NullReferenceException back into the caller.
            if (this.m_PdfPasswordRequestDelegate != null)
            {
                this.m_PdfPasswordRequestDelegate(ref a);
            }
        }
        /// <summary>
        /// Both integers are passed by value, so a handler's changes to them do not reach the
        /// caller.
        /// </summary>
        public void PrintPage(int a, int b)
        {
            if (this.m_PrintPageDelegate != null)
            {
                this.m_PrintPageDelegate(a, b);
            }
        }
        public void DataReceived(int a, int b, int c)
        {
            if (this.m_DataReceivedDelegate != null)
            {
                this.m_DataReceivedDelegate(a, b, c);
            }
        }
        public void ZoomChange()
        {
            if (this.m_ZoomChangeDelegate != null)
            {
                this.m_ZoomChangeDelegate();
            }
        }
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
        /// Forwards the RotateFlipType value unchanged. No checking or translation happens here.
        /// </summary>
        public void Rotation(RotateFlipType a)
        {
            if (this.m_RotationDelegate != null)
            {
                this.m_RotationDelegate(a);
            }
        }
        public void PageChange()
        {
            if (this.m_PageChangeDelegate != null)
            {
                this.m_PageChangeDelegate();
            }
        }
        public void FileDrop(string a)
        {
            if (this.m_FileDropDelegate != null)
            {
                this.m_FileDropDelegate(a);
            }
        }
        /// <summary>
        /// Both the array reference and its contents can be changed by the handler. Reassigning a
        /// replaces the caller's array; b is by value.
        /// </summary>
        public void FilesDrop(ref System.Array a, int b)
        {
            if (this.m_FilesDropDelegate != null)
            {
                this.m_FilesDropDelegate(ref a, b);
            }
        }
        public void PictureChange()
        {
            if (this.m_PictureChangeDelegate != null)
            {
                this.m_PictureChangeDelegate();
            }
        }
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
        /// If several handlers are combined into this delegate, all of them run in order on the
        /// same ref variable. For example, if the first sets a to 13, the second sees 13, and the
        /// caller gets whatever the last one left.
        /// </summary>
        public void KeyPressControl(ref short a)
        {
            if (this.m_KeyPressControlDelegate != null)
            {
                this.m_KeyPressControlDelegate(ref a);
            }
        }
        /// <summary>
        /// Both shorts are by ref, so the handler can rewrite either one before control returns to
        /// the caller.
        /// </summary>
        public void KeyUpControl(ref short a, ref short b)
        {
            if (this.m_KeyUpControlDelegate != null)
            {
                this.m_KeyUpControlDelegate(ref a, ref b);
            }
        }
        public void KeyDownControl(ref short a, ref short b)
        {
            if (this.m_KeyDownControlDelegate != null)
            {
                this.m_KeyDownControlDelegate(ref a, ref b);
            }
        }
        /// <summary>
        /// All four arguments are by ref, and the same handling is used by MouseDownControl and
        /// MouseUpControl. A handler that assigns to c or d changes the caller's variables, not
        /// just its own copies.
        /// </summary>
        public void MouseMoveControl(ref short a, ref short b, ref float c, ref float d)
        {
            if (this.m_MouseMoveControlDelegate != null)
            {
                this.m_MouseMoveControlDelegate(ref a, ref b, ref c, ref d);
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
        /// a is by ref, so the handler can write a different integer back to the caller.
        /// </summary>
        public void ClickMenu(ref int a)
        {
            if (this.m_ClickMenuDelegate != null)
            {
                this.m_ClickMenuDelegate(ref a);
            }
        }
        public void DblClickControl()
        {
            if (this.m_DblClickControlDelegate != null)
            {
                this.m_DblClickControlDelegate();
            }
        }
        public void MouseDownControl(ref short a, ref short b, ref float c, ref float d)
        {
            if (this.m_MouseDownControlDelegate != null)
            {
                this.m_MouseDownControlDelegate(ref a, ref b, ref c, ref d);
            }
        }
        public void MouseUpControl(ref short a, ref short b, ref float c, ref float d)
        {
            if (this.m_MouseUpControlDelegate != null)
            {
                this.m_MouseUpControlDelegate(ref a, ref b, ref c, ref d);
            }
        }
        /// <summary>
        /// Unlike the other mouse methods, this one takes its short by value, so changes made by
        /// the handler are not returned.
        /// </summary>
        public void MouseWheelControl(short a)
        {
            if (this.m_MouseWheelControlDelegate != null)
            {
                this.m_MouseWheelControlDelegate(a);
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
        /// Internal, so only code in this assembly can create a sink. Outside code can still reach
        /// instances that are handed to it.
        /// </summary>
        internal __GdViewer_SinkHelper()
        {
            // These assignments match the CLR defaults for new fields, so the object starts with a
            // cookie of 0 and no handlers; every method is a no-op until a delegate is assigned.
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
