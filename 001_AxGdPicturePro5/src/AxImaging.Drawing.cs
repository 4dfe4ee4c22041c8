/*
 * Exposes drawing, text-measuring and filter calls of the hosted imaging control as virtual
 * methods of the AxImaging host wrapper. Every method first checks the ocx field, the attached
 * control interface, and throws InvalidActiveXStateException naming that method when it is null,
 * so any call fails at once while no control is attached. Otherwise it forwards its arguments and
 * returns the control's result unchanged, usually a GdPictureStatus. Many operations come as a
 * pair: a short overload that fills fixed defaults such as Colors.Black, FontStyle.Regular, the
 * Arial font and no anti-aliasing, and a full overload that passes every argument through. Several
 * short text overloads reach the control by reflection over the _Imaging interface rather than by
 * a direct call.
 */
using System;
using System.Windows.Forms;



namespace AxGdPicturePro5
{
public partial class AxImaging:AxHost
{
	/// <summary>
	/// Short form that supplies Colors.Black as the only default; unlike the line and rectangle
	/// shortcuts there is no anti-alias flag, since the control's DrawGrid takes eight arguments
	/// with the color last.
	/// </summary>
	public virtual GdPicturePro5.GdPictureStatus DrawGrid(int nDstLeft, int nDstTop, int nWidth, int nHeight, int nHorizontalStep, int nVerticalStep, int nPenWidth)
	{

		// The guard must come before any use of ocx; the exception carries the method name and the
		// MethodInvoke kind, so the error points at the call that could not run.
		if ((this.ocx == null)) {
			throw new InvalidActiveXStateException("DrawGrid", ActiveXInvokeKind.MethodInvoke);
		}
		return this.ocx.DrawGrid(nDstLeft, nDstTop, nWidth, nHeight, nHorizontalStep, nVerticalStep, nPenWidth, GdPicturePro5.Colors.Black);
	}

	/// <summary>
	/// Passes all eight values in the same order; the wrapper neither checks nor translates the
	/// returned status, so callers must inspect it themselves.
	/// </summary>
	public virtual GdPicturePro5.GdPictureStatus DrawGrid(int nDstLeft, int nDstTop, int nWidth, int nHeight, int nHorizontalStep, int nVerticalStep, int nPenWidth, GdPicturePro5.Colors nColorARGB)
	{

		if ((this.ocx == null)) {
			throw new InvalidActiveXStateException("DrawGrid", ActiveXInvokeKind.MethodInvoke);
		}
		return this.ocx.DrawGrid(nDstLeft, nDstTop, nWidth, nHeight, nHorizontalStep, nVerticalStep, nPenWidth, nColorARGB);
	}

	/// <summary>
	/// Fills the last two arguments with Colors.Black and false, so DrawLine(0, 0, 100, 50, 2)
	/// becomes ocx.DrawLine(0, 0, 100, 50, 2, Colors.Black, false).
	/// </summary>
	public virtual GdPicturePro5.GdPictureStatus DrawLine(int nSrcLeft, int nSrcTop, int nDstLeft, int nDstTop, int nPenWidth)
	{

		if ((this.ocx == null)) {
			throw new InvalidActiveXStateException("DrawLine", ActiveXInvokeKind.MethodInvoke);
		}
		return this.ocx.DrawLine(nSrcLeft, nSrcTop, nDstLeft, nDstTop, nPenWidth, GdPicturePro5.Colors.Black, false);
	}

	/// <summary>
	/// Full form: the seven arguments reach the control in the same order, with no range check on
	/// coordinates or pen width.
	/// </summary>
	public virtual GdPicturePro5.GdPictureStatus DrawLine(int nSrcLeft, int nSrcTop, int nDstLeft, int nDstTop, int nPenWidth, GdPicturePro5.Colors nColorARGB, bool bAntiAlias)
	{

		if ((this.ocx == null)) {
			throw new InvalidActiveXStateException("DrawLine", ActiveXInvokeKind.MethodInvoke);
		}
		return this.ocx.DrawLine(nSrcLeft, nSrcTop, nDstLeft, nDstTop, nPenWidth, nColorARGB, bAntiAlias);
	}

	/// <summary>
	/// Same defaults as the short DrawLine: Colors.Black and no anti-aliasing.
	/// </summary>
	public virtual GdPicturePro5.GdPictureStatus DrawLineArrow(int nSrcLeft, int nSrcTop, int nDstLeft, int nDstTop, int nPenWidth)
	{

		if ((this.ocx == null)) {
			throw new InvalidActiveXStateException("DrawLineArrow", ActiveXInvokeKind.MethodInvoke);
		}
		return this.ocx.DrawLineArrow(nSrcLeft, nSrcTop, nDstLeft, nDstTop, nPenWidth, GdPicturePro5.Colors.Black, false);
	}

	public virtual GdPicturePro5.GdPictureStatus DrawLineArrow(int nSrcLeft, int nSrcTop, int nDstLeft, int nDstTop, int nPenWidth, GdPicturePro5.Colors nColorARGB, bool bAntiAlias)
	{

		if ((this.ocx == null)) {
			throw new InvalidActiveXStateException("DrawLineArrow", ActiveXInvokeKind.MethodInvoke);
		}
		return this.ocx.DrawLineArrow(nSrcLeft, nSrcTop, nDstLeft, nDstTop, nPenWidth, nColorARGB, bAntiAlias);
	}

	/// <summary>
	/// Appends Colors.Black and false after the pen width, matching the argument order of the
	/// seven-argument form below.
	/// </summary>
	public virtual GdPicturePro5.GdPictureStatus DrawRectangle(int nDstLeft, int nDstTop, int nWidth, int nHeight, int nPenWidth)
	{

		if ((this.ocx == null)) {
			throw new InvalidActiveXStateException("DrawRectangle", ActiveXInvokeKind.MethodInvoke);
		}
		return this.ocx.DrawRectangle(nDstLeft, nDstTop, nWidth, nHeight, nPenWidth, GdPicturePro5.Colors.Black, false);
	}

	public virtual GdPicturePro5.GdPictureStatus DrawRectangle(int nDstLeft, int nDstTop, int nWidth, int nHeight, int nPenWidth, GdPicturePro5.Colors nColorARGB, bool bAntiAlias)
	{

		if ((this.ocx == null)) {
			throw new InvalidActiveXStateException("DrawRectangle", ActiveXInvokeKind.MethodInvoke);
		}
		return this.ocx.DrawRectangle(nDstLeft, nDstTop, nWidth, nHeight, nPenWidth, nColorARGB, bAntiAlias);
	}

	/// <summary>
	/// Takes no pen width, and the float angle comes first; the defaults added are Colors.Black and
	/// false for anti-aliasing.
	/// </summary>
	public virtual GdPicturePro5.GdPictureStatus DrawRotatedFillRectangle(float nAngle, int nDstLeft, int nDstTop, int nWidth, int nHeight)
	{

		if ((this.ocx == null)) {
			throw new InvalidActiveXStateException("DrawRotatedFillRectangle", ActiveXInvokeKind.MethodInvoke);
		}
		return this.ocx.DrawRotatedFillRectangle(nAngle, nDstLeft, nDstTop, nWidth, nHeight, GdPicturePro5.Colors.Black, false);
	}

	public virtual GdPicturePro5.GdPictureStatus DrawRotatedFillRectangle(float nAngle, int nDstLeft, int nDstTop, int nWidth, int nHeight, GdPicturePro5.Colors nColorARGB, bool bAntiAlias)
	{

		if ((this.ocx == null)) {
			throw new InvalidActiveXStateException("DrawRotatedFillRectangle", ActiveXInvokeKind.MethodInvoke);
		}
		return this.ocx.DrawRotatedFillRectangle(nAngle, nDstLeft, nDstTop, nWidth, nHeight, nColorARGB, bAntiAlias);
	}

	/// <summary>
	/// Same shape as the fill variant plus a pen width; defaults are Colors.Black and false.
	/// </summary>
	public virtual GdPicturePro5.GdPictureStatus DrawRotatedRectangle(float nAngle, int nDstLeft, int nDstTop, int nWidth, int nHeight, int nPenWidth)
	{

		if ((this.ocx == null)) {
			throw new InvalidActiveXStateException("DrawRotatedRectangle", ActiveXInvokeKind.MethodInvoke);
		}
		return this.ocx.DrawRotatedRectangle(nAngle, nDstLeft, nDstTop, nWidth, nHeight, nPenWidth, GdPicturePro5.Colors.Black, false);
	}

	public virtual GdPicturePro5.GdPictureStatus DrawRotatedRectangle(float nAngle, int nDstLeft, int nDstTop, int nWidth, int nHeight, int nPenWidth, GdPicturePro5.Colors nColorARGB, bool bAntiAlias)
	{

		if ((this.ocx == null)) {
			throw new InvalidActiveXStateException("DrawRotatedRectangle", ActiveXInvokeKind.MethodInvoke);
		}
		return this.ocx.DrawRotatedRectangle(nAngle, nDstLeft, nDstTop, nWidth, nHeight, nPenWidth, nColorARGB, bAntiAlias);
	}

	/// <summary>
	/// Only one overload exists, so both colors and the float focus scale must always be given; all
	/// nine values pass through unchanged.
	/// </summary>
	public virtual GdPicturePro5.GdPictureStatus DrawSpotLight(int nDstLeft, int nDstTop, int nRadiusX, int nRadiusY, int nHotX, int nHotY, float nFocusScale, GdPicturePro5.Colors nStartColor, GdPicturePro5.Colors nEndColor)
	{

		if ((this.ocx == null)) {
			throw new InvalidActiveXStateException("DrawSpotLight", ActiveXInvokeKind.MethodInvoke);
		}
		return this.ocx.DrawSpotLight(nDstLeft, nDstTop, nRadiusX, nRadiusY, nHotX, nHotY, nFocusScale, nStartColor, nEndColor);
	}

	/// <summary>
	/// The only default supplied is false for anti-aliasing; the texture path string is passed as
	/// given, with no check for null or empty.
	/// </summary>
	public virtual GdPicturePro5.GdPictureStatus DrawTexturedLine(int nSrcLeft, int nSrcTop, int nDstLeft, int nDstTop, int nPenWidth, string sTextureFilePath)
	{

		if ((this.ocx == null)) {
			throw new InvalidActiveXStateException("DrawTexturedLine", ActiveXInvokeKind.MethodInvoke);
		}
		return this.ocx.DrawTexturedLine(nSrcLeft, nSrcTop, nDstLeft, nDstTop, nPenWidth, sTextureFilePath, false);
	}

	public virtual GdPicturePro5.GdPictureStatus DrawTexturedLine(int nSrcLeft, int nSrcTop, int nDstLeft, int nDstTop, int nPenWidth, string sTextureFilePath, bool bAntiAlias)
	{

		if ((this.ocx == null)) {
			throw new InvalidActiveXStateException("DrawTexturedLine", ActiveXInvokeKind.MethodInvoke);
		}
		return this.ocx.DrawTexturedLine(nSrcLeft, nSrcTop, nDstLeft, nDstTop, nPenWidth, sTextureFilePath, bAntiAlias);
	}

	/// <summary>
	/// Short form reached by reflection: the arguments are boxed into an object array and the
	/// interface method is looked up by name and invoked on ocx, instead of a typed call as in the
	/// full overload.
	/// </summary>
	public virtual GdPicturePro5.GdPictureStatus DrawRotatedText(float nAngle, string sText, int nDstLeft, int nDstTop, int nFontSize)
	{

		if ((this.ocx == null)) {
			throw new InvalidActiveXStateException("DrawRotatedText", ActiveXInvokeKind.MethodInvoke);
		}
		// Array order and count must match the interface method's parameters exactly, or Invoke
		// throws; defaults fill slots six to nine: FontStyle.Regular, Colors.Black, "Arial" and
		// false for anti-aliasing.
		object[] _p = new object[]{nAngle, sText, nDstLeft, nDstTop, nFontSize, GdPicturePro5.FontStyle.Regular, GdPicturePro5.Colors.Black, "Arial", false};

        Type t = typeof(GdPicturePro5._Imaging);
        // Looks up the public method by name alone on the _Imaging interface type, not on the
        // runtime type of ocx.
        System.Reflection.MethodInfo mi = t.GetMethod("DrawRotatedText");
		// Invoke returns the result boxed as object, and the cast unboxes it to GdPictureStatus;
		// an exception raised inside the called method reaches the caller wrapped in a
		// TargetInvocationException rather than directly.
		return (GdPicturePro5.GdPictureStatus)mi.Invoke(ocx, _p);
	}

	/// <summary>
	/// Typed call carrying all nine arguments; no defaults are applied.
	/// </summary>
	public virtual GdPicturePro5.GdPictureStatus DrawRotatedText(float nAngle, string sText, int nDstLeft, int nDstTop, int nFontSize, GdPicturePro5.FontStyle nFontStyle, GdPicturePro5.Colors nColorARGB, string sFontName, bool bAntiAlias)
	{

		if ((this.ocx == null)) {
			throw new InvalidActiveXStateException("DrawRotatedText", ActiveXInvokeKind.MethodInvoke);
		}
		return this.ocx.DrawRotatedText(nAngle, sText, nDstLeft, nDstTop, nFontSize, nFontStyle, nColorARGB, sFontName, bAntiAlias);
	}

	/// <summary>
	/// Same reflective route as the short DrawRotatedText, with one extra default: a Colors.White
	/// background.
	/// </summary>
	public virtual GdPicturePro5.GdPictureStatus DrawRotatedTextBackColor(float nAngle, string sText, int nDstLeft, int nDstTop, int nFontSize)
	{

		if ((this.ocx == null)) {
			throw new InvalidActiveXStateException("DrawRotatedTextBackColor", ActiveXInvokeKind.MethodInvoke);
		}
		// Ten slots: the background color Colors.White sits between the font name "Arial" and the
		// final anti-alias flag false, mirroring the full overload's order.
		object[] _p = new object[]{nAngle, sText, nDstLeft, nDstTop, nFontSize, GdPicturePro5.FontStyle.Regular, GdPicturePro5.Colors.Black, "Arial", GdPicturePro5.Colors.White, false};

        Type t = typeof(GdPicturePro5._Imaging);
        System.Reflection.MethodInfo mi = t.GetMethod("DrawRotatedTextBackColor");
		return (GdPicturePro5.GdPictureStatus)mi.Invoke(ocx, _p);
	}

	public virtual GdPicturePro5.GdPictureStatus DrawRotatedTextBackColor(float nAngle, string sText, int nDstLeft, int nDstTop, int nFontSize, GdPicturePro5.FontStyle nFontStyle, GdPicturePro5.Colors nColorARGB, string sFontName, GdPicturePro5.Colors nBackColor, bool bAntiAlias)
	{

		if ((this.ocx == null)) {
			throw new InvalidActiveXStateException("DrawRotatedTextBackColor", ActiveXInvokeKind.MethodInvoke);
		}
		return this.ocx.DrawRotatedTextBackColor(nAngle, sText, nDstLeft, nDstTop, nFontSize, nFontStyle, nColorARGB, sFontName, nBackColor, bAntiAlias);
	}

	/// <summary>
	/// Reflective short form; the array holds eight values, with the defaults FontStyle.Regular,
	/// Colors.Black, "Arial" and false after the font size.
	/// </summary>
	public virtual GdPicturePro5.GdPictureStatus DrawText(string sText, int nDstLeft, int nDstTop, int nFontSize)
	{

		if ((this.ocx == null)) {
			throw new InvalidActiveXStateException("DrawText", ActiveXInvokeKind.MethodInvoke);
		}
		object[] _p = new object[]{sText, nDstLeft, nDstTop, nFontSize, GdPicturePro5.FontStyle.Regular, GdPicturePro5.Colors.Black, "Arial", false};

        Type t = typeof(GdPicturePro5._Imaging);
        System.Reflection.MethodInfo mi = t.GetMethod("DrawText");
		return (GdPicturePro5.GdPictureStatus)mi.Invoke(ocx, _p);
	}

	/// <summary>
	/// Direct typed call; all eight arguments pass through in order.
	/// </summary>
	public virtual GdPicturePro5.GdPictureStatus DrawText(string sText, int nDstLeft, int nDstTop, int nFontSize, GdPicturePro5.FontStyle nFontStyle, GdPicturePro5.Colors nTextARGBColor, string sFontName, bool bAntiAlias)
	{

		if ((this.ocx == null)) {
			throw new InvalidActiveXStateException("DrawText", ActiveXInvokeKind.MethodInvoke);
		}
		return this.ocx.DrawText(sText, nDstLeft, nDstTop, nFontSize, nFontStyle, nTextARGBColor, sFontName, bAntiAlias);
	}

	/// <summary>
	/// Returns a measurement, not a status; the explicit cast fixes the wrapper's return type at
	/// float whatever numeric value the control hands back.
	/// </summary>
	public virtual float GetTextHeight(string sText, string sFontName, int nFontSize, GdPicturePro5.FontStyle nFontStyle)
	{

		if ((this.ocx == null)) {
			throw new InvalidActiveXStateException("GetTextHeight", ActiveXInvokeKind.MethodInvoke);
		}
		return (float)this.ocx.GetTextHeight(sText, sFontName, nFontSize, nFontStyle);
	}

	/// <summary>
	/// Counterpart of GetTextHeight with the same argument order: text, font name, size, style.
	/// </summary>
	public virtual float GetTextWidth(string sText, string sFontName, int nFontSize, GdPicturePro5.FontStyle nFontStyle)
	{

		if ((this.ocx == null)) {
			throw new InvalidActiveXStateException("GetTextWidth", ActiveXInvokeKind.MethodInvoke);
		}
		return (float)this.ocx.GetTextWidth(sText, sFontName, nFontSize, nFontStyle);
	}

	/// <summary>
	/// Reflective short form adding Colors.White as the background color after the Black text color
	/// and Arial font.
	/// </summary>
	public virtual GdPicturePro5.GdPictureStatus DrawTextBackColor(string sText, int nDstLeft, int nDstTop, int nFontSize)
	{

		if ((this.ocx == null)) {
			throw new InvalidActiveXStateException("DrawTextBackColor", ActiveXInvokeKind.MethodInvoke);
		}
		// Nine slots in the order of the full overload: text, position, size, Regular style, Black
		// text, "Arial", White background, anti-alias false.
		object[] _p = new object[]{sText, nDstLeft, nDstTop, nFontSize, GdPicturePro5.FontStyle.Regular, GdPicturePro5.Colors.Black, "Arial", GdPicturePro5.Colors.White, false};

        Type t = typeof(GdPicturePro5._Imaging);
        System.Reflection.MethodInfo mi = t.GetMethod("DrawTextBackColor");
		return (GdPicturePro5.GdPictureStatus)mi.Invoke(ocx, _p);
	}

	/// <summary>
	/// Full form with explicit text and background colors; passed through unchanged.
	/// </summary>
	public virtual GdPicturePro5.GdPictureStatus DrawTextBackColor(string sText, int nDstLeft, int nDstTop, int nFontSize, GdPicturePro5.FontStyle nFontStyle, GdPicturePro5.Colors nTextARGBColor, string sFontName, GdPicturePro5.Colors nBackColor, bool bAntiAlias)
	{

		if ((this.ocx == null)) {
			throw new InvalidActiveXStateException("DrawTextBackColor", ActiveXInvokeKind.MethodInvoke);
		}
		return this.ocx.DrawTextBackColor(sText, nDstLeft, nDstTop, nFontSize, nFontStyle, nTextARGBColor, sFontName, nBackColor, bAntiAlias);
	}

	/// <summary>
	/// Reflective short form; besides the usual font defaults it fixes the alignment value at 1 and
	/// sets both trailing flags, bDrawTextBox and bAntiAlias, to false.
	/// </summary>
	public virtual GdPicturePro5.GdPictureStatus DrawTextBox(string sText, int nLeft, int nTop, int nWidth, int nHeight, int nFontSize)
	{

		if ((this.ocx == null)) {
			throw new InvalidActiveXStateException("DrawTextBox", ActiveXInvokeKind.MethodInvoke);
		}
		// Twelve slots: after the six given values come alignment 1, FontStyle.Regular,
		// Colors.Black, "Arial", then false twice, in the same positions as the full overload's
		// nAlignment through bAntiAlias.
		object[] _p = new object[]{sText, nLeft, nTop, nWidth, nHeight, nFontSize, 1, GdPicturePro5.FontStyle.Regular, GdPicturePro5.Colors.Black, "Arial", false, false};

        Type t = typeof(GdPicturePro5._Imaging);
        System.Reflection.MethodInfo mi = t.GetMethod("DrawTextBox");
		return (GdPicturePro5.GdPictureStatus)mi.Invoke(ocx, _p);
	}

	/// <summary>
	/// Typed call with all twelve arguments; the integer alignment is passed without validation.
	/// </summary>
	public virtual GdPicturePro5.GdPictureStatus DrawTextBox(string sText, int nLeft, int nTop, int nWidth, int nHeight, int nFontSize, int nAlignment, GdPicturePro5.FontStyle nFontStyle, GdPicturePro5.Colors nTextARGBColor, string sFontName, bool bDrawTextBox, bool bAntiAlias)
	{

		if ((this.ocx == null)) {
			throw new InvalidActiveXStateException("DrawTextBox", ActiveXInvokeKind.MethodInvoke);
		}
		return this.ocx.DrawTextBox(sText, nLeft, nTop, nWidth, nHeight, nFontSize, nAlignment, nFontStyle, nTextARGBColor, sFontName, bDrawTextBox, bAntiAlias);
	}

	/// <summary>
	/// Both gradient colors are required, so the defaults supplied are only FontStyle.Regular,
	/// "Arial" and false for anti-aliasing.
	/// </summary>
	public virtual GdPicturePro5.GdPictureStatus DrawTextGradient(string sText, int nDstLeft, int nDstTop, GdPicturePro5.Colors nStartColor, GdPicturePro5.Colors nEndColor, int nFontSize)
	{

		if ((this.ocx == null)) {
			throw new InvalidActiveXStateException("DrawTextGradient", ActiveXInvokeKind.MethodInvoke);
		}
		// Note the colors come before the font size here, unlike the other text calls; the array
		// keeps that order.
		object[] _p = new object[]{sText, nDstLeft, nDstTop, nStartColor, nEndColor, nFontSize, GdPicturePro5.FontStyle.Regular, "Arial", false};

        Type t = typeof(GdPicturePro5._Imaging);
        System.Reflection.MethodInfo mi = t.GetMethod("DrawTextGradient");
		return (GdPicturePro5.GdPictureStatus)mi.Invoke(ocx, _p);
	}

	/// <summary>
	/// Full gradient form; nine arguments pass through in order.
	/// </summary>
	public virtual GdPicturePro5.GdPictureStatus DrawTextGradient(string sText, int nDstLeft, int nDstTop, GdPicturePro5.Colors nStartColor, GdPicturePro5.Colors nEndColor, int nFontSize, GdPicturePro5.FontStyle nFontStyle, string sFontName, bool bAntiAlias)
	{

		if ((this.ocx == null)) {
			throw new InvalidActiveXStateException("DrawTextGradient", ActiveXInvokeKind.MethodInvoke);
		}
		return this.ocx.DrawTextGradient(sText, nDstLeft, nDstTop, nStartColor, nEndColor, nFontSize, nFontStyle, sFontName, bAntiAlias);
	}

	/// <summary>
	/// Reflective short form taking a texture file path; defaults are FontStyle.Regular, "Arial"
	/// and false.
	/// </summary>
	public virtual GdPicturePro5.GdPictureStatus DrawTextTexture(string sText, int nDstLeft, int nDstTop, string sTextureFilePath, int nFontSize)
	{

		if ((this.ocx == null)) {
			throw new InvalidActiveXStateException("DrawTextTexture", ActiveXInvokeKind.MethodInvoke);
		}
		object[] _p = new object[]{sText, nDstLeft, nDstTop, sTextureFilePath, nFontSize, GdPicturePro5.FontStyle.Regular, "Arial", false};

        Type t = typeof(GdPicturePro5._Imaging);
        System.Reflection.MethodInfo mi = t.GetMethod("DrawTextTexture");
		return (GdPicturePro5.GdPictureStatus)mi.Invoke(ocx, _p);
	}

	/// <summary>
	/// Typed call; the texture path string is forwarded as given.
	/// </summary>
	public virtual GdPicturePro5.GdPictureStatus DrawTextTexture(string sText, int nDstLeft, int nDstTop, string sTextureFilePath, int nFontSize, GdPicturePro5.FontStyle nFontStyle, string sFontName, bool bAntiAlias)
	{

		if ((this.ocx == null)) {
			throw new InvalidActiveXStateException("DrawTextTexture", ActiveXInvokeKind.MethodInvoke);
		}
		return this.ocx.DrawTextTexture(sText, nDstLeft, nDstTop, sTextureFilePath, nFontSize, nFontStyle, sFontName, bAntiAlias);
	}

	/// <summary>
	/// Like DrawTextTexture but takes an int image identifier in place of a path; the identifier is
	/// forwarded without any check here.
	/// </summary>
	public virtual GdPicturePro5.GdPictureStatus DrawTextTextureFromGdPictureImage(string sText, int nDstLeft, int nDstTop, int nImageID, int nFontSize)
	{

		if ((this.ocx == null)) {
			throw new InvalidActiveXStateException("DrawTextTextureFromGdPictureImage", ActiveXInvokeKind.MethodInvoke);
		}
		object[] _p = new object[]{sText, nDstLeft, nDstTop, nImageID, nFontSize, GdPicturePro5.FontStyle.Regular, "Arial", false};

        Type t = typeof(GdPicturePro5._Imaging);
        System.Reflection.MethodInfo mi = t.GetMethod("DrawTextTextureFromGdPictureImage");
		return (GdPicturePro5.GdPictureStatus)mi.Invoke(ocx, _p);
	}

	/// <summary>
	/// Full form; eight arguments reach the control unchanged.
	/// </summary>
	public virtual GdPicturePro5.GdPictureStatus DrawTextTextureFromGdPictureImage(string sText, int nDstLeft, int nDstTop, int nImageID, int nFontSize, GdPicturePro5.FontStyle nFontStyle, string sFontName, bool bAntiAlias)
	{

		if ((this.ocx == null)) {
			throw new InvalidActiveXStateException("DrawTextTextureFromGdPictureImage", ActiveXInvokeKind.MethodInvoke);
		}
		return this.ocx.DrawTextTextureFromGdPictureImage(sText, nDstLeft, nDstTop, nImageID, nFontSize, nFontStyle, sFontName, bAntiAlias);
	}

	/// <summary>
	/// Returns nothing, so this wrapper gives the caller no status to inspect.
	/// </summary>
	public virtual void FiltersToImage()
	{

		if ((this.ocx == null)) {
			throw new InvalidActiveXStateException("FiltersToImage", ActiveXInvokeKind.MethodInvoke);
		}
		this.ocx.FiltersToImage();
	}

	/// <summary>
	/// Applies to the rectangle given by left, top, width and height; like FiltersToImage it
	/// returns no status.
	/// </summary>
	public virtual void FiltersToZone(int nLeft, int nTop, int nWidth, int nHeight)
	{

		if ((this.ocx == null)) {
			throw new InvalidActiveXStateException("FiltersToZone", ActiveXInvokeKind.MethodInvoke);
		}
		this.ocx.FiltersToZone(nLeft, nTop, nWidth, nHeight);
	}

	/// <summary>
	/// Forwards nine integers in order and returns the control's int result as is; the wrapper does
	/// not inspect the values.
	/// </summary>
	public virtual int MatrixCreate3x3x(int n1PixelValue, int n2PixelValue, int n3PixelValue, int n4PixelValue, int n5PixelValue, int n6PixelValue, int n7PixelValue, int n8PixelValue, int n9PixelValue)
	{

		if ((this.ocx == null)) {
			throw new InvalidActiveXStateException("MatrixCreate3x3x", ActiveXInvokeKind.MethodInvoke);
		}
		return this.ocx.MatrixCreate3x3x(n1PixelValue, n2PixelValue, n3PixelValue, n4PixelValue, n5PixelValue, n6PixelValue, n7PixelValue, n8PixelValue, n9PixelValue);
	}

	/// <summary>
	/// Takes two int values and returns the control's status unchanged; no validation happens in
	/// the wrapper.
	/// </summary>
	public virtual GdPicturePro5.GdPictureStatus MatrixFilter3x3x(int nMatrix3x3xIN, int nMatrix3x3xOUT)
	{

		if ((this.ocx == null)) {
			throw new InvalidActiveXStateException("MatrixFilter3x3x", ActiveXInvokeKind.MethodInvoke);
		}
		return this.ocx.MatrixFilter3x3x(nMatrix3x3xIN, nMatrix3x3xOUT);
	}

	/// <summary>
	/// Parameterless effect; the status comes straight from the control.
	/// </summary>
	public virtual GdPicturePro5.GdPictureStatus FxParasite()
	{

		if ((this.ocx == null)) {
			throw new InvalidActiveXStateException("FxParasite", ActiveXInvokeKind.MethodInvoke);
		}
		return this.ocx.FxParasite();
	}

	/// <summary>
	/// Parameterless effect; forwarded as is.
	/// </summary>
	public virtual GdPicturePro5.GdPictureStatus FxDilate8()
	{

		if ((this.ocx == null)) {
			throw new InvalidActiveXStateException("FxDilate8", ActiveXInvokeKind.MethodInvoke);
		}
		return this.ocx.FxDilate8();
	}

	/// <summary>
	/// The float factor is forwarded with no range check; its valid range is decided by the
	/// control.
	/// </summary>
	public virtual GdPicturePro5.GdPictureStatus FxTwirl(float nFactor)
	{

		if ((this.ocx == null)) {
			throw new InvalidActiveXStateException("FxTwirl", ActiveXInvokeKind.MethodInvoke);
		}
		return this.ocx.FxTwirl(nFactor);
	}

	/// <summary>
	/// Same pattern as FxTwirl: one float factor, unchecked.
	/// </summary>
	public virtual GdPicturePro5.GdPictureStatus FxSwirl(float nFactor)
	{

		if ((this.ocx == null)) {
			throw new InvalidActiveXStateException("FxSwirl", ActiveXInvokeKind.MethodInvoke);
		}
		return this.ocx.FxSwirl(nFactor);
	}

	/// <summary>
	/// Parameterless effect returning the control's status.
	/// </summary>
	public virtual GdPicturePro5.GdPictureStatus FxMirrorRounded()
	{

		if ((this.ocx == null)) {
			throw new InvalidActiveXStateException("FxMirrorRounded", ActiveXInvokeKind.MethodInvoke);
		}
		return this.ocx.FxMirrorRounded();
	}

	/// <summary>
	/// Two ints forwarded in order: wave width then wave height.
	/// </summary>
	public virtual GdPicturePro5.GdPictureStatus FxhWaves(int nWidthWave, int nHeightWave)
	{

		if ((this.ocx == null)) {
			throw new InvalidActiveXStateException("FxhWaves", ActiveXInvokeKind.MethodInvoke);
		}
		return this.ocx.FxhWaves(nWidthWave, nHeightWave);
	}

	/// <summary>
	/// Same argument order as FxhWaves: wave width, then wave height.
	/// </summary>
	public virtual GdPicturePro5.GdPictureStatus FxvWaves(int nWidthWave, int nHeightWave)
	{

		if ((this.ocx == null)) {
			throw new InvalidActiveXStateException("FxvWaves", ActiveXInvokeKind.MethodInvoke);
		}
		return this.ocx.FxvWaves(nWidthWave, nHeightWave);
	}

	/// <summary>
	/// Parameterless effect; like the others, the returned status is not checked by the wrapper.
	/// </summary>
	public virtual GdPicturePro5.GdPictureStatus FxBlur()
	{

		if ((this.ocx == null)) {
			throw new InvalidActiveXStateException("FxBlur", ActiveXInvokeKind.MethodInvoke);
		}
		return this.ocx.FxBlur();
	}

} //end of root class
} //end of namespace AxGdPicturePro5
