/*
 * Exposes the file saving, image and TWAIN scanner operations of a hosted ActiveX control as
 * virtual methods on the AxImaging control. Every method has the same shape. It checks that the
 * control interface held in ocx is present, and throws AxHost.InvalidActiveXStateException with
 * its own name and the MethodInvoke kind when it is not. Otherwise it forwards its arguments
 * unchanged and returns the control's result. These methods keep no state, so all validation, side
 * effects and results come from the control, and any call made before ocx is set fails with that
 * exception.
 */
namespace AxGdPicturePro5 {
    using System;
    using System.Drawing.Design;
    using System.Windows.Forms;

    public partial class AxImaging : AxHost {
        
        /// <summary>
        /// The window handle and the four float placement values go to the control exactly as
        /// given. No unit conversion or range check happens in this layer, and the bool comes
        /// straight from the control.
        /// </summary>
        public virtual bool PrintImageDialogBySizeHWND(int hwnd, float nDstLeft, float nDstTop, float nWidth, float nHeight) {
            // This null test guards the forwarding call below. Without it, a call made before ocx
            // holds the control's interface would fail with a NullReferenceException that does not
            // name the member, not with the AxHost state exception that does.
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("PrintImageDialogBySizeHWND", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.PrintImageDialogBySizeHWND(hwnd, nDstLeft, nDstTop, nWidth, nHeight);
        }
        
        /// <summary>
        /// The int this returns is meant to go back in as the hdc argument of
        /// ReleaseGdPictureImageDC below. This layer does not record or release it, so the caller
        /// has to pair the two calls.
        /// </summary>
        public virtual int GetGdPictureImageDC(int nImageID) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("GetGdPictureImageDC", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GetGdPictureImageDC(nImageID);
        }
        
        /// <summary>
        /// The hdc value is forwarded without any check that it came from GetGdPictureImageDC.
        /// Releasing a value twice, or one never obtained, is handled only by the control.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus ReleaseGdPictureImageDC(int hdc) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("ReleaseGdPictureImageDC", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.ReleaseGdPictureImageDC(hdc);
        }
        
        /// <summary>
        /// The path is passed through as is, including null or empty strings, so path checks and
        /// the returned GdPictureStatus come entirely from the control.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus SaveAsPBM(string sFilePath) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("SaveAsPBM", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SaveAsPBM(sFilePath);
        }
        
        /// <summary>
        /// This shortcut calls the control with nRate fixed at 16, so it acts like SaveAsJP2(path,
        /// 16). It calls ocx directly rather than the two-argument overload, so a subclass that
        /// overrides only that overload does not change calls made through this one.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus SaveAsJP2(string sFilePath) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("SaveAsJP2", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SaveAsJP2(sFilePath, 16);
        }
        
        /// <summary>
        /// Any int rate, including zero or negative values, reaches the control unchanged. The
        /// wrapper applies no range check.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus SaveAsJP2(string sFilePath, int nRate) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("SaveAsJP2", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SaveAsJP2(sFilePath, nRate);
        }
        
        /// <summary>
        /// The path is forwarded unchanged, and the status is the control's own.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus SaveAsTIFFjpg(string sFilePath) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("SaveAsTIFFjpg", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SaveAsTIFFjpg(sFilePath);
        }
        
        /// <summary>
        /// This passes 0 as the window handle and calls ocx directly. Overriding the two-argument
        /// TwainAcquireToFile therefore does not affect calls made through this overload.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus TwainAcquireToFile(string sFilePath) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("TwainAcquireToFile", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainAcquireToFile(sFilePath, 0);
        }
        
        /// <summary>
        /// The path and the int window handle both pass through untouched, and the returned status
        /// is whatever the control reports for the acquisition.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus TwainAcquireToFile(string sFilePath, int hwnd) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("TwainAcquireToFile", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainAcquireToFile(sFilePath, hwnd);
        }
        
        /// <summary>
        /// Starting and stopping the log are separate calls, and this layer keeps no flag saying a
        /// log is running. Starting twice, or stopping without a start, is left entirely to the
        /// control.
        /// </summary>
        public virtual bool TwainLogStart(string sLogPath) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("TwainLogStart", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainLogStart(sLogPath);
        }
        
        /// <summary>
        /// This returns nothing, so a failed stop in the control is not visible here unless the
        /// control itself throws.
        /// </summary>
        public virtual void TwainLogStop() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("TwainLogStop", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.TwainLogStop();
        }
        
        /// <summary>
        /// arValues is passed by ref, so the control may replace the caller's Array reference. Read
        /// the array variable after the call, not a copy of the reference taken before it.
        /// </summary>
        public virtual int TwainGetAvailableImageFileFormat(ref Array arValues) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("TwainGetAvailableImageFileFormat", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainGetAvailableImageFileFormat(ref arValues);
        }
        
        /// <summary>
        /// The count and by-index forms each make one control call per use. For example, a count of
        /// 3 followed by reading every entry costs four calls, while the ref-array form above costs
        /// one.
        /// </summary>
        public virtual int TwainGetAvailableImageFileFormatCount() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("TwainGetAvailableImageFileFormatCount", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainGetAvailableImageFileFormatCount();
        }
        
        /// <summary>
        /// nNumber is forwarded with no check against TwainGetAvailableImageFileFormatCount. Any
        /// index, in range or not, reaches the control.
        /// </summary>
        public virtual GdPicturePro5.TwainImageFileFormats TwainGetAvailableImageFileFormatNo(int nNumber) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("TwainGetAvailableImageFileFormatNo", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainGetAvailableImageFileFormatNo(nNumber);
        }
        
        /// <summary>
        /// The setter takes the TwainImageFileFormats enum, but TwainGetCurrentImageFileFormat
        /// below returns a plain int. To compare what was set with what is read back, cast first,
        /// for example (int)nImageFileFormat == TwainGetCurrentImageFileFormat().
        /// </summary>
        public virtual bool TwainSetCurrentImageFileFormat(GdPicturePro5.TwainImageFileFormats nImageFileFormat) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("TwainSetCurrentImageFileFormat", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainSetCurrentImageFileFormat(nImageFileFormat);
        }
        
        /// <summary>
        /// The result is an int, not the enum, and no conversion happens here. Cast it to
        /// TwainImageFileFormats if an enum value is needed.
        /// </summary>
        public virtual int TwainGetCurrentImageFileFormat() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("TwainGetCurrentImageFileFormat", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainGetCurrentImageFileFormat();
        }
        
        /// <summary>
        /// This is the same asymmetry as the image file format pair. The setter takes
        /// TwainCompression while TwainGetCurrentCompression returns int, so a cast is needed to
        /// compare them.
        /// </summary>
        public virtual bool TwainSetCurrentCompression(GdPicturePro5.TwainCompression nCompression) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("TwainSetCurrentCompression", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainSetCurrentCompression(nCompression);
        }
        
        /// <summary>
        /// The int is returned as the control gives it, with no mapping to TwainCompression in this
        /// layer.
        /// </summary>
        public virtual int TwainGetCurrentCompression() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("TwainGetCurrentCompression", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainGetCurrentCompression();
        }
        
        /// <summary>
        /// As with the image file format list, the Array reference is passed by ref and may be
        /// replaced by the control during the call.
        /// </summary>
        public virtual int TwainGetAvailableCompression(ref Array arValues) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("TwainGetAvailableCompression", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainGetAvailableCompression(ref arValues);
        }
        
        /// <summary>
        /// Pairs with TwainGetAvailableCompressionNo. Each of the two is a separate control call,
        /// and nothing here caches the count between them.
        /// </summary>
        public virtual int TwainGetAvailableCompressionCount() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("TwainGetAvailableCompressionCount", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainGetAvailableCompressionCount();
        }
        
        /// <summary>
        /// nNumber goes to the control with no range check. The enum value returned is whatever the
        /// control gives.
        /// </summary>
        public virtual GdPicturePro5.TwainCompression TwainGetAvailableCompressionNo(int nNumber) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("TwainGetAvailableCompressionNo", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainGetAvailableCompressionNo(nNumber);
        }
        
        /// <summary>
        /// Each of these bool queries calls the control afresh with nothing cached. A value read
        /// before a setting change can differ from one read after it.
        /// </summary>
        public virtual bool TwainIsFileTransferModeAvailable() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("TwainIsFileTransferModeAvailable", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainIsFileTransferModeAvailable();
        }
        
        public virtual bool TwainIsAutomaticBorderDetectionEnabled() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("TwainIsAutomaticBorderDetectionEnabled", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainIsAutomaticBorderDetectionEnabled();
        }
        
        public virtual bool TwainIsAutomaticDeskewEnabled() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("TwainIsAutomaticDeskewEnabled", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainIsAutomaticDeskewEnabled();
        }
        
        /// <summary>
        /// The Available and Enabled queries are separate calls. The wrapper does not stop a caller
        /// from enabling a feature whose Available query returned false.
        /// </summary>
        public virtual bool TwainIsAutomaticDiscardBlankPagesAvailable() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("TwainIsAutomaticDiscardBlankPagesAvailable", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainIsAutomaticDiscardBlankPagesAvailable();
        }
        
        public virtual bool TwainIsAutomaticDiscardBlankPagesEnabled() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("TwainIsAutomaticDiscardBlankPagesEnabled", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainIsAutomaticDiscardBlankPagesEnabled();
        }
        
        /// <summary>
        /// The bool from this setter is the control's answer. The enabled state is not re-read
        /// here, so call TwainIsAutomaticDiscardBlankPagesEnabled afterwards to confirm it.
        /// </summary>
        public virtual bool TwainSetAutomaticDiscardBlankPages(bool bAutoDiscard) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("TwainSetAutomaticDiscardBlankPages", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainSetAutomaticDiscardBlankPages(bAutoDiscard);
        }
        
        public virtual bool TwainIsAutomaticRotationEnabled() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("TwainIsAutomaticRotationEnabled", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainIsAutomaticRotationEnabled();
        }
        
        /// <summary>
        /// This is another Available/Enabled pair. The two are independent calls with no shared
        /// state in this layer.
        /// </summary>
        public virtual bool TwainIsAutoScanAvailable() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("TwainIsAutoScanAvailable", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainIsAutoScanAvailable();
        }
        
        public virtual bool TwainIsAutoScanEnabled() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("TwainIsAutoScanEnabled", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainIsAutoScanEnabled();
        }
        
        /// <summary>
        /// The auto feed queries forward to the control with no arguments. Their results reflect
        /// the control's state at the moment of each call.
        /// </summary>
        public virtual bool TwainIsAutoFeedAvailable() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("TwainIsAutoFeedAvailable", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainIsAutoFeedAvailable();
        }
        
        public virtual bool TwainIsAutoFeedEnabled() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("TwainIsAutoFeedEnabled", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainIsAutoFeedEnabled();
        }
        
        /// <summary>
        /// The brightness Available/Enabled pair follows the same pattern. No setter for automatic
        /// brightness is exposed in this group.
        /// </summary>
        public virtual bool TwainIsAutoBrightnessAvailable() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("TwainIsAutoBrightnessAvailable", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainIsAutoBrightnessAvailable();
        }
        
        public virtual bool TwainIsAutoBrightnessEnabled() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("TwainIsAutoBrightnessEnabled", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainIsAutoBrightnessEnabled();
        }
        
        /// <summary>
        /// The control's result is cast explicitly to double before it is returned, so callers
        /// receive a double whatever numeric type the control interface uses. The ARGB int passes
        /// through unchanged.
        /// </summary>
        public virtual double CountColor(int nARGBColor) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("CountColor", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ((double)(this.ocx.CountColor(nARGBColor)));
        }
        
        /// <summary>
        /// The four int coordinates are forwarded in the order left1, top1, left2, top2. The result
        /// is cast to double as in CountColor.
        /// </summary>
        public virtual double GetDistance(int nLeft1, int nTop1, int nLeft2, int nTop2) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("GetDistance", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ((double)(this.ocx.GetDistance(nLeft1, nTop1, nLeft2, nTop2)));
        }
        
        /// <summary>
        /// No arguments are passed, so the outcome depends only on the control's own state. The
        /// status is returned unchanged.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus FxParasite4() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("FxParasite4", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.FxParasite4();
        }
        
        /// <summary>
        /// The V and H variants are independent calls. Applying both takes two calls, and the order
        /// is left to the caller.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus FxFillHoleV() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("FxFillHoleV", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.FxFillHoleV();
        }
        
        public virtual GdPicturePro5.GdPictureStatus FxFillHoleH() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("FxFillHoleH", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.FxFillHoleH();
        }
        
        /// <summary>
        /// Like the other count and by-index pairs, reading every X resolution takes one count call
        /// plus one TwainGetAvailableXResolutionNo call per entry.
        /// </summary>
        public virtual int TwainGetAvailableXResolutionsCount() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("TwainGetAvailableXResolutionsCount", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainGetAvailableXResolutionsCount();
        }
        
        /// <summary>
        /// The index is forwarded without any check against TwainGetAvailableXResolutionsCount.
        /// </summary>
        public virtual int TwainGetAvailableXResolutionNo(int nNumber) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("TwainGetAvailableXResolutionNo", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainGetAvailableXResolutionNo(nNumber);
        }
        
        /// <summary>
        /// The Y resolution list comes back through the by-ref Array, which the control may
        /// replace. The int result comes from the same call.
        /// </summary>
        public virtual int TwainGetAvailableYResolutions(ref Array arValues) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("TwainGetAvailableYResolutions", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainGetAvailableYResolutions(ref arValues);
        }
        
        /// <summary>
        /// Pairs with TwainGetAvailableYResolutionNo below. Each call queries the control again.
        /// </summary>
        public virtual int TwainGetAvailableYResolutionsCount() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("TwainGetAvailableYResolutionsCount", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainGetAvailableYResolutionsCount();
        }
        
        /// <summary>
        /// nNumber reaches the control unchecked, and the int resolution is returned as given.
        /// </summary>
        public virtual int TwainGetAvailableYResolutionNo(int nNumber) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("TwainGetAvailableYResolutionNo", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainGetAvailableYResolutionNo(nNumber);
        }
        
        /// <summary>
        /// The generic capability queries are all keyed by nCap: a count, numeric and string
        /// arrays, and numeric and string by-index reads. Which form fits a capability can be found
        /// with TwainGetCapItemType.
        /// </summary>
        public virtual int TwainGetAvailableCapValuesCount(GdPicturePro5.TwainCapabilities nCap) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("TwainGetAvailableCapValuesCount", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainGetAvailableCapValuesCount(nCap);
        }
        
        /// <summary>
        /// The numeric values come back in the by-ref Array, which the control may replace. The int
        /// result is returned from the same call.
        /// </summary>
        public virtual int TwainGetAvailableCapValuesNumeric(GdPicturePro5.TwainCapabilities nCap, ref Array arValues) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("TwainGetAvailableCapValuesNumeric", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainGetAvailableCapValuesNumeric(nCap, ref arValues);
        }
        
        /// <summary>
        /// This is the string counterpart of the numeric array query, with the same by-ref
        /// replacement of arValues.
        /// </summary>
        public virtual int TwainGetAvailableCapValuesString(GdPicturePro5.TwainCapabilities nCap, ref Array arValues) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("TwainGetAvailableCapValuesString", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainGetAvailableCapValuesString(nCap, ref arValues);
        }
        
        /// <summary>
        /// The indexed numeric value is cast explicitly to double before return. nNumber is not
        /// checked against TwainGetAvailableCapValuesCount.
        /// </summary>
        public virtual double TwainGetAvailableCapValueNoNumeric(GdPicturePro5.TwainCapabilities nCap, int nNumber) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("TwainGetAvailableCapValueNoNumeric", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ((double)(this.ocx.TwainGetAvailableCapValueNoNumeric(nCap, nNumber)));
        }
        
        /// <summary>
        /// The string is returned exactly as the control gives it, with no trimming or null
        /// handling here.
        /// </summary>
        public virtual string TwainGetAvailableCapValueNoString(GdPicturePro5.TwainCapabilities nCap, int nNumber) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("TwainGetAvailableCapValueNoString", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainGetAvailableCapValueNoString(nCap, nNumber);
        }
        
        /// <summary>
        /// The caller's double is passed by ref and the wrapper writes nothing to it itself. Check
        /// the bool before relying on nCurrentValue.
        /// </summary>
        public virtual bool TwainGetCapCurrentNumeric(GdPicturePro5.TwainCapabilities nCap, ref double nCurrentValue) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("TwainGetCapCurrentNumeric", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainGetCapCurrentNumeric(nCap, ref nCurrentValue);
        }
        
        /// <summary>
        /// All three doubles are by-ref outputs filled only by the control. Given a min, max and
        /// step, the number of values they span is (max - min) / step + 1; for example, 75, 600 and
        /// 25 give 22.
        /// </summary>
        public virtual bool TwainGetCapRangeNumeric(GdPicturePro5.TwainCapabilities nCap, ref double nMinValue, ref double nMaxValue, ref double nStepValue) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("TwainGetCapRangeNumeric", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainGetCapRangeNumeric(nCap, ref nMinValue, ref nMaxValue, ref nStepValue);
        }
        
        /// <summary>
        /// The string is passed by ref, so its previous value survives unless the control assigns a
        /// new one. Check the bool first.
        /// </summary>
        public virtual bool TwainGetCapCurrentString(GdPicturePro5.TwainCapabilities nCap, ref string sCurrentValue) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("TwainGetCapCurrentString", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainGetCapCurrentString(nCap, ref sCurrentValue);
        }
        
        /// <summary>
        /// The feeder queries are separate control calls. Having a feeder, having it selected and
        /// having it loaded are each read independently, with no caching.
        /// </summary>
        public virtual bool TwainHasFeeder() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("TwainHasFeeder", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainHasFeeder();
        }
        
        public virtual bool TwainIsFeederSelected() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("TwainIsFeederSelected", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainIsFeederSelected();
        }
        
        /// <summary>
        /// Selection is requested through the control. To confirm the result, call
        /// TwainIsFeederSelected afterwards rather than relying on the bool alone.
        /// </summary>
        public virtual bool TwainSelectFeeder(bool bSelectFeeder) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("TwainSelectFeeder", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainSelectFeeder(bSelectFeeder);
        }
        
        public virtual bool TwainIsAutoFeedOn() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("TwainIsAutoFeedOn", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainIsAutoFeedOn();
        }
        
        /// <summary>
        /// This reflects the feeder state at the moment of the call, so it may change between this
        /// check and an acquisition.
        /// </summary>
        public virtual bool TwainIsFeederLoaded() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("TwainIsFeederLoaded", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainIsFeederLoaded();
        }
        
        /// <summary>
        /// The numeric setter takes an int value and an explicit item type, while
        /// TwainGetCapCurrentNumeric reads into a double. A fractional value read back must be
        /// rounded by the caller before it can be written here.
        /// </summary>
        public virtual bool TwainSetCapCurrentNumeric(GdPicturePro5.TwainCapabilities nCap, GdPicturePro5.TwainItemTypes nItemType, int nNewValue) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("TwainSetCapCurrentNumeric", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainSetCapCurrentNumeric(nCap, nItemType, nNewValue);
        }
        
        /// <summary>
        /// The string value and the item type go to the control unchanged. No length or null check
        /// is done in this layer.
        /// </summary>
        public virtual bool TwainSetCapCurrentString(GdPicturePro5.TwainCapabilities nCap, GdPicturePro5.TwainItemTypes nItemType, string sNewValue) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("TwainSetCapCurrentString", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainSetCapCurrentString(nCap, nItemType, sNewValue);
        }
        
        /// <summary>
        /// The reset goes straight to the control. Values read earlier through the get methods are
        /// not refreshed here and should be read again.
        /// </summary>
        public virtual bool TwainResetCap(GdPicturePro5.TwainCapabilities nCap) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("TwainResetCap", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainResetCap(nCap);
        }
        
        /// <summary>
        /// Returns the item type the control reports for nCap. This can supply the nItemType
        /// argument of the two setters above.
        /// </summary>
        public virtual GdPicturePro5.TwainItemTypes TwainGetCapItemType(GdPicturePro5.TwainCapabilities nCap) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("TwainGetCapItemType", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainGetCapItemType(nCap);
        }
        
        /// <summary>
        /// The bit depth is read as a plain int, and no setter for it appears in this group.
        /// </summary>
        public virtual int TwainGetCurrentBitDepth() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("TwainGetCurrentBitDepth", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainGetCurrentBitDepth();
        }
        
        /// <summary>
        /// The threshold getter and TwainSetCurrentThreshold below both use int. The wrapper does
        /// no range check on the value set.
        /// </summary>
        public virtual int TwainGetCurrentThreshold() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("TwainGetCurrentThreshold", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainGetCurrentThreshold();
        }
        
        public virtual bool TwainSetCurrentThreshold(int nThreshold) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("TwainSetCurrentThreshold", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainSetCurrentThreshold(nThreshold);
        }
        
        /// <summary>
        /// This is a single bool query forwarded with no arguments.
        /// </summary>
        public virtual bool TwainHasCameraPreviewUI() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("TwainHasCameraPreviewUI", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainHasCameraPreviewUI();
        }
        
        /// <summary>
        /// The planar/chunky and pixel flavor settings are exposed as plain ints in both
        /// directions, with no enum mapping in this layer.
        /// </summary>
        public virtual int TwainGetCurrentPlanarChunky() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("TwainGetCurrentPlanarChunky", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainGetCurrentPlanarChunky();
        }
        
        public virtual bool TwainSetCurrentPlanarChunky(int nPlanarChunky) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("TwainSetCurrentPlanarChunky", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainSetCurrentPlanarChunky(nPlanarChunky);
        }
        
        public virtual int TwainGetCurrentPixelFlavor() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("TwainGetCurrentPixelFlavor", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainGetCurrentPixelFlavor();
        }
        
        /// <summary>
        /// nPixelFlavor is forwarded unchecked. The bool is the control's answer, and the value is
        /// not read back here.
        /// </summary>
        public virtual bool TwainSetCurrentPixelFlavor(int nPixelFlavor) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("TwainSetCurrentPixelFlavor", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainSetCurrentPixelFlavor(nPixelFlavor);
        }
        
        /// <summary>
        /// Brightness and contrast are read as ints, and no setters for them appear in this group.
        /// </summary>
        public virtual int TwainGetCurrentBrightness() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("TwainGetCurrentBrightness", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainGetCurrentBrightness();
        }
        
        public virtual int TwainGetCurrentContrast() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("TwainGetCurrentContrast", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainGetCurrentContrast();
        }
        
        /// <summary>
        /// Unlike the other current-value getters here, this one returns an enum, TwainPixelType,
        /// rather than an int.
        /// </summary>
        public virtual GdPicturePro5.TwainPixelType TwainGetCurrentPixelType() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("TwainGetCurrentPixelType", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainGetCurrentPixelType();
        }
        
        public virtual int TwainGetCurrentResolution() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("TwainGetCurrentResolution", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainGetCurrentResolution();
        }
        
        /// <summary>
        /// The current and default source names are separate calls, and each string is returned
        /// exactly as the control provides it.
        /// </summary>
        public virtual string TwainGetCurrentSourceName() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("TwainGetCurrentSourceName", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainGetCurrentSourceName();
        }
        
        public virtual string TwainGetDefaultSourceName() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("TwainGetDefaultSourceName", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainGetDefaultSourceName();
        }
        
        /// <summary>
        /// The duplex mode comes back as a raw int, with no enum mapping applied here.
        /// </summary>
        public virtual int TwainGetDuplexMode() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("TwainGetDuplexMode", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainGetDuplexMode();
        }
    }
}
