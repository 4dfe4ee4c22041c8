/*
 * Wraps an ActiveX imaging control for Windows Forms callers. The wrapped areas are GIF page
 * editing, PDF settings, 8bpp pixel arrays, TWAIN queries, base-64 strings, barcode widths,
 * polygon and curve drawing, and Tesseract OCR. Each method first checks the shared ocx reference
 * and throws InvalidActiveXStateException while it is null, so every call depends on the control
 * being attached. Otherwise it forwards its arguments to the matching member on ocx and returns
 * that result. Shorter overloads fill trailing arguments with fixed defaults, either by calling
 * ocx directly or by building a parameter array and invoking the _Imaging interface method through
 * reflection. No method here keeps state of its own.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace AxGdPicturePro5
{
	public partial class AxImaging : AxHost
	{
		/// <summary>
		/// The page number is not range-checked here; whatever the control does with an
		/// out-of-range page comes back through the returned status or its own error.
		/// </summary>
		public virtual GdPicturePro5.GdPictureStatus GifSelectPage(int nImageID, int nPage)
		{
			// Testing ocx first turns a call on an unattached control into
			// InvalidActiveXStateException, carrying the method name and MethodInvoke, instead of
			// a NullReferenceException on the forwarding line; every method below repeats this
			// guard.
			if (this.ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("GifSelectPage", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			else
			{
				// Invoking through the CLR type of _Imaging.
				return this.ocx.GifSelectPage(nImageID, nPage);
			}
		}

		/// <summary>
		/// The integer comes back from the control without any unit conversion or clamping in this
		/// wrapper.
		/// </summary>
		public virtual int GifGetPageTime(int nImageID, int nPage)
		{
			if (this.ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("GifGetPageTime", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			else
			{
				// Invoking through the CLR type of _Imaging.
				return this.ocx.GifGetPageTime(nImageID, nPage);
			}
		}

		/// <summary>
		/// nPageTime is not validated, so a zero or negative value reaches the control exactly as
		/// given.
		/// </summary>
		public virtual GdPicturePro5.GdPictureStatus GifSetPageTime(int nImageID, int nPage, int nPageTime)
		{
			if (this.ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("GifSetPageTime", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			else
			{
				// Invoking through the CLR type of _Imaging.
				return this.ocx.GifSetPageTime(nImageID, nPage, nPageTime);
			}
		}

		/// <summary>
		/// The count comes straight from the control; the page-taking methods in this file (select,
		/// delete, swap, insert, disposal) pass page numbers unchecked, so any bounds check against
		/// this count is left to the caller.
		/// </summary>
		public virtual int GifGetPageCount(int nImageID)
		{
			if (this.ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("GifGetPageCount", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			else
			{
				// Invoking through the CLR type of _Imaging.
				return this.ocx.GifGetPageCount(nImageID);
			}
		}

		public virtual bool GifIsMultiPage(int nImageID)
		{
			if (this.ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("GifIsMultiPage", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			else
			{
				// Invoking through the CLR type of _Imaging.
				return this.ocx.GifIsMultiPage(nImageID);
			}
		}

		public virtual bool GifIsEditableMultiPage(int nImageID)
		{
			if (this.ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("GifIsEditableMultiPage", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			else
			{
				// Invoking through the CLR type of _Imaging.
				return this.ocx.GifIsEditableMultiPage(nImageID);
			}
		}

		public virtual GdPicturePro5.GdPictureStatus GifDeletePage(int nImageID, int nPage)
		{
			if (this.ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("GifDeletePage", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			else
			{
				// Invoking through the CLR type of _Imaging.
				return this.ocx.GifDeletePage(nImageID, nPage);
			}
		}

		/// <summary>
		/// Returns nothing and stores nothing locally; the flag lives only in the control's own
		/// state for later calls.
		/// </summary>
		public virtual void GifOpenMultiPageAsReadOnly(bool bReadOnly)
		{
			if (this.ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("GifOpenMultiPageAsReadOnly", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			else
			{
				// Invoking through the CLR type of _Imaging.
				this.ocx.GifOpenMultiPageAsReadOnly(bReadOnly);
			}
		}

		/// <summary>
		/// sFilePath is handed over as is, including null or an empty string; no path checks run in
		/// the wrapper.
		/// </summary>
		public virtual GdPicturePro5.GdPictureStatus GifSaveMultiPageToFile(int nImageID, string sFilePath)
		{
			if (this.ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("GifSaveMultiPageToFile", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			else
			{
				// Invoking through the CLR type of _Imaging.
				return this.ocx.GifSaveMultiPageToFile(nImageID, sFilePath);
			}
		}

		/// <summary>
		/// The append variants differ only in the page source: this one takes a file path, the next
		/// takes the identifier of another image the control already holds.
		/// </summary>
		public virtual GdPicturePro5.GdPictureStatus GifAppendPageFromFile(int nImageID, string sFilePath)
		{
			if (this.ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("GifAppendPageFromFile", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			else
			{
				// Invoking through the CLR type of _Imaging.
				return this.ocx.GifAppendPageFromFile(nImageID, sFilePath);
			}
		}

		public virtual GdPicturePro5.GdPictureStatus GifAppendPageFromGdPictureImage(int nImageID, int nAddImageID)
		{
			if (this.ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("GifAppendPageFromGdPictureImage", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			else
			{
				// Invoking through the CLR type of _Imaging.
				return this.ocx.GifAppendPageFromGdPictureImage(nImageID, nAddImageID);
			}
		}

		/// <summary>
		/// nPosition is forwarded unchecked; the two insert variants mirror the append ones but
		/// take a target position before the source.
		/// </summary>
		public virtual GdPicturePro5.GdPictureStatus GifInsertPageFromFile(int nImageID, int nPosition, string sFilePath)
		{
			if (this.ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("GifInsertPageFromFile", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			else
			{
				// Invoking through the CLR type of _Imaging.
				return this.ocx.GifInsertPageFromFile(nImageID, nPosition, sFilePath);
			}
		}

		public virtual GdPicturePro5.GdPictureStatus GifInsertPageFromGdPictureImage(int nImageID, int nPosition, int nAddImageID)
		{
			if (this.ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("GifInsertPageFromGdPictureImage", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			else
			{
				// Invoking through the CLR type of _Imaging.
				return this.ocx.GifInsertPageFromGdPictureImage(nImageID, nPosition, nAddImageID);
			}
		}

		/// <summary>
		/// Both page numbers pass through unchanged, and equal values are not special-cased here.
		/// </summary>
		public virtual GdPicturePro5.GdPictureStatus GifSwapPages(int nImageID, int nPage1, int nPage2)
		{
			if (this.ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("GifSwapPages", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			else
			{
				// Invoking through the CLR type of _Imaging.
				return this.ocx.GifSwapPages(nImageID, nPage1, nPage2);
			}
		}

		/// <summary>
		/// The quality value is kept by the control, not by this class; PdfGetJpegQuality reads it
		/// back through the same ocx reference.
		/// </summary>
		public virtual void PdfSetJpegQuality(int nQuality)
		{
			if (this.ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("PdfSetJpegQuality", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			else
			{
				// Invoking through the CLR type of _Imaging.
				this.ocx.PdfSetJpegQuality(nQuality);
			}
		}

		public virtual int PdfGetJpegQuality()
		{
			if (this.ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("PdfGetJpegQuality", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			else
			{
				// Invoking through the CLR type of _Imaging.
				return this.ocx.PdfGetJpegQuality();
			}
		}

		/// <summary>
		/// arPixels is passed by ref, so the control can fill or replace the array and the caller
		/// sees the change; the four integers go across in order with no check against the array's
		/// length.
		/// </summary>
		public virtual GdPicturePro5.GdPictureStatus GetPixelArray8bpp1D([In, Out] ref System.Array arPixels, int nSrcLeft, int nSrcTop, int nWidth, int nHeight)
		{
			if (this.ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("GetPixelArray8bpp1D", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			else
			{
				// Invoking through the CLR type of _Imaging.
				return this.ocx.GetPixelArray8bpp1D(ref arPixels, nSrcLeft, nSrcTop, nWidth, nHeight);
			}
		}

		/// <summary>
		/// Same argument shape as GetPixelArray8bpp1D; the ref modifier matches the interop
		/// signature, so the control may also rewrite the caller's array reference.
		/// </summary>
		public virtual GdPicturePro5.GdPictureStatus SetPixelArray8bpp1D([In, Out] ref System.Array arPixels, int nSrcLeft, int nSrcTop, int nWidth, int nHeight)
		{
			if (this.ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("SetPixelArray8bpp1D", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			else
			{
				// Invoking through the CLR type of _Imaging.
				return this.ocx.SetPixelArray8bpp1D(ref arPixels, nSrcLeft, nSrcTop, nWidth, nHeight);
			}
		}

		public virtual GdPicturePro5.GdPictureStatus ICCSetRGBProfile(string sProfilePath)
		{
			if (this.ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("ICCSetRGBProfile", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			else
			{
				// Invoking through the CLR type of _Imaging.
				return this.ocx.ICCSetRGBProfile(sProfilePath);
			}
		}

		/// <summary>
		/// The handle is an int forwarded as is; the wrapper does not track deleted handles, so a
		/// repeated call hands the same value to the control again.
		/// </summary>
		public virtual void DeleteHICON(int nHICON)
		{
			if (this.ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("DeleteHICON", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			else
			{
				// Invoking through the CLR type of _Imaging.
				this.ocx.DeleteHICON(nHICON);
			}
		}

		public virtual bool TwainIsDeviceOnline()
		{
			if (this.ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("TwainIsDeviceOnline", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			else
			{
				// Invoking through the CLR type of _Imaging.
				return this.ocx.TwainIsDeviceOnline();
			}
		}

		/// <summary>
		/// The four doubles are ref parameters: their incoming values go to the control, and
		/// whatever it writes back lands in the caller's variables; the bool result is the
		/// control's own.
		/// </summary>
		public virtual bool TwainGetImageLayout([In, Out] ref double nLeft, [In, Out] ref double nTop, [In, Out] ref double nRight, [In, Out] ref double nBottom)
		{
			if (this.ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("TwainGetImageLayout", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			else
			{
				// Invoking through the CLR type of _Imaging.
				return this.ocx.TwainGetImageLayout(ref nLeft, ref nTop, ref nRight, ref nBottom);
			}
		}

		/// <summary>
		/// Builds the ten arguments the full SupportFunc takes: nSupportID, three zero doubles,
		/// three zero ints and three empty strings. MethodInfo.Invoke writes by-ref outputs back
		/// into the local _params array, which is then dropped, so this overload returns only the
		/// status.
		/// </summary>
		public virtual GdPicturePro5.GdPictureStatus SupportFunc(int nSupportID)
		{
			if (this.ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("SupportFunc", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			else
			{
				// Invoking through System.Reflection.
				object[] _params = new object[]{
					nSupportID,
					Convert.ToDouble(0),
					Convert.ToDouble(0),
					Convert.ToDouble(0),
					Convert.ToInt32(0),
					Convert.ToInt32(0),
					Convert.ToInt32(0),
					Convert.ToString(""),
					Convert.ToString(""),
					Convert.ToString("")};
				System.Type ocxType = typeof(GdPicturePro5._Imaging);
				// GetMethod looks the member up by name on the _Imaging interface type; Invoke
				// binds the array elements positionally, so their order and boxed types must match
				// that signature.
				System.Reflection.MethodInfo invokee = ocxType.GetMethod("SupportFunc");
				// Unlike the direct calls elsewhere, an exception thrown by the target arrives
				// wrapped in TargetInvocationException; the boxed result is unboxed to the status
				// enum.
				return (GdPicturePro5.GdPictureStatus)(invokee.Invoke(ocx, _params));
			}
		}

		/// <summary>
		/// Full overload: every by-ref value travels both ways, so callers read the control's
		/// outputs from their own variables after the call.
		/// </summary>
		public virtual GdPicturePro5.GdPictureStatus SupportFunc(int nSupportID, [In, Out] ref double nParamDouble1, [In, Out] ref double nParamDouble2, [In, Out] ref double nParamDouble3, [In, Out] ref int nParamLong1, [In, Out] ref int nParamLong2, [In, Out] ref int nParamLong3, [In, Out] ref string sParamString1, [In, Out] ref string sParamString2, [In, Out] ref string sParamString3)
		{
			if (this.ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("SupportFunc", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			else
			{
				// Invoking through the CLR type of _Imaging.
				return this.ocx.SupportFunc(nSupportID, ref nParamDouble1, ref nParamDouble2, ref nParamDouble3, ref nParamLong1, ref nParamLong2, ref nParamLong3, ref sParamString1, ref sParamString2, ref sParamString3);
			}
		}

		/// <summary>
		/// Both base-64 helpers return the control's string directly; no encoding or decoding
		/// happens in the wrapper, so how null or empty input behaves is decided by the control.
		/// </summary>
		public virtual string Encode64String(string sStringToEncode)
		{
			if (this.ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("Encode64String", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			else
			{
				// Invoking through the CLR type of _Imaging.
				return this.ocx.Encode64String(sStringToEncode);
			}
		}

		public virtual string Decode64String(string sStringToDecode)
		{
			if (this.ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("Decode64String", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			else
			{
				// Invoking through the CLR type of _Imaging.
				return this.ocx.Decode64String(sStringToDecode);
			}
		}

		/// <summary>
		/// Defaults bAddCheckSum to false with a direct call rather than reflection, so
		/// BarCodeGetWidth25i(code, h) behaves the same as BarCodeGetWidth25i(code, h, false).
		/// </summary>
		public virtual int BarCodeGetWidth25i(string sCode, int nHeight)
		{
			if (this.ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("BarCodeGetWidth25i", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			else
			{
				// Invoking through the CLR type of _Imaging.
				return this.ocx.BarCodeGetWidth25i(sCode, nHeight, false);
			}
		}

		public virtual int BarCodeGetWidth25i(string sCode, int nHeight, bool bAddCheckSum)
		{
			if (this.ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("BarCodeGetWidth25i", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			else
			{
				// Invoking through the CLR type of _Imaging.
				return this.ocx.BarCodeGetWidth25i(sCode, nHeight, bAddCheckSum);
			}
		}

		/// <summary>
		/// Same defaulting as the 2-of-5 overload: bAddCheckSum becomes false.
		/// </summary>
		public virtual int BarCodeGetWidth39(string sCode, int nHeight)
		{
			if (this.ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("BarCodeGetWidth39", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			else
			{
				// Invoking through the CLR type of _Imaging.
				return this.ocx.BarCodeGetWidth39(sCode, nHeight, false);
			}
		}

		public virtual int BarCodeGetWidth39(string sCode, int nHeight, bool bAddCheckSum)
		{
			if (this.ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("BarCodeGetWidth39", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			else
			{
				// Invoking through the CLR type of _Imaging.
				return this.ocx.BarCodeGetWidth39(sCode, nHeight, bAddCheckSum);
			}
		}

		/// <summary>
		/// The Code 128 and EAN-13 width queries take no checksum flag and pass only code and
		/// height.
		/// </summary>
		public virtual int BarCodeGetWidth128(string sCode, int nHeight)
		{
			if (this.ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("BarCodeGetWidth128", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			else
			{
				// Invoking through the CLR type of _Imaging.
				return this.ocx.BarCodeGetWidth128(sCode, nHeight);
			}
		}

		public virtual int BarCodeGetWidthEAN13(string sCode, int nHeight)
		{
			if (this.ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("BarCodeGetWidthEAN13", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			else
			{
				// Invoking through the CLR type of _Imaging.
				return this.ocx.BarCodeGetWidthEAN13(sCode, nHeight);
			}
		}
		/// <summary>
		/// Defaults bAntiAlias to false; arPoints is by ref, so any change the control makes to the
		/// array reaches the caller.
		/// </summary>
		public virtual GdPicturePro5.GdPictureStatus DrawFillClosedCurves([In, Out] ref System.Array arPoints, GdPicturePro5.Colors nColorARGB, float nTension, GdPicturePro5.FillMode nFillMode)
		{
			if (this.ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("DrawFillClosedCurves", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			else
			{
				// Invoking through the CLR type of _Imaging.
				return this.ocx.DrawFillClosedCurves(ref arPoints, nColorARGB, nTension, nFillMode, false);
			}
		}

		public virtual GdPicturePro5.GdPictureStatus DrawFillClosedCurves([In, Out] ref System.Array arPoints, GdPicturePro5.Colors nColorARGB, float nTension, GdPicturePro5.FillMode nFillMode, bool bAntiAlias)
		{
			if (this.ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("DrawFillClosedCurves", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			else
			{
				// Invoking through the CLR type of _Imaging.
				return this.ocx.DrawFillClosedCurves(ref arPoints, nColorARGB, nTension, nFillMode, bAntiAlias);
			}
		}

		/// <summary>
		/// Defaults the colour to clrBlack and anti-aliasing to false, so DrawClosedCurves(points,
		/// 2) draws the same as DrawClosedCurves(points, 2, Colors.clrBlack, false).
		/// </summary>
		public virtual GdPicturePro5.GdPictureStatus DrawClosedCurves([In, Out] ref System.Array arPoints, int nPenWidth)
		{
			if (this.ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("DrawClosedCurves", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			else
			{
				// Invoking through the CLR type of _Imaging.
				return this.ocx.DrawClosedCurves(ref arPoints, nPenWidth, GdPicturePro5.Colors.clrBlack, false);
			}
		}

		public virtual GdPicturePro5.GdPictureStatus DrawClosedCurves([In, Out] ref System.Array arPoints, int nPenWidth, GdPicturePro5.Colors nColorARGB, bool bAntiAlias)
		{
			if (this.ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("DrawClosedCurves", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			else
			{
				// Invoking through the CLR type of _Imaging.
				return this.ocx.DrawClosedCurves(ref arPoints, nPenWidth, nColorARGB, bAntiAlias);
			}
		}

		/// <summary>
		/// Same defaults as the short DrawClosedCurves: clrBlack and no anti-aliasing.
		/// </summary>
		public virtual GdPicturePro5.GdPictureStatus DrawPolygon([In, Out] ref System.Array arPoints, int nPenWidth)
		{
			if (this.ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("DrawPolygon", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			else
			{
				// Invoking through the CLR type of _Imaging.
				return this.ocx.DrawPolygon(ref arPoints, nPenWidth, GdPicturePro5.Colors.clrBlack, false);
			}
		}

		public virtual GdPicturePro5.GdPictureStatus DrawPolygon([In, Out] ref System.Array arPoints, int nPenWidth, GdPicturePro5.Colors nColorARGB, bool bAntiAlias)
		{
			if (this.ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("DrawPolygon", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			else
			{
				// Invoking through the CLR type of _Imaging.
				return this.ocx.DrawPolygon(ref arPoints, nPenWidth, nColorARGB, bAntiAlias);
			}
		}

		/// <summary>
		/// Only anti-aliasing is defaulted, to false; colour and fill mode stay required.
		/// </summary>
		public virtual GdPicturePro5.GdPictureStatus DrawFillPolygon([In, Out] ref System.Array arPoints, GdPicturePro5.Colors nColorARGB, GdPicturePro5.FillMode nFillMode)
		{
			if (this.ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("DrawFillPolygon", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			else
			{
				// Invoking through the CLR type of _Imaging.
				return this.ocx.DrawFillPolygon(ref arPoints, nColorARGB, nFillMode, false);
			}
		}

		public virtual GdPicturePro5.GdPictureStatus DrawFillPolygon([In, Out] ref System.Array arPoints, GdPicturePro5.Colors nColorARGB, GdPicturePro5.FillMode nFillMode, bool bAntiAlias)
		{
			if (this.ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("DrawFillPolygon", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			else
			{
				// Invoking through the CLR type of _Imaging.
				return this.ocx.DrawFillPolygon(ref arPoints, nColorARGB, nFillMode, bAntiAlias);
			}
		}

		/// <summary>
		/// nPageDisposal is a plain int passed through with no check against any set of allowed
		/// values.
		/// </summary>
		public virtual GdPicturePro5.GdPictureStatus GifSetPageDisposal(int nImageID, int nPage, int nPageDisposal)
		{
			if (this.ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("GifSetPageDisposal", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			else
			{
				// Invoking through the CLR type of _Imaging.
				return this.ocx.GifSetPageDisposal(nImageID, nPage, nPageDisposal);
			}
		}

		/// <summary>
		/// The GIF and TIFF current-page queries each read per-image state from the control by
		/// nImageID; nothing is cached here.
		/// </summary>
		public virtual int GifGetCurrentPage(int nImageID)
		{
			if (this.ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("GifGetCurrentPage", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			else
			{
				// Invoking through the CLR type of _Imaging.
				return this.ocx.GifGetCurrentPage(nImageID);
			}
		}

		public virtual int TiffGetCurrentPage(int nImageID)
		{
			if (this.ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("TiffGetCurrentPage", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			else
			{
				// Invoking through the CLR type of _Imaging.
				return this.ocx.TiffGetCurrentPage(nImageID);
			}
		}

		public virtual void PdfSetTextMode(int nTextMode)
		{
			if (this.ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("PdfSetTextMode", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			else
			{
				// Invoking through the CLR type of _Imaging.
				this.ocx.PdfSetTextMode(nTextMode);
			}
		}

		/// <summary>
		/// Reflection path with nine arguments. After the four given values come the defaults in
		/// the full overload's order: whitelist "", title "", creator "GdPicture ToolKit", author
		/// "GdPicture ToolKit", producer "". Any change to a default must keep that order.
		/// </summary>
		public virtual string PdfOCRCreateFromMultipageTIFF(int nImageID, string sFilePath, GdPicturePro5.TesseractDictionary nDictionary, string sDictionaryPath)
		{
			if (this.ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("PdfOCRCreateFromMultipageTIFF", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			else
			{
				// Invoking through System.Reflection.
				object[] _params = new object[]{
					nImageID,
					sFilePath,
					nDictionary,
					sDictionaryPath,
					Convert.ToString(""),
					Convert.ToString(""),
					Convert.ToString("GdPicture ToolKit"),
					Convert.ToString("GdPicture ToolKit"),
					Convert.ToString("")};
				System.Type ocxType = typeof(GdPicturePro5._Imaging);
				System.Reflection.MethodInfo invokee = ocxType.GetMethod("PdfOCRCreateFromMultipageTIFF");
				// The boxed result is cast to string, so a null from the control stays null rather
				// than throwing.
				return (string)(invokee.Invoke(ocx, _params));
			}
		}

		public virtual string PdfOCRCreateFromMultipageTIFF(int nImageID, string sFilePath, GdPicturePro5.TesseractDictionary nDictionary, string sDictionaryPath, string sCharWhiteList, string sTitle, string sCreator, string sAuthor, string sProducer)
		{
			if (this.ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("PdfOCRCreateFromMultipageTIFF", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			else
			{
				// Invoking through the CLR type of _Imaging.
				return this.ocx.PdfOCRCreateFromMultipageTIFF(nImageID, sFilePath, nDictionary, sDictionaryPath, sCharWhiteList, sTitle, sCreator, sAuthor, sProducer);
			}
		}

		/// <summary>
		/// The control's value is explicitly cast to float, so if the interface returns a wider
		/// type it is narrowed here.
		/// </summary>
		public virtual float OCRTesseractGetCharConfidence(int nCharNo)
		{
			if (this.ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("OCRTesseractGetCharConfidence", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			else
			{
				// Invoking through the CLR type of _Imaging.
				return (float)this.ocx.OCRTesseractGetCharConfidence(nCharNo);
			}
		}

		/// <summary>
		/// Each per-character getter forwards nCharNo unchecked; OCRTesseractGetCharCount reports
		/// how many characters the control holds, which callers can use to bound nCharNo.
		/// </summary>
		public virtual int OCRTesseractGetCharSpaces(int nCharNo)
		{
			if (this.ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("OCRTesseractGetCharSpaces", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			else
			{
				// Invoking through the CLR type of _Imaging.
				return this.ocx.OCRTesseractGetCharSpaces(nCharNo);
			}
		}

		public virtual int OCRTesseractGetCharLine(int nCharNo)
		{
			if (this.ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("OCRTesseractGetCharLine", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			else
			{
				// Invoking through the CLR type of _Imaging.
				return this.ocx.OCRTesseractGetCharLine(nCharNo);
			}
		}

		public virtual int OCRTesseractGetCharCode(int nCharNo)
		{
			if (this.ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("OCRTesseractGetCharCode", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			else
			{
				// Invoking through the CLR type of _Imaging.
				return this.ocx.OCRTesseractGetCharCode(nCharNo);
			}
		}

		public virtual int OCRTesseractGetCharLeft(int nCharNo)
		{
			if (this.ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("OCRTesseractGetCharLeft", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			else
			{
				// Invoking through the CLR type of _Imaging.
				return this.ocx.OCRTesseractGetCharLeft(nCharNo);
			}
		}

		public virtual int OCRTesseractGetCharRight(int nCharNo)
		{
			if (this.ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("OCRTesseractGetCharRight", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			else
			{
				// Invoking through the CLR type of _Imaging.
				return this.ocx.OCRTesseractGetCharRight(nCharNo);
			}
		}

		public virtual int OCRTesseractGetCharBottom(int nCharNo)
		{
			if (this.ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("OCRTesseractGetCharBottom", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			else
			{
				// Invoking through the CLR type of _Imaging.
				return this.ocx.OCRTesseractGetCharBottom(nCharNo);
			}
		}

		public virtual int OCRTesseractGetCharTop(int nCharNo)
		{
			if (this.ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("OCRTesseractGetCharTop", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			else
			{
				// Invoking through the CLR type of _Imaging.
				return this.ocx.OCRTesseractGetCharTop(nCharNo);
			}
		}

		/// <summary>
		/// The count is read from the control at call time, so it reflects whatever the last OCR
		/// call or clear left there.
		/// </summary>
		public virtual int OCRTesseractGetCharCount()
		{
			if (this.ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("OCRTesseractGetCharCount", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			else
			{
				// Invoking through the CLR type of _Imaging.
				return this.ocx.OCRTesseractGetCharCount();
			}
		}

		/// <summary>
		/// Supplies an empty character white list as the third argument, the same position
		/// sCharWhiteList takes in the direct overload below; the result string is cast from the
		/// boxed return value.
		/// </summary>
		public virtual string OCRTesseractDoOCR(GdPicturePro5.TesseractDictionary nDictionary, string sDictionaryPath)
		{
			if (this.ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("OCRTesseractDoOCR", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			else
			{
				// Invoking through System.Reflection.
				object[] _params = new object[]{
					nDictionary,
					sDictionaryPath,
					Convert.ToString("")};
				System.Type ocxType = typeof(GdPicturePro5._Imaging);
				System.Reflection.MethodInfo invokee = ocxType.GetMethod("OCRTesseractDoOCR");
				return (string)(invokee.Invoke(ocx, _params));
			}
		}

		public virtual string OCRTesseractDoOCR(GdPicturePro5.TesseractDictionary nDictionary, string sDictionaryPath, string sCharWhiteList)
		{
			if (this.ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("OCRTesseractDoOCR", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			else
			{
				// Invoking through the CLR type of _Imaging.
				return this.ocx.OCRTesseractDoOCR(nDictionary, sDictionaryPath, sCharWhiteList);
			}
		}

		/// <summary>
		/// Forwards with no arguments; the wrapper holds no OCR data, so nothing local needs
		/// resetting alongside the control.
		/// </summary>
		public virtual void OCRTesseractClear()
		{
			if (this.ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("OCRTesseractClear", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			else
			{
				// Invoking through the CLR type of _Imaging.
				this.ocx.OCRTesseractClear();
			}
		}

		public virtual short PrintGetOrientation()
		{
			if (this.ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("PrintGetOrientation", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			else
			{
				// Invoking through the CLR type of _Imaging.
				return this.ocx.PrintGetOrientation();
			}
		}

		/// <summary>
		/// Eight arguments by position: path, dictionary, dictionary path, then whitelist "", title
		/// "", creator "GdPicture ToolKit", author "GdPicture ToolKit", producer "". This is the
		/// same order as the full overload below.
		/// </summary>
		public virtual string SaveAsPDFOCR(string sFilePath, GdPicturePro5.TesseractDictionary nDictionary, string sDictionaryPath)
		{
			if (this.ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("SaveAsPDFOCR", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			else
			{
				// Invoking through System.Reflection.
				object[] _params = new object[]{
					sFilePath,
					nDictionary,
					sDictionaryPath,
					Convert.ToString(""),
					Convert.ToString(""),
					Convert.ToString("GdPicture ToolKit"),
					Convert.ToString("GdPicture ToolKit"),
					Convert.ToString("")};
				System.Type ocxType = typeof(GdPicturePro5._Imaging);
				System.Reflection.MethodInfo invokee = ocxType.GetMethod("SaveAsPDFOCR");
				return (string)(invokee.Invoke(ocx, _params));
			}
		}

		public virtual string SaveAsPDFOCR(string sFilePath, GdPicturePro5.TesseractDictionary nDictionary, string sDictionaryPath, string sCharWhiteList, string sTitle, string sCreator, string sAuthor, string sProducer)
		{
			if (this.ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("SaveAsPDFOCR", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			else
			{
				// Invoking through the CLR type of _Imaging.
				return this.ocx.SaveAsPDFOCR(sFilePath, nDictionary, sDictionaryPath, sCharWhiteList, sTitle, sCreator, sAuthor, sProducer);
			}
		}

		/// <summary>
		/// Five arguments: sFilePath followed by the default strings "", "GdPicture ToolKit",
		/// "GdPicture ToolKit" and "". Which parameters these fill is fixed by the interface
		/// signature, since no direct overload here names them.
		/// </summary>
		public virtual GdPicturePro5.GdPictureStatus TwainPdfOCRStart(string sFilePath)
		{
			if (this.ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("TwainPdfOCRStart", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			else
			{
				// Invoking through System.Reflection.
				object[] _params = new object[]{
					sFilePath,
					Convert.ToString(""),
					Convert.ToString("GdPicture ToolKit"),
					Convert.ToString("GdPicture ToolKit"),
					Convert.ToString("")};
				System.Type ocxType = typeof(GdPicturePro5._Imaging);
				System.Reflection.MethodInfo invokee = ocxType.GetMethod("TwainPdfOCRStart");
				return (GdPicturePro5.GdPictureStatus)(invokee.Invoke(ocx, _params));
			}
		}
	}
}
