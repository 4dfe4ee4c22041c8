/*
 * Exposes the drawing calls of a hosted ActiveX imaging control to .NET code, and declares handler
 * delegate types for two sets of viewer events. Each AxImaging drawing method checks that the
 * control interface reference ocx has been obtained. If it has not, the method throws
 * InvalidActiveXStateException naming itself; otherwise it forwards its arguments and returns the
 * control's GdPictureStatus unchanged. Shorter overloads fill in fixed defaults, such as bilinear
 * interpolation, a black pen, pen width 1 or no anti-aliasing. The AxHost lifecycle overrides set
 * ocx in AttachInterfaces and connect or release an event sink in CreateSink and DetachSink, so
 * drawing works only once the control is created and attached.
 */
namespace AxGdPicturePro5 {

    public partial class AxImaging : System.Windows.Forms.AxHost {

        /// <summary>
        /// Draws the image identified by nImageID into the destination rectangle given as left,
        /// top, width and height, with the caller's interpolation mode. The ID is not checked here;
        /// whether it is valid shows only in the returned status.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus DrawImage(int nImageID, int nDstLeft, int nDstTop, int nDstWidth, int nDstHeight, GdPicturePro5.InterpolationMode nInterpolationMode) {
            // A null ocx means AttachInterfaces has not run or its cast failed. This check turns
            // what would be a NullReferenceException into an exception that names the member and
            // marks the access as a method call.
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("DrawImage", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.DrawImage(nImageID, nDstLeft, nDstTop, nDstWidth, nDstHeight, nInterpolationMode);
        }

        /// <summary>
        /// Same as the seven-argument overload but with InterpolationModeBilinear filled in, so the
        /// two calls behave identically when the caller wants bilinear.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus DrawImageTransparency(int nImageID, int nTransparency, int nDstLeft, int nDstTop, int nDstWidth, int nDstHeight) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("DrawImageTransparency", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.DrawImageTransparency(nImageID, nTransparency, nDstLeft, nDstTop, nDstWidth, nDstHeight, GdPicturePro5.InterpolationMode.InterpolationModeBilinear);
        }

        /// <summary>
        /// nTransparency is passed on with no range check here, so any value the caller supplies
        /// reaches the control unchanged.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus DrawImageTransparency(int nImageID, int nTransparency, int nDstLeft, int nDstTop, int nDstWidth, int nDstHeight, GdPicturePro5.InterpolationMode nInterpolationMode) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("DrawImageTransparency", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.DrawImageTransparency(nImageID, nTransparency, nDstLeft, nDstTop, nDstWidth, nDstHeight, nInterpolationMode);
        }

        /// <summary>
        /// Uses bilinear interpolation for the color-keyed draw; call the seven-argument overload
        /// to choose another mode.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus DrawImageTransparencyColor(int nImageID, GdPicturePro5.Colors nTransparentColor, int nDstLeft, int nDstTop, int nDstWidth, int nDstHeight) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("DrawImageTransparencyColor", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.DrawImageTransparencyColor(nImageID, nTransparentColor, nDstLeft, nDstTop, nDstWidth, nDstHeight, GdPicturePro5.InterpolationMode.InterpolationModeBilinear);
        }

        /// <summary>
        /// nTransparentColor has the type GdPicturePro5.Colors, not System.Drawing.Color, so
        /// callers holding .NET colors must convert before calling.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus DrawImageTransparencyColor(int nImageID, GdPicturePro5.Colors nTransparentColor, int nDstLeft, int nDstTop, int nDstWidth, int nDstHeight, GdPicturePro5.InterpolationMode nInterpolationMode) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("DrawImageTransparencyColor", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.DrawImageTransparencyColor(nImageID, nTransparentColor, nDstLeft, nDstTop, nDstWidth, nDstHeight, nInterpolationMode);
        }

        /// <summary>
        /// arPoints is passed by ref because the control's interface takes it that way. After the
        /// call the caller's variable may therefore refer to a different or altered array. Its
        /// length and element layout are not checked here.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus DrawImageClipped(int nImageID, ref System.Array arPoints) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("DrawImageClipped", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.DrawImageClipped(nImageID, ref arPoints);
        }

        /// <summary>
        /// Destination rectangle comes first and source rectangle second, the reverse of what some
        /// drawing APIs use. Swapping the two groups still compiles, because all eight are ints,
        /// and silently draws the wrong region. Interpolation defaults to bilinear.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus DrawImageRect(int nImageID, int nDstLeft, int nDstTop, int nDstWidth, int nDstHeight, int nSrcLeft, int nSrcTop, int nSrcWidth, int nSrcHeight) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("DrawImageRect", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.DrawImageRect(nImageID, nDstLeft, nDstTop, nDstWidth, nDstHeight, nSrcLeft, nSrcTop, nSrcWidth, nSrcHeight, GdPicturePro5.InterpolationMode.InterpolationModeBilinear);
        }

        /// <summary>
        /// Same argument order as the overload above, destination then source, with the caller's
        /// interpolation mode appended last.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus DrawImageRect(int nImageID, int nDstLeft, int nDstTop, int nDstWidth, int nDstHeight, int nSrcLeft, int nSrcTop, int nSrcWidth, int nSrcHeight, GdPicturePro5.InterpolationMode nInterpolationMode) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("DrawImageRect", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.DrawImageRect(nImageID, nDstLeft, nDstTop, nDstWidth, nDstHeight, nSrcLeft, nSrcTop, nSrcWidth, nSrcHeight, nInterpolationMode);
        }

        /// <summary>
        /// Fills in bilinear interpolation and false for anti-aliasing, matching the two trailing
        /// arguments of the full overload.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus DrawImageSkewing(int nImageID, int nDstLeft1, int nDstTop1, int nDstLeft2, int nDstTop2, int nDstLeft3, int nDstTop3) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("DrawImageSkewing", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.DrawImageSkewing(nImageID, nDstLeft1, nDstTop1, nDstLeft2, nDstTop2, nDstLeft3, nDstTop3, GdPicturePro5.InterpolationMode.InterpolationModeBilinear, false);
        }

        /// <summary>
        /// The three destination points are passed as three left/top pairs in order 1, 2, 3;
        /// reordering the pairs changes what the control receives.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus DrawImageSkewing(int nImageID, int nDstLeft1, int nDstTop1, int nDstLeft2, int nDstTop2, int nDstLeft3, int nDstTop3, GdPicturePro5.InterpolationMode nInterpolationMode, bool bAntiAlias) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("DrawImageSkewing", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.DrawImageSkewing(nImageID, nDstLeft1, nDstTop1, nDstLeft2, nDstTop2, nDstLeft3, nDstTop3, nInterpolationMode, bAntiAlias);
        }

        /// <summary>
        /// Angles are floats while position, size and pen width are ints. This overload always
        /// draws in ColorBlack without anti-aliasing.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus DrawArc(int nDstLeft, int nDstTop, int nWidth, int nHeight, float nStartAngle, float nSweepAngle, int nPenWidth) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("DrawArc", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.DrawArc(nDstLeft, nDstTop, nWidth, nHeight, nStartAngle, nSweepAngle, nPenWidth, GdPicturePro5.Colors.ColorBlack, false);
        }

        /// <summary>
        /// Despite the name nColorARGB, the parameter is a Colors enum value and goes to the
        /// control as that type.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus DrawArc(int nDstLeft, int nDstTop, int nWidth, int nHeight, float nStartAngle, float nSweepAngle, int nPenWidth, GdPicturePro5.Colors nColorARGB, bool bAntiAlias) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("DrawArc", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.DrawArc(nDstLeft, nDstTop, nWidth, nHeight, nStartAngle, nSweepAngle, nPenWidth, nColorARGB, bAntiAlias);
        }

        /// <summary>
        /// Takes four control points as left/top pairs, with a black pen and no anti-aliasing by
        /// default.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus DrawBezier(int nLeft1, int nTop1, int nLeft2, int nTop2, int nLeft3, int nTop3, int nLeft4, int nTop4, int nPenWidth) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("DrawBezier", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.DrawBezier(nLeft1, nTop1, nLeft2, nTop2, nLeft3, nTop3, nLeft4, nTop4, nPenWidth, GdPicturePro5.Colors.ColorBlack, false);
        }

        /// <summary>
        /// Full form: the same four points plus pen width, color and anti-alias flag, forwarded in
        /// this order.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus DrawBezier(int nLeft1, int nTop1, int nLeft2, int nTop2, int nLeft3, int nTop3, int nLeft4, int nTop4, int nPenWidth, GdPicturePro5.Colors nColorARGB, bool bAntiAlias) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("DrawBezier", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.DrawBezier(nLeft1, nTop1, nLeft2, nTop2, nLeft3, nTop3, nLeft4, nTop4, nPenWidth, nColorARGB, bAntiAlias);
        }

        /// <summary>
        /// Outline circle with a pen width of 1 and no anti-aliasing. Note the order here: color
        /// comes before pen width, whereas DrawArc and DrawBezier put pen width before color.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus DrawCircle(int nDstLeft, int nDstTop, int nDiameter, GdPicturePro5.Colors nColorARGB) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("DrawCircle", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.DrawCircle(nDstLeft, nDstTop, nDiameter, nColorARGB, 1, false);
        }

        /// <summary>
        /// Full form, forwarding pen width and anti-aliasing after the color, in the control's
        /// order.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus DrawCircle(int nDstLeft, int nDstTop, int nDiameter, GdPicturePro5.Colors nColorARGB, int nPenWidth, bool bAntiAlias) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("DrawCircle", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.DrawCircle(nDstLeft, nDstTop, nDiameter, nColorARGB, nPenWidth, bAntiAlias);
        }

        /// <summary>
        /// Draws curves through the points in arPoints with a black pen and no anti-aliasing. The
        /// array is passed by ref, as in DrawImageClipped.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus DrawCurves(ref System.Array arPoints, int nPenWidth) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("DrawCurves", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.DrawCurves(ref arPoints, nPenWidth, GdPicturePro5.Colors.ColorBlack, false);
        }

        /// <summary>
        /// Full curve form; arPoints may be reassigned by the control, as with every ref argument
        /// here.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus DrawCurves(ref System.Array arPoints, int nPenWidth, GdPicturePro5.Colors nColorARGB, bool bAntiAlias) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("DrawCurves", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.DrawCurves(ref arPoints, nPenWidth, nColorARGB, bAntiAlias);
        }

        /// <summary>
        /// Outline ellipse in a bounding rectangle, with pen width 1 and no anti-aliasing; color
        /// comes before pen width, as in DrawCircle.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus DrawEllipse(int nDstLeft, int nDstTop, int nWidth, int nHeight, GdPicturePro5.Colors nColorARGB) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("DrawEllipse", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.DrawEllipse(nDstLeft, nDstTop, nWidth, nHeight, nColorARGB, 1, false);
        }

        /// <summary>
        /// Full ellipse form with the caller's pen width and anti-alias flag.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus DrawEllipse(int nDstLeft, int nDstTop, int nWidth, int nHeight, GdPicturePro5.Colors nColorARGB, int nPenWidth, bool bAntiAlias) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("DrawEllipse", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.DrawEllipse(nDstLeft, nDstTop, nWidth, nHeight, nColorARGB, nPenWidth, bAntiAlias);
        }

        /// <summary>
        /// Filled shapes take no pen width, so the only default this overload supplies is
        /// anti-aliasing off.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus DrawFillCircle(int nDstLeft, int nDstTop, int nDiameter, GdPicturePro5.Colors nColorARGB) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("DrawFillCircle", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.DrawFillCircle(nDstLeft, nDstTop, nDiameter, nColorARGB, false);
        }

        /// <summary>
        /// Full filled-circle form; nDiameter sets both width and height of the bounding square.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus DrawFillCircle(int nDstLeft, int nDstTop, int nDiameter, GdPicturePro5.Colors nColorARGB, bool bAntiAlias) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("DrawFillCircle", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.DrawFillCircle(nDstLeft, nDstTop, nDiameter, nColorARGB, bAntiAlias);
        }

        /// <summary>
        /// Filled ellipse in the given bounding rectangle, without anti-aliasing.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus DrawFillEllipse(int nDstLeft, int nDstTop, int nWidth, int nHeight, GdPicturePro5.Colors nColorARGB) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("DrawFillEllipse", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.DrawFillEllipse(nDstLeft, nDstTop, nWidth, nHeight, nColorARGB, false);
        }

        /// <summary>
        /// Full filled-ellipse form with the caller's anti-alias flag.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus DrawFillEllipse(int nDstLeft, int nDstTop, int nWidth, int nHeight, GdPicturePro5.Colors nColorARGB, bool bAntiAlias) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("DrawFillEllipse", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.DrawFillEllipse(nDstLeft, nDstTop, nWidth, nHeight, nColorARGB, bAntiAlias);
        }

        /// <summary>
        /// AxHost calls this to hook the control's events. It builds the multicaster and connects
        /// it to ocx for the __Imaging event interface, keeping the cookie so DetachSink can undo
        /// the connection. Any exception is caught and dropped, so drawing still works if the
        /// connection fails, but no sink is attached and cookie may stay null.
        /// </summary>
        protected override void CreateSink() {
            try {
                // The sink object must exist before the cookie is created, because the
                // ConnectionPointCookie constructor registers that object with the control.
                this.eventMulticaster = new AxImagingEventMulticaster(this);
                // If ocx is null here, the cookie constructor fails and the catch below leaves
                // cookie unset.
                this.cookie = new System.Windows.Forms.AxHost.ConnectionPointCookie(this.ocx, this.eventMulticaster, typeof(GdPicturePro5.__Imaging));
            }
            catch (System.Exception ) {
            }
        }

        /// <summary>
        /// Releases the connection made in CreateSink. If CreateSink failed and cookie is null, the
        /// resulting exception is caught, so teardown continues.
        /// </summary>
        protected override void DetachSink() {
            try {
                this.cookie.Disconnect();
            }
            catch (System.Exception ) {
            }
        }

        /// <summary>
        /// AxHost calls this once the control exists; GetOcx returns the underlying ActiveX object,
        /// cast here to the _Imaging interface.
        /// </summary>
        protected override void AttachInterfaces() {
            try {
                // If the object does not implement _Imaging, the cast throws and the catch leaves
                // ocx null, so every drawing method then throws InvalidActiveXStateException.
                this.ocx = ((GdPicturePro5._Imaging)(this.GetOcx()));
            }
            catch (System.Exception ) {
            }
        }
    }

    /// <summary>
    /// ClassInterfaceType.None stops COM from generating a class interface, so the control sees
    /// this object only through the __Imaging interface it implements.
    /// </summary>
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class AxImagingEventMulticaster : GdPicturePro5.__Imaging {

        /// <summary>
        /// Reference to the owning control, set once in the constructor. The class declares no
        /// other members, so nothing here raises events on the parent.
        /// </summary>
        AxImaging parent;

        public AxImagingEventMulticaster(AxImaging parent) {
            this.parent = parent;
        }
    }

    /// <summary>
    /// Fourteen handler delegate types for __GdViewerCnt events, each taking the sender and an
    /// event object of the matching type.
    /// </summary>
    public delegate void __GdViewerCnt_ClickMenuEventHandler(object sender, __GdViewerCnt_ClickMenuEvent e);
    public delegate void __GdViewerCnt_DataReceivedEventHandler(object sender, __GdViewerCnt_DataReceivedEvent e);
    public delegate void __GdViewerCnt_FileDropEventHandler(object sender, __GdViewerCnt_FileDropEvent e);
    public delegate void __GdViewerCnt_FilesDropEventHandler(object sender, __GdViewerCnt_FilesDropEvent e);
    public delegate void __GdViewerCnt_KeyDownControlEventHandler(object sender, __GdViewerCnt_KeyDownControlEvent e);
    public delegate void __GdViewerCnt_KeyPressControlEventHandler(object sender, __GdViewerCnt_KeyPressControlEvent e);
    public delegate void __GdViewerCnt_KeyUpControlEventHandler(object sender, __GdViewerCnt_KeyUpControlEvent e);
    public delegate void __GdViewerCnt_MouseDownControlEventHandler(object sender, __GdViewerCnt_MouseDownControlEvent e);
    public delegate void __GdViewerCnt_MouseMoveControlEventHandler(object sender, __GdViewerCnt_MouseMoveControlEvent e);
    public delegate void __GdViewerCnt_MouseUpControlEventHandler(object sender, __GdViewerCnt_MouseUpControlEvent e);
    public delegate void __GdViewerCnt_MouseWheelControlEventHandler(object sender, __GdViewerCnt_MouseWheelControlEvent e);
    public delegate void __GdViewerCnt_PdfPasswordRequestEventHandler(object sender, __GdViewerCnt_PdfPasswordRequestEvent e);
    public delegate void __GdViewerCnt_PrintPageEventHandler(object sender, __GdViewerCnt_PrintPageEvent e);
    public delegate void __GdViewerCnt_RotationEventHandler(object sender, __GdViewerCnt_RotationEvent e);

    /// <summary>
    /// A parallel set of fourteen delegates for __GdViewer, with the same event names and the same
    /// sender-plus-event signature shape.
    /// </summary>
    public delegate void __GdViewer_ClickMenuEventHandler(object sender, __GdViewer_ClickMenuEvent e);
    public delegate void __GdViewer_DataReceivedEventHandler(object sender, __GdViewer_DataReceivedEvent e);
    public delegate void __GdViewer_FileDropEventHandler(object sender, __GdViewer_FileDropEvent e);
    public delegate void __GdViewer_FilesDropEventHandler(object sender, __GdViewer_FilesDropEvent e);
    public delegate void __GdViewer_KeyDownControlEventHandler(object sender, __GdViewer_KeyDownControlEvent e);
    public delegate void __GdViewer_KeyPressControlEventHandler(object sender, __GdViewer_KeyPressControlEvent e);
    public delegate void __GdViewer_KeyUpControlEventHandler(object sender, __GdViewer_KeyUpControlEvent e);
    public delegate void __GdViewer_MouseDownControlEventHandler(object sender, __GdViewer_MouseDownControlEvent e);
    public delegate void __GdViewer_MouseMoveControlEventHandler(object sender, __GdViewer_MouseMoveControlEvent e);
    public delegate void __GdViewer_MouseUpControlEventHandler(object sender, __GdViewer_MouseUpControlEvent e);
    public delegate void __GdViewer_MouseWheelControlEventHandler(object sender, __GdViewer_MouseWheelControlEvent e);
    public delegate void __GdViewer_PdfPasswordRequestEventHandler(object sender, __GdViewer_PdfPasswordRequestEvent e);
    public delegate void __GdViewer_PrintPageEventHandler(object sender, __GdViewer_PrintPageEvent e);
    public delegate void __GdViewer_RotationEventHandler(object sender, __GdViewer_RotationEvent e);
}
