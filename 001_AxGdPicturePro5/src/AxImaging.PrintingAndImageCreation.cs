#pragma warning disable 1591

namespace AxGdPicturePro5
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    
    
    public partial class AxImaging : AxHost {
        
        /// <summary>
        /// No range check is made here, so any int, including a negative one, reaches the control,
        /// and the control decides how to treat it. PrintGetDuplexMode reads back the mode the
        /// control holds.
        /// </summary>
        public virtual void PrintSetDuplexMode(int nDuplexMode) {
            // The check has to come before ocx is used. Without it, a call made while ocx is null
            // would fail with a NullReferenceException instead of this exception, which names the
            // member and marks the failure as a method invocation. Every member below repeats the
            // same guard.
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("PrintSetDuplexMode", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.PrintSetDuplexMode(nDuplexMode);
        }
        
        /// <summary>
        /// The int comes straight from the control. It is not cached on this side, so each call
        /// asks the control again.
        /// </summary>
        public virtual int PrintGetDuplexMode() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("PrintGetDuplexMode", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.PrintGetDuplexMode();
        }
        
        /// <summary>
        /// This is the only print setter here that takes a short rather than an int. An int
        /// variable must be cast explicitly before it can be passed, and a value outside the short
        /// range changes during that cast.
        /// </summary>
        public virtual void PrintSetOrientation(short nOrientation) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("PrintSetOrientation", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.PrintSetOrientation(nOrientation);
        }
        
        /// <summary>
        /// Returns whatever name the control reports for its current printer. It pairs with
        /// PrintSetActivePrinter, which takes the same kind of name string.
        /// </summary>
        public virtual string PrintGetActivePrinter() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("PrintGetActivePrinter", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.PrintGetActivePrinter();
        }
        
        /// <summary>
        /// To list printers, call this for the count and then call PrintGetPrinterName once per
        /// nPrinterNo. Whether numbering starts at 0 or 1 is up to the control, so check both ends
        /// before relying on either.
        /// </summary>
        public virtual int PrintGetPrintersCount() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("PrintGetPrintersCount", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.PrintGetPrintersCount();
        }
        
        /// <summary>
        /// nPrinterNo is passed unchecked. An out-of-range number produces whatever result or error
        /// the control gives for it.
        /// </summary>
        public virtual string PrintGetPrinterName(int nPrinterNo) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("PrintGetPrinterName", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.PrintGetPrinterName(nPrinterNo);
        }
        
        /// <summary>
        /// The bool is the control's own result for the dialog-driven print, passed back unchanged.
        /// This wrapper adds no meaning to true or false.
        /// </summary>
        public virtual bool PrintImageDialog() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("PrintImageDialog", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.PrintImageDialog();
        }
        
        /// <summary>
        /// Has the same shape as PrintImageDialog. Only the name of the control call differs, so
        /// any difference in layout comes from the control.
        /// </summary>
        public virtual bool PrintImageDialogFit() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("PrintImageDialogFit", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.PrintImageDialogFit();
        }
        
        /// <summary>
        /// The four floats go through in the order left, top, width, height. The units they are
        /// measured in are defined by the control, not converted here.
        /// </summary>
        public virtual bool PrintImageDialogBySize(float nDstLeft, float nDstTop, float nWidth, float nHeight) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("PrintImageDialogBySize", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.PrintImageDialogBySize(nDstLeft, nDstTop, nWidth, nHeight);
        }
        
        /// <summary>
        /// Returns nothing, so a failed print can only show up as an exception from the control.
        /// Unlike the bool-returning variants, there is no result to test.
        /// </summary>
        public virtual void PrintImage() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("PrintImage", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.PrintImage();
        }
        
        /// <summary>
        /// Has the same void shape as PrintImage, so the caller gets no success flag.
        /// </summary>
        public virtual void PrintImageFit() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("PrintImageFit", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.PrintImageFit();
        }
        
        /// <summary>
        /// Sends the job to the printer named by sPrinterName. The name string is forwarded as
        /// given, including null or empty.
        /// </summary>
        public virtual bool PrintImage2Printer(string sPrinterName) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("PrintImage2Printer", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.PrintImage2Printer(sPrinterName);
        }
        
        /// <summary>
        /// The bool from the control is the only sign of whether the name was accepted. Callers
        /// that skip the check may go on printing to the previous printer.
        /// </summary>
        public virtual bool PrintSetActivePrinter(string sPrinterName) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("PrintSetActivePrinter", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.PrintSetActivePrinter(sPrinterName);
        }
        
        /// <summary>
        /// The same rectangle order as PrintImageDialogBySize, without the dialog and without a
        /// result.
        /// </summary>
        public virtual void PrintImageBySize(float nDstLeft, float nDstTop, float nWidth, float nHeight) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("PrintImageBySize", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.PrintImageBySize(nDstLeft, nDstTop, nWidth, nHeight);
        }
        
        /// <summary>
        /// The printer name comes first, followed by the same left, top, width and height order
        /// used by the other BySize calls.
        /// </summary>
        public virtual bool PrintImageBySize2Printer(string sPrinterName, float nDstLeft, float nDstTop, float nWidth, float nHeight) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("PrintImageBySize2Printer", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.PrintImageBySize2Printer(sPrinterName, nDstLeft, nDstTop, nWidth, nHeight);
        }
        
        /// <summary>
        /// nPaperSize is a code the control interprets. It is forwarded without checking.
        /// </summary>
        public virtual void PrintSetStdPaperSize(int nPaperSize) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("PrintSetStdPaperSize", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.PrintSetStdPaperSize(nPaperSize);
        }
        
        /// <summary>
        /// The width comes before the height. Swapping them gives the transposed paper size,
        /// because nothing here checks which one is larger.
        /// </summary>
        public virtual void PrintSetUserPaperSize(float nPaperWidth, float nPaperHeight) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("PrintSetUserPaperSize", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.PrintSetUserPaperSize(nPaperWidth, nPaperHeight);
        }
        
        /// <summary>
        /// The value from the control is cast explicitly to float before it is returned.
        /// </summary>
        public virtual float PrintGetPaperHeight() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("PrintGetPaperHeight", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // The explicit cast keeps the public signature float whatever numeric type the
            // control's call returns.
            return ((float)(this.ocx.PrintGetPaperHeight()));
        }
        
        /// <summary>
        /// Mirrors PrintGetPaperHeight, with the same float cast.
        /// </summary>
        public virtual float PrintGetPaperWidth() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("PrintGetPaperWidth", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ((float)(this.ocx.PrintGetPaperWidth()));
        }
        
        /// <summary>
        /// Returns the alignment code that PrintSetImageAlignment sets, as a raw int.
        /// </summary>
        public virtual int PrintGetImageAlignment() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("PrintGetImageAlignment", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.PrintGetImageAlignment();
        }
        
        /// <summary>
        /// Forwards the code unchanged. Reading it back with PrintGetImageAlignment shows the value
        /// the control kept.
        /// </summary>
        public virtual void PrintSetImageAlignment(int nImageAlignment) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("PrintSetImageAlignment", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.PrintSetImageAlignment(nImageAlignment);
        }
        
        /// <summary>
        /// The flag goes straight to the control. This wrapper remembers nothing about it.
        /// </summary>
        public virtual void PrintSetAutoRotation(bool bAutoRotation) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("PrintSetAutoRotation", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.PrintSetAutoRotation(bAutoRotation);
        }
        
        /// <summary>
        /// Returns the current paper size as an int code, the same kind of value that
        /// PrintSetStdPaperSize takes.
        /// </summary>
        public virtual int PrintGetPaperSize() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("PrintGetPaperSize", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.PrintGetPaperSize();
        }
        
        /// <summary>
        /// Both parameters are ref. Their current values travel to the control, and the values the
        /// control writes are visible in the caller's variables after the call returns. Pass
        /// variables, not constants.
        /// </summary>
        public virtual void PrintGetMargins(ref float nLeftMargin, ref float nTopMargin) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("PrintGetMargins", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // ref is kept on the forwarded call, so the caller's variables are the ones the
            // control updates.
            this.ocx.PrintGetMargins(ref nLeftMargin, ref nTopMargin);
        }
        
        /// <summary>
        /// Reports the outcome as a status enum instead of throwing. Callers must inspect the
        /// returned value, because an unsuccessful status leaves no other trace.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus Rotate(GdPicturePro5.RotateFlipType nRotation) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("Rotate", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.Rotate(nRotation);
        }
        
        /// <summary>
        /// The first of four angle variants that share the same name stem. The BackColor forms add
        /// a fill color, and the Center forms go to a differently named control call. All four
        /// return a status the caller has to check.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus RotateAnglePreserveDimentions(float nAngle) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("RotateAnglePreserveDimentions", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.RotateAnglePreserveDimentions(nAngle);
        }
        
        /// <summary>
        /// nBackColor is forwarded alongside the angle.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus RotateAnglePreserveDimentionsBackColor(float nAngle, GdPicturePro5.Colors nBackColor) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("RotateAnglePreserveDimentionsBackColor", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.RotateAnglePreserveDimentionsBackColor(nAngle, nBackColor);
        }
        
        /// <summary>
        /// Takes only the angle, like RotateAnglePreserveDimentions, but invokes the Center call on
        /// the control.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus RotateAnglePreserveDimentionsCenter(float nAngle) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("RotateAnglePreserveDimentionsCenter", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.RotateAnglePreserveDimentionsCenter(nAngle);
        }
        
        /// <summary>
        /// Combines the Center call with an explicit background color.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus RotateAnglePreserveDimentionsCenterBackColor(float nAngle, GdPicturePro5.Colors nBackColor) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("RotateAnglePreserveDimentionsCenterBackColor", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.RotateAnglePreserveDimentionsCenterBackColor(nAngle, nBackColor);
        }
        
        /// <summary>
        /// The angle goes through as a float, so fractional degrees such as 12.5 reach the control
        /// unrounded.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus RotateAngle(float nAngle) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("RotateAngle", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.RotateAngle(nAngle);
        }
        
        /// <summary>
        /// Sets only the vertical value. Nothing in this class sets a matching horizontal value.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus SetVerticalResolution(float nVerticalresolution) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("SetVerticalResolution", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SetVerticalResolution(nVerticalresolution);
        }
        
        /// <summary>
        /// The count works as the loop bound when stepping through frames with GifSelectFrame.
        /// </summary>
        public virtual int GifGetFrameCount() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("GifGetFrameCount", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GifGetFrameCount();
        }
        
        /// <summary>
        /// Unlike the other GIF calls here, this one takes an nImageID, so it addresses an image by
        /// its ID.
        /// </summary>
        public virtual int GifGetLoopCount(int nImageID) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("GifGetLoopCount", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GifGetLoopCount(nImageID);
        }
        
        /// <summary>
        /// The array is passed by ref, so the control may fill it or replace it with a new one.
        /// Read the frame delays from the caller's variable after the call, not from an earlier
        /// copy.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus GifGetFrameDelay(ref System.Array arFrameDelay) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("GifGetFrameDelay", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GifGetFrameDelay(ref arFrameDelay);
        }
        
        /// <summary>
        /// nFrame is unchecked. A value outside the range given by GifGetFrameCount yields whatever
        /// status the control returns.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus GifSelectFrame(int nFrame) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("GifSelectFrame", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GifSelectFrame(nFrame);
        }
        
        /// <summary>
        /// The parameterless overload always uses GdPicturePro5.Colors.Black, so
        /// GifSetTransparency() behaves the same as GifSetTransparency(Colors.Black).
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus GifSetTransparency() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("GifSetTransparency", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GifSetTransparency(GdPicturePro5.Colors.Black);
        }
        
        public virtual GdPicturePro5.GdPictureStatus GifSetTransparency(GdPicturePro5.Colors nColorARGB) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("GifSetTransparency", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GifSetTransparency(nColorARGB);
        }
        
        /// <summary>
        /// The device context handle and the coordinates are all plain ints. A handle is passed as
        /// its 32-bit integer value, and the int result comes from the control.
        /// </summary>
        public virtual int GifDisplayAnimatedGif(int nHDC, int nDstLeft, int nDstTop, int nWidth, int nHeight) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("GifDisplayAnimatedGif", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GifDisplayAnimatedGif(nHDC, nDstLeft, nDstTop, nWidth, nHeight);
        }
        
        /// <summary>
        /// Returns the ID the control assigns to the copy. The source ID nImageID stays valid, and
        /// both images exist afterwards.
        /// </summary>
        public virtual int CreateClonedImage(int nImageID) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("CreateClonedImage", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.CreateClonedImage(nImageID);
        }
        
        /// <summary>
        /// Has the same parameter and return shape as CreateClonedImage. Only the control call
        /// differs.
        /// </summary>
        public virtual int CreateClonedImageI(int nImageID) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("CreateClonedImageI", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.CreateClonedImageI(nImageID);
        }
        
        /// <summary>
        /// Has the same parameter and return shape as CreateClonedImage. Only the control call
        /// differs.
        /// </summary>
        public virtual int CreateClonedImageARGB(int nImageID) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("CreateClonedImageARGB", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.CreateClonedImageARGB(nImageID);
        }
        
        /// <summary>
        /// The source rectangle is given as left, top, width and height in ints. For example, (id,
        /// 10, 20, 100, 50) asks for the 100 by 50 area whose top-left corner is at 10, 20.
        /// </summary>
        public virtual int CreateClonedImageArea(int nImageID, int nSrcLeft, int nSrcTop, int nWidth, int nHeight) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("CreateClonedImageArea", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.CreateClonedImageArea(nImageID, nSrcLeft, nSrcTop, nWidth, nHeight);
        }
        
        /// <summary>
        /// The byte array is passed by ref and may be changed or replaced by the control. The int
        /// result is the new image's ID.
        /// </summary>
        public virtual int CreateImageFromByteArray(ref System.Array arBytes) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("CreateImageFromByteArray", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.CreateImageFromByteArray(ref arBytes);
        }
        
        /// <summary>
        /// Has the same ref array shape as CreateImageFromByteArray, but forwards to the
        /// ICM-suffixed control call.
        /// </summary>
        public virtual int CreateImageFromByteArrayICM(ref System.Array arBytes) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("CreateImageFromByteArrayICM", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.CreateImageFromByteArrayICM(ref arBytes);
        }
        
        /// <summary>
        /// Takes no input. What is read from the clipboard is entirely up to the control.
        /// </summary>
        public virtual int CreateImageFromClipboard() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("CreateImageFromClipboard", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.CreateImageFromClipboard();
        }
        
        /// <summary>
        /// The DIB is given as an int value and forwarded unchanged.
        /// </summary>
        public virtual int CreateImageFromDIB(int nDib) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("CreateImageFromDIB", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.CreateImageFromDIB(nDib);
        }
        
        /// <summary>
        /// Another int-valued handle, forwarded unchanged like the DIB above.
        /// </summary>
        public virtual int CreateImageFromGdiPlusImage(int nGdiPlusImage) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("CreateImageFromGdiPlusImage", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.CreateImageFromGdiPlusImage(nGdiPlusImage);
        }
        
        /// <summary>
        /// The path string goes to the control unchanged. Relative paths resolve wherever the
        /// control resolves them.
        /// </summary>
        public virtual int CreateImageFromFile(string sFilePath) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("CreateImageFromFile", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.CreateImageFromFile(sFilePath);
        }
        
        /// <summary>
        /// The ICM-suffixed counterpart of CreateImageFromFile, with the same path handling.
        /// </summary>
        public virtual int CreateImageFromFileICM(string sFilePath) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("CreateImageFromFileICM", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.CreateImageFromFileICM(sFilePath);
        }
        
        /// <summary>
        /// hBitmap is carried as an int and forwarded unchanged.
        /// </summary>
        public virtual int CreateImageFromHBitmap(int hBitmap) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("CreateImageFromHBitmap", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.CreateImageFromHBitmap(hBitmap);
        }
        
        /// <summary>
        /// hicon is carried as an int and forwarded unchanged.
        /// </summary>
        public virtual int CreateImageFromHICON(int hicon) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("CreateImageFromHICON", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.CreateImageFromHICON(hicon);
        }
        
        /// <summary>
        /// The parameterless overload always passes a window handle of 0, so it is equivalent to
        /// calling CreateImageFromHwnd(0).
        /// </summary>
        public virtual int CreateImageFromHwnd() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("CreateImageFromHwnd", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.CreateImageFromHwnd(0);
        }
        
        public virtual int CreateImageFromHwnd(int hwnd) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("CreateImageFromHwnd", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.CreateImageFromHwnd(hwnd);
        }
        
        /// <summary>
        /// oPicture is typed as object, so no type check happens before the control receives it.
        /// </summary>
        public virtual int CreateImageFromPicture(object oPicture) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("CreateImageFromPicture", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.CreateImageFromPicture(oPicture);
        }
        
        /// <summary>
        /// oStream is typed as object and handed over as is. The control decides what it accepts.
        /// </summary>
        public virtual int CreateImageFromStream(object oStream) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("CreateImageFromStream", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.CreateImageFromStream(oStream);
        }
        
        /// <summary>
        /// The ICM-suffixed counterpart of CreateImageFromStream.
        /// </summary>
        public virtual int CreateImageFromStreamICM(object oStream) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("CreateImageFromStreamICM", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.CreateImageFromStreamICM(oStream);
        }
        
        /// <summary>
        /// sImageString is forwarded unchanged. How it is interpreted is up to the control.
        /// </summary>
        public virtual int CreateImageFromString(string sImageString) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("CreateImageFromString", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.CreateImageFromString(sImageString);
        }
        
        /// <summary>
        /// The ICM-suffixed counterpart of CreateImageFromString.
        /// </summary>
        public virtual int CreateImageFromStringICM(string sImageString) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("CreateImageFromStringICM", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.CreateImageFromStringICM(sImageString);
        }
        
        /// <summary>
        /// Unlike every other member here, this overload calls the control through reflection
        /// instead of a direct call. Its two arguments are padded out to match the five-parameter
        /// form.
        /// </summary>
        public virtual int CreateImageFromFTP(string sHost, string sPath) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("CreateImageFromFTP", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
// The order must match the five-parameter signature: host, path, login, password, port. Here the
// login and password are empty strings and the port is 21.
object[] paramsArray = new object[] {
                sHost,
                sPath,
                "",
                "",
                21};
            // The method is looked up by name on the interface type each time this overload runs.
            // Nothing is cached between calls.
            Type t = typeof(GdPicturePro5._Imaging);
            System.Reflection.MethodInfo method = t.GetMethod("CreateImageFromFTP");
			// Invoke returns an object, and the int cast unboxes it. Errors raised by the control
			// arrive wrapped in System.Reflection.TargetInvocationException, which differs from
			// the direct overload below.
			return ((int)(method.Invoke(this.ocx, paramsArray)));
        }
        
        /// <summary>
        /// The full form forwards all five values directly. Callers pass their own login, password
        /// and port.
        /// </summary>
        public virtual int CreateImageFromFTP(string sHost, string sPath, string sLogin, string sPassword, int nFTPPort) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("CreateImageFromFTP", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.CreateImageFromFTP(sHost, sPath, sLogin, sPassword, nFTPPort);
        }
        
        /// <summary>
        /// The short overload always uses port 80. For example, CreateImageFromURL(h, p) equals
        /// CreateImageFromURL(h, p, 80).
        /// </summary>
        public virtual int CreateImageFromURL(string sHost, string sPath) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("CreateImageFromURL", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.CreateImageFromURL(sHost, sPath, 80);
        }
        
        /// <summary>
        /// nHTTPPort is passed as given, with no range check.
        /// </summary>
        public virtual int CreateImageFromURL(string sHost, string sPath, int nHTTPPort) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("CreateImageFromURL", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.CreateImageFromURL(sHost, sPath, nHTTPPort);
        }
        
        /// <summary>
        /// The two-argument overload always fills in a bit depth of 32 and a black background.
        /// CreateNewImage(640, 480) therefore matches CreateNewImage(640, 480, 32, Colors.Black).
        /// </summary>
        public virtual int CreateNewImage(int nWidth, int nHeight) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("CreateNewImage", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.CreateNewImage(nWidth, nHeight, 32, GdPicturePro5.Colors.Black);
        }
        
        /// <summary>
        /// nBitDepth is a short. The width, height, depth and color are forwarded without
        /// validation, and the return value is the new image's ID.
        /// </summary>
        public virtual int CreateNewImage(int nWidth, int nHeight, short nBitDepth, GdPicturePro5.Colors nBackColor) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("CreateNewImage", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.CreateNewImage(nWidth, nHeight, nBitDepth, nBackColor);
        }
        
        /// <summary>
        /// Returns nothing, so an ID the control does not know about cannot be detected here.
        /// </summary>
        public virtual void SetNativeImage(int nImageID) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("SetNativeImage", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.SetNativeImage(nImageID);
        }
        
        /// <summary>
        /// Builds an ADR template from a file path. The returned int is the template ID that
        /// ADRAddImageToTemplate, ADRSetTemplateTag and ADRDeleteTemplate take.
        /// </summary>
        public virtual int ADRCreateTemplateFromFile(string sFilePath) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("ADRCreateTemplateFromFile", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.ADRCreateTemplateFromFile(sFilePath);
        }
        
        /// <summary>
        /// The ICM-suffixed counterpart of ADRCreateTemplateFromFile, returning a template ID the
        /// same way.
        /// </summary>
        public virtual int ADRCreateTemplateFromFileICM(string sFilePath) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("ADRCreateTemplateFromFileICM", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.ADRCreateTemplateFromFileICM(sFilePath);
        }
        
        /// <summary>
        /// Builds a template from an image ID returned by one of the Create methods, rather than
        /// from a file.
        /// </summary>
        public virtual int ADRCreateTemplateFromGdPictureImage(int nImageID) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("ADRCreateTemplateFromGdPictureImage", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.ADRCreateTemplateFromGdPictureImage(nImageID);
        }
        
        /// <summary>
        /// Needs both a template ID from the ADR create calls and an image ID. The result is a
        /// status, not a bool.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus ADRAddImageToTemplate(int nTemplateID, int nImageID) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("ADRAddImageToTemplate", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.ADRAddImageToTemplate(nTemplateID, nImageID);
        }
        
        /// <summary>
        /// After a successful delete, the ID should not be passed to the other template calls. The
        /// bool reports the control's outcome.
        /// </summary>
        public virtual bool ADRDeleteTemplate(int nTemplateID) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("ADRDeleteTemplate", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.ADRDeleteTemplate(nTemplateID);
        }
        
        /// <summary>
        /// The tag string is stored by the control, and ADRGetTemplateTag reads it back.
        /// </summary>
        public virtual bool ADRSetTemplateTag(int nTemplateID, string sTemplateTag) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("ADRSetTemplateTag", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.ADRSetTemplateTag(nTemplateID, sTemplateTag);
        }
        
        /// <summary>
        /// Loads template configuration from the named file. The bool is the control's success
        /// flag.
        /// </summary>
        public virtual bool ADRLoadTemplateConfig(string sFileConfig) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("ADRLoadTemplateConfig", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.ADRLoadTemplateConfig(sFileConfig);
        }
        
        /// <summary>
        /// Writes the control's current template configuration to the named file.
        /// ADRLoadTemplateConfig can read it back later.
        /// </summary>
        public virtual bool ADRSaveTemplateConfig(string sFileConfig) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("ADRSaveTemplateConfig", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.ADRSaveTemplateConfig(sFileConfig);
        }
        
        /// <summary>
        /// Returns whatever the control holds for the tag of this template ID.
        /// </summary>
        public virtual string ADRGetTemplateTag(int nTemplateID) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("ADRGetTemplateTag", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.ADRGetTemplateTag(nTemplateID);
        }
        
        /// <summary>
        /// Together with ADRGetTemplateID, this lets a caller walk every template: loop a position
        /// up to this count and turn each position into an ID.
        /// </summary>
        public virtual int ADRGetTemplateCount() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("ADRGetTemplateCount", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.ADRGetTemplateCount();
        }
        
        /// <summary>
        /// nTemplateNo is a position, not an ID. The returned value is the ID the other template
        /// calls expect.
        /// </summary>
        public virtual int ADRGetTemplateID(int nTemplateNo) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("ADRGetTemplateID", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.ADRGetTemplateID(nTemplateNo);
        }
        
        /// <summary>
        /// Returns the ID of the template the control judges closest to the given image. The caller
        /// receives the ID only, not a score.
        /// </summary>
        public virtual int ADRGetCloserTemplateForGdPictureImage(int nImageID) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("ADRGetCloserTemplateForGdPictureImage", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.ADRGetCloserTemplateForGdPictureImage(nImageID);
        }
        
        /// <summary>
        /// Works like ADRGetCloserTemplateForGdPictureImage, but takes a file path instead of an
        /// image ID.
        /// </summary>
        public virtual int ADRGetCloserTemplateForFile(string sFilePath) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("ADRGetCloserTemplateForFile", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.ADRGetCloserTemplateForFile(sFilePath);
        }
    }
}

#pragma warning restore 1591
