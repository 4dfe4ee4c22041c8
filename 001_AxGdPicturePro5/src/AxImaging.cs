using System;
using GdPicturePro5;
using System.Windows.Forms;
using System.ComponentModel;
namespace AxGdPicturePro5
{
	[DesignTimeVisible(true)]
	[AxHost.ClsidAttribute("{98dd86c5-41ab-4f46-97da-f758ad460584}")]
	public partial class AxImaging : System.Windows.Forms.AxHost
	{
		/// <summary>
		/// This stays null until the control is created, and every member checks it before use, so
		/// calling any method earlier throws InvalidActiveXStateException instead of a
		/// NullReferenceException.
		/// </summary>
		_Imaging ocx = null;
		/// <summary>
		/// Event sink support; the class's shown code never reads it.
		/// </summary>
		AxImagingEventMulticaster eventMulticaster = null;
		/// <summary>
		/// Connection point cookie for event advise; the class's shown code never reads it.
		/// </summary>
		System.Windows.Forms.AxHost.ConnectionPointCookie cookie;

		/// <summary>
		/// Constructor of the AxHost-derived class
		///	GUID is the guid for the OCX.
		///</summary>

		public AxImaging() : base("98dd86c5-41ab-4f46-97da-f758ad460584")
		{
		}

		/// <summary>
		///	Calculates the average color of the loaded GdPicture image.
		///</summary>
		public virtual int GetAverageColor()
		{
			// This guard repeats in every member. The method name passed to the exception should
			// match the member so the error message names the right call.
			if (ocx == null)
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetAverageColor", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			// The colour comes back as a packed int.
			return ocx.GetAverageColor();
		}

		/// <summary>
		///	Sets the license key for the OCR Tesseract methods.
		///</summary>
		public virtual bool SetLicenseNumberOCRTesseract(string sKey)
		{
			if (ocx == null)
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetLicenseNumberOCRTesseract", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			// The key goes to the control unchanged, including null or empty values.
			return ocx.SetLicenseNumberOCRTesseract(sKey);
		}

		/// <summary>
		///	Filters the image with a 2x2 parasite filter.
		///</summary>
		public virtual GdPictureStatus FxParasite2x2()
		{
			if (ocx == null)
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("FxParasite2x2", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			return ocx.FxParasite2x2();
		}

		public virtual GdPictureStatus FxRemoveLinesV()
		{
			if (ocx == null)
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("FxRemoveLinesV", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			return ocx.FxRemoveLinesV();
		}

		public virtual GdPictureStatus FxRemoveLinesH()
		{
			if (ocx == null)
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("FxRemoveLinesH", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			return ocx.FxRemoveLinesH();
		}

		public virtual GdPictureStatus FxRemoveLinesV2()
		{
			if (ocx == null)
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("FxRemoveLinesV2", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			return ocx.FxRemoveLinesV2();
		}

		public virtual GdPictureStatus FxRemoveLinesH2()
		{
			if (ocx == null)
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("FxRemoveLinesH2", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			return ocx.FxRemoveLinesH2();
		}

		public virtual GdPictureStatus FxRemoveLinesV3()
		{
			if (ocx == null)
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("FxRemoveLinesV3", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			return ocx.FxRemoveLinesV3();
		}

		public virtual GdPictureStatus FxRemoveLinesH3()
		{
			if (ocx == null)
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("FxRemoveLinesH3", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			return ocx.FxRemoveLinesH3();
		}

		/// <summary>
		///	Retrieves the number of barcodes available and activated.
		///</summary>
		public virtual int TwainGetAvailableBarCodeTypeCount()
		{
			if (ocx == null)
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainGetAvailableBarCodeTypeCount", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			return ocx.TwainGetAvailableBarCodeTypeCount();
		}

		/// <summary>
		///	Retrieves the type of the barcode by specifying a match in the list of the available barcodes (retrieved from the TwainGetAvailableBarCodeTypeCount method).
		///</summary>
		public virtual TwainBarCodeType TwainGetAvailableBarCodeTypeNo(int nNumber)
		{
			if (ocx == null)
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainGetAvailableBarCodeTypeNo", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			return ocx.TwainGetAvailableBarCodeTypeNo(nNumber);
		}

		/// <summary>
		///	Retrieves the number of barcodes available in the active Twain image.
		///</summary>
		public virtual int TwainBarCodeGetCount()
		{
			if (ocx == null)
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainBarCodeGetCount", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			return ocx.TwainBarCodeGetCount();
		}

		/// <summary>
		///	Retrieves the barcode value by specifying a match in the list of the available barcodes (retrieved from the TwainBarCodeGetCount() method).
		///</summary>
		public virtual string TwainBarCodeGetValue(int nBarCodeNo)
		{
			if (ocx == null)
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainBarCodeGetValue", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			return ocx.TwainBarCodeGetValue(nBarCodeNo);
		}

		/// <summary>
		///	Retrieves the type of the barcode by specifying a match in the list of the available barcodes (retrieved from the TwainBarCodeGetCount() method).
		///</summary>
		public virtual TwainBarCodeType TwainBarCodeGetType(int nBarCodeNo)
		{
			if (ocx == null)
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainBarCodeGetType", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			return ocx.TwainBarCodeGetType(nBarCodeNo);
		}

		/// <summary>
		///	Retrieves the X position of the barcode by specifying a match in the list of the available barcodes (retrieved from the TwainBarCodeGetCount() method).
		///</summary>
		public virtual int TwainBarCodeGetXPos(int nBarCodeNo)
		{
			if (ocx == null)
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainBarCodeGetXPos", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			return ocx.TwainBarCodeGetXPos(nBarCodeNo);
		}

		/// <summary>
		///	Retrieves the Y position of the barcode by specifying a match in the list of the available barcodes (retrieved from the TwainBarCodeGetCount() method).
		///</summary>
		public virtual int TwainBarCodeGetYPos(int nBarCodeNo)
		{
			if (ocx == null)
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainBarCodeGetYPos", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			return ocx.TwainBarCodeGetYPos(nBarCodeNo);
		}

		/// <summary>
		///	Retrieves the confidence of the barcode by specifying a match in the list of the available barcodes (retrieved from the TwainBarCodeGetCount() method).
		///</summary>
		public virtual int TwainBarCodeGetConfidence(int nBarCodeNo)
		{
			if (ocx == null)
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainBarCodeGetConfidence", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			return ocx.TwainBarCodeGetConfidence(nBarCodeNo);
		}

		/// <summary>
		///	Retrieves the rotation of the barcode by specifying a match in the list of the available barcodes (retrieved from the TwainBarCodeGetCount() method).
		///</summary>
		public virtual TwainBarCodeRotation TwainBarCodeGetRotation(int nBarCodeNo)
		{
			if (ocx == null)
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainBarCodeGetRotation", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			return ocx.TwainBarCodeGetRotation(nBarCodeNo);
		}

		/// <summary>
		///	Retrieves if the current TWAIN device supports the barcode recognition.
		///</summary>
		public virtual bool TwainIsBarcodeDetectionAvailable()
		{
			if (ocx == null)
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainIsBarcodeDetectionAvailable", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			return ocx.TwainIsBarcodeDetectionAvailable();
		}

		/// <summary>
		///	Retrieves if the barcode detection is enabled or not.
		///</summary>
		public virtual bool TwainIsBarcodeDetectionEnabled()
		{
			if (ocx == null)
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainIsBarcodeDetectionEnabled", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			return ocx.TwainIsBarcodeDetectionEnabled();
		}

		/// <summary>
		///	Enable barcode detection by TWAIN.
		///</summary>
		public virtual bool TwainSetBarcodeDetection(bool bBarcodeDetection)
		{
			if (ocx == null)
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainSetBarcodeDetection", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			return ocx.TwainSetBarcodeDetection(bBarcodeDetection);
		}

		/// <summary>
		///	Fills with a solid color a delimited area starting at a particular pixel.
		///</summary>
		public virtual GdPictureStatus FloodFill(int nXStart, int nYStart, Colors nARGBColor)
		{
			if (ocx == null)
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("FloodFill", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			// The colour parameter carries an ARGB value as its name says.
			return ocx.FloodFill(nXStart, nYStart, nARGBColor);
		}

		/// <summary>
		///	Creates a new PDF file.
		///</summary>
		public virtual bool PdfNewPdfEx(string sFilePath)
		{
			if (ocx == null)
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PdfNewPdfEx", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			// The short overloads fill every optional slot themselves, so this array must match
			// the full PdfNewPdfEx signature in count and order: path, five metadata strings,
			// encryption, rights, user password, owner password.
			object[]  _parameters = new object[10];
			_parameters[0] = sFilePath;
			// The five empty strings stand for title, author, subject, keywords and creator, in
			// that order, matching the long overload's parameter order.
			_parameters[1] = "";
			_parameters[2] = "";
			_parameters[3] = "";
			_parameters[4] = "";
			_parameters[5] = "";
			// default(PdfEncryption) is the enum member with value 0, whatever name that member
			// has.
			_parameters[6] = default(PdfEncryption);
			// Casting -1 to the enum gives a value with every bit set; it is not checked against
			// the defined members.
			_parameters[7] = (PdfRight)(-1);
			_parameters[8] = "";
			// Both passwords are passed as empty strings rather than null.
			_parameters[9] = "";

			// The call goes through reflection on the interface type, not on the runtime COM
			// object, so the lookup sees the interface's declared signature.
			System.Type _type = typeof(_Imaging);
			// GetMethod by name alone throws AmbiguousMatchException if _Imaging ever declares
			// more than one PdfNewPdfEx, and returns null if it declares none, so this relies on
			// exactly one method of that name.
			System.Reflection.MethodInfo _methodInfo = _type.GetMethod("PdfNewPdfEx");
			// Exceptions thrown by the control arrive wrapped in TargetInvocationException here,
			// unlike the direct call in the long overload. The unboxing cast throws if the call
			// returns null.
			return (bool)_methodInfo.Invoke(ocx, _parameters);
		}

		/// <summary>
		/// This overload calls the interface directly, so control exceptions propagate without
		/// reflection wrapping.
		/// </summary>
		public virtual bool PdfNewPdfEx(string sFilePath, string sTitle, string sAuthor, string sSubject, string sKeywords, string sCreator, PdfEncryption nPdfEncryption, PdfRight nPDFRight, string sUserpassWord, string sOwnerPassword)
		{
			if (ocx == null)
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PdfNewPdfEx", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			// Arguments go through in declared order; the short overload's array must keep this
			// same order.
			return ocx.PdfNewPdfEx(sFilePath, sTitle, sAuthor, sSubject, sKeywords, sCreator, nPdfEncryption, nPDFRight, sUserpassWord, sOwnerPassword);
		}

		/// <summary>
		///	Saves a multi-page TIFF image as a PDF. There is one page for each frame in the TIFF file.
		///</summary>
		public virtual GdPictureStatus PdfCreateFromMultipageTIFFEx(int nImageID, string sPdfFileDest)
		{
			if (ocx == null)
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PdfCreateFromMultipageTIFFEx", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			// Eleven slots: image id and destination, then the same nine metadata, encryption,
			// rights and password values as PdfNewPdfEx. Moving any entry shifts every later
			// argument.
			object[]  _parameters = new object[11];
			_parameters[0] = nImageID;
			_parameters[1] = sPdfFileDest;
			_parameters[2] = "";
			_parameters[3] = "";
			_parameters[4] = "";
			_parameters[5] = "";
			_parameters[6] = "";
			_parameters[7] = default(PdfEncryption);
			_parameters[8] = (PdfRight)(-1);
			_parameters[9] = "";
			_parameters[10] = "";

			System.Type _type = typeof(_Imaging);
			// As with PdfNewPdfEx, the name must resolve to exactly one method on _Imaging.
			System.Reflection.MethodInfo _methodInfo = _type.GetMethod("PdfCreateFromMultipageTIFFEx");
			// The boxed result is cast straight to GdPictureStatus, so a null return throws
			// instead of giving a status.
			return (GdPictureStatus)_methodInfo.Invoke(ocx, _parameters);
		}

		public virtual GdPictureStatus PdfCreateFromMultipageTIFFEx(int nImageID, string sPdfFileDest, string sTitle, string sAuthor, string sSubject, string sKeywords, string sCreator, PdfEncryption nPdfEncryption, PdfRight nPDFRight, string sUserpassWord, string sOwnerPassword)
		{
			if (ocx == null)
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PdfCreateFromMultipageTIFFEx", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			return ocx.PdfCreateFromMultipageTIFFEx(nImageID, sPdfFileDest, sTitle, sAuthor, sSubject, sKeywords, sCreator, nPdfEncryption, nPDFRight, sUserpassWord, sOwnerPassword);
		}

		/// <summary>
		///	Creates a PDF from a multi-page TIFF file by using Tesseract OCR to create hidden text in the PDF.
		///</summary>
		public virtual string PdfOCRCreateFromMultipageTIFFEx(int nImageID, string sFilePath, TesseractDictionary nDictionary, string sDictionaryPath)
		{
			if (ocx == null)
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PdfOCRCreateFromMultipageTIFFEx", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			// Fourteen slots: image id, path, dictionary and dictionary path come first, then the
			// character white list at index 4, the five metadata strings at 5 to 9, encryption at
			// 10 and rights at 11.
			object[]  _parameters = new object[14];
			_parameters[0] = nImageID;
			_parameters[1] = sFilePath;
			_parameters[2] = nDictionary;
			_parameters[3] = sDictionaryPath;
			// This empty string fills sCharWhiteList, the slot the long overload takes right after
			// sDictionaryPath.
			_parameters[4] = "";
			_parameters[5] = "";
			_parameters[6] = "";
			_parameters[7] = "";
			_parameters[8] = "";
			_parameters[9] = "";
			_parameters[10] = default(PdfEncryption);
			_parameters[11] = (PdfRight)(-1);
			_parameters[12] = "";
			_parameters[13] = "";

			System.Type _type = typeof(_Imaging);
			System.Reflection.MethodInfo _methodInfo = _type.GetMethod("PdfOCRCreateFromMultipageTIFFEx");
			// A null string return passes through unchanged here, since casting null to string
			// does not throw.
			return (string)_methodInfo.Invoke(ocx, _parameters);
		}

		public virtual string PdfOCRCreateFromMultipageTIFFEx(int nImageID, string sFilePath, TesseractDictionary nDictionary, string sDictionaryPath, string sCharWhiteList, string sTitle, string sAuthor, string sSubject, string sKeywords, string sCreator, PdfEncryption nPdfEncryption, PdfRight nPDFRight, string sUserpassWord, string sOwnerPassword)
		{
			if (ocx == null)
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PdfOCRCreateFromMultipageTIFFEx", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			// The string result, possibly null, is returned as is.
			return ocx.PdfOCRCreateFromMultipageTIFFEx(nImageID, sFilePath, nDictionary, sDictionaryPath, sCharWhiteList, sTitle, sAuthor, sSubject, sKeywords, sCreator, nPdfEncryption, nPDFRight, sUserpassWord, sOwnerPassword);
		}

		/// <summary>
		///	Saves a multi-page TIFF image as a PDF/A document.
		///</summary>
		public virtual GdPictureStatus PdfACreateFromMultipageTIFFEx(int nImageID, string sPdfFileDest)
		{
			if (ocx == null)
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PdfACreateFromMultipageTIFFEx", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			// PDF/A takes no encryption, rights or password arguments, so the array holds only the
			// image id, destination and five metadata strings.
			object[]  _parameters = new object[7];
			_parameters[0] = nImageID;
			_parameters[1] = sPdfFileDest;
			_parameters[2] = "";
			_parameters[3] = "";
			_parameters[4] = "";
			_parameters[5] = "";
			_parameters[6] = "";

			System.Type _type = typeof(_Imaging);
			System.Reflection.MethodInfo _methodInfo = _type.GetMethod("PdfACreateFromMultipageTIFFEx");
			return (GdPictureStatus)_methodInfo.Invoke(ocx, _parameters);
		}

		public virtual GdPictureStatus PdfACreateFromMultipageTIFFEx(int nImageID, string sPdfFileDest, string sTitle, string sAuthor, string sSubject, string sKeywords, string sCreator)
		{
			if (ocx == null)
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PdfACreateFromMultipageTIFFEx", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			// Only metadata strings reach the PDF/A call; there is no encryption parameter to
			// pass.
			return ocx.PdfACreateFromMultipageTIFFEx(nImageID, sPdfFileDest, sTitle, sAuthor, sSubject, sKeywords, sCreator);
		}

		/// <summary>
		///	Saves the current image to a PDF file.
		///</summary>
		public virtual bool SaveAsPDFEx(string sFilePath)
		{
			if (ocx == null)
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SaveAsPDFEx", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			object[]  _parameters = new object[10];
			_parameters[0] = sFilePath;
			_parameters[1] = "";
			_parameters[2] = "";
			_parameters[3] = "";
			_parameters[4] = "";
			_parameters[5] = "";
			_parameters[6] = default(PdfEncryption);
			_parameters[7] = (PdfRight)(-1);
			_parameters[8] = "";
			_parameters[9] = "";

			System.Type _type = typeof(_Imaging);
			System.Reflection.MethodInfo _methodInfo = _type.GetMethod("SaveAsPDFEx");
			return (bool)_methodInfo.Invoke(ocx, _parameters);
		}

		public virtual bool SaveAsPDFEx(string sFilePath, string sTitle, string sAuthor, string sSubject, string sKeywords, string sCreator, PdfEncryption nPdfEncryption, PdfRight nPDFRight, string sUserpassWord, string sOwnerPassword)
		{
			if (ocx == null)
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SaveAsPDFEx", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			return ocx.SaveAsPDFEx(sFilePath, sTitle, sAuthor, sSubject, sKeywords, sCreator, nPdfEncryption, nPDFRight, sUserpassWord, sOwnerPassword);
		}

		/// <summary>
		///	Saves the current image to a PDF/A file.
		///</summary>
		public virtual bool SaveAsPDFAEx(string sFilePath)
		{
			if (ocx == null)
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SaveAsPDFAEx", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			// Six slots: the path and five metadata strings, matching the long SaveAsPDFAEx
			// overload.
			object[]  _parameters = new object[6];
			_parameters[0] = sFilePath;
			_parameters[1] = "";
			_parameters[2] = "";
			_parameters[3] = "";
			_parameters[4] = "";
			_parameters[5] = "";

			System.Type _type = typeof(_Imaging);
			System.Reflection.MethodInfo _methodInfo = _type.GetMethod("SaveAsPDFAEx");
			return (bool)_methodInfo.Invoke(ocx, _parameters);
		}

		public virtual bool SaveAsPDFAEx(string sFilePath, string sTitle, string sAuthor, string sSubject, string sKeywords, string sCreator)
		{
			if (ocx == null)
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SaveAsPDFAEx", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			return ocx.SaveAsPDFAEx(sFilePath, sTitle, sAuthor, sSubject, sKeywords, sCreator);
		}

		/// <summary>
		///	Saves the current image to a PDF file with a hidden text layer created through the use of Tesseract OCR.
		///</summary>
		public virtual string SaveAsPDFOCREx(string sFilePath, TesseractDictionary nDictionary, string sDictionaryPath)
		{
			if (ocx == null)
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SaveAsPDFOCREx", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			// Thirteen slots: path, dictionary and dictionary path, then the white list at index
			// 3, metadata at 4 to 8, encryption at 9, rights at 10 and the two passwords at 11 and
			// 12.
			object[]  _parameters = new object[13];
			_parameters[0] = sFilePath;
			_parameters[1] = nDictionary;
			_parameters[2] = sDictionaryPath;
			_parameters[3] = "";
			_parameters[4] = "";
			_parameters[5] = "";
			_parameters[6] = "";
			_parameters[7] = "";
			_parameters[8] = "";
			_parameters[9] = default(PdfEncryption);
			_parameters[10] = (PdfRight)(-1);
			_parameters[11] = "";
			_parameters[12] = "";

			System.Type _type = typeof(_Imaging);
			System.Reflection.MethodInfo _methodInfo = _type.GetMethod("SaveAsPDFOCREx");
			return (string)_methodInfo.Invoke(ocx, _parameters);
		}

		public virtual string SaveAsPDFOCREx(string sFilePath, TesseractDictionary nDictionary, string sDictionaryPath, string sCharWhiteList, string sTitle, string sAuthor, string sSubject, string sKeywords, string sCreator, PdfEncryption nPdfEncryption, PdfRight nPDFRight, string sUserpassWord, string sOwnerPassword)
		{
			if (ocx == null)
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SaveAsPDFOCREx", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			return ocx.SaveAsPDFOCREx(sFilePath, nDictionary, sDictionaryPath, sCharWhiteList, sTitle, sAuthor, sSubject, sKeywords, sCreator, nPdfEncryption, nPDFRight, sUserpassWord, sOwnerPassword);
		}

		/// <summary>
		///	Starts the creation of a PDF from TWAIN scanning by using the scanned images to create a PDF stream.
		///</summary>
		public virtual GdPictureStatus TwainPdfStartEx(string sFilePath)
		{
			if (ocx == null)
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainPdfStartEx", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			// The argument layout is the same as PdfNewPdfEx, so changes to one default set should
			// be mirrored in the other PDF overloads.
			object[]  _parameters = new object[10];
			_parameters[0] = sFilePath;
			_parameters[1] = "";
			_parameters[2] = "";
			_parameters[3] = "";
			_parameters[4] = "";
			_parameters[5] = "";
			_parameters[6] = default(PdfEncryption);
			_parameters[7] = (PdfRight)(-1);
			_parameters[8] = "";
			_parameters[9] = "";

			System.Type _type = typeof(_Imaging);
			System.Reflection.MethodInfo _methodInfo = _type.GetMethod("TwainPdfStartEx");
			return (GdPictureStatus)_methodInfo.Invoke(ocx, _parameters);
		}

		public virtual GdPictureStatus TwainPdfStartEx(string sFilePath, string sTitle, string sAuthor, string sSubject, string sKeywords, string sCreator, PdfEncryption nPdfEncryption, PdfRight nPDFRight, string sUserpassWord, string sOwnerPassword)
		{
			if (ocx == null)
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainPdfStartEx", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			return ocx.TwainPdfStartEx(sFilePath, sTitle, sAuthor, sSubject, sKeywords, sCreator, nPdfEncryption, nPDFRight, sUserpassWord, sOwnerPassword);
		}

		/// <summary>
		///	Starts the creation of a PDF with OCRed text from TWAIN scanning by using the scanned images to create a PDF stream.
		///</summary>
		public virtual GdPictureStatus TwainPdfOCRStartEx(string sFilePath)
		{
			if (ocx == null)
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainPdfOCRStartEx", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			// The OCR start takes the same ten arguments as TwainPdfStartEx, with no dictionary
			// slot.
			object[]  _parameters = new object[10];
			_parameters[0] = sFilePath;
			_parameters[1] = "";
			_parameters[2] = "";
			_parameters[3] = "";
			_parameters[4] = "";
			_parameters[5] = "";
			_parameters[6] = default(PdfEncryption);
			_parameters[7] = (PdfRight)(-1);
			_parameters[8] = "";
			_parameters[9] = "";

			System.Type _type = typeof(_Imaging);
			System.Reflection.MethodInfo _methodInfo = _type.GetMethod("TwainPdfOCRStartEx");
			return (GdPictureStatus)_methodInfo.Invoke(ocx, _parameters);
		}

		public virtual GdPictureStatus TwainPdfOCRStartEx(string sFilePath, string sTitle, string sAuthor, string sSubject, string sKeywords, string sCreator, PdfEncryption nPdfEncryption, PdfRight nPDFRight, string sUserpassWord, string sOwnerPassword)
		{
			if (ocx == null)
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainPdfOCRStartEx", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			return ocx.TwainPdfOCRStartEx(sFilePath, sTitle, sAuthor, sSubject, sKeywords, sCreator, nPdfEncryption, nPDFRight, sUserpassWord, sOwnerPassword);
		}

		/// <summary>
		///	Is the TWAIN Auto Size available
		///</summary>
		public virtual bool TwainIsAutoSizeAvailable()
		{
			if (ocx == null)
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainIsAutoSizeAvailable", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			return ocx.TwainIsAutoSizeAvailable();
		}

		/// <summary>
		///	Is the TWAIN Auto Size enabled
		///</summary>
		public virtual bool TwainIsAutoSizeEnabled()
		{
			if (ocx == null)
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainIsAutoSizeEnabled", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			return ocx.TwainIsAutoSizeEnabled();
		}

		/// <summary>
		///	Change the TWAIN Auto Size
		///</summary>
		public virtual bool TwainSetAutoSize(bool bAutoSize)
		{
			if (ocx == null)
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainSetAutoSize", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			return ocx.TwainSetAutoSize(bAutoSize);
		}

		/// <summary>
		///	Sets the XMP PDF metadata from plain XMP string.
		///</summary>
		public virtual bool PdfSetMetadata(string sXMP)
		{
			if (ocx == null)
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PdfSetMetadata", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			return ocx.PdfSetMetadata(sXMP);
		}

		/// <summary>
		///	Gets the orientation of the image by using Tesseract OCR.
		///</summary>
		public virtual RotateFlipType OCRTesseractGetOrientation(TesseractDictionary nDictionary, string sDictionaryPath)
		{
			if (ocx == null)
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("OCRTesseractGetOrientation", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			// The control's result is converted to the Windows Forms RotateFlipType enum by value,
			// with no range check.
			return (RotateFlipType)ocx.OCRTesseractGetOrientation(nDictionary, sDictionaryPath);
		}

		/// <summary>
		///	Creates and returns the instance of PdfRight with the specified values.
		///</summary>
		public virtual PdfRight PdfCreateRights(bool bCanPrint, bool bCanModify, bool bCanCopy, bool bCanAddNotes, bool bCanFillFields, bool bCanCopyAccess, bool bCanAssemble, bool bCanprintFull)
		{
			if (ocx == null)
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PdfCreateRights", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			// The eight flags must keep this order, since they are all of one type and a swap would
			// compile.
			return ocx.PdfCreateRights(bCanPrint, bCanModify, bCanCopy, bCanAddNotes, bCanFillFields, bCanCopyAccess, bCanAssemble, bCanprintFull);
		}

		/// <summary>
		///	Detects and automatically crops the borders of a loaded image.
		///</summary>
		public virtual GdPictureStatus CropBordersEX2(int nConfidence, int nPixelReference, ref int nLeft, ref int nTop, ref int nWidth, ref int nHeight)
		{
			if (ocx == null)
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("CropBordersEX2", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			// The four ref values are handed straight to the control; whatever it writes into them
			// reaches the caller.
			return ocx.CropBordersEX2(nConfidence, nPixelReference, ref nLeft, ref nTop, ref nWidth, ref nHeight);
		}

		/// <summary>
		///	Converts the image to the Format32bppPArgb format.
		///</summary>
		public virtual GdPictureStatus ConvertTo32BppPARGB()
		{
			if (ocx == null)
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ConvertTo32BppPARGB", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			return ocx.ConvertTo32BppPARGB();
		}

		/// <summary>
		///	Gets the orientation of the image by using Tesseract OCR.
		///</summary>
		public virtual RotateFlipType OCRTesseractGetOrientationEx(TesseractDictionary nDictionary, string sDictionaryPath, float nAccuracyLevel)
		{
			if (ocx == null)
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("OCRTesseractGetOrientationEx", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			// The accuracy level is forwarded unchanged; this wrapper checks no range on it.
			return (RotateFlipType)ocx.OCRTesseractGetOrientationEx(nDictionary, sDictionaryPath, nAccuracyLevel);
		}

		/// <summary>
		///	Saves the currently loaded image in an EXR file.
		///</summary>
		public virtual GdPictureStatus SaveAsEXR(string sFilePath)
		{
			if (ocx == null)
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SaveAsEXR", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			// This wrapper offers no way to pick the compression; it always passes
			// default(ExrCompression), the member with value 0.
			return ocx.SaveAsEXR(sFilePath, default(ExrCompression));
		}
	}
}
