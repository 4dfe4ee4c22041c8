/*
 * Wraps an ActiveX imaging control in a Windows Forms AxHost subclass and gives each of its
 * methods a typed .NET entry point, grouped by name into TWAIN settings, PDF text and page
 * settings, pixel-format conversion, pixel array access and print settings. Every method here
 * follows one pattern: it checks the ocx field, throws AxHost.InvalidActiveXStateException
 * carrying its own name when ocx is null, and otherwise calls the member of the same name on ocx
 * and hands back that result. The only state these methods touch is ocx; none of them keep values
 * between calls, so any required order of calls is set by the control, not by this code. Arguments
 * are forwarded unchanged, except in one overload that supplies a fixed value, and every method is
 * virtual so a subclass can intercept single calls.
 */
namespace AxGdPicturePro5 {
    using System;
    using System.Windows.Forms;
    
    
    public partial class AxImaging : System.Windows.Forms.AxHost {
        
        /// <summary>
        /// Forwards all eight arguments to the control in the same order; the wrapper does no null,
        /// empty or range checks on the version numbers or strings, so whatever the caller passes
        /// reaches the control as is.
        /// </summary>
        public virtual void TwainSetApplicationInfo(int nMajorNumVersion, int nMinorNumVersion, GdPicturePro5.TwainLanguage nLanguageID, GdPicturePro5.TwainCountry nCountryID, string sVersionInfo, string sCompanyName, string sProductFamily, string sProductName) {
            // A null ocx means there is no control instance to call; checking first turns what
            // would be a NullReferenceException on the forwarding line into an AxHost exception
            // that names this method, and every wrapper below repeats the same guard.
            if ((this.ocx == null)) {
                // The string matches the wrapper's name so the exception identifies which call
                // failed, and MethodInvoke marks it as a method call rather than a property get or
                // set.
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainSetApplicationInfo", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.TwainSetApplicationInfo(nMajorNumVersion, nMinorNumVersion, nLanguageID, nCountryID, sVersionInfo, sCompanyName, sProductFamily, sProductName);
        }
        
        /// <summary>
        /// Returns the control's bool directly; nothing is cached, so each call asks the control
        /// again.
        /// </summary>
        public virtual bool TwainUserClosedSource() {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainUserClosedSource", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainUserClosedSource();
        }
        
        /// <summary>
        /// Same guard-then-forward shape; the bool comes straight from the control with no
        /// translation.
        /// </summary>
        public virtual bool TwainLastXferFail() {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainLastXferFail", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainLastXferFail();
        }
        
        /// <summary>
        /// Unlike the void setters, this returns the control's bool, so a caller can only learn the
        /// outcome from that value, not from an exception.
        /// </summary>
        public virtual bool TwainEndAllXfers() {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainEndAllXfers", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainEndAllXfers();
        }
        
        /// <summary>
        /// Forwards with no arguments and returns the control's bool unchanged.
        /// </summary>
        public virtual bool TwainEndXfer() {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainEndXfer", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainEndXfer();
        }
        
        /// <summary>
        /// The array is passed by ref so the control may assign a new array to it, which the
        /// caller's variable then holds after the call; the wrapper does not check the array's
        /// length or rank beforehand, and the int result is returned untouched.
        /// </summary>
        public virtual int TwainGetAvailableBrightness(ref System.Array arValues) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainGetAvailableBrightness", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainGetAvailableBrightness(ref arValues);
        }
        
        /// <summary>
        /// Returns the control's int as is; the wrapper neither caches it nor relates it to the
        /// array returned by the method above.
        /// </summary>
        public virtual int TwainGetAvailableBrightnessCount() {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainGetAvailableBrightnessCount", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainGetAvailableBrightnessCount();
        }
        
        /// <summary>
        /// The index is forwarded without any range check, so out-of-range handling is left to the
        /// control.
        /// </summary>
        public virtual double TwainGetAvailableBrightnessNo(int nNumber) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainGetAvailableBrightnessNo", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // The explicit cast gives the wrapper a double return type whatever numeric type the
            // control's method declares; if that type is already double the cast changes nothing.
            return ((double)(this.ocx.TwainGetAvailableBrightnessNo(nNumber)));
        }
        
        /// <summary>
        /// Same ref-array shape as the brightness query above: the control may replace the caller's
        /// array, and its int result is passed through.
        /// </summary>
        public virtual int TwainGetAvailableContrast(ref System.Array arValues) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainGetAvailableContrast", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainGetAvailableContrast(ref arValues);
        }
        
        /// <summary>
        /// Plain pass-through of the control's int with no caching.
        /// </summary>
        public virtual int TwainGetAvailableContrastCount() {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainGetAvailableContrastCount", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainGetAvailableContrastCount();
        }
        
        /// <summary>
        /// Index goes to the control unchecked, as with the brightness variant.
        /// </summary>
        public virtual double TwainGetAvailableContrastNo(int nNumber) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainGetAvailableContrastNo", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // Cast to double for the same reason as the brightness variant above.
            return ((double)(this.ocx.TwainGetAvailableContrastNo(nNumber)));
        }
        
        /// <summary>
        /// The array argument is by ref, so the caller's variable may refer to a different array
        /// when this returns.
        /// </summary>
        public virtual int TwainGetAvailableBitDepths(ref System.Array arValues) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainGetAvailableBitDepths", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainGetAvailableBitDepths(ref arValues);
        }
        
        /// <summary>
        /// Returns the control's int unchanged.
        /// </summary>
        public virtual int TwainGetAvailableBitDepthsCount() {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainGetAvailableBitDepthsCount", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainGetAvailableBitDepthsCount();
        }
        
        /// <summary>
        /// Unlike the brightness and contrast lookups, this one returns int with no cast, so its
        /// values are whole numbers as the control gives them.
        /// </summary>
        public virtual int TwainGetAvailableBitDepthNo(int nNumber) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainGetAvailableBitDepthNo", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainGetAvailableBitDepthNo(nNumber);
        }
        
        public virtual int TwainGetAvailablePixelTypes(ref System.Array arValues) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainGetAvailablePixelTypes", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainGetAvailablePixelTypes(ref arValues);
        }
        
        public virtual int TwainGetAvailablePixelTypesCount() {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainGetAvailablePixelTypesCount", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainGetAvailablePixelTypesCount();
        }
        
        /// <summary>
        /// Returns the control's enum value directly; no conversion or validation of the value
        /// happens here.
        /// </summary>
        public virtual GdPicturePro5.TwainPixelType TwainGetAvailablePixelTypeNo(int nNumber) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainGetAvailablePixelTypeNo", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainGetAvailablePixelTypeNo(nNumber);
        }
        
        /// <summary>
        /// Only the array form exists in this file for X resolutions; the array is by ref and may
        /// be replaced by the control.
        /// </summary>
        public virtual int TwainGetAvailableXResolutions(ref System.Array arValues) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainGetAvailableXResolutions", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainGetAvailableXResolutions(ref arValues);
        }
        
        /// <summary>
        /// The float goes to the control unchanged; any limits on the spacing value are enforced
        /// there, not here.
        /// </summary>
        public virtual void PdfSetCharSpacing(float nCharSpacing) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PdfSetCharSpacing", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.PdfSetCharSpacing(nCharSpacing);
        }
        
        /// <summary>
        /// The level is forwarded with no range check, so a zero, negative or large value reaches
        /// the control unchanged.
        /// </summary>
        public virtual void PdfSetCompressionLevel(int nLevel) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PdfSetCompressionLevel", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.PdfSetCompressionLevel(nLevel);
        }
        
        /// <summary>
        /// Returns whatever the control reports, which is not necessarily the last value passed to
        /// PdfSetCompressionLevel if the control clamps or rejects it.
        /// </summary>
        public virtual int PdfGetCompressionLevel() {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PdfGetCompressionLevel", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.PdfGetCompressionLevel();
        }
        
        /// <summary>
        /// The int is forwarded as is; this wrapper gives no meaning to particular unit values.
        /// </summary>
        public virtual void PdfSetMeasurementUnits(int nUnitValue) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PdfSetMeasurementUnits", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.PdfSetMeasurementUnits(nUnitValue);
        }
        
        /// <summary>
        /// Orientation is a raw int here rather than an enum, so the compiler cannot catch an
        /// unsupported value.
        /// </summary>
        public virtual void PdfSetPageOrientation(int nOrientation) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PdfSetPageOrientation", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.PdfSetPageOrientation(nOrientation);
        }
        
        /// <summary>
        /// Returns the control's int unchanged.
        /// </summary>
        public virtual int PdfGetPageOrientation() {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PdfGetPageOrientation", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.PdfGetPageOrientation();
        }
        
        /// <summary>
        /// Width and height are forwarded in that order; swapping them at the call site would not
        /// be caught here.
        /// </summary>
        public virtual void PdfSetPageDimensions(float nWidth, float nHeight) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PdfSetPageDimensions", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.PdfSetPageDimensions(nWidth, nHeight);
        }
        
        /// <summary>
        /// A single float is forwarded; the wrapper does not check for negative or zero margins.
        /// </summary>
        public virtual void PdfSetPageMargin(float nMargin) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PdfSetPageMargin", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.PdfSetPageMargin(nMargin);
        }
        
        /// <summary>
        /// Getter pairing with PdfSetPageMargin; the returned value comes from the control, not
        /// from a field kept here.
        /// </summary>
        public virtual float PdfGetPageMargin() {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PdfGetPageMargin", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // If the control's method returns a wider type than float, this cast narrows it and
            // may drop precision; if it already returns float the cast changes nothing.
            return ((float)(this.ocx.PdfGetPageMargin()));
        }
        
        /// <summary>
        /// The color is a packed int passed through untouched; the wrapper does not build, split or
        /// reorder its channels.
        /// </summary>
        public virtual void PdfSetTextColor(int nRGBColor) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PdfSetTextColor", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.PdfSetTextColor(nRGBColor);
        }
        
        /// <summary>
        /// Scaling value is forwarded as a float without any check.
        /// </summary>
        public virtual void PdfSetTextHorizontalScaling(float nTextHScaling) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PdfSetTextHorizontalScaling", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.PdfSetTextHorizontalScaling(nTextHScaling);
        }
        
        /// <summary>
        /// Word spacing is forwarded unchanged, like the char spacing setter above.
        /// </summary>
        public virtual void PdfSetWordSpacing(float nWordSpacing) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PdfSetWordSpacing", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.PdfSetWordSpacing(nWordSpacing);
        }
        
        /// <summary>
        /// Conversions report their outcome through the returned GdPictureStatus; the only
        /// exception this wrapper itself throws is the null-ocx one, so callers must check the
        /// status to detect a failed conversion.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus ConvertToPixelFormatCR(int nPixelDepth) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ConvertToPixelFormatCR", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.ConvertToPixelFormatCR(nPixelDepth);
        }
        
        /// <summary>
        /// Each conversion method from here on takes no arguments or only forwarded ones and
        /// returns the control's status unchanged; none inspect the current image first.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus ConvertTo1Bpp() {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ConvertTo1Bpp", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.ConvertTo1Bpp();
        }
        
        /// <summary>
        /// Separate entry point from ConvertTo1Bpp; both forward to distinct control methods and
        /// share nothing in this wrapper.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus ConvertTo1BppFast() {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ConvertTo1BppFast", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.ConvertTo1BppFast();
        }
        
        /// <summary>
        /// Same forwarding shape; the status value is passed back untouched.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus ConvertTo4Bpp() {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ConvertTo4Bpp", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.ConvertTo4Bpp();
        }
        
        /// <summary>
        /// Forwards to its own control method; the wrapper adds nothing beyond the guard.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus ConvertTo4Bpp16() {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ConvertTo4Bpp16", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.ConvertTo4Bpp16();
        }
        
        /// <summary>
        /// The color array is passed by ref, so the control may replace or alter it and the caller
        /// sees that afterwards; its length is not checked here.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus ConvertTo4BppPal(ref System.Array nARGBColorsArray) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ConvertTo4BppPal", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.ConvertTo4BppPal(ref nARGBColorsArray);
        }
        
        /// <summary>
        /// No arguments; the control's status is returned as is.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus ConvertTo4BppQ() {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ConvertTo4BppQ", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.ConvertTo4BppQ();
        }
        
        /// <summary>
        /// This parameterless overload forwards the fixed value 100 as nSoftenValue, so it behaves
        /// the same as calling the other overload with 100.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus ConvertBitonalToGrayScale() {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ConvertBitonalToGrayScale", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.ConvertBitonalToGrayScale(100);
        }
        
        /// <summary>
        /// Both overloads report a null ocx under the same name, so the exception does not tell
        /// them apart.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus ConvertBitonalToGrayScale(int nSoftenValue) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ConvertBitonalToGrayScale", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.ConvertBitonalToGrayScale(nSoftenValue);
        }
        
        /// <summary>
        /// Returns the control's status unchanged, like the other conversions.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus ConvertTo8BppGrayScale() {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ConvertTo8BppGrayScale", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.ConvertTo8BppGrayScale();
        }
        
        /// <summary>
        /// Distinct control method from ConvertTo8BppGrayScale; the wrapper treats them
        /// identically.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus ConvertTo8BppGrayScaleAdv() {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ConvertTo8BppGrayScaleAdv", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.ConvertTo8BppGrayScaleAdv();
        }
        
        /// <summary>
        /// Plain forward; the status comes straight back.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus ConvertTo8Bpp216() {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ConvertTo8Bpp216", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.ConvertTo8Bpp216();
        }
        
        /// <summary>
        /// Plain forward with no argument handling.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus ConvertTo8BppQ() {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ConvertTo8BppQ", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.ConvertTo8BppQ();
        }
        
        /// <summary>
        /// The color count is forwarded with no range check, so zero, negative or oversized values
        /// reach the control unchanged.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus Quantize8Bpp(int nColors) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Quantize8Bpp", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.Quantize8Bpp(nColors);
        }
        
        /// <summary>
        /// Forwards and returns status; same for each fixed-format conversion through
        /// ConvertTo64BppARGB below.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus ConvertTo16BppRGB555() {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ConvertTo16BppRGB555", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.ConvertTo16BppRGB555();
        }
        
        public virtual GdPicturePro5.GdPictureStatus ConvertTo16BppRGB565() {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ConvertTo16BppRGB565", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.ConvertTo16BppRGB565();
        }
        
        public virtual GdPicturePro5.GdPictureStatus ConvertTo24BppRGB() {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ConvertTo24BppRGB", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.ConvertTo24BppRGB();
        }
        
        public virtual GdPicturePro5.GdPictureStatus ConvertTo32BppARGB() {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ConvertTo32BppARGB", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.ConvertTo32BppARGB();
        }
        
        public virtual GdPicturePro5.GdPictureStatus ConvertTo32BppRGB() {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ConvertTo32BppRGB", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.ConvertTo32BppRGB();
        }
        
        public virtual GdPicturePro5.GdPictureStatus ConvertTo48BppRGB() {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ConvertTo48BppRGB", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.ConvertTo48BppRGB();
        }
        
        public virtual GdPicturePro5.GdPictureStatus ConvertTo64BppARGB() {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ConvertTo64BppARGB", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.ConvertTo64BppARGB();
        }
        
        /// <summary>
        /// The source rectangle is given as left, top, width and height and forwarded without
        /// bounds checks; the by-ref array lets the control hand back a newly sized array.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus GetPixelArray2D(ref System.Array arPixels, int nSrcLeft, int nSrcTop, int nWidth, int nHeight) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetPixelArray2D", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GetPixelArray2D(ref arPixels, nSrcLeft, nSrcTop, nWidth, nHeight);
        }
        
        /// <summary>
        /// Same rectangle arguments and by-ref array as the 2D variant; only the control method
        /// called differs.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus GetPixelArray1D(ref System.Array arPixels, int nSrcLeft, int nSrcTop, int nWidth, int nHeight) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetPixelArray1D", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GetPixelArray1D(ref arPixels, nSrcLeft, nSrcTop, nWidth, nHeight);
        }
        
        /// <summary>
        /// Rectangle and array are forwarded as given; the wrapper does not size the array to the
        /// rectangle.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus GetPixelArrayBytesARGB(ref System.Array arPixels, int nSrcLeft, int nSrcTop, int nWidth, int nHeight) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetPixelArrayBytesARGB", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GetPixelArrayBytesARGB(ref arPixels, nSrcLeft, nSrcTop, nWidth, nHeight);
        }
        
        /// <summary>
        /// Same forwarding as the ARGB byte variant, calling the RGB control method instead.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus GetPixelArrayBytesRGB(ref System.Array arPixels, int nSrcLeft, int nSrcTop, int nWidth, int nHeight) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetPixelArrayBytesRGB", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GetPixelArrayBytesRGB(ref arPixels, nSrcLeft, nSrcTop, nWidth, nHeight);
        }
        
        /// <summary>
        /// By-ref array and unchecked rectangle, returning the control's status.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus GetPixelArrayARGB(ref System.Array arPixels, int nSrcLeft, int nSrcTop, int nWidth, int nHeight) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetPixelArrayARGB", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GetPixelArrayARGB(ref arPixels, nSrcLeft, nSrcTop, nWidth, nHeight);
        }
        
        /// <summary>
        /// Even for writing pixels the array is passed by ref, so the control may reassign the
        /// caller's variable; the destination rectangle is not checked against the image.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus SetPixelArrayARGB(ref System.Array arPixels, int nDstLeft, int nDstTop, int nWidth, int nHeight) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetPixelArrayARGB", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SetPixelArrayARGB(ref arPixels, nDstLeft, nDstTop, nWidth, nHeight);
        }
        
        /// <summary>
        /// Forwards array and destination rectangle unchanged and returns the status.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus SetPixelArray(ref System.Array arPixels, int nDstLeft, int nDstTop, int nWidth, int nHeight) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetPixelArray", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SetPixelArray(ref arPixels, nDstLeft, nDstTop, nWidth, nHeight);
        }
        
        /// <summary>
        /// Byte-array write; array length versus rectangle size is left for the control to judge.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus SetPixelArrayBytesARGB(ref System.Array arPixels, int nDstLeft, int nDstTop, int nWidth, int nHeight) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetPixelArrayBytesARGB", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SetPixelArrayBytesARGB(ref arPixels, nDstLeft, nDstTop, nWidth, nHeight);
        }
        
        /// <summary>
        /// Same as the ARGB byte write, calling the RGB control method.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus SetPixelArrayBytesRGB(ref System.Array arPixels, int nDstLeft, int nDstTop, int nWidth, int nHeight) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetPixelArrayBytesRGB", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SetPixelArrayBytesRGB(ref arPixels, nDstLeft, nDstTop, nWidth, nHeight);
        }
        
        /// <summary>
        /// Returns a raw int color rather than a status, unlike PixelSetColor, and the coordinates
        /// are not bounds-checked here.
        /// </summary>
        public virtual int PixelGetColor(int nSrcLeft, int nSrcTop) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PixelGetColor", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.PixelGetColor(nSrcLeft, nSrcTop);
        }
        
        /// <summary>
        /// Coordinates and packed color go to the control unchanged; the returned status is the
        /// only failure signal besides the null-ocx exception.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus PixelSetColor(int nDstLeft, int nDstTop, int nARGBColor) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PixelSetColor", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.PixelSetColor(nDstLeft, nDstTop, nARGBColor);
        }
        
        /// <summary>
        /// Returns the control's int as is.
        /// </summary>
        public virtual int PrintGetColorMode() {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PrintGetColorMode", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.PrintGetColorMode();
        }
        
        public virtual string PrintGetDocumentName() {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PrintGetDocumentName", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // The string comes straight from the control; the wrapper does not replace a null or
            // empty result.
            return this.ocx.PrintGetDocumentName();
        }
        
        public virtual void PrintSetDocumentName(string sDocumentName) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PrintSetDocumentName", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // The name is forwarded without a null or empty check.
            this.ocx.PrintSetDocumentName(sDocumentName);
        }
        
        /// <summary>
        /// Unlike the other print setters, which are void, this returns the control's bool, so the
        /// caller can see whether the bin was accepted.
        /// </summary>
        public virtual bool PrintSetPaperBin(int nPaperBin) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PrintSetPaperBin", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.PrintSetPaperBin(nPaperBin);
        }
        
        public virtual int PrintGetPaperBin() {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PrintGetPaperBin", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // Returns the control's int unchanged.
            return this.ocx.PrintGetPaperBin();
        }
        
        public virtual void PrintSetColorMode(int nColorMode) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PrintSetColorMode", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // The mode is a raw int forwarded without validation.
            this.ocx.PrintSetColorMode(nColorMode);
        }
        
        public virtual void PrintSetFromToPage(int nFrom, int nTo) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PrintSetFromToPage", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // Both page numbers are forwarded as given; nothing here checks that nFrom is not
            // greater than nTo or that either is positive.
            this.ocx.PrintSetFromToPage(nFrom, nTo);
        }
        
        public virtual GdPicturePro5.PrintQuality PrintGetQuality() {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PrintGetQuality", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // Returns the control's enum value directly.
            return this.ocx.PrintGetQuality();
        }
        
        public virtual GdPicturePro5.PrinterStatus PrintGetStat() {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PrintGetStat", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // Status is read from the control on every call; nothing is cached.
            return this.ocx.PrintGetStat();
        }
        
        public virtual void PrintSetQuality(GdPicturePro5.PrintQuality nQuality) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PrintSetQuality", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // The enum value is forwarded without checking that it is a defined member.
            this.ocx.PrintSetQuality(nQuality);
        }
        
        public virtual void PrintSetCopies(int nCopies) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PrintSetCopies", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // The copy count is forwarded with no check, so zero or negative counts reach the
            // control unchanged.
            this.ocx.PrintSetCopies(nCopies);
        }
        
        public virtual int PrintGetCopies() {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PrintGetCopies", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // Returns the control's count directly, which may differ from the last value set if
            // the control adjusts it.
            return this.ocx.PrintGetCopies();
        }
    }
}
