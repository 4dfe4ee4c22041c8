/*
 * Exposes the hosted imaging component's multi-page TIFF, PDF-building and raster drawing calls as
 * virtual members of a Windows Forms AxHost control, so managed code reaches them through the
 * control rather than the raw interface. Every method below first checks the ocx field; if it is
 * null it throws AxHost.InvalidActiveXStateException with its own name and MethodInvoke, otherwise
 * it forwards its arguments to the same-named call on ocx and returns that result. Shorter
 * overloads fill the trailing parameters with fixed defaults before forwarding. Two of them,
 * PdfNewPdf and PdfCreateFromMultipageTIFF, call through reflection on the _Imaging interface
 * instead of calling ocx directly. The wrapper keeps no state of its own: image identifiers, open
 * PDF and TIFF documents and the current page all live inside the component, so any required call
 * order is the component's and none is enforced here.
 */
namespace AxGdPicturePro5
{
    using System;
    using System.Windows.Forms;
    using System.Drawing;
    using GdPicturePro5;

    public partial class AxImaging : System.Windows.Forms.AxHost
    {
        /// <summary>
        /// Forwards the int argument unchanged and returns the component's int result; nothing is
        /// validated or converted on the managed side.
        /// </summary>
        public virtual int ADRGetCloserTemplateForFileICM(int sFilePath)
        {
            // This null check is the guard every method below repeats: calling any member before
            // ocx is set fails with InvalidActiveXStateException naming the method, rather than
            // with a NullReferenceException from the forwarding line.
            if (ocx == null)
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ADRGetCloserTemplateForFileICM", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            
            // The result is returned exactly as the component produced it, so its meaning,
            // including any failure value, comes from the component.
            return ocx.ADRGetCloserTemplateForFileICM(sFilePath);
        }

        /// <summary>
        /// Takes no arguments, so whatever relevance it reports comes from state the component kept
        /// from an earlier call, not from anything passed in here.
        /// </summary>
        public virtual double ADRGetLastRelevance()
        {
            if (ocx == null)
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ADRGetLastRelevance", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            
            // The cast converts whatever numeric type the interface returns to double; the value
            // itself is not rescaled.
            return (double)ocx.ADRGetLastRelevance();
        }

        /// <summary>
        /// Returns the component's int unchanged; the page methods below take an int nImageID, and
        /// this class keeps no table of such identifiers, so the caller must hold on to the
        /// returned value.
        /// </summary>
        public virtual int TiffCreateMultiPageFromFile(string sFilePath)
        {
            if (ocx == null)
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TiffCreateMultiPageFromFile", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            
            return ocx.TiffCreateMultiPageFromFile(sFilePath);
        }

        /// <summary>
        /// Same path as TiffCreateMultiPageFromFile, but it forwards to the ICM-suffixed call on
        /// ocx; both take only the path string.
        /// </summary>
        public virtual int TiffCreateMultiPageFromFileICM(string sFilePath)
        {
            if (ocx == null)
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TiffCreateMultiPageFromFileICM", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            
            return ocx.TiffCreateMultiPageFromFileICM(sFilePath);
        }

        /// <summary>
        /// Takes an existing image identifier instead of a path and returns the component's int,
        /// again with no tracking on the managed side.
        /// </summary>
        public virtual int TiffCreateMultiPageFromGdPictureImage(int nImageID)
        {
            if (ocx == null)
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TiffCreateMultiPageFromGdPictureImage", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            
            return ocx.TiffCreateMultiPageFromGdPictureImage(nImageID);
        }

        /// <summary>
        /// Returns the component's bool unchanged; an unknown nImageID is passed through as-is.
        /// </summary>
        public virtual bool TiffIsMultiPage(int nImageID)
        {
            if (ocx == null)
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TiffIsMultiPage", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            
            return ocx.TiffIsMultiPage(nImageID);
        }

        /// <summary>
        /// Appends to the image identified by nImageID; on success or failure the outcome is
        /// reported only through the returned GdPictureStatus, since nothing here throws once ocx
        /// is set.
        /// </summary>
        public virtual GdPictureStatus TiffAppendPageFromFile(int nImageID, string sFilePath)
        {
            if (ocx == null)
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TiffAppendPageFromFile", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            
            return ocx.TiffAppendPageFromFile(nImageID, sFilePath);
        }

        /// <summary>
        /// Both arguments are image identifiers: nImageID is the target and nAddImageID the image
        /// added to it, and they go to the component in that order.
        /// </summary>
        public virtual GdPictureStatus TiffAppendPageFromGdPictureImage(int nImageID, int nAddImageID)
        {
            if (ocx == null)
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TiffAppendPageFromGdPictureImage", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            
            return ocx.TiffAppendPageFromGdPictureImage(nImageID, nAddImageID);
        }

        /// <summary>
        /// nPosition is forwarded unchanged; whether positions count from zero or one, and what
        /// happens when it is past the end, is decided by the component.
        /// </summary>
        public virtual GdPictureStatus TiffInsertPageFromFile(int nImageID, int nPosition, string sFilePath)
        {
            if (ocx == null)
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TiffInsertPageFromFile", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            
            return ocx.TiffInsertPageFromFile(nImageID, nPosition, sFilePath);
        }

        /// <summary>
        /// Same argument order as TiffInsertPageFromFile with the path replaced by a second image
        /// identifier, nAddImageID.
        /// </summary>
        public virtual GdPictureStatus TiffInsertPageFromGdPictureImage(int nImageID, int nPosition, int nAddImageID)
        {
            if (ocx == null)
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TiffInsertPageFromGdPictureImage", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            
            return ocx.TiffInsertPageFromGdPictureImage(nImageID, nPosition, nAddImageID);
        }

        /// <summary>
        /// Both page numbers are passed through unchecked, so equal or out-of-range values reach
        /// the component unchanged.
        /// </summary>
        public virtual GdPictureStatus TiffSwapPages(int nImageID, int nPage1, int nPage2)
        {
            if (ocx == null)
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TiffSwapPages", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            
            return ocx.TiffSwapPages(nImageID, nPage1, nPage2);
        }

        /// <summary>
        /// Deletes by page number; any shift of later page numbers after deletion happens inside
        /// the component, so callers deleting several pages must account for it themselves.
        /// </summary>
        public virtual GdPictureStatus TiffDeletePage(int nImageID, int nPage)
        {
            if (ocx == null)
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TiffDeletePage", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            
            return ocx.TiffDeletePage(nImageID, nPage);
        }

        /// <summary>
        /// Short overload: supplies TifCompression.TiffCompressLZW as the third argument, so
        /// TiffSaveMultiPageToFile(id, path) forwards the same call as TiffSaveMultiPageToFile(id,
        /// path, TifCompression.TiffCompressLZW).
        /// </summary>
        public virtual GdPictureStatus TiffSaveMultiPageToFile(int nImageID, string sFilePath)
        {
            if (ocx == null)
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TiffSaveMultiPageToFile", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            
            return ocx.TiffSaveMultiPageToFile(nImageID, sFilePath, TifCompression.TiffCompressLZW);
        }

        /// <summary>
        /// Full overload; the caller's compression mode reaches the component unchanged.
        /// </summary>
        public virtual GdPictureStatus TiffSaveMultiPageToFile(int nImageID, string sFilePath, TifCompression nModeCompression)
        {
            if (ocx == null)
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TiffSaveMultiPageToFile", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            
            return ocx.TiffSaveMultiPageToFile(nImageID, sFilePath, nModeCompression);
        }

        /// <summary>
        /// Returns the component's count unchanged; the wrapper does not cache it, so every call
        /// goes to the component.
        /// </summary>
        public virtual int TiffGetPageCount(int nImageID)
        {
            if (ocx == null)
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TiffGetPageCount", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            
            return ocx.TiffGetPageCount(nImageID);
        }

        /// <summary>
        /// Takes the image identifier and a page number; the selection it makes is held by the
        /// component, not here.
        /// </summary>
        public virtual GdPictureStatus TiffSelectPage(int nImageID, int nPage)
        {
            if (ocx == null)
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TiffSelectPage", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            
            return ocx.TiffSelectPage(nImageID, nPage);
        }

        /// <summary>
        /// Native multi-page writing is driven by three calls that take no shared handle here: this
        /// one opens with only a path, TiffAddToNativeMultiPage adds by image identifier, and
        /// TiffCloseNativeMultiPage takes no argument, so the open document is tracked inside the
        /// component. This short overload uses LZW compression.
        /// </summary>
        public virtual GdPictureStatus TiffSaveAsNativeMultiPage(string sFilePath)
        {
            if (ocx == null)
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TiffSaveAsNativeMultiPage", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            
            return ocx.TiffSaveAsNativeMultiPage(sFilePath, TifCompression.TiffCompressLZW);
        }

        /// <summary>
        /// Full overload of the native save; the compression mode is forwarded as given.
        /// </summary>
        public virtual GdPictureStatus TiffSaveAsNativeMultiPage(string sFilePath, TifCompression nModeCompression)
        {
            if (ocx == null)
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TiffSaveAsNativeMultiPage", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            
            return ocx.TiffSaveAsNativeMultiPage(sFilePath, nModeCompression);
        }

        /// <summary>
        /// Takes no arguments, so it acts on whatever native multi-page document the component
        /// currently has open.
        /// </summary>
        public virtual GdPictureStatus TiffCloseNativeMultiPage()
        {
            if (ocx == null)
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TiffCloseNativeMultiPage", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            
            return ocx.TiffCloseNativeMultiPage();
        }

        /// <summary>
        /// Adds one image, by identifier, to the native multi-page document the component has open.
        /// </summary>
        public virtual GdPictureStatus TiffAddToNativeMultiPage(int nImageID)
        {
            if (ocx == null)
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TiffAddToNativeMultiPage", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            
            return ocx.TiffAddToNativeMultiPage(nImageID);
        }

        /// <summary>
        /// Short overload defaulting compression to TifCompression.TiffCompressLZW; the two sources
        /// and the destination are passed in the same order they are received.
        /// </summary>
        public virtual GdPictureStatus TiffMerge2Files(string sFilePath1, string sFilePath2, string sFileDest)
        {
            if (ocx == null)
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TiffMerge2Files", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);

            return ocx.TiffMerge2Files(sFilePath1, sFilePath2, sFileDest, TifCompression.TiffCompressLZW);
        }

        /// <summary>
        /// Full overload; all three paths and the compression mode go straight to the component.
        /// </summary>
        public virtual GdPictureStatus TiffMerge2Files(string sFilePath1, string sFilePath2, string sFileDest, TifCompression nModeCompression)
        {
            if (ocx == null)
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TiffMerge2Files", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);

            return ocx.TiffMerge2Files(sFilePath1, sFilePath2, sFileDest, nModeCompression);
        }

        /// <summary>
        /// The array is passed by ref into the component, so if the call replaces the array
        /// reference, the caller's variable holds the new reference after return. This overload
        /// uses LZW compression.
        /// </summary>
        public virtual GdPictureStatus TiffMergeFiles(ref Array sFilesPath, string sFileDest)
        {
            if (ocx == null)
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TiffMergeFiles", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            
            return ocx.TiffMergeFiles(ref sFilesPath, sFileDest, TifCompression.TiffCompressLZW);
        }

        /// <summary>
        /// Same by-ref handling of sFilesPath as the short overload, with the caller's compression
        /// mode.
        /// </summary>
        public virtual GdPictureStatus TiffMergeFiles(ref Array sFilesPath, string sFileDest, TifCompression nModeCompression)
        {
            if (ocx == null)
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TiffMergeFiles", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            
            return ocx.TiffMergeFiles(ref sFilesPath, sFileDest, nModeCompression);
        }

        /// <summary>
        /// Short overload defaulting both bBold and bItalic to false; the returned int is handed
        /// back unchanged and no font table is kept on the managed side.
        /// </summary>
        public virtual int PdfAddFont(string sFontName)
        {
            if (ocx == null)
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PdfAddFont", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            
            return ocx.PdfAddFont(sFontName, false, false);
        }

        /// <summary>
        /// Full overload; the style flags are forwarded as given.
        /// </summary>
        public virtual int PdfAddFont(string sFontName, bool bBold, bool bItalic)
        {
            if (ocx == null)
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PdfAddFont", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            
            return ocx.PdfAddFont(sFontName, bBold, bItalic);
        }

        /// <summary>
        /// Returns the component's int for the added image; PdfDrawImage, PdfGetImageWidth and
        /// PdfGetImageHeight take an int nPdfImageNo, and this class does not map between the two.
        /// </summary>
        public virtual int PdfAddImageFromFile(string sImagePath)
        {
            if (ocx == null)
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PdfAddImageFromFile", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            
            return ocx.PdfAddImageFromFile(sImagePath);
        }

        /// <summary>
        /// Same as PdfAddImageFromFile but takes an existing image identifier instead of a path.
        /// </summary>
        public virtual int PdfAddImageFromGdPictureImage(int nImageID)
        {
            if (ocx == null)
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PdfAddImageFromGdPictureImage", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            
            return ocx.PdfAddImageFromGdPictureImage(nImageID);
        }

        /// <summary>
        /// Short overload: the arc is forwarded with start angle 0, end angle 360, ratio 1f, bPie
        /// false and colour 0. For example, PdfDrawArc(10, 20, 5, 1) forwards (10, 20, 5, 1, 0,
        /// 360, 1f, false, 0).
        /// </summary>
        public virtual void PdfDrawArc(float nDstX, float nDstY, float nRay, float nBorderWidth)
        {
            if (ocx == null)
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PdfDrawArc", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            
            ocx.PdfDrawArc((float)nDstX, (float)nDstY, (float)nRay, (float)nBorderWidth, 0, 360, 1f, false, 0);
        }

        /// <summary>
        /// Full overload; angles are ints and the ratio a float, all passed through without range
        /// checks.
        /// </summary>
        public virtual void PdfDrawArc(float nDstX, float nDstY, float nRay, float nBorderWidth, int nStartAngle, int nEndAngle, float nRatio, bool bPie, int nRGBColor)
        {
            if (ocx == null)
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PdfDrawArc", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            
            ocx.PdfDrawArc((float)nDstX, (float)nDstY, (float)nRay, (float)nBorderWidth, nStartAngle, nEndAngle, (float)nRatio, bPie, nRGBColor);
        }

        /// <summary>
        /// Returns nothing, so any failure to draw is not reported to the caller through this
        /// wrapper.
        /// </summary>
        public virtual void PdfDrawImage(int nPdfImageNo, float nDstX, float nDstY, float nWidth, float nHeight)
        {
            if (ocx == null)
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PdfDrawImage", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            
            ocx.PdfDrawImage(nPdfImageNo, (float)nDstX, (float)nDstY, (float)nWidth, (float)nHeight);
        }

        /// <summary>
        /// The cast converts the interface's return to float; the value is returned in whatever
        /// units the component uses.
        /// </summary>
        public virtual float PdfGetImageHeight(int nPdfImageNo)
        {
            if (ocx == null)
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PdfGetImageHeight", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            
            return (float)ocx.PdfGetImageHeight(nPdfImageNo);
        }

        /// <summary>
        /// Width counterpart of PdfGetImageHeight, with the same conversion to float.
        /// </summary>
        public virtual float PdfGetImageWidth(int nPdfImageNo)
        {
            if (ocx == null)
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PdfGetImageWidth", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            
            return (float)ocx.PdfGetImageWidth(nPdfImageNo);
        }

        /// <summary>
        /// Short overload filling nRGBColor with 0 and nRay with 0f. The PDF drawing calls take
        /// their colour as a plain int, while the raster Draw methods further down take a
        /// GdPicturePro5.Colors value, so colours are not passed the same way in the two groups.
        /// </summary>
        public virtual void PdfDrawFillRectangle(float nDstX, float nDstY, float nWidth, float nHeight, float nBorderWidth)
        {
            if (ocx == null)
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PdfDrawFillRectangle", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            
            ocx.PdfDrawFillRectangle((float)nDstX, (float)nDstY, (float)nWidth, (float)nHeight, (float)nBorderWidth, 0, 0f);
        }

        /// <summary>
        /// Full overload; colour and nRay are forwarded as given.
        /// </summary>
        public virtual void PdfDrawFillRectangle(float nDstX, float nDstY, float nWidth, float nHeight, float nBorderWidth, int nRGBColor, float nRay)
        {
            if (ocx == null)
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PdfDrawFillRectangle", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            
            ocx.PdfDrawFillRectangle((float)nDstX, (float)nDstY, (float)nWidth, (float)nHeight, (float)nBorderWidth, nRGBColor, (float)nRay);
        }

        /// <summary>
        /// Short overload forwarding colour 0.
        /// </summary>
        public virtual void PdfDrawCircle(float nDstX, float nDstY, float nRay, float nBorderWidth)
        {
            if (ocx == null)
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PdfDrawCircle", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            
            ocx.PdfDrawCircle((float)nDstX, (float)nDstY, (float)nRay, (float)nBorderWidth, 0);
        }

        /// <summary>
        /// Full overload; the int colour is passed through unchanged.
        /// </summary>
        public virtual void PdfDrawCircle(float nDstX, float nDstY, float nRay, float nBorderWidth, int nRGBColor)
        {
            if (ocx == null)
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PdfDrawCircle", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            
            ocx.PdfDrawCircle((float)nDstX, (float)nDstY, (float)nRay, (float)nBorderWidth, nRGBColor);
        }

        /// <summary>
        /// Filled-circle short overload, also forwarding colour 0.
        /// </summary>
        public virtual void PdfDrawFillCircle(float nDstX, float nDstY, float nRay, float nBorderWidth)
        {
            if (ocx == null)
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PdfDrawFillCircle", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            
            ocx.PdfDrawFillCircle((float)nDstX, (float)nDstY, (float)nRay, (float)nBorderWidth, 0);
        }

        /// <summary>
        /// Full overload with caller-supplied colour.
        /// </summary>
        public virtual void PdfDrawFillCircle(float nDstX, float nDstY, float nRay, float nBorderWidth, int nRGBColor)
        {
            if (ocx == null)
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PdfDrawFillCircle", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            
            ocx.PdfDrawFillCircle((float)nDstX, (float)nDstY, (float)nRay, (float)nBorderWidth, nRGBColor);
        }

        /// <summary>
        /// Short overload: the three points and border width are forwarded in order, with colour 0
        /// appended.
        /// </summary>
        public virtual void PdfDrawCurve(float nDstX1, float nDstY1, float nDstX2, float nDstY2, float nDstX3, float nDstY3, float nBorderWidth)
        {
            if (ocx == null)
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PdfDrawCurve", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            
            ocx.PdfDrawCurve((float)nDstX1, (float)nDstY1, (float)nDstX2, (float)nDstY2, (float)nDstX3, (float)nDstY3, (float)nBorderWidth, 0);
        }

        /// <summary>
        /// Full overload; the same three points plus the caller's colour.
        /// </summary>
        public virtual void PdfDrawCurve(float nDstX1, float nDstY1, float nDstX2, float nDstY2, float nDstX3, float nDstY3, float nBorderWidth, int nRGBColor)
        {
            if (ocx == null)
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PdfDrawCurve", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            
            ocx.PdfDrawCurve((float)nDstX1, (float)nDstY1, (float)nDstX2, (float)nDstY2, (float)nDstX3, (float)nDstY3, (float)nBorderWidth, nRGBColor);
        }

        /// <summary>
        /// Short overload forwarding colour 0 after the two end points and border width.
        /// </summary>
        public virtual void PdfDrawLine(float nDstX1, float nDstY1, float nDstX2, float nDstY2, float nBorderWidth)
        {
            if (ocx == null)
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PdfDrawLine", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            
            ocx.PdfDrawLine((float)nDstX1, (float)nDstY1, (float)nDstX2, (float)nDstY2, (float)nBorderWidth, 0);
        }

        /// <summary>
        /// Full overload with caller-supplied colour.
        /// </summary>
        public virtual void PdfDrawLine(float nDstX1, float nDstY1, float nDstX2, float nDstY2, float nBorderWidth, int nRGBColor)
        {
            if (ocx == null)
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PdfDrawLine", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            
            ocx.PdfDrawLine((float)nDstX1, (float)nDstY1, (float)nDstX2, (float)nDstY2, (float)nBorderWidth, nRGBColor);
        }

        /// <summary>
        /// Short overload: like PdfDrawFillRectangle, it defaults colour to 0 and nRay to 0f.
        /// </summary>
        public virtual void PdfDrawRectangle(float nDstX, float nDstY, float nWidth, float nHeight, float nBorderWidth)
        {
            if (ocx == null)
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PdfDrawRectangle", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            
            ocx.PdfDrawRectangle((float)nDstX, (float)nDstY, (float)nWidth, (float)nHeight, (float)nBorderWidth, 0, 0f);
        }

        /// <summary>
        /// Full overload; nRay is forwarded as a float with no range check.
        /// </summary>
        public virtual void PdfDrawRectangle(float nDstX, float nDstY, float nWidth, float nHeight, float nBorderWidth, int nRGBColor, float nRay)
        {
            if (ocx == null)
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PdfDrawRectangle", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            
            ocx.PdfDrawRectangle((float)nDstX, (float)nDstY, (float)nWidth, (float)nHeight, (float)nBorderWidth, nRGBColor, (float)nRay);
        }

        /// <summary>
        /// Short overload appending rotation 0; nFontID and nFontSize are forwarded as given.
        /// </summary>
        public virtual void PdfDrawText(float nDstX, float nDstY, string sText, int nFontID, int nFontSize)
        {
            if (ocx == null)
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PdfDrawText", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            
            ocx.PdfDrawText((float)nDstX, (float)nDstY, sText, nFontID, nFontSize, 0);
        }

        /// <summary>
        /// Full overload; nRotation is an int passed through unchanged.
        /// </summary>
        public virtual void PdfDrawText(float nDstX, float nDstY, string sText, int nFontID, int nFontSize, int nRotation)
        {
            if (ocx == null)
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PdfDrawText", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            
            ocx.PdfDrawText((float)nDstX, (float)nDstY, sText, nFontID, nFontSize, nRotation);
        }

        /// <summary>
        /// Measures text with the same font identifier and size arguments the text-drawing calls
        /// take, and converts the component's result to float.
        /// </summary>
        public virtual float PdfGetTextWidth(string sText, int nFontID, int nFontSize)
        {
            if (ocx == null)
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PdfGetTextWidth", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            
            return (float)ocx.PdfGetTextWidth(sText, nFontID, nFontSize);
        }

        /// <summary>
        /// nTextAlign is a bare int forwarded unchanged; its accepted values are defined by the
        /// component.
        /// </summary>
        public virtual void PdfDrawTextAlign(float nDstX, float nDstY, string sText, int nFontID, int nFontSize, int nTextAlign)
        {
            if (ocx == null)
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PdfDrawTextAlign", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            
            ocx.PdfDrawTextAlign((float)nDstX, (float)nDstY, sText, nFontID, nFontSize, nTextAlign);
        }

        /// <summary>
        /// Takes no arguments, so it closes whatever page the component currently has open; this
        /// wrapper does not track or enforce page order.
        /// </summary>
        public virtual void PdfEndPage()
        {
            if (ocx == null)
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PdfEndPage", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            
            ocx.PdfEndPage();
        }

        /// <summary>
        /// Reads the current page number from the component on every call; nothing is cached here.
        /// </summary>
        public virtual int PdfGetCurrentPage()
        {
            if (ocx == null)
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PdfGetCurrentPage", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            
            return ocx.PdfGetCurrentPage();
        }

        /// <summary>
        /// Returns the component's int unchanged.
        /// </summary>
        public virtual int PdfNewPage()
        {
            if (ocx == null)
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PdfNewPage", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            
            return ocx.PdfNewPage();
        }

        /// <summary>
        /// Short overload that calls the component through reflection instead of directly.
        /// </summary>
        public virtual bool PdfNewPdf(string sFilePath)
        {
            if (ocx == null)
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PdfNewPdf", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            
            // The five slots follow the full overload's parameter order: sFilePath, then sTitle,
            // sCreator, sAuthor and sProducer. Title and producer get empty strings, and creator
            // and author get the same fixed text.
            object[] args = new object[5];
            args[0] = sFilePath;
            args[1] = "";
            args[2] = "GdPicture ToolKit";
            args[3] = "GdPicture ToolKit";
            args[4] = "";
            // GetMethod with only a name needs exactly one public PdfNewPdf on the _Imaging
            // interface; if there were more than one, it would throw AmbiguousMatchException.
            Type _Imaging = typeof(GdPicturePro5._Imaging);
            System.Reflection.MethodInfo method = _Imaging.GetMethod("PdfNewPdf");
            // Invoke returns object, which is unboxed to bool. Unlike the direct call in the next
            // overload, an exception thrown by the component arrives wrapped in
            // TargetInvocationException.
            return (bool)method.Invoke(ocx, args);
        }

        /// <summary>
        /// Direct call; all metadata strings reach the component as given.
        /// </summary>
        public virtual bool PdfNewPdf(string sFilePath, string sTitle, string sCreator, string sAuthor, string sProducer)
        {
            if (ocx == null)
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PdfNewPdf", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            
            return ocx.PdfNewPdf(sFilePath, sTitle, sCreator, sAuthor, sProducer);
        }

        /// <summary>
        /// Short overload built like PdfNewPdf's: it calls through reflection with a six-slot
        /// argument array.
        /// </summary>
        public virtual GdPictureStatus PdfCreateFromMultipageTIFF(int nImageID, string sPdfFileDest)
        {
            if (ocx == null)
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PdfCreateFromMultipageTIFF", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            
            // The slots match the full overload's parameters: nImageID, sPdfFileDest, then title
            // and producer as empty strings and creator and author as the same fixed text. The int
            // is boxed into the object array.
            object[] args = new object[6];
            args[0] = nImageID;
            args[1] = sPdfFileDest;
            args[2] = "";
            args[3] = "GdPicture ToolKit";
            args[4] = "GdPicture ToolKit";
            args[5] = "";
            // The same single-match rule on GetMethod applies here for PdfCreateFromMultipageTIFF.
            Type _Imaging = typeof(GdPicturePro5._Imaging);
            System.Reflection.MethodInfo method = _Imaging.GetMethod("PdfCreateFromMultipageTIFF");
            // The boxed return is unboxed to GdPictureStatus; component exceptions surface wrapped
            // in TargetInvocationException, as in PdfNewPdf.
            return (GdPictureStatus)method.Invoke(ocx, args);
        }

        /// <summary>
        /// Direct-call overload with caller-supplied metadata.
        /// </summary>
        public virtual GdPictureStatus PdfCreateFromMultipageTIFF(int nImageID, string sPdfFileDest, string sTitle, string sCreator, string sAuthor, string sProducer)
        {
            if (ocx == null)
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PdfCreateFromMultipageTIFF", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            
            return ocx.PdfCreateFromMultipageTIFF(nImageID, sPdfFileDest, sTitle, sCreator, sAuthor, sProducer);
        }

        /// <summary>
        /// Returns nothing, so a failed save is not reported back through this wrapper.
        /// </summary>
        public virtual void PdfSavePdf()
        {
            if (ocx == null)
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PdfSavePdf", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            
            ocx.PdfSavePdf();
        }

        /// <summary>
        /// Short overload: colour defaults to Color.Black.ToArgb() and antialiasing to false.
        /// </summary>
        public virtual GdPictureStatus DrawFillRectangle(int nDstLeft, int nDstTop, int nWidth, int nHeight)
        {
            if (ocx == null)
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("DrawFillRectangle", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            
            // Color.Black.ToArgb() is 0xFF000000, which as a signed int is -16777216; that int is
            // cast into the Colors enum without range checking, so the component receives that
            // ARGB value.
            return ocx.DrawFillRectangle(nDstLeft, nDstTop, nWidth, nHeight, (GdPicturePro5.Colors)Color.Black.ToArgb(), false);
        }

        /// <summary>
        /// Full overload; the Colors value and antialias flag are forwarded unchanged.
        /// </summary>
        public virtual GdPictureStatus DrawFillRectangle(int nDstLeft, int nDstTop, int nWidth, int nHeight, GdPicturePro5.Colors nColorARGB, bool bAntiAlias)
        {
            if (ocx == null)
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("DrawFillRectangle", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            
            return ocx.DrawFillRectangle(nDstLeft, nDstTop, nWidth, nHeight, nColorARGB, bAntiAlias);
        }

        /// <summary>
        /// Short overload appending bAntiAlias false. Both arPoints and nEndColor are passed by
        /// ref, so whatever the component leaves in them is visible in the caller's variables after
        /// return.
        /// </summary>
        public virtual GdPictureStatus DrawGradientCurves(ref Array arPoints, int nPenWidth, GdPicturePro5.Colors nStartColor, ref GdPicturePro5.Colors nEndColor)
        {
            if (ocx == null)
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("DrawGradientCurves", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            
            return ocx.DrawGradientCurves(ref arPoints, nPenWidth, nStartColor, ref nEndColor, false);
        }

        /// <summary>
        /// Full overload; the same by-ref pass-through for arPoints and nEndColor.
        /// </summary>
        public virtual GdPictureStatus DrawGradientCurves(ref Array arPoints, int nPenWidth, GdPicturePro5.Colors nStartColor, ref GdPicturePro5.Colors nEndColor, bool bAntiAlias)
        {
            if (ocx == null)
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("DrawGradientCurves", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            
            return ocx.DrawGradientCurves(ref arPoints, nPenWidth, nStartColor, ref nEndColor, bAntiAlias);
        }

        /// <summary>
        /// Short overload appending bAntiAlias false; start and end colours are both Colors values
        /// passed by value.
        /// </summary>
        public virtual GdPictureStatus DrawGradientLine(int nSrcLeft, int nSrcTop, int nDstLeft, int nDstTop, int nPenWidth, GdPicturePro5.Colors nStartColor, GdPicturePro5.Colors nEndColor)
        {
            if (ocx == null)
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("DrawGradientLine", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            
            return ocx.DrawGradientLine(nSrcLeft, nSrcTop, nDstLeft, nDstTop, nPenWidth, nStartColor, nEndColor, false);
        }

        /// <summary>
        /// Full overload; every argument, including the antialias flag, goes to the component in
        /// the order received.
        /// </summary>
        public virtual GdPictureStatus DrawGradientLine(int nSrcLeft, int nSrcTop, int nDstLeft, int nDstTop, int nPenWidth, GdPicturePro5.Colors nStartColor, GdPicturePro5.Colors nEndColor, bool bAntiAlias)
        {
            if (ocx == null)
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("DrawGradientLine", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            
            return ocx.DrawGradientLine(nSrcLeft, nSrcTop, nDstLeft, nDstTop, nPenWidth, nStartColor, nEndColor, bAntiAlias);
        }
    }
}
