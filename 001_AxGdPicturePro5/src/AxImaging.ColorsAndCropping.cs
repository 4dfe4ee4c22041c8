/*
 * Exposes the wrapped ActiveX control's image color, palette, cropping, display and barcode
 * operations as .NET methods of the AxImaging partial class. Every method follows one path. It
 * checks the shared ocx field and throws InvalidActiveXStateException naming itself if that field
 * is null. Otherwise it forwards its arguments unchanged to the ocx member of the same name and
 * returns that member's result. Shorter overloads fill in fixed defaults themselves and call ocx
 * directly, not the fuller overload. Results come back as the control's status value, a computed
 * color, bool or string, or through ref parameters.
 */
using System;
using System.Security.Permissions;
using System.Windows.Forms;

namespace AxGdPicturePro5 {
	/// <summary>
	/// This class represents the ActiveX control wrapper for the Imaging COM object.
	/// </summary>
	public partial class AxImaging: AxHost {

		/// <summary>
		/// The four SwapColors methods are identical apart from the ocx member they forward to.
		/// None takes arguments, so they act only on state the control itself holds. The string
		/// passed to InvalidActiveXStateException is the method's own name, which is what the
		/// exception reports. Nothing checks that it matches, so keep the two in step when
		/// renaming.
		/// </summary>
		public virtual GdPicturePro5.GdPictureStatus SwapColorsRGBtoGBR() {
			// ActiveXInvokeKind.MethodInvoke marks the failure as coming from a method call rather
			// than a property get or set. The check runs before anything else, so a null ocx is
			// never dereferenced.
			if (ocx == null) throw new InvalidActiveXStateException("SwapColorsRGBtoGBR", ActiveXInvokeKind.MethodInvoke);
			return ocx.SwapColorsRGBtoGBR();
		}

		public virtual GdPicturePro5.GdPictureStatus SwapColorsRGBtoRBG() {
			if (ocx == null) throw new InvalidActiveXStateException("SwapColorsRGBtoRBG", ActiveXInvokeKind.MethodInvoke);
			return ocx.SwapColorsRGBtoRBG();
		}

		public virtual GdPicturePro5.GdPictureStatus SwapColorsRGBtoBGR() {
			if (ocx == null) throw new InvalidActiveXStateException("SwapColorsRGBtoBGR", ActiveXInvokeKind.MethodInvoke);
			return ocx.SwapColorsRGBtoBGR();
		}

		public virtual GdPicturePro5.GdPictureStatus SwapColorsRGBtoGRB() {
			if (ocx == null) throw new InvalidActiveXStateException("SwapColorsRGBtoGRB", ActiveXInvokeKind.MethodInvoke);
			return ocx.SwapColorsRGBtoGRB();
		}

		/// <summary>
		/// This wrapper adds no check beyond the null test, so callers must inspect the returned
		/// status to learn whether the palette conversion worked.
		/// </summary>
		public virtual GdPicturePro5.GdPictureStatus ColorPaletteConvertToHalftone() {
			if (ocx == null) throw new InvalidActiveXStateException("ColorPaletteConvertToHalftone", ActiveXInvokeKind.MethodInvoke);
			return ocx.ColorPaletteConvertToHalftone();
		}

		/// <summary>
		/// This convenience overload sends the fixed value -16777216 in place of a caller-supplied
		/// color. It calls ocx directly, so a subclass that overrides the int overload below does
		/// not change what this one sends.
		/// </summary>
		public virtual GdPicturePro5.GdPictureStatus ColorPaletteSetTransparentColor() {
			if (ocx == null) throw new InvalidActiveXStateException("ColorPaletteSetTransparentColor", ActiveXInvokeKind.MethodInvoke);
			return ocx.ColorPaletteSetTransparentColor(-16777216);
		}

		/// <summary>
		/// The color travels as a single signed int. Any packed value whose top byte is 128 or more
		/// is negative when held in an int, so negative arguments are normal here, not errors.
		/// </summary>
		public virtual GdPicturePro5.GdPictureStatus ColorPaletteSetTransparentColor(int nColorARGB) {
			if (ocx == null) throw new InvalidActiveXStateException("ColorPaletteSetTransparentColor", ActiveXInvokeKind.MethodInvoke);
			return ocx.ColorPaletteSetTransparentColor(nColorARGB);
		}

		/// <summary>
		/// Returns the transparent color in the same packed int form the setter takes.
		/// ColorGetARGBFromARGBValue further down can split it into separate channels.
		/// </summary>
		public virtual int ColorPaletteGetTransparentColor() {
			if (ocx == null) throw new InvalidActiveXStateException("ColorPaletteGetTransparentColor", ActiveXInvokeKind.MethodInvoke);
			return ocx.ColorPaletteGetTransparentColor();
		}

		public virtual bool ColorPaletteHasTransparentColor() {
			if (ocx == null) throw new InvalidActiveXStateException("ColorPaletteHasTransparentColor", ActiveXInvokeKind.MethodInvoke);
			return ocx.ColorPaletteHasTransparentColor();
		}

		/// <summary>
		/// Both arguments go by ref, so the ocx member can assign the caller's array variable and
		/// set nEntriesCount. Callers read the palette from the variables they passed; the return
		/// value is only a status.
		/// </summary>
		public virtual GdPicturePro5.GdPictureStatus ColorPaletteGet(ref Array nARGBColorsArray, ref int nEntriesCount) {
			if (ocx == null) throw new InvalidActiveXStateException("ColorPaletteGet", ActiveXInvokeKind.MethodInvoke);
			return ocx.ColorPaletteGet(ref nARGBColorsArray, ref nEntriesCount);
		}

		public virtual GdPicturePro5.ColorPaletteType ColorPaletteGetType() {
			if (ocx == null) throw new InvalidActiveXStateException("ColorPaletteGetType", ActiveXInvokeKind.MethodInvoke);
			return ocx.ColorPaletteGetType();
		}

		public virtual int ColorPaletteGetColorsCount() {
			if (ocx == null) throw new InvalidActiveXStateException("ColorPaletteGetColorsCount", ActiveXInvokeKind.MethodInvoke);
			return ocx.ColorPaletteGetColorsCount();
		}

		/// <summary>
		/// The array is passed by ref to match the COM signature. The call can therefore reassign
		/// the caller's variable even though this method sets the palette.
		/// </summary>
		public virtual GdPicturePro5.GdPictureStatus ColorPaletteSet(ref Array nARGBColorsArray) {
			if (ocx == null) throw new InvalidActiveXStateException("ColorPaletteSet", ActiveXInvokeKind.MethodInvoke);
			return ocx.ColorPaletteSet(ref nARGBColorsArray);
		}

		/// <summary>
		/// The color conversions return nothing, and results land only in the ref outputs. C#
		/// requires ref arguments to be definitely assigned before the call, so callers must
		/// initialise every output variable first, even though its value is overwritten.
		/// </summary>
		public virtual void ColorRGBtoCMY(int nRedValue, int nGreenValue, int nBlueValue, ref int nCyanReturn, ref int nMagentaReturn, ref int nYellowReturn) {
			if (ocx == null) throw new InvalidActiveXStateException("ColorRGBtoCMY", ActiveXInvokeKind.MethodInvoke);
			ocx.ColorRGBtoCMY(nRedValue, nGreenValue, nBlueValue, ref nCyanReturn, ref nMagentaReturn, ref nYellowReturn);
		}

		public virtual void ColorRGBtoCMYK(int nRedValue, int nGreenValue, int nBlueValue, ref int nCyanReturn, ref int nMagentaReturn, ref int nYellowReturn, ref int nBlackReturn) {
			if (ocx == null) throw new InvalidActiveXStateException("ColorRGBtoCMYK", ActiveXInvokeKind.MethodInvoke);
			ocx.ColorRGBtoCMYK(nRedValue, nGreenValue, nBlueValue, ref nCyanReturn, ref nMagentaReturn, ref nYellowReturn, ref nBlackReturn);
		}

		public virtual void ColorCMYKtoRGB(int nCyan, int nMagenta, int nYellow, int nBlack, ref int nRedReturn, ref int nGreenReturn, ref int nBlueReturn) {
			if (ocx == null) throw new InvalidActiveXStateException("ColorCMYKtoRGB", ActiveXInvokeKind.MethodInvoke);
			ocx.ColorCMYKtoRGB(nCyan, nMagenta, nYellow, nBlack, ref nRedReturn, ref nGreenReturn, ref nBlueReturn);
		}

		public virtual void ColorCMYtoRGB(int nCyan, int nMagenta, int nYellow, ref int nRedReturn, ref int nGreenReturn, ref int nBlueReturn) {
			if (ocx == null) throw new InvalidActiveXStateException("ColorCMYtoRGB", ActiveXInvokeKind.MethodInvoke);
			ocx.ColorCMYtoRGB(nCyan, nMagenta, nYellow, ref nRedReturn, ref nGreenReturn, ref nBlueReturn);
		}

		/// <summary>
		/// This is the byte-typed variant, so the type itself limits channel inputs to 0 to 255.
		/// ColorRGBtoHSLl below takes the same channels as int, and out-of-range values then reach
		/// the control with no range check in this wrapper.
		/// </summary>
		public virtual void ColorRGBtoHSL(byte nRedValue, byte nGreenValue, byte nBlueValue, ref float nHueReturn, ref float nSaturationReturn, ref float nLightnessReturn) {
			if (ocx == null) throw new InvalidActiveXStateException("ColorRGBtoHSL", ActiveXInvokeKind.MethodInvoke);
			ocx.ColorRGBtoHSL(nRedValue, nGreenValue, nBlueValue, ref nHueReturn, ref nSaturationReturn, ref nLightnessReturn);
		}

		/// <summary>
		/// The outputs are the same float refs as ColorRGBtoHSL; only the input type differs.
		/// </summary>
		public virtual void ColorRGBtoHSLl(int nRedValue, int nGreenValue, int nBlueValue, ref float nHueReturn, ref float nSaturationReturn, ref float nLightnessReturn) {
			if (ocx == null) throw new InvalidActiveXStateException("ColorRGBtoHSLl", ActiveXInvokeKind.MethodInvoke);
			ocx.ColorRGBtoHSLl(nRedValue, nGreenValue, nBlueValue, ref nHueReturn, ref nSaturationReturn, ref nLightnessReturn);
		}

		/// <summary>
		/// Writes channels back as bytes. ColorHSLtoRGBl below does the same conversion with int
		/// outputs, for callers that keep colors in int variables. Paired with ColorRGBtoHSL, a
		/// caller can convert to HSL, adjust the floats and convert back.
		/// </summary>
		public virtual void ColorHSLtoRGB(float nHueValue, float nSaturationValue, float nLightnessValue, ref byte nRedReturn, ref byte nGreenReturn, ref byte nBlueReturn) {
			if (ocx == null) throw new InvalidActiveXStateException("ColorHSLtoRGB", ActiveXInvokeKind.MethodInvoke);
			ocx.ColorHSLtoRGB(nHueValue, nSaturationValue, nLightnessValue, ref nRedReturn, ref nGreenReturn, ref nBlueReturn);
		}

		public virtual void ColorHSLtoRGBl(float nHueValue, float nSaturationValue, float nLightnessValue, ref int nRedReturn, ref int nGreenReturn, ref int nBlueReturn) {
			if (ocx == null) throw new InvalidActiveXStateException("ColorHSLtoRGBl", ActiveXInvokeKind.MethodInvoke);
			ocx.ColorHSLtoRGBl(nHueValue, nSaturationValue, nLightnessValue, ref nRedReturn, ref nGreenReturn, ref nBlueReturn);
		}

		/// <summary>
		/// Splits a packed RGB int into channels written to the byte refs. The l-suffixed overload
		/// below writes the same channels into int refs instead. GetRGB further down goes the other
		/// way, packing three channels into one int.
		/// </summary>
		public virtual void ColorGetRGBFromRGBValue(int nRGBValue, ref byte nRed, ref byte nGreen, ref byte nBlue) {
			if (ocx == null) throw new InvalidActiveXStateException("ColorGetRGBFromRGBValue", ActiveXInvokeKind.MethodInvoke);
			ocx.ColorGetRGBFromRGBValue(nRGBValue, ref nRed, ref nGreen, ref nBlue);
		}

		public virtual void ColorGetRGBFromRGBValuel(int nRGBValue, ref int nRed, ref int nGreen, ref int nBlue) {
			if (ocx == null) throw new InvalidActiveXStateException("ColorGetRGBFromRGBValuel", ActiveXInvokeKind.MethodInvoke);
			ocx.ColorGetRGBFromRGBValuel(nRGBValue, ref nRed, ref nGreen, ref nBlue);
		}

		/// <summary>
		/// This is the ARGB counterpart of the splitter above, with an extra alpha output. The argb
		/// method below takes the same four channels as inputs to build a packed value.
		/// </summary>
		public virtual void ColorGetARGBFromARGBValue(int nARGBValue, ref byte nAlpha, ref byte nRed, ref byte nGreen, ref byte nBlue) {
			if (ocx == null) throw new InvalidActiveXStateException("ColorGetARGBFromARGBValue", ActiveXInvokeKind.MethodInvoke);
			ocx.ColorGetARGBFromARGBValue(nARGBValue, ref nAlpha, ref nRed, ref nGreen, ref nBlue);
		}

		public virtual void ColorGetARGBFromARGBValuel(int nARGBValue, ref int nAlpha, ref int nRed, ref int nGreen, ref int nBlue) {
			if (ocx == null) throw new InvalidActiveXStateException("ColorGetARGBFromARGBValuel", ActiveXInvokeKind.MethodInvoke);
			ocx.ColorGetARGBFromARGBValuel(nARGBValue, ref nAlpha, ref nRed, ref nGreen, ref nBlue);
		}

		/// <summary>
		/// The lower-case name matches the ocx member it forwards to, and the exception string
		/// repeats it exactly. The four channel arguments pass through without range checks, and
		/// the packed int is computed entirely by the control.
		/// </summary>
		public virtual int argb(int nAlpha, int nRed, int nGreen, int nBlue) {
			if (ocx == null) throw new InvalidActiveXStateException("argb", ActiveXInvokeKind.MethodInvoke);
			return ocx.argb(nAlpha, nRed, nGreen, nBlue);
		}

		public virtual int GetRGB(int nRed, int nGreen, int nBlue) {
			if (ocx == null) throw new InvalidActiveXStateException("GetRGB", ActiveXInvokeKind.MethodInvoke);
			return ocx.GetRGB(nRed, nGreen, nBlue);
		}

		/// <summary>
		/// Sends a confidence of 100 and a skip-lines count of 0 to the same ocx member the
		/// two-argument overload uses. Calling this equals calling CropWhiteBorders(100, 0) only
		/// while that overload is not overridden in a subclass.
		/// </summary>
		public virtual GdPicturePro5.GdPictureStatus CropWhiteBorders() {
			if (ocx == null) throw new InvalidActiveXStateException("CropWhiteBorders", ActiveXInvokeKind.MethodInvoke);
			return ocx.CropWhiteBorders(100, 0);
		}

		public virtual GdPicturePro5.GdPictureStatus CropWhiteBorders(int nConfidence, int nSkipLinesCount) {
			if (ocx == null) throw new InvalidActiveXStateException("CropWhiteBorders", ActiveXInvokeKind.MethodInvoke);
			return ocx.CropWhiteBorders(nConfidence, nSkipLinesCount);
		}

		/// <summary>
		/// Uses the same defaults as CropWhiteBorders, 100 and 0, and likewise bypasses the
		/// two-argument overload.
		/// </summary>
		public virtual GdPicturePro5.GdPictureStatus CropBlackBorders() {
			if (ocx == null) throw new InvalidActiveXStateException("CropBlackBorders", ActiveXInvokeKind.MethodInvoke);
			return ocx.CropBlackBorders(100, 0);
		}

		public virtual GdPicturePro5.GdPictureStatus CropBlackBorders(int nConfidence, int nSkipLinesCount) {
			if (ocx == null) throw new InvalidActiveXStateException("CropBlackBorders", ActiveXInvokeKind.MethodInvoke);
			return ocx.CropBlackBorders(nConfidence, nSkipLinesCount);
		}

		/// <summary>
		/// Unlike the other crop methods, CropBorders forwards no parameters, so whatever criteria
		/// it applies come entirely from the control.
		/// </summary>
		public virtual GdPicturePro5.GdPictureStatus CropBorders() {
			if (ocx == null) throw new InvalidActiveXStateException("CropBorders", ActiveXInvokeKind.MethodInvoke);
			return ocx.CropBorders();
		}

		/// <summary>
		/// Supplies 1 as nPixelReference; any other reference value needs the two-argument overload
		/// below.
		/// </summary>
		public virtual GdPicturePro5.GdPictureStatus CropBordersEX(int nConfidence) {
			if (ocx == null) throw new InvalidActiveXStateException("CropBordersEX", ActiveXInvokeKind.MethodInvoke);
			return ocx.CropBordersEX(nConfidence, 1);
		}

		public virtual GdPicturePro5.GdPictureStatus CropBordersEX(int nConfidence, int nPixelReference) {
			if (ocx == null) throw new InvalidActiveXStateException("CropBordersEX", ActiveXInvokeKind.MethodInvoke);
			return ocx.CropBordersEX(nConfidence, nPixelReference);
		}

		/// <summary>
		/// Reading the arguments as left, top, width and height, a 10-pixel margin trimmed from a
		/// 200 by 100 image would be Crop(10, 10, 180, 80). That is 200 minus 2 times 10 for the
		/// width and 100 minus 20 for the height. No bounds checks happen here, so the returned
		/// status is the only report of a bad rectangle.
		/// </summary>
		public virtual GdPicturePro5.GdPictureStatus Crop(int nSrcLeft, int nSrcTop, int nWidth, int nHeight) {
			if (ocx == null) throw new InvalidActiveXStateException("Crop", ActiveXInvokeKind.MethodInvoke);
			return ocx.Crop(nSrcLeft, nSrcTop, nWidth, nHeight);
		}

		/// <summary>
		/// The four single-edge crops each take one count, named nLines for every edge including
		/// left and right, and forward it unchanged. Negative or oversized counts are not filtered
		/// in this wrapper.
		/// </summary>
		public virtual GdPicturePro5.GdPictureStatus CropTop(int nLines) {
			if (ocx == null) throw new InvalidActiveXStateException("CropTop", ActiveXInvokeKind.MethodInvoke);
			return ocx.CropTop(nLines);
		}

		public virtual GdPicturePro5.GdPictureStatus CropBottom(int nLines) {
			if (ocx == null) throw new InvalidActiveXStateException("CropBottom", ActiveXInvokeKind.MethodInvoke);
			return ocx.CropBottom(nLines);
		}

		public virtual GdPicturePro5.GdPictureStatus CropLeft(int nLines) {
			if (ocx == null) throw new InvalidActiveXStateException("CropLeft", ActiveXInvokeKind.MethodInvoke);
			return ocx.CropLeft(nLines);
		}

		public virtual GdPicturePro5.GdPictureStatus CropRight(int nLines) {
			if (ocx == null) throw new InvalidActiveXStateException("CropRight", ActiveXInvokeKind.MethodInvoke);
			return ocx.CropRight(nLines);
		}

		/// <summary>
		/// Defaults the interpolation mode to InterpolationModeBilinear, as the window-handle and
		/// rectangle variants below also do. The device context handle is typed int, so it passes
		/// through as a 32-bit value.
		/// </summary>
		public virtual GdPicturePro5.GdPictureStatus DisplayImageOnHDC(int nHDC, int nDstLeft, int nDstTop, int nDstWidth, int nDstHeight) {
			if (ocx == null) throw new InvalidActiveXStateException("DisplayImageOnHDC", ActiveXInvokeKind.MethodInvoke);
			return ocx.DisplayImageOnHDC(nHDC, nDstLeft, nDstTop, nDstWidth, nDstHeight, GdPicturePro5.InterpolationMode.InterpolationModeBilinear);
		}

		public virtual GdPicturePro5.GdPictureStatus DisplayImageOnHDC(int nHDC, int nDstLeft, int nDstTop, int nDstWidth, int nDstHeight, GdPicturePro5.InterpolationMode nInterpolationMode) {
			if (ocx == null) throw new InvalidActiveXStateException("DisplayImageOnHDC", ActiveXInvokeKind.MethodInvoke);
			return ocx.DisplayImageOnHDC(nHDC, nDstLeft, nDstTop, nDstWidth, nDstHeight, nInterpolationMode);
		}

		public virtual GdPicturePro5.GdPictureStatus DisplayImageOnHwnd(int nHWND, int nDstLeft, int nDstTop, int nDstWidth, int nDstHeight) {
			if (ocx == null) throw new InvalidActiveXStateException("DisplayImageOnHwnd", ActiveXInvokeKind.MethodInvoke);
			return ocx.DisplayImageOnHwnd(nHWND, nDstLeft, nDstTop, nDstWidth, nDstHeight, GdPicturePro5.InterpolationMode.InterpolationModeBilinear);
		}

		public virtual GdPicturePro5.GdPictureStatus DisplayImageOnHwnd(int nHWND, int nDstLeft, int nDstTop, int nDstWidth, int nDstHeight, GdPicturePro5.InterpolationMode nInterpolationMode) {
			if (ocx == null) throw new InvalidActiveXStateException("DisplayImageOnHwnd", ActiveXInvokeKind.MethodInvoke);
			return ocx.DisplayImageOnHwnd(nHWND, nDstLeft, nDstTop, nDstWidth, nDstHeight, nInterpolationMode);
		}

		/// <summary>
		/// Takes a destination rectangle and a separate source rectangle, and their sizes need not
		/// match. The interpolation mode is forwarded alongside them, with bilinear as the default
		/// in this shorter overload.
		/// </summary>
		public virtual GdPicturePro5.GdPictureStatus DisplayImageRectOnHDC(int nHDC, int nDstLeft, int nDstTop, int nDstWidth, int nDstHeight, int nSrcLeft, int nSrcTop, int nSrcWidth, int nSrcHeight) {
			if (ocx == null) throw new InvalidActiveXStateException("DisplayImageRectOnHDC", ActiveXInvokeKind.MethodInvoke);
			return ocx.DisplayImageRectOnHDC(nHDC, nDstLeft, nDstTop, nDstWidth, nDstHeight, nSrcLeft, nSrcTop, nSrcWidth, nSrcHeight, GdPicturePro5.InterpolationMode.InterpolationModeBilinear);
		}

		public virtual GdPicturePro5.GdPictureStatus DisplayImageRectOnHDC(int nHDC, int nDstLeft, int nDstTop, int nDstWidth, int nDstHeight, int nSrcLeft, int nSrcTop, int nSrcWidth, int nSrcHeight, GdPicturePro5.InterpolationMode nInterpolationMode) {
			if (ocx == null) throw new InvalidActiveXStateException("DisplayImageRectOnHDC", ActiveXInvokeKind.MethodInvoke);
			return ocx.DisplayImageRectOnHDC(nHDC, nDstLeft, nDstTop, nDstWidth, nDstHeight, nSrcLeft, nSrcTop, nSrcWidth, nSrcHeight, nInterpolationMode);
		}

		public virtual GdPicturePro5.GdPictureStatus DisplayImageRectOnHwnd(int nHWND, int nDstLeft, int nDstTop, int nDstWidth, int nDstHeight, int nSrcLeft, int nSrcTop, int nSrcWidth, int nSrcHeight) {
			if (ocx == null) throw new InvalidActiveXStateException("DisplayImageRectOnHwnd", ActiveXInvokeKind.MethodInvoke);
			return ocx.DisplayImageRectOnHwnd(nHWND, nDstLeft, nDstTop, nDstWidth, nDstHeight, nSrcLeft, nSrcTop, nSrcWidth, nSrcHeight, GdPicturePro5.InterpolationMode.InterpolationModeBilinear);
		}

		public virtual GdPicturePro5.GdPictureStatus DisplayImageRectOnHwnd(int nHWND, int nDstLeft, int nDstTop, int nDstWidth, int nDstHeight, int nSrcLeft, int nSrcTop, int nSrcWidth, int nSrcHeight, GdPicturePro5.InterpolationMode nInterpolationMode) {
			if (ocx == null) throw new InvalidActiveXStateException("DisplayImageRectOnHwnd", ActiveXInvokeKind.MethodInvoke);
			return ocx.DisplayImageRectOnHwnd(nHWND, nDstLeft, nDstTop, nDstWidth, nDstHeight, nSrcLeft, nSrcTop, nSrcWidth, nSrcHeight, nInterpolationMode);
		}

		/// <summary>
		/// The checksum helpers pass the code string through and return the control's string
		/// result. A null sCode is forwarded as is, with no check in this wrapper.
		/// </summary>
		public virtual string BarCodeGetChecksumEAN13(string sCode) {
			if (ocx == null) throw new InvalidActiveXStateException("BarCodeGetChecksumEAN13", ActiveXInvokeKind.MethodInvoke);
			return ocx.BarCodeGetChecksumEAN13(sCode);
		}

		/// <summary>
		/// Returns the control's validity result as a bool, so a caller can test a code before
		/// drawing it with BarCodeDrawEAN13.
		/// </summary>
		public virtual bool BarCodeIsValidEAN13(string sCode) {
			if (ocx == null) throw new InvalidActiveXStateException("BarCodeIsValidEAN13", ActiveXInvokeKind.MethodInvoke);
			return ocx.BarCodeIsValidEAN13(sCode);
		}

		public virtual string BarCodeGetChecksum25i(string sCode) {
			if (ocx == null) throw new InvalidActiveXStateException("BarCodeGetChecksum25i", ActiveXInvokeKind.MethodInvoke);
			return ocx.BarCodeGetChecksum25i(sCode);
		}

		public virtual string BarCodeGetChecksum39(string sCode) {
			if (ocx == null) throw new InvalidActiveXStateException("BarCodeGetChecksum39", ActiveXInvokeKind.MethodInvoke);
			return ocx.BarCodeGetChecksum39(sCode);
		}

		/// <summary>
		/// This short overload sends false for bAddCheckSum and GdPicturePro5.Colors.Black for the
		/// color; the longer overload lets the caller choose both. The Code 39 pair below uses the
		/// same defaults.
		/// </summary>
		public virtual GdPicturePro5.GdPictureStatus BarCodeDraw25i(string sCode, int nDstLeft, int nDstTop, int nHeight) {
			if (ocx == null) throw new InvalidActiveXStateException("BarCodeDraw25i", ActiveXInvokeKind.MethodInvoke);
			return ocx.BarCodeDraw25i(sCode, nDstLeft, nDstTop, nHeight, false, GdPicturePro5.Colors.Black);
		}

		public virtual GdPicturePro5.GdPictureStatus BarCodeDraw25i(string sCode, int nDstLeft, int nDstTop, int nHeight, bool bAddCheckSum, GdPicturePro5.Colors nColorARGB) {
			if (ocx == null) throw new InvalidActiveXStateException("BarCodeDraw25i", ActiveXInvokeKind.MethodInvoke);
			return ocx.BarCodeDraw25i(sCode, nDstLeft, nDstTop, nHeight, bAddCheckSum, nColorARGB);
		}

		public virtual GdPicturePro5.GdPictureStatus BarCodeDraw39(string sCode, int nDstLeft, int nDstTop, int nHeight) {
			if (ocx == null) throw new InvalidActiveXStateException("BarCodeDraw39", ActiveXInvokeKind.MethodInvoke);
			return ocx.BarCodeDraw39(sCode, nDstLeft, nDstTop, nHeight, false, GdPicturePro5.Colors.Black);
		}

		public virtual GdPicturePro5.GdPictureStatus BarCodeDraw39(string sCode, int nDstLeft, int nDstTop, int nHeight, bool bAddCheckSum, GdPicturePro5.Colors nColorARGB) {
			if (ocx == null) throw new InvalidActiveXStateException("BarCodeDraw39", ActiveXInvokeKind.MethodInvoke);
			return ocx.BarCodeDraw39(sCode, nDstLeft, nDstTop, nHeight, bAddCheckSum, nColorARGB);
		}

		/// <summary>
		/// The Code 128 overloads have no checksum flag, only a color, which defaults to
		/// Colors.Black here.
		/// </summary>
		public virtual GdPicturePro5.GdPictureStatus BarCodeDraw128(string sCode, int nDstLeft, int nDstTop, int nHeight) {
			if (ocx == null) throw new InvalidActiveXStateException("BarCodeDraw128", ActiveXInvokeKind.MethodInvoke);
			return ocx.BarCodeDraw128(sCode, nDstLeft, nDstTop, nHeight, GdPicturePro5.Colors.Black);
		}

		public virtual GdPicturePro5.GdPictureStatus BarCodeDraw128(string sCode, int nDstLeft, int nDstTop, int nHeight, GdPicturePro5.Colors nColorARGB) {
			if (ocx == null) throw new InvalidActiveXStateException("BarCodeDraw128", ActiveXInvokeKind.MethodInvoke);
			return ocx.BarCodeDraw128(sCode, nDstLeft, nDstTop, nHeight, nColorARGB);
		}

		/// <summary>
		/// Passes 0 as nFontSize together with Colors.Black; use the long overload to choose a font
		/// size.
		/// </summary>
		public virtual GdPicturePro5.GdPictureStatus BarCodeDrawEAN13(string sCode, int nDstLeft, int nDstTop, int nHeight) {
			if (ocx == null) throw new InvalidActiveXStateException("BarCodeDrawEAN13", ActiveXInvokeKind.MethodInvoke);
			return ocx.BarCodeDrawEAN13(sCode, nDstLeft, nDstTop, nHeight, 0, GdPicturePro5.Colors.Black);
		}

		public virtual GdPicturePro5.GdPictureStatus BarCodeDrawEAN13(string sCode, int nDstLeft, int nDstTop, int nHeight, int nFontSize, GdPicturePro5.Colors nColorARGB) {
			if (ocx == null) throw new InvalidActiveXStateException("BarCodeDrawEAN13", ActiveXInvokeKind.MethodInvoke);
			return ocx.BarCodeDrawEAN13(sCode, nDstLeft, nDstTop, nHeight, nFontSize, nColorARGB);
		}

		/// <summary>
		/// Draws the image identified by nImageID into the given destination rectangle with
		/// bilinear interpolation fixed. Unlike the display methods above, no DrawImage overload
		/// here accepts another interpolation mode.
		/// </summary>
		public virtual GdPicturePro5.GdPictureStatus DrawImage(int nImageID, int nDstLeft, int nDstTop, int nDstWidth, int nDstHeight) {
			if (ocx == null) throw new InvalidActiveXStateException("DrawImage", ActiveXInvokeKind.MethodInvoke);
			return ocx.DrawImage(nImageID, nDstLeft, nDstTop, nDstWidth, nDstHeight, GdPicturePro5.InterpolationMode.InterpolationModeBilinear);
		}
	}
}
