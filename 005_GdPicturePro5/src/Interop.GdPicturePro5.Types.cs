// Stand-in for the GdPicturePro5 interop types (enums and the _Imaging control interface) that the wrappers in 001 call.
namespace GdPicturePro5
{
    using System;

    /// <summary>
    /// Result of every imaging call; OK is 0, any other value is a failure.
    /// </summary>
    public enum GdPictureStatus
    {
        /// <summary>
        /// OK is 0, which is also default(GdPictureStatus). An uninitialised status field or
        /// variable therefore reads as success.
        /// </summary>
        OK = 0,
        /// <summary>
        /// NotImplemented is the only named failure. Other nonzero values cast from an int are
        /// still legal GdPictureStatus values with no name, and ToString prints them as plain
        /// numbers.
        /// </summary>
        NotImplemented = 1,
    }

    /// <summary>
    /// ARGB colour values; the wrappers use three names for black.
    /// </summary>
    public enum Colors
    {
        /// <summary>
        /// -16777216 is 0xFF000000 read as a signed 32-bit int, which means alpha 255 with red,
        /// green and blue all 0. Other ARGB colours can be passed wherever Colors is expected by
        /// casting their int, as in (Colors)argbValue.
        /// </summary>
        Black = -16777216,
        /// <summary>
        /// ColorBlack and clrBlack share Black's value, so all three compare equal. A switch cannot
        /// list more than one of them as separate case labels, because they are the same constant.
        /// </summary>
        ColorBlack = Black,
        clrBlack = Black,
        /// <summary>
        /// -1 is 0xFFFFFFFF, every channel at 255.
        /// </summary>
        White = -1,
    }

    public enum FontStyle
    {
        /// <summary>
        /// Regular is 0, the default for any FontStyle parameter and the only named style in this
        /// enum.
        /// </summary>
        Regular = 0,
    }

    public enum InterpolationMode
    {
        /// <summary>
        /// Bilinear and InterpolationModeBilinear are the same value. This type is taken by the
        /// DisplayImage, DrawImage, ResizeImage, ResizeWidthRatio, ResizeHeightRatio, ScaleImage
        /// and GetResizedImage members of _Imaging.
        /// </summary>
        InterpolationModeBilinear = 3,
        Bilinear = InterpolationModeBilinear,
    }

    public enum TifCompression
    {
        /// <summary>
        /// All three names carry the same value. TifCompression is taken by SaveAsTIFF and by the
        /// TiffMerge2Files, TiffMergeFileList, TiffMergeFiles, TiffSaveAsNativeMultiPage and
        /// TiffSaveMultiPageToFile members.
        /// </summary>
        TiffCompressionLZW = 2,
        TiffCompressLZW = TiffCompressionLZW,
        CompressionLZW = TiffCompressionLZW,
    }

    /// <summary>
    /// Same values as System.Drawing.RotateFlipType.
    /// </summary>
    public enum RotateFlipType
    {
        /// <summary>
        /// RotateNoneFlipNone is 0, so default(RotateFlipType) means no rotation and no flip. The
        /// same type is taken by Rotate and returned by both OCR orientation members.
        /// </summary>
        RotateNoneFlipNone = 0,
        Rotate90FlipNone = 1,
        Rotate180FlipNone = 2,
        Rotate270FlipNone = 3,
        /// <summary>
        /// Values 5 and 7 have no name here. Casting either of them, or converting a
        /// System.Drawing.RotateFlipType that holds one, still yields a legal value, but
        /// Enum.IsDefined reports it as undefined.
        /// </summary>
        RotateNoneFlipX = 4,
        Rotate180FlipX = 6,
    }

    /// <summary>
    /// This enum and the ones after it declare no members. default(T) is 0, no value can be written
    /// by name, and callers supply values by casting an int, as in (Barcode1DReaderScanMode)n.
    /// </summary>
    public enum Barcode1DReaderScanMode { }
    public enum Barcode1DReaderType { }
    public enum BarcodeDataMatrixReaderScanMode { }
    public enum ColorPaletteType { }
    public enum ExrCompression { }
    public enum FillMode { }
    public enum ImageColorSpaces { }
    public enum JPEGTransformations { }
    public enum Operators { }
    /// <summary>
    /// PdfEncryption is taken by the PdfCreateFromMultipageTIFFEx, PdfNewPdfEx, SaveAsPDFEx,
    /// PDF-OCR Ex and TwainPdf Ex members. It is always next to a PdfRight and two password
    /// strings.
    /// </summary>
    public enum PdfEncryption { }
    /// <summary>
    /// PdfRight values can be produced by PdfCreateRights from eight boolean flags rather than
    /// written by name. The result feeds the nPDFRight parameter of the Ex members.
    /// </summary>
    public enum PdfRight { }
    public enum PixelFormats { }
    public enum PrintQuality { }
    public enum PrinterStatus { }
    public enum TagTypes { }
    public enum Tags { }
    /// <summary>
    /// Wherever a member takes a TesseractDictionary, an sDictionaryPath string follows it
    /// directly.
    /// </summary>
    public enum TesseractDictionary { }
    public enum TwainBarCodeRotation { }
    public enum TwainBarCodeType { }
    /// <summary>
    /// Selects the capability in the generic TwainGetCap*, TwainSetCap*, TwainResetCap and
    /// TwainGetAvailableCap* members.
    /// </summary>
    public enum TwainCapabilities { }
    public enum TwainCompression { }
    public enum TwainConditionCode { }
    public enum TwainCountry { }
    public enum TwainImageFileFormats { }
    /// <summary>
    /// TwainGetCapItemType returns this type and the TwainSetCapCurrent* members take it. The item
    /// type read for a capability can therefore be passed back unchanged when setting that
    /// capability.
    /// </summary>
    public enum TwainItemTypes { }
    public enum TwainLanguage { }
    public enum TwainPaperSize { }
    public enum TwainPixelType { }
    public enum TwainResultCode { }
    public enum TwainStatus { }
    public enum UnitMode { }

    /// <summary>
    /// The imaging control interface, with the members the AxImaging wrappers call.
    /// </summary>
    public interface _Imaging
    {
        /// <summary>
        /// ADR members refer to templates by int IDs. The ADRCreateTemplate* members return an int,
        /// and the rest take nTemplateID. ADRGetTemplateID turns a position nTemplateNo into an ID,
        /// with ADRGetTemplateCount as the count. A loop over templates goes through
        /// ADRGetTemplateID instead of using the position itself as an ID.
        /// </summary>
        GdPictureStatus ADRAddImageToTemplate(int nTemplateID, int nImageID);
        int ADRCreateTemplateEmpty();
        int ADRCreateTemplateFromFile(string sFilePath);
        int ADRCreateTemplateFromFileICM(string sFilePath);
        int ADRCreateTemplateFromGdPictureImage(int nImageID);
        /// <summary>
        /// Deleting, loading and saving template configurations report success as bool, while
        /// ADRAddImageToTemplate returns GdPictureStatus. Each family needs its own failure check.
        /// </summary>
        bool ADRDeleteTemplate(int nTemplateID);
        int ADRGetCloserTemplateForFile(string sFilePath);
        int ADRGetCloserTemplateForFileICM(int sFilePath);
        int ADRGetCloserTemplateForGdPictureImage(int nImageID);
        /// <summary>
        /// ADRGetLastRelevance takes no argument, so its result can only come from state the
        /// implementation keeps from an earlier call. Its value depends on call order.
        /// </summary>
        double ADRGetLastRelevance();
        double ADRGetLastRelevanceFromTemplate(int nTemplateID);
        int ADRGetTemplateCount();
        int ADRGetTemplateID(int nTemplateNo);
        int ADRGetTemplateImageCount(int nTemplateID);
        string ADRGetTemplateTag(int nTemplateID);
        bool ADRLoadTemplateConfig(string sFileConfig);
        bool ADRSaveTemplateConfig(string sFileConfig);
        bool ADRSetTemplateTag(int nTemplateID, string sTemplateTag);
        /// <summary>
        /// ADRStartNewTemplateConfig returns void, so it reports no failure to the caller.
        /// </summary>
        void ADRStartNewTemplateConfig();
        /// <summary>
        /// Each side has its own member taking a size and a Colors value. AddBorders takes a single
        /// width and colour.
        /// </summary>
        GdPictureStatus AddBorderBottom(int nBorderHeight, Colors nBorderColor);
        GdPictureStatus AddBorderLeft(int nBorderWidth, Colors nBorderColor);
        GdPictureStatus AddBorderRight(int nBorderWidth, Colors nBorderColor);
        GdPictureStatus AddBorderTop(int nBorderHeight, Colors nBorderColor);
        GdPictureStatus AddBorders(int nBorderWidth, Colors nBorderColor);
        /// <summary>
        /// The three channel adjustments are separate ints in red, green, blue order, passed in one
        /// call.
        /// </summary>
        GdPictureStatus AdjustRGB(int nRedAdjust, int nGreenAdjust, int nBlueAdjust);
        GdPictureStatus AutoDeskew();
        /// <summary>
        /// Each barcode draw member takes the code text, a top-left position and a height, then a
        /// symbology-specific argument before the colour. That argument is a checksum flag for 25i
        /// and 39, a font size for EAN13, and nothing for 128.
        /// </summary>
        GdPictureStatus BarCodeDraw128(string sCode, int nDstLeft, int nDstTop, int nHeight, Colors nColorARGB);
        GdPictureStatus BarCodeDraw25i(string sCode, int nDstLeft, int nDstTop, int nHeight, bool bAddCheckSum, Colors nColorARGB);
        GdPictureStatus BarCodeDraw39(string sCode, int nDstLeft, int nDstTop, int nHeight, bool bAddCheckSum, Colors nColorARGB);
        GdPictureStatus BarCodeDrawEAN13(string sCode, int nDstLeft, int nDstTop, int nHeight, int nFontSize, Colors nColorARGB);
        string BarCodeGetChecksum25i(string sCode);
        string BarCodeGetChecksum39(string sCode);
        string BarCodeGetChecksumEAN13(string sCode);
        /// <summary>
        /// The BarCodeGetWidth* members take the same code and height as the draw members, plus the
        /// checksum flag where the draw member has one. A caller can size the target area before
        /// drawing.
        /// </summary>
        int BarCodeGetWidth128(string sCode, int nHeight);
        int BarCodeGetWidth25i(string sCode, int nHeight, bool bAddCheckSum);
        int BarCodeGetWidth39(string sCode, int nHeight, bool bAddCheckSum);
        int BarCodeGetWidthEAN13(string sCode, int nHeight);
        /// <summary>
        /// Returns bool from the code text alone. BarCodeGetChecksum* returns its result as a
        /// string rather than a number.
        /// </summary>
        bool BarCodeIsValidEAN13(string sCode);
        /// <summary>
        /// Per-barcode getters take only barCodeNo, so they read results the implementation holds
        /// between calls. Barcode1DReaderGetBarcodeCount is the count for barCodeNo. Each barcode
        /// has four X and four Y coordinates, fetched one per call.
        /// </summary>
        bool Barcode1DReaderBarcodeHasChecksum(int barCodeNo);
        void Barcode1DReaderClear();
        GdPictureStatus Barcode1DReaderDoScan(Barcode1DReaderScanMode scanMode);
        int Barcode1DReaderGetBarcodeCount();
        double Barcode1DReaderGetBarcodeSkewAngle(int barCodeNo);
        Barcode1DReaderType Barcode1DReaderGetBarcodeType(int barCodeNo);
        string Barcode1DReaderGetBarcodeValue(int barCodeNo);
        int Barcode1DReaderGetBarcodeX1(int barCodeNo);
        int Barcode1DReaderGetBarcodeX2(int barCodeNo);
        int Barcode1DReaderGetBarcodeX3(int barCodeNo);
        int Barcode1DReaderGetBarcodeX4(int barCodeNo);
        int Barcode1DReaderGetBarcodeY1(int barCodeNo);
        int Barcode1DReaderGetBarcodeY2(int barCodeNo);
        int Barcode1DReaderGetBarcodeY3(int barCodeNo);
        int Barcode1DReaderGetBarcodeY4(int barCodeNo);
        /// <summary>
        /// The DataMatrix reader follows the same clear, scan, count and per-index getter shape as
        /// the 1D reader. It adds row and column counts in place of checksum and skew.
        /// </summary>
        void BarcodeDataMatrixReaderClear();
        GdPictureStatus BarcodeDataMatrixReaderDoScan(BarcodeDataMatrixReaderScanMode scanMode);
        int BarcodeDataMatrixReaderGetBarcodeColumns(int barCodeNo);
        int BarcodeDataMatrixReaderGetBarcodeCount();
        int BarcodeDataMatrixReaderGetBarcodeRows(int barCodeNo);
        string BarcodeDataMatrixReaderGetBarcodeValue(int barCodeNo);
        int BarcodeDataMatrixReaderGetBarcodeX1(int barCodeNo);
        int BarcodeDataMatrixReaderGetBarcodeX2(int barCodeNo);
        int BarcodeDataMatrixReaderGetBarcodeX3(int barCodeNo);
        int BarcodeDataMatrixReaderGetBarcodeX4(int barCodeNo);
        int BarcodeDataMatrixReaderGetBarcodeY1(int barCodeNo);
        int BarcodeDataMatrixReaderGetBarcodeY2(int barCodeNo);
        int BarcodeDataMatrixReaderGetBarcodeY3(int barCodeNo);
        int BarcodeDataMatrixReaderGetBarcodeY4(int barCodeNo);
        GdPictureStatus ClearImage(Colors nColorARGB);
        /// <summary>
        /// CloseImage takes an nImageID, while CloseNativeImage takes none and so acts on an image
        /// chosen by state held behind the interface.
        /// </summary>
        GdPictureStatus CloseImage(int nImageID);
        GdPictureStatus CloseNativeImage();
        /// <summary>
        /// The colour conversion members return void and hand results back through ref parameters,
        /// so no failure is reported. Because they are ref and not out, C# requires each variable
        /// to be definitely assigned before the call, even though its starting value serves only as
        /// storage.
        /// </summary>
        void ColorCMYKtoRGB(int nCyan, int nMagenta, int nYellow, int nBlack, ref int nRedReturn, ref int nGreenReturn, ref int nBlueReturn);
        void ColorCMYtoRGB(int nCyan, int nMagenta, int nYellow, ref int nRedReturn, ref int nGreenReturn, ref int nBlueReturn);
        /// <summary>
        /// A member whose name ends in l uses int where its sibling uses byte.
        /// ColorGetARGBFromARGBValue fills byte variables, and ColorGetARGBFromARGBValuel fills int
        /// ones. The same split holds for the RGB, HSL-to-RGB and RGB-to-HSL pairs.
        /// </summary>
        void ColorGetARGBFromARGBValue(int nARGBValue, ref byte nAlpha, ref byte nRed, ref byte nGreen, ref byte nBlue);
        void ColorGetARGBFromARGBValuel(int nARGBValue, ref int nAlpha, ref int nRed, ref int nGreen, ref int nBlue);
        void ColorGetRGBFromRGBValue(int nRGBValue, ref byte nRed, ref byte nGreen, ref byte nBlue);
        void ColorGetRGBFromRGBValuel(int nRGBValue, ref int nRed, ref int nGreen, ref int nBlue);
        void ColorHSLtoRGB(float nHueValue, float nSaturationValue, float nLightnessValue, ref byte nRedReturn, ref byte nGreenReturn, ref byte nBlueReturn);
        void ColorHSLtoRGBl(float nHueValue, float nSaturationValue, float nLightnessValue, ref int nRedReturn, ref int nGreenReturn, ref int nBlueReturn);
        GdPictureStatus ColorPaletteConvertToHalftone();
        /// <summary>
        /// Through ref System.Array the callee may replace the array the variable refers to, so
        /// read the result from the variable after the call, not from an earlier copy.
        /// nEntriesCount comes back separately from the array's Length.
        /// </summary>
        GdPictureStatus ColorPaletteGet(ref System.Array nARGBColorsArray, ref int nEntriesCount);
        int ColorPaletteGetColorsCount();
        /// <summary>
        /// Reads one palette entry by position nEntrie. ColorPaletteGetColorsCount gives the number
        /// of entries, and ColorPaletteSwapEntries takes two such positions.
        /// </summary>
        int ColorPaletteGetEntrie(int nEntrie);
        int ColorPaletteGetTransparentColor();
        ColorPaletteType ColorPaletteGetType();
        bool ColorPaletteHasTransparentColor();
        /// <summary>
        /// ColorPaletteSet passes its array by ref as well, so the variable may refer to a
        /// different array afterwards.
        /// </summary>
        GdPictureStatus ColorPaletteSet(ref System.Array nARGBColorsArray);
        GdPictureStatus ColorPaletteSetTransparentColor(int nColorARGB);
        GdPictureStatus ColorPaletteSwapEntries(int nEntrie1, int nEntrie2);
        void ColorRGBtoCMY(int nRedValue, int nGreenValue, int nBlueValue, ref int nCyanReturn, ref int nMagentaReturn, ref int nYellowReturn);
        void ColorRGBtoCMYK(int nRedValue, int nGreenValue, int nBlueValue, ref int nCyanReturn, ref int nMagentaReturn, ref int nYellowReturn, ref int nBlackReturn);
        void ColorRGBtoHSL(byte nRedValue, byte nGreenValue, byte nBlueValue, ref float nHueReturn, ref float nSaturationReturn, ref float nLightnessReturn);
        void ColorRGBtoHSLl(int nRedValue, int nGreenValue, int nBlueValue, ref float nHueReturn, ref float nSaturationReturn, ref float nLightnessReturn);
        GdPictureStatus ConvertBitonalToGrayScale(int nSoftenValue);
        /// <summary>
        /// The ConvertTo* members take no image ID, unlike DrawImage and the Tiff members. The
        /// image they change is chosen by state held behind the interface, and SetNativeImage and
        /// GetNativeImage pass an image ID into and out of such state.
        /// </summary>
        GdPictureStatus ConvertTo16BppRGB555();
        GdPictureStatus ConvertTo16BppRGB565();
        GdPictureStatus ConvertTo1Bpp();
        GdPictureStatus ConvertTo1BppFast();
        GdPictureStatus ConvertTo24BppRGB();
        GdPictureStatus ConvertTo32BppARGB();
        GdPictureStatus ConvertTo32BppPARGB();
        GdPictureStatus ConvertTo32BppRGB();
        GdPictureStatus ConvertTo48BppRGB();
        GdPictureStatus ConvertTo4Bpp();
        GdPictureStatus ConvertTo4Bpp16();
        /// <summary>
        /// ConvertTo4BppPal is the only ConvertTo* member that takes data: a palette array passed
        /// by ref.
        /// </summary>
        GdPictureStatus ConvertTo4BppPal(ref System.Array nARGBColorsArray);
        GdPictureStatus ConvertTo4BppQ();
        GdPictureStatus ConvertTo64BppARGB();
        GdPictureStatus ConvertTo8Bpp216();
        GdPictureStatus ConvertTo8BppGrayScale();
        GdPictureStatus ConvertTo8BppGrayScaleAdv();
        GdPictureStatus ConvertTo8BppQ();
        /// <summary>
        /// ConvertToPixelFormatCR takes the depth as a plain int rather than as a PixelFormats
        /// value.
        /// </summary>
        GdPictureStatus ConvertToPixelFormatCR(int nPixelDepth);
        /// <summary>
        /// The region is given as left, top, width and height, the same rectangle shape Crop uses.
        /// </summary>
        GdPictureStatus CopyRegionToClipboard(int nSrcLeft, int nSrcTop, int nWidth, int nHeight);
        GdPictureStatus CopyToClipboard();
        /// <summary>
        /// CountColor takes the colour as a plain int rather than Colors and returns a double.
        /// </summary>
        double CountColor(int nARGBColor);
        /// <summary>
        /// Cloning and thumbnail members take a source nImageID and return an int for the new
        /// image. That int has the same form every nImageID parameter here takes.
        /// CreateClonedImageArea adds the source rectangle as left, top, width and height.
        /// </summary>
        int CreateClonedImage(int nImageID);
        int CreateClonedImageARGB(int nImageID);
        int CreateClonedImageArea(int nImageID, int nSrcLeft, int nSrcTop, int nWidth, int nHeight);
        int CreateClonedImageI(int nImageID);
        /// <summary>
        /// The CreateImageFrom* members return the new image as an int. CreateImageFromMemory is
        /// the exception: it returns GdPictureStatus and passes its length by ref.
        /// </summary>
        int CreateImageFromByteArray(ref System.Array arBytes);
        int CreateImageFromByteArrayICM(ref System.Array arBytes);
        int CreateImageFromClipboard();
        /// <summary>
        /// DIB, bitmap, icon and window handles are passed as int.
        /// </summary>
        int CreateImageFromDIB(int nDib);
        /// <summary>
        /// The FTP source is given as separate host, path, login, password and port arguments.
        /// CreateImageFromURL takes host, path and port only.
        /// </summary>
        int CreateImageFromFTP(string sHost, string sPath, string sLogin, string sPassword, int nFTPPort);
        int CreateImageFromFile(string sFilePath);
        int CreateImageFromFileICM(string sFilePath);
        int CreateImageFromGdiPlusImage(int nGdiPlusImage);
        int CreateImageFromHBitmap(int hBitmap);
        int CreateImageFromHICON(int hicon);
        int CreateImageFromHwnd(int hwnd);
        GdPictureStatus CreateImageFromMemory(int hMem, ref int length);
        /// <summary>
        /// A metafile is read from a path with a float scale factor, unlike the integer sizes the
        /// other create members take.
        /// </summary>
        int CreateImageFromMetaFile(string sFilePath, float nScaleBy);
        int CreateImageFromPicture(object oPicture);
        /// <summary>
        /// Raw bits need width, height, stride and a PixelFormats value, and the bits themselves
        /// arrive as an int.
        /// </summary>
        int CreateImageFromRawBits(int nWidth, int nHeight, int nStride, PixelFormats nPixelFormat, int nBits);
        int CreateImageFromStream(object oStream);
        int CreateImageFromStreamICM(object oStream);
        int CreateImageFromString(string sImageString);
        int CreateImageFromStringICM(string sImageString);
        int CreateImageFromTwain(int hwnd);
        int CreateImageFromURL(string sHost, string sPath, int nHTTPPort);
        /// <summary>
        /// nBitDepth is a short. A constant such as 24 converts implicitly because it fits, but an
        /// int variable needs an explicit (short) cast.
        /// </summary>
        int CreateNewImage(int nWidth, int nHeight, short nBitDepth, Colors nBackColor);
        /// <summary>
        /// The three thumbnail members share source ID, width and height. CreateThumbnailHQEx adds
        /// a background Colors value.
        /// </summary>
        int CreateThumbnail(int nImageID, int nWidth, int nHeight);
        int CreateThumbnailHQ(int nImageID, int nWidth, int nHeight);
        int CreateThumbnailHQEx(int nImageID, int nWidth, int nHeight, Colors nBackColor);
        /// <summary>
        /// Crop takes the region as left, top, width and height. CropBordersEX2 returns the region
        /// it found through four ref ints in the same order.
        /// </summary>
        GdPictureStatus Crop(int nSrcLeft, int nSrcTop, int nWidth, int nHeight);
        GdPictureStatus CropBlackBorders(int nConfidence, int nSkipLinesCount);
        GdPictureStatus CropBlackBordersEx(int nConfidence, int nSkipLinesCount);
        GdPictureStatus CropBorders();
        GdPictureStatus CropBordersEX(int nConfidence, int nPixelReference);
        GdPictureStatus CropBordersEX2(int nConfidence, int nPixelReference, ref int nLeft, ref int nTop, ref int nWidth, ref int nHeight);
        /// <summary>
        /// CropBottom, CropLeft, CropRight and CropTop each take a line count for their own side
        /// only.
        /// </summary>
        GdPictureStatus CropBottom(int nLines);
        GdPictureStatus CropLeft(int nLines);
        GdPictureStatus CropRight(int nLines);
        GdPictureStatus CropTop(int nLines);
        /// <summary>
        /// The white-border and black-border members take the same confidence and skip-lines pair.
        /// </summary>
        GdPictureStatus CropWhiteBorders(int nConfidence, int nSkipLinesCount);
        /// <summary>
        /// Both conversions map a string to a string without touching any image.
        /// </summary>
        string Decode64String(string sStringToDecode);
        void DeleteClipboardData();
        /// <summary>
        /// DeleteHBitmap and DeleteHICON take an int, which is the type GetHBitmap and GetHICON
        /// return.
        /// </summary>
        void DeleteHBitmap(int nHbitmap);
        void DeleteHICON(int nHICON);
        /// <summary>
        /// The picture is passed by ref, so the callee may change or clear the caller's variable.
        /// </summary>
        void DeletePictureObject(ref stdole.StdPicture oPictureObject);
        void DisableGdimgplugCodecs(bool bDisable);
        /// <summary>
        /// The plain display members take a destination rectangle and an InterpolationMode. The
        /// Rect variants insert a source rectangle between those two, so nine or more int arguments
        /// must be kept in order.
        /// </summary>
        GdPictureStatus DisplayImageOnHDC(int nHDC, int nDstLeft, int nDstTop, int nDstWidth, int nDstHeight, InterpolationMode nInterpolationMode);
        GdPictureStatus DisplayImageOnHwnd(int nHWND, int nDstLeft, int nDstTop, int nDstWidth, int nDstHeight, InterpolationMode nInterpolationMode);
        GdPictureStatus DisplayImageRectOnHDC(int nHDC, int nDstLeft, int nDstTop, int nDstWidth, int nDstHeight, int nSrcLeft, int nSrcTop, int nSrcWidth, int nSrcHeight, InterpolationMode nInterpolationMode);
        GdPictureStatus DisplayImageRectOnHwnd(int nHWND, int nDstLeft, int nDstTop, int nDstWidth, int nDstHeight, int nSrcLeft, int nSrcTop, int nSrcWidth, int nSrcHeight, InterpolationMode nInterpolationMode);
        /// <summary>
        /// Pen width and colour order differs between members. DrawArc takes pen width then colour,
        /// while DrawCircle and DrawEllipse take colour then pen width. An int other than the
        /// constant 0 does not convert implicitly to Colors, so swapping them usually fails to
        /// compile.
        /// </summary>
        GdPictureStatus DrawArc(int nDstLeft, int nDstTop, int nWidth, int nHeight, float nStartAngle, float nSweepAngle, int nPenWidth, Colors nColorARGB, bool bAntiAlias);
        GdPictureStatus DrawBezier(int nLeft1, int nTop1, int nLeft2, int nTop2, int nLeft3, int nTop3, int nLeft4, int nTop4, int nPenWidth, Colors nColorARGB, bool bAntiAlias);
        GdPictureStatus DrawCircle(int nDstLeft, int nDstTop, int nDiameter, Colors nColorARGB, int nPenWidth, bool bAntiAlias);
        /// <summary>
        /// Point lists are passed as ref System.Array. The signature does not fix the element type
        /// or layout, and the callee may replace the array.
        /// </summary>
        GdPictureStatus DrawClosedCurves(ref System.Array arPoints, int nPenWidth, Colors nColorARGB, bool bAntiAlias);
        GdPictureStatus DrawCurves(ref System.Array arPoints, int nPenWidth, Colors nColorARGB, bool bAntiAlias);
        GdPictureStatus DrawEllipse(int nDstLeft, int nDstTop, int nWidth, int nHeight, Colors nColorARGB, int nPenWidth, bool bAntiAlias);
        GdPictureStatus DrawFillCircle(int nDstLeft, int nDstTop, int nDiameter, Colors nColorARGB, bool bAntiAlias);
        GdPictureStatus DrawFillClosedCurves(ref System.Array arPoints, Colors nColorARGB, float nTension, FillMode nFillMode, bool bAntiAlias);
        GdPictureStatus DrawFillEllipse(int nDstLeft, int nDstTop, int nWidth, int nHeight, Colors nColorARGB, bool bAntiAlias);
        GdPictureStatus DrawFillPie(int nDstLeft, int nDstTop, int nWidth, int nHeight, float nStartAngle, float nSweepAngle, Colors nColorARGB, bool bAntiAlias);
        GdPictureStatus DrawFillPolygon(ref System.Array arPoints, Colors nColorARGB, FillMode nFillMode, bool bAntiAlias);
        GdPictureStatus DrawFillRectangle(int nDstLeft, int nDstTop, int nWidth, int nHeight, Colors nColorARGB, bool bAntiAlias);
        GdPictureStatus DrawFillRoundedRectangle(int nDstLeft, int nDstTop, int nWidth, int nHeight, float nRadius, Colors nColorARGB, bool bAntiAlias);
        GdPictureStatus DrawGradientCurves(ref System.Array arPoints, int nPenWidth, Colors nStartColor, ref Colors nEndColor, bool bAntiAlias);
        GdPictureStatus DrawGradientLine(int nSrcLeft, int nSrcTop, int nDstLeft, int nDstTop, int nPenWidth, Colors nStartColor, Colors nEndColor, bool bAntiAlias);
        GdPictureStatus DrawGrid(int nDstLeft, int nDstTop, int nWidth, int nHeight, int nHorizontalStep, int nVerticalStep, int nPenWidth, Colors nColorARGB);
        /// <summary>
        /// Image-drawing members take the image to draw as nImageID plus a destination rectangle.
        /// The OP variants add an Operators value, and the Rect variants add a source rectangle.
        /// </summary>
        GdPictureStatus DrawImage(int nImageID, int nDstLeft, int nDstTop, int nDstWidth, int nDstHeight, InterpolationMode nInterpolationMode);
        GdPictureStatus DrawImageClipped(int nImageID, ref System.Array arPoints);
        GdPictureStatus DrawImageOP(int nImageID, int nDstLeft, int nDstTop, int nDstWidth, int nDstHeight, Operators nOperator, InterpolationMode nInterpolationMode);
        GdPictureStatus DrawImageOPRect(int nImageID, int nDstLeft, int nDstTop, int nDstWidth, int nDstHeight, int nSrcLeft, int nSrcTop, int nSrcWidth, int nSrcHeight, Operators nOperator, InterpolationMode nInterpolationMode);
        GdPictureStatus DrawImageRect(int nImageID, int nDstLeft, int nDstTop, int nDstWidth, int nDstHeight, int nSrcLeft, int nSrcTop, int nSrcWidth, int nSrcHeight, InterpolationMode nInterpolationMode);
        GdPictureStatus DrawImageSkewing(int nImageID, int nDstLeft1, int nDstTop1, int nDstLeft2, int nDstTop2, int nDstLeft3, int nDstTop3, InterpolationMode nInterpolationMode, bool bAntiAlias);
        /// <summary>
        /// Transparency can be given as an int amount, as a Colors key, or as a key with a float
        /// threshold in the Ex variant.
        /// </summary>
        GdPictureStatus DrawImageTransparency(int nImageID, int nTransparency, int nDstLeft, int nDstTop, int nDstWidth, int nDstHeight, InterpolationMode nInterpolationMode);
        GdPictureStatus DrawImageTransparencyColor(int nImageID, Colors nTransparentColor, int nDstLeft, int nDstTop, int nDstWidth, int nDstHeight, InterpolationMode nInterpolationMode);
        GdPictureStatus DrawImageTransparencyColorEx(int nImageID, Colors nTransparentColor, float nThreshold, int nDstLeft, int nDstTop, int nDstWidth, int nDstHeight, InterpolationMode nInterpolationMode);
        GdPictureStatus DrawLine(int nSrcLeft, int nSrcTop, int nDstLeft, int nDstTop, int nPenWidth, Colors nColorARGB, bool bAntiAlias);
        GdPictureStatus DrawLineArrow(int nSrcLeft, int nSrcTop, int nDstLeft, int nDstTop, int nPenWidth, Colors nColorARGB, bool bAntiAlias);
        GdPictureStatus DrawPie(int nDstLeft, int nDstTop, int nWidth, int nHeight, float nStartAngle, float nSweepAngle, int nPenWidth, Colors nColorARGB, bool bAntiAlias);
        GdPictureStatus DrawPolygon(ref System.Array arPoints, int nPenWidth, Colors nColorARGB, bool bAntiAlias);
        GdPictureStatus DrawRectangle(int nDstLeft, int nDstTop, int nWidth, int nHeight, int nPenWidth, Colors nColorARGB, bool bAntiAlias);
        /// <summary>
        /// The rotated members take the float angle as their first argument, ahead of position and
        /// size.
        /// </summary>
        GdPictureStatus DrawRotatedFillRectangle(float nAngle, int nDstLeft, int nDstTop, int nWidth, int nHeight, Colors nColorARGB, bool bAntiAlias);
        GdPictureStatus DrawRotatedRectangle(float nAngle, int nDstLeft, int nDstTop, int nWidth, int nHeight, int nPenWidth, Colors nColorARGB, bool bAntiAlias);
        /// <summary>
        /// Text members take colour before font name. DrawRotatedTextBackColor and
        /// DrawTextBackColor add a background colour after the font name.
        /// </summary>
        GdPictureStatus DrawRotatedText(float nAngle, string sText, int nDstLeft, int nDstTop, int nFontSize, FontStyle nFontStyle, Colors nColorARGB, string sFontName, bool bAntiAlias);
        GdPictureStatus DrawRotatedTextBackColor(float nAngle, string sText, int nDstLeft, int nDstTop, int nFontSize, FontStyle nFontStyle, Colors nColorARGB, string sFontName, Colors nBackColor, bool bAntiAlias);
        GdPictureStatus DrawRoundedRectangle(int nDstLeft, int nDstTop, int nWidth, int nHeight, float nRadius, int nPenWidth, Colors nColorARGB, bool bAntiAlias);
        GdPictureStatus DrawSpotLight(int nDstLeft, int nDstTop, int nRadiusX, int nRadiusY, int nHotX, int nHotY, float nFocusScale, Colors nStartColor, Colors nEndColor);
        GdPictureStatus DrawText(string sText, int nDstLeft, int nDstTop, int nFontSize, FontStyle nFontStyle, Colors nTextARGBColor, string sFontName, bool bAntiAlias);
        GdPictureStatus DrawTextBackColor(string sText, int nDstLeft, int nDstTop, int nFontSize, FontStyle nFontStyle, Colors nTextARGBColor, string sFontName, Colors nBackColor, bool bAntiAlias);
        GdPictureStatus DrawTextBox(string sText, int nLeft, int nTop, int nWidth, int nHeight, int nFontSize, int nAlignment, FontStyle nFontStyle, Colors nTextARGBColor, string sFontName, bool bDrawTextBox, bool bAntiAlias);
        /// <summary>
        /// DrawTextGradient moves its start and end colours ahead of font size. Its argument order
        /// therefore does not match DrawText's.
        /// </summary>
        GdPictureStatus DrawTextGradient(string sText, int nDstLeft, int nDstTop, Colors nStartColor, Colors nEndColor, int nFontSize, FontStyle nFontStyle, string sFontName, bool bAntiAlias);
        /// <summary>
        /// The texture comes from a file path here and from an nImageID in
        /// DrawTextTextureFromGdPictureImage.
        /// </summary>
        GdPictureStatus DrawTextTexture(string sText, int nDstLeft, int nDstTop, string sTextureFilePath, int nFontSize, FontStyle nFontStyle, string sFontName, bool bAntiAlias);
        GdPictureStatus DrawTextTextureFromGdPictureImage(string sText, int nDstLeft, int nDstTop, int nImageID, int nFontSize, FontStyle nFontStyle, string sFontName, bool bAntiAlias);
        GdPictureStatus DrawTexturedLine(int nSrcLeft, int nSrcTop, int nDstLeft, int nDstTop, int nPenWidth, string sTextureFilePath, bool bAntiAlias);
        string Encode64String(string sStringToEncode);
        /// <summary>
        /// Exif tags are addressed by position nTagNo, with ExifTagCount as the count. ExifTagGetID
        /// maps a position to the tag's ID.
        /// </summary>
        int ExifTagCount();
        GdPictureStatus ExifTagDelete(int nTagNo);
        GdPictureStatus ExifTagDeleteAll();
        int ExifTagGetID(int nTagNo);
        int ExifTagGetLength(int nTagNo);
        string ExifTagGetName(int nTagNo);
        TagTypes ExifTagGetType(int nTagNo);
        /// <summary>
        /// The byte value comes back through the ref array, and the int return is separate from the
        /// array's Length.
        /// </summary>
        int ExifTagGetValueBytes(int nTagNo, ref System.Array arTagData);
        string ExifTagGetValueString(int nTagNo);
        /// <summary>
        /// Tags and TagTypes have no named members, so both are supplied by casting an int.
        /// </summary>
        GdPictureStatus ExifTagSetValueBytes(Tags nTagID, TagTypes nTagType, ref System.Array arTagData);
        GdPictureStatus ExifTagSetValueString(Tags nTagID, TagTypes nTagType, string sTagData);
        /// <summary>
        /// Both filter members return void and report nothing. FiltersToZone limits the effect to a
        /// rectangle.
        /// </summary>
        void FiltersToImage();
        void FiltersToZone(int nLeft, int nTop, int nWidth, int nHeight);
        GdPictureStatus FloodFill(int nXStart, int nYStart, Colors nARGBColor);
        /// <summary>
        /// Font names are read by position nFontNo, with FontGetCount as the count.
        /// </summary>
        int FontGetCount();
        string FontGetName(int nFontNo);
        /// <summary>
        /// FontGetUnit and FontSetUnit read and write one UnitMode setting, which other text
        /// measurements may then depend on.
        /// </summary>
        UnitMode FontGetUnit();
        bool FontIsStyleAvailable(string sFontName, FontStyle nFontStyle);
        void FontSetUnit(UnitMode nUnitMode);
        GdPictureStatus ForceImageValidation(int nImageID);
        /// <summary>
        /// Most Fx effects take no argument and act on the image held behind the interface. They
        /// report through GdPictureStatus.
        /// </summary>
        GdPictureStatus FxAddNoise();
        GdPictureStatus FxAqua();
        /// <summary>
        /// FxBlackNWhite takes a short mode, while FxBlackNWhiteT takes an int threshold.
        /// </summary>
        GdPictureStatus FxBlackNWhite(short nMode);
        GdPictureStatus FxBlackNWhiteT(int nThreshold);
        GdPictureStatus FxBlur();
        GdPictureStatus FxColorize(float nHue, float nSaturation, float nLuminosity);
        GdPictureStatus FxConnectedContour();
        GdPictureStatus FxContour();
        GdPictureStatus FxDespeckle();
        GdPictureStatus FxDespeckleMore();
        GdPictureStatus FxDiffuse();
        GdPictureStatus FxDiffuseMore();
        GdPictureStatus FxDilate();
        GdPictureStatus FxDilate4();
        GdPictureStatus FxDilate8();
        GdPictureStatus FxDilateV();
        GdPictureStatus FxEdgeEnhance();
        GdPictureStatus FxEmboss();
        /// <summary>
        /// The colour variants of emboss and engrave take a plain int RGB value rather than Colors.
        /// </summary>
        GdPictureStatus FxEmbossColor(int nRGBColor);
        GdPictureStatus FxEmbossMore();
        GdPictureStatus FxEmbossMoreColor(int nRGBColor);
        GdPictureStatus FxEngrave();
        GdPictureStatus FxEngraveColor(int nRGBColor);
        GdPictureStatus FxEngraveMore();
        GdPictureStatus FxEngraveMoreColor(int nRGBColor);
        GdPictureStatus FxEqualizeIntensity();
        GdPictureStatus FxErode();
        GdPictureStatus FxErode4();
        GdPictureStatus FxErode8();
        GdPictureStatus FxFillHoleH();
        GdPictureStatus FxFillHoleV();
        GdPictureStatus FxFire();
        GdPictureStatus FxGrayscale();
        GdPictureStatus FxMirrorRounded();
        GdPictureStatus FxNegative();
        GdPictureStatus FxParasite();
        GdPictureStatus FxParasite2x2();
        GdPictureStatus FxParasite4();
        GdPictureStatus FxPixelize();
        GdPictureStatus FxRedEyesCorrection();
        GdPictureStatus FxRelief();
        GdPictureStatus FxRemoveLinesH();
        GdPictureStatus FxRemoveLinesH2();
        GdPictureStatus FxRemoveLinesH3();
        GdPictureStatus FxRemoveLinesV();
        GdPictureStatus FxRemoveLinesV2();
        GdPictureStatus FxRemoveLinesV3();
        GdPictureStatus FxScanLine();
        GdPictureStatus FxSepia();
        GdPictureStatus FxSharpen();
        GdPictureStatus FxSharpenMore();
        GdPictureStatus FxSmooth();
        GdPictureStatus FxSoften(int nSoftenValue);
        GdPictureStatus FxStretchContrast();
        GdPictureStatus FxSwirl(float nFactor);
        GdPictureStatus FxTwirl(float nFactor);
        /// <summary>
        /// Horizontal and vertical waves take the same width and height pair.
        /// </summary>
        GdPictureStatus FxhWaves(int nWidthWave, int nHeightWave);
        GdPictureStatus FxvWaves(int nWidthWave, int nHeightWave);
        /// <summary>
        /// These getters take no argument, so they report on the image or state held behind the
        /// interface.
        /// </summary>
        int GetAverageColor();
        int GetColorChannelFlagsC();
        int GetColorChannelFlagsK();
        int GetColorChannelFlagsM();
        int GetColorChannelFlagsY();
        int GetDesktopHwnd();
        /// <summary>
        /// GetDib returns an int, which is the type RemoveDib and CreateImageFromDIB take.
        /// </summary>
        int GetDib();
        /// <summary>
        /// GetDistance takes two points as four ints and needs no image argument.
        /// </summary>
        double GetDistance(int nLeft1, int nTop1, int nLeft2, int nTop2);
        /// <summary>
        /// GetGdPictureImageDC returns an int, which is the type ReleaseGdPictureImageDC takes as
        /// hdc.
        /// </summary>
        int GetGdPictureImageDC(int nImageID);
        int GetGdiplusImage();
        string GetGdiplusVersion();
        int GetHBitmap();
        int GetHICON();
        /// <summary>
        /// Width and height come back as int pixels. The MM variants return double.
        /// </summary>
        int GetHeight();
        double GetHeightMM();
        /// <summary>
        /// Resolutions are read as double but SetHorizontalResolution and SetVerticalResolution
        /// take float. Passing a read value back needs an explicit (float) cast.
        /// </summary>
        double GetHorizontalResolution();
        /// <summary>
        /// GetIcon takes the picture by ref together with a destination path and a transparent
        /// colour int, and returns an int.
        /// </summary>
        int GetIcon(ref stdole.StdPicture oInputPicture, string sFileDest, int nRGBTransparentColor);
        /// <summary>
        /// GetImageBits and GetImageStride both return int.
        /// </summary>
        int GetImageBits();
        ImageColorSpaces GetImageColorSpace();
        string GetImageFormat();
        int GetImageStride();
        int GetLicenseMode();
        int GetNativeImage();
        /// <summary>
        /// Both members return stdole.StdPicture. GetPictureFromGdPictureImage chooses the image by
        /// ID, while GetPicture chooses none.
        /// </summary>
        stdole.StdPicture GetPicture();
        stdole.StdPicture GetPictureFromGdPictureImage(int nImageID);
        /// <summary>
        /// The pixel-array readers fill a ref array from a source rectangle given as left, top,
        /// width and height. The name suffix picks the variant, and the callee may replace the
        /// array.
        /// </summary>
        GdPictureStatus GetPixelArray1D(ref System.Array arPixels, int nSrcLeft, int nSrcTop, int nWidth, int nHeight);
        GdPictureStatus GetPixelArray2D(ref System.Array arPixels, int nSrcLeft, int nSrcTop, int nWidth, int nHeight);
        GdPictureStatus GetPixelArray8bpp1D(ref System.Array arPixels, int nSrcLeft, int nSrcTop, int nWidth, int nHeight);
        GdPictureStatus GetPixelArrayARGB(ref System.Array arPixels, int nSrcLeft, int nSrcTop, int nWidth, int nHeight);
        GdPictureStatus GetPixelArrayBytesARGB(ref System.Array arPixels, int nSrcLeft, int nSrcTop, int nWidth, int nHeight);
        GdPictureStatus GetPixelArrayBytesRGB(ref System.Array arPixels, int nSrcLeft, int nSrcTop, int nWidth, int nHeight);
        int GetPixelDepth();
        PixelFormats GetPixelFormat();
        string GetPixelFormatString();
        /// <summary>
        /// GetRGB takes three ints and returns one int.
        /// </summary>
        int GetRGB(int nRed, int nGreen, int nBlue);
        /// <summary>
        /// GetResizedImage returns an int image like the create members. ResizeImage returns
        /// GdPictureStatus and takes no image ID.
        /// </summary>
        int GetResizedImage(int nImageID, int nNewImageWidth, int nNewImageHeight, InterpolationMode nInterpolationMode);
        double GetSkewAngle();
        /// <summary>
        /// GetStat returns GdPictureStatus without arguments, and LockStat returns bool. Both read
        /// or change state held behind the interface.
        /// </summary>
        GdPictureStatus GetStat();
        /// <summary>
        /// Text is measured as float from the same text, font name, size and style that the draw
        /// members take.
        /// </summary>
        float GetTextHeight(string sText, string sFontName, int nFontSize, FontStyle nFontStyle);
        float GetTextWidth(string sText, string sFontName, int nFontSize, FontStyle nFontStyle);
        double GetVersion();
        double GetVerticalResolution();
        int GetWidth();
        double GetWidthMM();
        /// <summary>
        /// GIF page members take the multipage image's nImageID. Pages can be appended or inserted
        /// from a file or from another image ID, and insertion takes an nPosition.
        /// </summary>
        GdPictureStatus GifAppendPageFromFile(int nImageID, string sFilePath);
        GdPictureStatus GifAppendPageFromGdPictureImage(int nImageID, int nAddImageID);
        int GifCreateMultiPageFromFile(string sFilePath);
        int GifCreateMultiPageFromGdPictureImage(int nImageID);
        GdPictureStatus GifDeletePage(int nImageID, int nPage);
        /// <summary>
        /// GifDisplayAnimatedGif draws to an HDC and returns an int rather than a status.
        /// </summary>
        int GifDisplayAnimatedGif(int nHDC, int nDstLeft, int nDstTop, int nWidth, int nHeight);
        int GifGetCurrentPage(int nImageID);
        /// <summary>
        /// GifGetFrameCount and GifSelectFrame take no image ID, unlike GifGetPageCount and
        /// GifSelectPage.
        /// </summary>
        int GifGetFrameCount();
        /// <summary>
        /// The frame delays come back through a ref array.
        /// </summary>
        GdPictureStatus GifGetFrameDelay(ref System.Array arFrameDelay);
        int GifGetLoopCount(int nImageID);
        int GifGetPageCount(int nImageID);
        int GifGetPageTime(int nImageID, int nPage);
        GdPictureStatus GifInsertPageFromFile(int nImageID, int nPosition, string sFilePath);
        GdPictureStatus GifInsertPageFromGdPictureImage(int nImageID, int nPosition, int nAddImageID);
        bool GifIsEditableMultiPage(int nImageID);
        bool GifIsMultiPage(int nImageID);
        /// <summary>
        /// Takes only a flag and returns nothing. Its effect can only show in later calls or in
        /// state held behind the interface.
        /// </summary>
        void GifOpenMultiPageAsReadOnly(bool bReadOnly);
        GdPictureStatus GifSaveMultiPageToFile(int nImageID, string sFilePath);
        GdPictureStatus GifSelectFrame(int nFrame);
        GdPictureStatus GifSelectPage(int nImageID, int nPage);
        GdPictureStatus GifSetLoopCount(int nImageID, int nLoopCount);
        GdPictureStatus GifSetPageDisposal(int nImageID, int nPage, int nPageDisposal);
        GdPictureStatus GifSetPageTime(int nImageID, int nPage, int nPageTime);
        GdPictureStatus GifSetTransparency(Colors nColorARGB);
        GdPictureStatus GifSwapPages(int nImageID, int nPage1, int nPage2);
        /// <summary>
        /// Histograms come back through ref arrays. HistogramGetARGB fills four arrays in one call,
        /// while the single-channel members fill one each.
        /// </summary>
        GdPictureStatus HistogramGet8Bpp(ref System.Array arHistoPal);
        GdPictureStatus HistogramGetARGB(ref System.Array arHistoA, ref System.Array arHistoR, ref System.Array arHistoG, ref System.Array arHistoB);
        GdPictureStatus HistogramGetAlpha(ref System.Array arHistoA);
        GdPictureStatus HistogramGetBlue(ref System.Array arHistoB);
        GdPictureStatus HistogramGetGreen(ref System.Array arHistoG);
        GdPictureStatus HistogramGetRed(ref System.Array arHistoR);
        /// <summary>
        /// The ICC members that work on files take paths. ICCAddFromFile, ICCExportToFile and
        /// ICCRemove take no image ID.
        /// </summary>
        GdPictureStatus ICCAddFromFile(string sFilePath);
        GdPictureStatus ICCAddProfileToFile(string sImagePath, string sProfilePath);
        GdPictureStatus ICCExportToFile(string sFilePath);
        bool ICCImageHasProfile();
        GdPictureStatus ICCRemove();
        GdPictureStatus ICCRemoveProfileToFile(string sFilePath);
        GdPictureStatus ICCSetRGBProfile(string sProfilePath);
        /// <summary>
        /// IPTC tags use the same position-based access as Exif tags, with IPTCTagCount as the
        /// count.
        /// </summary>
        int IPTCTagCount();
        int IPTCTagGetID(int nTagNo);
        int IPTCTagGetLength(int nTagNo);
        TagTypes IPTCTagGetType(int nTagNo);
        string IPTCTagGetValueBytes(int nTagNo, ref System.Array arTagData);
        string IPTCTagGetValueString(int nTagNo);
        /// <summary>
        /// The Is* checks return bool. IsBlank takes a float confidence, and IsCMYKFile takes a
        /// file path.
        /// </summary>
        bool IsBitonal();
        bool IsBlank(float nConfidence);
        bool IsCMYKFile(string sFilePath);
        bool IsGrayscale();
        bool IsPixelFormatHasAlpha();
        bool IsPixelFormatIndexed();
        /// <summary>
        /// The Keep and Remove component members take no argument. The Scale members take a float
        /// factor per channel.
        /// </summary>
        GdPictureStatus KeepBlueComponent();
        GdPictureStatus KeepGreenComponent();
        GdPictureStatus KeepRedComponent();
        bool LockStat();
        /// <summary>
        /// MatrixCreate3x3x takes nine ints and returns one int. MatrixFilter3x3x takes two such
        /// ints, one for input and one for output.
        /// </summary>
        int MatrixCreate3x3x(int n1PixelValue, int n2PixelValue, int n3PixelValue, int n4PixelValue, int n5PixelValue, int n6PixelValue, int n7PixelValue, int n8PixelValue, int n9PixelValue);
        GdPictureStatus MatrixFilter3x3x(int nMatrix3x3xIN, int nMatrix3x3xOUT);
        /// <summary>
        /// OCR results are read per character by nCharNo, with OCRTesseractGetCharCount as the
        /// count. The getters take no dictionary, so they read results held between calls.
        /// </summary>
        void OCRTesseractClear();
        string OCRTesseractDoOCR(TesseractDictionary nDictionary, string sDictionaryPath, string sCharWhiteList);
        int OCRTesseractGetCharBottom(int nCharNo);
        int OCRTesseractGetCharCode(int nCharNo);
        float OCRTesseractGetCharConfidence(int nCharNo);
        int OCRTesseractGetCharCount();
        int OCRTesseractGetCharLeft(int nCharNo);
        int OCRTesseractGetCharLine(int nCharNo);
        int OCRTesseractGetCharRight(int nCharNo);
        int OCRTesseractGetCharSpaces(int nCharNo);
        int OCRTesseractGetCharTop(int nCharNo);
        /// <summary>
        /// The orientation comes back as RotateFlipType, the same type Rotate takes. The result can
        /// be passed straight to Rotate.
        /// </summary>
        RotateFlipType OCRTesseractGetOrientation(TesseractDictionary nDictionary, string sDictionaryPath);
        RotateFlipType OCRTesseractGetOrientationEx(TesseractDictionary nDictionary, string sDictionaryPath, float nAccuracyLevel);
        /// <summary>
        /// The non-Ex PDF members order their strings as title, creator, author, producer. The Ex
        /// members use title, author, subject, keywords, creator. All are strings, so a mixed-up
        /// order still compiles, and named arguments such as sAuthor: avoid that.
        /// </summary>
        GdPictureStatus PdfACreateFromMultipageTIFF(int nImageID, string sPdfFileDest, string sTitle, string sCreator, string sAuthor, string sProducer);
        GdPictureStatus PdfACreateFromMultipageTIFFEx(int nImageID, string sPdfFileDest, string sTitle, string sAuthor, string sSubject, string sKeywords, string sCreator);
        /// <summary>
        /// PdfAddFont returns an int of the kind the nFontID parameters of PdfDrawText,
        /// PdfDrawTextAlign and PdfGetTextWidth take.
        /// </summary>
        int PdfAddFont(string sFontName, bool bBold, bool bItalic);
        /// <summary>
        /// The image adders return an int of the kind PdfDrawImage, PdfGetImageWidth and
        /// PdfGetImageHeight take as nPdfImageNo.
        /// </summary>
        int PdfAddImageFromFile(string sImagePath);
        int PdfAddImageFromGdPictureImage(int nImageID);
        GdPictureStatus PdfCreateFromMultipageTIFF(int nImageID, string sPdfFileDest, string sTitle, string sCreator, string sAuthor, string sProducer);
        GdPictureStatus PdfCreateFromMultipageTIFFEx(int nImageID, string sPdfFileDest, string sTitle, string sAuthor, string sSubject, string sKeywords, string sCreator, PdfEncryption nPdfEncryption, PdfRight nPDFRight, string sUserpassWord, string sOwnerPassword);
        /// <summary>
        /// The eight flags are combined into one PdfRight for the nPDFRight parameters.
        /// </summary>
        PdfRight PdfCreateRights(bool bCanPrint, bool bCanModify, bool bCanCopy, bool bCanAddNotes, bool bCanFillFields, bool bCanCopyAccess, bool bCanAssemble, bool bCanprintFull);
        /// <summary>
        /// PDF drawing uses float coordinates and a plain int RGB colour rather than Colors.
        /// PdfDrawArc takes its angles as int, whereas DrawArc uses float.
        /// </summary>
        void PdfDrawArc(float nDstX, float nDstY, float nRay, float nBorderWidth, int nStartAngle, int nEndAngle, float nRatio, bool bPie, int nRGBColor);
        void PdfDrawCircle(float nDstX, float nDstY, float nRay, float nBorderWidth, int nRGBColor);
        void PdfDrawCurve(float nDstX1, float nDstY1, float nDstX2, float nDstY2, float nDstX3, float nDstY3, float nBorderWidth, int nRGBColor);
        void PdfDrawFillCircle(float nDstX, float nDstY, float nRay, float nBorderWidth, int nRGBColor);
        void PdfDrawFillRectangle(float nDstX, float nDstY, float nWidth, float nHeight, float nBorderWidth, int nRGBColor, float nRay);
        void PdfDrawImage(int nPdfImageNo, float nDstX, float nDstY, float nWidth, float nHeight);
        void PdfDrawLine(float nDstX1, float nDstY1, float nDstX2, float nDstY2, float nBorderWidth, int nRGBColor);
        void PdfDrawRectangle(float nDstX, float nDstY, float nWidth, float nHeight, float nBorderWidth, int nRGBColor, float nRay);
        void PdfDrawText(float nDstX, float nDstY, string sText, int nFontID, int nFontSize, int nRotation);
        void PdfDrawTextAlign(float nDstX, float nDstY, string sText, int nFontID, int nFontSize, int nTextAlign);
        /// <summary>
        /// PdfNewPdf returns bool and PdfNewPage returns int. PdfEndPage and PdfSavePdf return
        /// void, so failures there are not reported through a return value.
        /// </summary>
        void PdfEndPage();
        /// <summary>
        /// The PDF getters pair with setters below. PdfGetPageMargin returns double while
        /// PdfSetPageMargin takes float.
        /// </summary>
        int PdfGetCompressionLevel();
        int PdfGetCurrentPage();
        float PdfGetImageHeight(int nPdfImageNo);
        float PdfGetImageWidth(int nPdfImageNo);
        int PdfGetJpegQuality();
        double PdfGetPageMargin();
        int PdfGetPageOrientation();
        float PdfGetTextWidth(string sText, int nFontID, int nFontSize);
        int PdfNewPage();
        bool PdfNewPdf(string sFilePath, string sTitle, string sCreator, string sAuthor, string sProducer);
        bool PdfNewPdfEx(string sFilePath, string sTitle, string sAuthor, string sSubject, string sKeywords, string sCreator, PdfEncryption nPdfEncryption, PdfRight nPDFRight, string sUserpassWord, string sOwnerPassword);
        /// <summary>
        /// The PDF-OCR members return a string instead of GdPictureStatus or bool.
        /// </summary>
        string PdfOCRCreateFromMultipageTIFF(int nImageID, string sFilePath, TesseractDictionary nDictionary, string sDictionaryPath, string sCharWhiteList, string sTitle, string sCreator, string sAuthor, string sProducer);
        string PdfOCRCreateFromMultipageTIFFEx(int nImageID, string sFilePath, TesseractDictionary nDictionary, string sDictionaryPath, string sCharWhiteList, string sTitle, string sAuthor, string sSubject, string sKeywords, string sCreator, PdfEncryption nPdfEncryption, PdfRight nPDFRight, string sUserpassWord, string sOwnerPassword);
        void PdfSavePdf();
        /// <summary>
        /// The PdfSet* members return void.
        /// </summary>
        void PdfSetCharSpacing(float nCharSpacing);
        void PdfSetCompressionLevel(int nLevel);
        void PdfSetJpegQuality(int nQuality);
        void PdfSetLineCap(int nCapType);
        void PdfSetLineDash(float nDashOn, float nDashOff);
        void PdfSetLineJoin(int nJoinType);
        void PdfSetMeasurementUnits(int nUnitValue);
        /// <summary>
        /// Unlike the other PDF setters, PdfSetMetadata returns bool.
        /// </summary>
        bool PdfSetMetadata(string sXMP);
        void PdfSetPageDimensions(float nWidth, float nHeight);
        void PdfSetPageMargin(float nMargin);
        void PdfSetPageOrientation(int nOrientation);
        void PdfSetTextColor(int nRGBColor);
        void PdfSetTextHorizontalScaling(float nTextHScaling);
        void PdfSetTextMode(int nTextMode);
        void PdfSetWordSpacing(float nWordSpacing);
        /// <summary>
        /// Pixel colours are plain ints here rather than Colors.
        /// </summary>
        int PixelGetColor(int nSrcLeft, int nSrcTop);
        GdPictureStatus PixelSetColor(int nDstLeft, int nDstTop, int nARGBColor);
        /// <summary>
        /// Print settings come in get and set pairs. PrintGetPaperWidth and PrintGetPaperHeight
        /// return double, while PrintSetUserPaperSize takes float.
        /// </summary>
        string PrintGetActivePrinter();
        int PrintGetColorMode();
        int PrintGetCopies();
        string PrintGetDocumentName();
        int PrintGetDuplexMode();
        int PrintGetImageAlignment();
        /// <summary>
        /// Both margins come back through ref floats.
        /// </summary>
        void PrintGetMargins(ref float nLeftMargin, ref float nTopMargin);
        short PrintGetOrientation();
        int PrintGetPaperBin();
        double PrintGetPaperHeight();
        int PrintGetPaperSize();
        double PrintGetPaperWidth();
        /// <summary>
        /// Printer names are read by position nPrinterNo, with PrintGetPrintersCount as the count.
        /// </summary>
        string PrintGetPrinterName(int nPrinterNo);
        int PrintGetPrintersCount();
        PrintQuality PrintGetQuality();
        PrinterStatus PrintGetStat();
        /// <summary>
        /// PrintImage and PrintImageFit return void. The named-printer and dialog variants return
        /// bool.
        /// </summary>
        void PrintImage();
        bool PrintImage2Printer(string sPrinterName);
        void PrintImageBySize(float nDstLeft, float nDstTop, float nWidth, float nHeight);
        bool PrintImageBySize2Printer(string sPrinterName, float nDstLeft, float nDstTop, float nWidth, float nHeight);
        bool PrintImageDialog();
        bool PrintImageDialogBySize(float nDstLeft, float nDstTop, float nWidth, float nHeight);
        bool PrintImageDialogBySizeHWND(int hwnd, float nDstLeft, float nDstTop, float nWidth, float nHeight);
        bool PrintImageDialogFit();
        bool PrintImageDialogFitHWND(int hwnd);
        bool PrintImageDialogHWND(int hwnd);
        void PrintImageFit();
        /// <summary>
        /// PrintSetActivePrinter and PrintSetPaperBin return bool, while the other PrintSet*
        /// members return void.
        /// </summary>
        bool PrintSetActivePrinter(string sPrinterName);
        void PrintSetAutoRotation(bool bAutoRotation);
        void PrintSetColorMode(int nColorMode);
        void PrintSetCopies(int nCopies);
        void PrintSetDocumentName(string sDocumentName);
        void PrintSetDuplexMode(int nDuplexMode);
        void PrintSetFromToPage(int nFrom, int nTo);
        void PrintSetImageAlignment(int nImageAlignment);
        void PrintSetOrientation(short nOrientation);
        bool PrintSetPaperBin(int nPaperBin);
        void PrintSetQuality(PrintQuality nQuality);
        void PrintSetStdPaperSize(int nPaperSize);
        void PrintSetUserPaperSize(float nPaperWidth, float nPaperHeight);
        /// <summary>
        /// The colour count is an int.
        /// </summary>
        GdPictureStatus Quantize8Bpp(int nColors);
        GdPictureStatus ReleaseGdPictureImageDC(int hdc);
        /// <summary>
        /// Returns void, so it reports nothing.
        /// </summary>
        void RemoveAllImage();
        GdPictureStatus RemoveBlueComponent();
        void RemoveDib(int nDib);
        GdPictureStatus RemoveGreenComponent();
        GdPictureStatus RemoveRedComponent();
        /// <summary>
        /// ResetROI clears the region that SetROI sets. Both return void.
        /// </summary>
        void ResetROI();
        /// <summary>
        /// Each ratio variant takes one dimension and an InterpolationMode. ResizeImage takes both
        /// dimensions.
        /// </summary>
        GdPictureStatus ResizeHeightRatio(int nNewImageHeight, InterpolationMode nInterpolationMode);
        GdPictureStatus ResizeImage(int nNewImageWidth, int nNewImageHeight, InterpolationMode nInterpolationMode);
        GdPictureStatus ResizeWidthRatio(int nNewImageWidth, InterpolationMode nInterpolationMode);
        /// <summary>
        /// Rotate takes a RotateFlipType. The RotateAngle family takes a float angle, with
        /// BackColor variants adding a Colors value.
        /// </summary>
        GdPictureStatus Rotate(RotateFlipType nRotation);
        GdPictureStatus RotateAngle(float nAngle);
        GdPictureStatus RotateAngleBackColor(float nAngle, Colors nBackColor);
        GdPictureStatus RotateAnglePreserveDimentions(float nAngle);
        GdPictureStatus RotateAnglePreserveDimentionsBackColor(float nAngle, Colors nBackColor);
        GdPictureStatus RotateAnglePreserveDimentionsCenter(float nAngle);
        GdPictureStatus RotateAnglePreserveDimentionsCenterBackColor(float nAngle, Colors nBackColor);
        /// <summary>
        /// Save members mostly return GdPictureStatus. SaveAsPDF, SaveAsPDFA and their Ex forms
        /// return bool, and the OCR PDF forms return string.
        /// </summary>
        GdPictureStatus SaveAsBmp(string sFilePath);
        /// <summary>
        /// The byte array and its byte count come back by ref. The format is a string plus an int
        /// encoder parameter.
        /// </summary>
        GdPictureStatus SaveAsByteArray(ref System.Array arBytes, ref int nBytesRead, string sImageFormat, int nEncoderParameter);
        GdPictureStatus SaveAsEXR(string sFilePath, ExrCompression nCompression);
        GdPictureStatus SaveAsGIF(string sFilePath);
        GdPictureStatus SaveAsGIFi(string sFilePath);
        /// <summary>
        /// The transparency flag and colour are separate arguments, and the colour is a plain int.
        /// </summary>
        GdPictureStatus SaveAsICO(string sFilePath, bool bTransparentColor, int nTransparentColor);
        /// <summary>
        /// JPEG 2000 saves take a rate, while SaveAsJPEG takes a quality.
        /// </summary>
        GdPictureStatus SaveAsJ2K(string sFilePath, int nRate);
        GdPictureStatus SaveAsJP2(string sFilePath, int nRate);
        GdPictureStatus SaveAsJPEG(string sFilePath, int nQuality);
        GdPictureStatus SaveAsPBM(string sFilePath);
        bool SaveAsPDF(string sFilePath, string sTitle, string sCreator, string sAuthor, string sProducer);
        bool SaveAsPDFA(string sFilePath, string sTitle, string sCreator, string sAuthor, string sProducer);
        bool SaveAsPDFAEx(string sFilePath, string sTitle, string sAuthor, string sSubject, string sKeywords, string sCreator);
        bool SaveAsPDFEx(string sFilePath, string sTitle, string sAuthor, string sSubject, string sKeywords, string sCreator, PdfEncryption nPdfEncryption, PdfRight nPDFRight, string sUserpassWord, string sOwnerPassword);
        string SaveAsPDFOCR(string sFilePath, TesseractDictionary nDictionary, string sDictionaryPath, string sCharWhiteList, string sTitle, string sCreator, string sAuthor, string sProducer);
        string SaveAsPDFOCREx(string sFilePath, TesseractDictionary nDictionary, string sDictionaryPath, string sCharWhiteList, string sTitle, string sAuthor, string sSubject, string sKeywords, string sCreator, PdfEncryption nPdfEncryption, PdfRight nPDFRight, string sUserpassWord, string sOwnerPassword);
        GdPictureStatus SaveAsPNG(string sFilePath);
        GdPictureStatus SaveAsPNM(string sFilePath);
        /// <summary>
        /// The stream is passed as ref object, so the caller's variable may be replaced.
        /// </summary>
        GdPictureStatus SaveAsStream(ref object oStream, string sImageFormat, int nEncoderParameter);
        /// <summary>
        /// Returns the encoded image as a string in the format given. CreateImageFromString takes a
        /// string too.
        /// </summary>
        string SaveAsString(string sImageFormat, int nEncoderParameter);
        GdPictureStatus SaveAsTGA(string sFilePath);
        GdPictureStatus SaveAsTIFF(string sFilePath, TifCompression nModeCompression);
        GdPictureStatus SaveAsTIFFjpg(string sFilePath);
        GdPictureStatus SaveAsTIFFjpgEx(string sFilePath, int nQuality);
        GdPictureStatus SaveAsWBMP(string sFilePath);
        GdPictureStatus SaveAsXPM(string sFilePath);
        /// <summary>
        /// The FTP target uses the same host, path, login, password and port arguments as
        /// CreateImageFromFTP. The format and encoder parameter come first.
        /// </summary>
        GdPictureStatus SaveToFTP(string sImageFormat, int nEncoderParameter, string sHost, string sPath, string sLogin, string sPassword, int nFTPPort);
        GdPictureStatus ScaleBlueComponent(float nFactor);
        GdPictureStatus ScaleGreenComponent(float nFactor);
        GdPictureStatus ScaleImage(float nScalePercent, InterpolationMode nInterpolationMode);
        GdPictureStatus ScaleRedComponent(float nFactor);
        /// <summary>
        /// Brightness, contrast and saturation take int percentages.
        /// </summary>
        GdPictureStatus SetBrightness(int nBrightnessPct);
        /// <summary>
        /// The colour key is given as a low and a high Colors value.
        /// </summary>
        GdPictureStatus SetColorKey(Colors nColorLow, Colors nColorHigh);
        /// <summary>
        /// The remap table is a ref System.Array.
        /// </summary>
        GdPictureStatus SetColorRemap(ref System.Array arRemapTable);
        GdPictureStatus SetContrast(int nContrastPct);
        /// <summary>
        /// Both transfer settings return void.
        /// </summary>
        void SetFtpPassiveMode(bool bPassiveMode);
        GdPictureStatus SetGammaCorrection(int nGammaFactor);
        GdPictureStatus SetHorizontalResolution(float nHorizontalresolution);
        void SetHttpTransfertBufferSize(int nBuffersize);
        /// <summary>
        /// The license setters return bool.
        /// </summary>
        bool SetLicenseNumber(string sKey);
        bool SetLicenseNumber1DBarcodeRecognition(string sKey);
        bool SetLicenseNumberDataMatrixBarcodeRecognition(string sKey);
        bool SetLicenseNumberOCRTesseract(string sKey);
        /// <summary>
        /// SetNativeImage returns void, so it cannot report an unknown image ID.
        /// </summary>
        void SetNativeImage(int nImageID);
        /// <summary>
        /// The pixel-array writers take a ref array and a destination rectangle, mirroring the
        /// GetPixelArray readers.
        /// </summary>
        GdPictureStatus SetPixelArray(ref System.Array arPixels, int nDstLeft, int nDstTop, int nWidth, int nHeight);
        GdPictureStatus SetPixelArray8bpp1D(ref System.Array arPixels, int nSrcLeft, int nSrcTop, int nWidth, int nHeight);
        GdPictureStatus SetPixelArrayARGB(ref System.Array arPixels, int nDstLeft, int nDstTop, int nWidth, int nHeight);
        GdPictureStatus SetPixelArrayBytesARGB(ref System.Array arPixels, int nDstLeft, int nDstTop, int nWidth, int nHeight);
        GdPictureStatus SetPixelArrayBytesRGB(ref System.Array arPixels, int nDstLeft, int nDstTop, int nWidth, int nHeight);
        void SetROI(int nLeft, int nTop, int nWidth, int nHeight);
        GdPictureStatus SetSaturation(int nSaturationPct);
        /// <summary>
        /// SetTransparency takes an int amount. The colour forms take Colors, and the Ex form adds
        /// a float threshold.
        /// </summary>
        GdPictureStatus SetTransparency(int nTransparencyValue);
        GdPictureStatus SetTransparencyColor(Colors nColorARGB);
        GdPictureStatus SetTransparencyColorEx(Colors nColorARGB, float nThreshold);
        GdPictureStatus SetVerticalResolution(float nVerticalresolution);
        /// <summary>
        /// All nine value parameters are ref, so each must be a definitely assigned variable. Any
        /// of them may be changed by the call.
        /// </summary>
        GdPictureStatus SupportFunc(int nSupportID, ref double nParamDouble1, ref double nParamDouble2, ref double nParamDouble3, ref int nParamLong1, ref int nParamLong2, ref int nParamLong3, ref string sParamString1, ref string sParamString2, ref string sParamString3);
        /// <summary>
        /// SwapColor takes colours as plain ints, and SwapColorEx adds a float threshold.
        /// </summary>
        GdPictureStatus SwapColor(int nARGBColorSrc, int nARGBColorDst);
        GdPictureStatus SwapColorEx(int nARGBColorSrc, int nARGBColorDst, float nThreshold);
        /// <summary>
        /// Each member applies one fixed channel reordering and takes no argument.
        /// </summary>
        GdPictureStatus SwapColorsRGBtoBGR();
        GdPictureStatus SwapColorsRGBtoBRG();
        GdPictureStatus SwapColorsRGBtoGBR();
        GdPictureStatus SwapColorsRGBtoGRB();
        GdPictureStatus SwapColorsRGBtoRBG();
        /// <summary>
        /// Takes a flag and returns void.
        /// </summary>
        void TagsSetPreserve(bool bPreserve);
        /// <summary>
        /// The native multipage TIFF members work in steps. TiffAddToNativeMultiPage takes an image
        /// ID, TiffSaveAsNativeMultiPage takes a path and compression, and TiffCloseNativeMultiPage
        /// takes nothing. Their shared state lives behind the interface.
        /// </summary>
        GdPictureStatus TiffAddToNativeMultiPage(int nImageID);
        GdPictureStatus TiffAppendPageFromFile(int nImageID, string sFilePath);
        GdPictureStatus TiffAppendPageFromGdPictureImage(int nImageID, int nAddImageID);
        GdPictureStatus TiffCloseNativeMultiPage();
        /// <summary>
        /// The TiffCreateMultiPage* members return an int of the kind the other Tiff members take
        /// as nImageID.
        /// </summary>
        int TiffCreateMultiPageFromFile(string sFilePath);
        int TiffCreateMultiPageFromFileICM(string sFilePath);
        int TiffCreateMultiPageFromGdPictureImage(int nImageID);
        /// <summary>
        /// Page editing takes the multipage image's ID and page numbers or a position.
        /// </summary>
        GdPictureStatus TiffDeletePage(int nImageID, int nPage);
        int TiffGetCurrentPage(int nImageID);
        int TiffGetPageCount(int nImageID);
        GdPictureStatus TiffInsertPageFromFile(int nImageID, int nPosition, string sFilePath);
        GdPictureStatus TiffInsertPageFromGdPictureImage(int nImageID, int nPosition, int nAddImageID);
        bool TiffIsEditableMultiPage(int nImageID);
        bool TiffIsMultiPage(int nImageID);
        /// <summary>
        /// Sources can be two paths, one list string, or a ref array of paths, and each takes a
        /// destination path and TifCompression.
        /// </summary>
        GdPictureStatus TiffMerge2Files(string sFilePath1, string sFilePath2, string sFileDest, TifCompression nModeCompression);
        GdPictureStatus TiffMergeFileList(string sFilesList, string sFileDest, TifCompression nModeCompression);
        GdPictureStatus TiffMergeFiles(ref System.Array sFilesPath, string sFileDest, TifCompression nModeCompression);
        /// <summary>
        /// Takes a flag and returns void, like GifOpenMultiPageAsReadOnly.
        /// </summary>
        void TiffOpenMultiPageAsReadOnly(bool bReadOnly);
        GdPictureStatus TiffSaveAsNativeMultiPage(string sFilePath, TifCompression nModeCompression);
        GdPictureStatus TiffSaveMultiPageToFile(int nImageID, string sFilePath, TifCompression nModeCompression);
        GdPictureStatus TiffSelectPage(int nImageID, int nPage);
        GdPictureStatus TiffSwapPages(int nImageID, int nPage1, int nPage2);
        /// <summary>
        /// The output path is passed by ref, so the callee may change the caller's string.
        /// </summary>
        GdPictureStatus TransformJPEG(string sInputFile, ref string sOutputFile, JPEGTransformations nTransformation);
        /// <summary>
        /// The acquire members take an int window handle. TwainAcquireToDib and
        /// TwainAcquireToGdPictureImage return int, while TwainAcquireToFile returns
        /// GdPictureStatus.
        /// </summary>
        int TwainAcquireToDib(int hwnd);
        GdPictureStatus TwainAcquireToFile(string sFilePath, int hwnd);
        int TwainAcquireToGdPictureImage(int hwnd);
        /// <summary>
        /// TwainAddGdPictureImageToPdf returns GdPictureStatus. Its OCR sibling returns string and
        /// takes the dictionary and whitelist.
        /// </summary>
        GdPictureStatus TwainAddGdPictureImageToPdf(int nImageID);
        string TwainAddGdPictureImageToPdfOCR(int nImageID, TesseractDictionary nDictionary, string sDictionaryPath, string sCharWhiteList);
        /// <summary>
        /// TWAIN barcodes are read by nBarCodeNo, with TwainBarCodeGetCount as the count.
        /// </summary>
        int TwainBarCodeGetConfidence(int nBarCodeNo);
        int TwainBarCodeGetCount();
        TwainBarCodeRotation TwainBarCodeGetRotation(int nBarCodeNo);
        TwainBarCodeType TwainBarCodeGetType(int nBarCodeNo);
        string TwainBarCodeGetValue(int nBarCodeNo);
        int TwainBarCodeGetXPos(int nBarCodeNo);
        int TwainBarCodeGetYPos(int nBarCodeNo);
        /// <summary>
        /// Closing the source and its manager, and disabling the source, report through bool.
        /// </summary>
        bool TwainCloseSource();
        bool TwainCloseSourceManager(int hwnd);
        void TwainDisableAutoSourceClose(bool bDisableAutoSourceClose);
        bool TwainDisableSource();
        bool TwainEnableDuplex(bool bDuplex);
        bool TwainEndAllXfers();
        bool TwainEndXfer();
        /// <summary>
        /// Available values follow one pattern. A Count member gives the number, a No member reads
        /// one by position, and an array member fills a ref array and returns an int. Brightness
        /// and contrast values are double, while bit depths and resolutions are int.
        /// </summary>
        int TwainGetAvailableBarCodeTypeCount();
        TwainBarCodeType TwainGetAvailableBarCodeTypeNo(int nNumber);
        int TwainGetAvailableBitDepthNo(int nNumber);
        int TwainGetAvailableBitDepths(ref System.Array arValues);
        int TwainGetAvailableBitDepthsCount();
        int TwainGetAvailableBrightness(ref System.Array arValues);
        int TwainGetAvailableBrightnessCount();
        double TwainGetAvailableBrightnessNo(int nNumber);
        /// <summary>
        /// The generic capability readers return double for numeric values and string for string
        /// values.
        /// </summary>
        double TwainGetAvailableCapValueNoNumeric(TwainCapabilities nCap, int nNumber);
        string TwainGetAvailableCapValueNoString(TwainCapabilities nCap, int nNumber);
        int TwainGetAvailableCapValuesCount(TwainCapabilities nCap);
        int TwainGetAvailableCapValuesNumeric(TwainCapabilities nCap, ref System.Array arValues);
        int TwainGetAvailableCapValuesString(TwainCapabilities nCap, ref System.Array arValues);
        int TwainGetAvailableCompression(ref System.Array arValues);
        int TwainGetAvailableCompressionCount();
        TwainCompression TwainGetAvailableCompressionNo(int nNumber);
        int TwainGetAvailableContrast(ref System.Array arValues);
        int TwainGetAvailableContrastCount();
        double TwainGetAvailableContrastNo(int nNumber);
        int TwainGetAvailableImageFileFormat(ref System.Array arValues);
        int TwainGetAvailableImageFileFormatCount();
        TwainImageFileFormats TwainGetAvailableImageFileFormatNo(int nNumber);
        int TwainGetAvailablePaperSize(ref System.Array arValues);
        int TwainGetAvailablePaperSizeCount();
        TwainPaperSize TwainGetAvailablePaperSizeNo(int nNumber);
        TwainPixelType TwainGetAvailablePixelTypeNo(int nNumber);
        int TwainGetAvailablePixelTypes(ref System.Array arValues);
        int TwainGetAvailablePixelTypesCount();
        int TwainGetAvailableXResolutionNo(int nNumber);
        int TwainGetAvailableXResolutions(ref System.Array arValues);
        int TwainGetAvailableXResolutionsCount();
        int TwainGetAvailableYResolutionNo(int nNumber);
        int TwainGetAvailableYResolutions(ref System.Array arValues);
        int TwainGetAvailableYResolutionsCount();
        /// <summary>
        /// The current value is read as a ref double but TwainSetCapCurrentNumeric takes an int. A
        /// value read back needs an explicit cast.
        /// </summary>
        bool TwainGetCapCurrentNumeric(TwainCapabilities nCap, ref double nCurrentValue);
        bool TwainGetCapCurrentString(TwainCapabilities nCap, ref string sCurrentValue);
        TwainItemTypes TwainGetCapItemType(TwainCapabilities nCap);
        /// <summary>
        /// Minimum, maximum and step come back through three ref doubles.
        /// </summary>
        bool TwainGetCapRangeNumeric(TwainCapabilities nCap, ref double nMinValue, ref double nMaxValue, ref double nStepValue);
        /// <summary>
        /// Most current-value getters return int, and TwainGetCurrentPixelType returns
        /// TwainPixelType.
        /// </summary>
        int TwainGetCurrentBitDepth();
        int TwainGetCurrentBrightness();
        int TwainGetCurrentCompression();
        int TwainGetCurrentContrast();
        int TwainGetCurrentImageFileFormat();
        int TwainGetCurrentPixelFlavor();
        TwainPixelType TwainGetCurrentPixelType();
        int TwainGetCurrentPlanarChunky();
        int TwainGetCurrentResolution();
        /// <summary>
        /// Source names are strings. TwainGetSourceName reads one by position, with
        /// TwainGetSourceCount as the count.
        /// </summary>
        string TwainGetCurrentSourceName();
        int TwainGetCurrentThreshold();
        string TwainGetDefaultSourceName();
        int TwainGetDuplexMode();
        bool TwainGetHideUI();
        /// <summary>
        /// The layout is left, top, right, bottom as ref doubles, not left, top, width, height as
        /// in Crop. TwainSetImageLayout takes the same four values in the same order.
        /// </summary>
        bool TwainGetImageLayout(ref double nLeft, ref double nTop, ref double nRight, ref double nBottom);
        /// <summary>
        /// Both last-code members take no argument, so they report on an earlier call.
        /// </summary>
        TwainConditionCode TwainGetLastConditionCode();
        TwainResultCode TwainGetLastResultCode();
        TwainPaperSize TwainGetPaperSize();
        /// <summary>
        /// The physical size comes back as double.
        /// </summary>
        double TwainGetPhysicalHeight();
        double TwainGetPhysicalWidth();
        int TwainGetSourceCount();
        string TwainGetSourceName(int nSourceNo);
        /// <summary>
        /// TwainGetState returns TwainStatus, which has no named members.
        /// </summary>
        TwainStatus TwainGetState();
        /// <summary>
        /// The Has* members take no argument and return bool.
        /// </summary>
        bool TwainHasCameraPreviewUI();
        bool TwainHasFeeder();
        bool TwainHasFlatBed();
        /// <summary>
        /// Optional features come as an Is*Available check, an Is*Enabled check and a TwainSet*
        /// call, and each returns bool.
        /// </summary>
        bool TwainIsAutoBrightnessAvailable();
        bool TwainIsAutoBrightnessEnabled();
        bool TwainIsAutoFeedAvailable();
        bool TwainIsAutoFeedEnabled();
        bool TwainIsAutoFeedOn();
        bool TwainIsAutoScanAvailable();
        bool TwainIsAutoScanEnabled();
        bool TwainIsAutoSizeAvailable();
        bool TwainIsAutoSizeEnabled();
        bool TwainIsAutomaticBorderDetectionAvailable();
        bool TwainIsAutomaticBorderDetectionEnabled();
        bool TwainIsAutomaticDeskewAvailable();
        bool TwainIsAutomaticDeskewEnabled();
        bool TwainIsAutomaticDiscardBlankPagesAvailable();
        bool TwainIsAutomaticDiscardBlankPagesEnabled();
        bool TwainIsAutomaticRotationAvailable();
        bool TwainIsAutomaticRotationEnabled();
        /// <summary>
        /// TwainIsAvailable takes no argument and returns bool.
        /// </summary>
        bool TwainIsAvailable();
        bool TwainIsBarcodeDetectionAvailable();
        bool TwainIsBarcodeDetectionEnabled();
        bool TwainIsDeviceOnline();
        bool TwainIsDuplexEnabled();
        bool TwainIsFeederLoaded();
        bool TwainIsFeederSelected();
        bool TwainIsFileTransferModeAvailable();
        bool TwainIsPixelTypeAvailable(TwainPixelType nPixelType);
        /// <summary>
        /// Returns bool with no argument, so it reports on an earlier transfer.
        /// </summary>
        bool TwainLastXferFail();
        /// <summary>
        /// TwainLogStart returns bool, while TwainLogStop returns void.
        /// </summary>
        bool TwainLogStart(string sLogPath);
        void TwainLogStop();
        /// <summary>
        /// Opening a source returns bool, either for the default source or by name.
        /// </summary>
        bool TwainOpenDefaultSource();
        bool TwainOpenSource(string sSourceName);
        /// <summary>
        /// TwainPdfStart and TwainPdfOCRStart pair with their Stop members. The Start members
        /// follow the same non-Ex and Ex string orders as the PDF creators.
        /// </summary>
        GdPictureStatus TwainPdfOCRStart(string sFilePath, string sTitle, string sCreator, string sAuthor, string sProducer);
        GdPictureStatus TwainPdfOCRStartEx(string sFilePath, string sTitle, string sAuthor, string sSubject, string sKeywords, string sCreator, PdfEncryption nPdfEncryption, PdfRight nPDFRight, string sUserpassWord, string sOwnerPassword);
        GdPictureStatus TwainPdfOCRStop();
        GdPictureStatus TwainPdfStart(string sFilePath, string sTitle, string sCreator, string sAuthor, string sProducer);
        GdPictureStatus TwainPdfStartEx(string sFilePath, string sTitle, string sAuthor, string sSubject, string sKeywords, string sCreator, PdfEncryption nPdfEncryption, PdfRight nPDFRight, string sUserpassWord, string sOwnerPassword);
        GdPictureStatus TwainPdfStop();
        /// <summary>
        /// Resetting a capability or the layout returns bool.
        /// </summary>
        bool TwainResetCap(TwainCapabilities nCap);
        bool TwainResetImageLayout();
        /// <summary>
        /// Selecting a feeder or a source returns bool, and TwainSelectSource takes a window
        /// handle.
        /// </summary>
        bool TwainSelectFeeder(bool bSelectFeeder);
        bool TwainSelectSource(int hwnd);
        /// <summary>
        /// Takes version numbers, language, country and four strings, and returns void.
        /// </summary>
        void TwainSetApplicationInfo(int nMajorNumVersion, int nMinorNumVersion, TwainLanguage nLanguageID, TwainCountry nCountryID, string sVersionInfo, string sCompanyName, string sProductFamily, string sProductName);
        bool TwainSetAutoBrightness(bool bAutoBrightness);
        bool TwainSetAutoFeed(bool bAutoFeed);
        bool TwainSetAutoScan(bool bAutoScan);
        bool TwainSetAutoSize(bool bAutoSize);
        bool TwainSetAutomaticBorderDetection(bool bAutoBorderDetect);
        bool TwainSetAutomaticDeskew(bool bAutoDeskew);
        bool TwainSetAutomaticDiscardBlankPages(bool bAutoDiscard);
        bool TwainSetAutomaticRotation(bool bAutoRotate);
        bool TwainSetBarcodeDetection(bool bBarcodeDetection);
        /// <summary>
        /// The generic setters take the capability, its TwainItemTypes, and an int or string value.
        /// </summary>
        bool TwainSetCapCurrentNumeric(TwainCapabilities nCap, TwainItemTypes nItemType, int nNewValue);
        bool TwainSetCapCurrentString(TwainCapabilities nCap, TwainItemTypes nItemType, string sNewValue);
        /// <summary>
        /// The dedicated setters return bool.
        /// </summary>
        bool TwainSetCurrentBitDepth(int nBitDepth);
        bool TwainSetCurrentBrightness(int nBrightnessValue);
        bool TwainSetCurrentCompression(TwainCompression nCompression);
        bool TwainSetCurrentContrast(int nContrastValue);
        bool TwainSetCurrentImageFileFormat(TwainImageFileFormats nImageFileFormat);
        bool TwainSetCurrentPixelFlavor(int nPixelFlavor);
        bool TwainSetCurrentPixelType(TwainPixelType nPixelType);
        bool TwainSetCurrentPlanarChunky(int nPlanarChunky);
        bool TwainSetCurrentResolution(int nResolution);
        bool TwainSetCurrentThreshold(int nThreshold);
        /// <summary>
        /// These TWAIN settings return void.
        /// </summary>
        void TwainSetDSMPath(string sDSMPath);
        void TwainSetDebugMode(bool bDebugMode);
        void TwainSetErrorMessage(bool bShowErrors);
        void TwainSetHideUI(bool bHide);
        bool TwainSetImageLayout(double nLeft, double nTop, double nRight, double nBottom);
        bool TwainSetIndicators(bool bShowIndicator);
        /// <summary>
        /// TwainSetMultiTransfer returns void, while TwainSetXferCount returns bool.
        /// </summary>
        void TwainSetMultiTransfer(bool bMultiTransfer);
        bool TwainSetPaperSize(TwainPaperSize nSize);
        bool TwainSetXferCount(int nXfers);
        /// <summary>
        /// The setup dialog takes a window handle and returns bool.
        /// </summary>
        bool TwainShowSetupDialogSource(int hwnd);
        /// <summary>
        /// Both return bool without arguments.
        /// </summary>
        bool TwainUnloadSourceManager();
        bool TwainUserClosedSource();
        /// <summary>
        /// The upload takes a local path plus the same host, path, login, password and port
        /// arguments as the other FTP members.
        /// </summary>
        GdPictureStatus UploadFileToFTP(string sFilePath, string sHost, string sPath, string sLogin, string sPassword, int nFTPPort);
        /// <summary>
        /// Takes alpha first, then red, green and blue, whereas GetRGB takes only three channels.
        /// </summary>
        int argb(int nAlpha, int nRed, int nGreen, int nBlue);
    }

    /// <summary>
    /// Event interface of the imaging control; it raises no events.
    /// </summary>
    public interface __Imaging
    {
    }

    /// <summary>
    /// Declares nothing, like __Imaging, so an implementer has nothing to provide.
    /// </summary>
    public interface __Imaging_Event
    {
    }

    /// <summary>
    /// Events of the viewer control, as the event provider implements them.
    /// </summary>
    public interface __GdViewer_Event
    {
        /// <summary>
        /// These are C# events, so subscribers attach with += and implementers supply the add and
        /// remove accessors. Each uses its own __GdViewer_*EventHandler delegate.
        /// </summary>
        event __GdViewer_PdfPasswordRequestEventHandler PdfPasswordRequest;
        event __GdViewer_PrintPageEventHandler PrintPage;
        event __GdViewer_DataReceivedEventHandler DataReceived;
        /// <summary>
        /// ZoomChange and the other data-less events have their own delegate types here.
        /// AxGdViewerCnt exposes its matching events with plain EventHandler.
        /// </summary>
        event __GdViewer_ZoomChangeEventHandler ZoomChange;
        event __GdViewer_BeforeZoomChangeEventHandler BeforeZoomChange;
        event __GdViewer_ScrollControlEventHandler ScrollControl;
        event __GdViewer_RotationEventHandler Rotation;
        event __GdViewer_PageChangeEventHandler PageChange;
        event __GdViewer_FileDropEventHandler FileDrop;
        event __GdViewer_FilesDropEventHandler FilesDrop;
        event __GdViewer_PictureChangeEventHandler PictureChange;
        event __GdViewer_PictureChangedEventHandler PictureChanged;
        event __GdViewer_DisplayEventHandler Display;
        event __GdViewer_KeyPressControlEventHandler KeyPressControl;
        event __GdViewer_KeyUpControlEventHandler KeyUpControl;
        event __GdViewer_KeyDownControlEventHandler KeyDownControl;
        event __GdViewer_MouseMoveControlEventHandler MouseMoveControl;
        event __GdViewer_ClickControlEventHandler ClickControl;
        event __GdViewer_ClickMenuEventHandler ClickMenu;
        event __GdViewer_DblClickControlEventHandler DblClickControl;
        event __GdViewer_MouseDownControlEventHandler MouseDownControl;
        event __GdViewer_MouseUpControlEventHandler MouseUpControl;
        event __GdViewer_MouseWheelControlEventHandler MouseWheelControl;
        event __GdViewer_ResizeControlEventHandler ResizeControl;
        /// <summary>
        /// PaintControl is the last of the declared viewer events.
        /// </summary>
        event __GdViewer_PaintControlEventHandler PaintControl;
    }

    /// <summary>
    /// Events of the viewer container control; its provider declares the add and remove
    /// methods by name.
    /// </summary>
    public interface __GdViewerCnt_Event
    {
        /// <summary>
        /// No event is declared, so += does not compile against this interface. Subscribers call
        /// add_X with a handler and later remove_X with the same delegate type.
        /// </summary>
        void add_PdfPasswordRequest(__GdViewerCnt_PdfPasswordRequestEventHandler value);
        void remove_PdfPasswordRequest(__GdViewerCnt_PdfPasswordRequestEventHandler value);
        void add_PrintPage(__GdViewerCnt_PrintPageEventHandler value);
        void remove_PrintPage(__GdViewerCnt_PrintPageEventHandler value);
        void add_DataReceived(__GdViewerCnt_DataReceivedEventHandler value);
        void remove_DataReceived(__GdViewerCnt_DataReceivedEventHandler value);
        /// <summary>
        /// The add and remove pairs continue for every container event, each using its own
        /// __GdViewerCnt_*EventHandler type.
        /// </summary>
        void add_ZoomChange(__GdViewerCnt_ZoomChangeEventHandler value);
        void remove_ZoomChange(__GdViewerCnt_ZoomChangeEventHandler value);
        void add_BeforeZoomChange(__GdViewerCnt_BeforeZoomChangeEventHandler value);
        void remove_BeforeZoomChange(__GdViewerCnt_BeforeZoomChangeEventHandler value);
        void add_ScrollControl(__GdViewerCnt_ScrollControlEventHandler value);
        void remove_ScrollControl(__GdViewerCnt_ScrollControlEventHandler value);
        void add_Rotation(__GdViewerCnt_RotationEventHandler value);
        void remove_Rotation(__GdViewerCnt_RotationEventHandler value);
        void add_PageChange(__GdViewerCnt_PageChangeEventHandler value);
        void remove_PageChange(__GdViewerCnt_PageChangeEventHandler value);
        void add_FileDrop(__GdViewerCnt_FileDropEventHandler value);
        void remove_FileDrop(__GdViewerCnt_FileDropEventHandler value);
        void add_FilesDrop(__GdViewerCnt_FilesDropEventHandler value);
        void remove_FilesDrop(__GdViewerCnt_FilesDropEventHandler value);
        void add_PictureChange(__GdViewerCnt_PictureChangeEventHandler value);
        void remove_PictureChange(__GdViewerCnt_PictureChangeEventHandler value);
        void add_PictureChanged(__GdViewerCnt_PictureChangedEventHandler value);
        void remove_PictureChanged(__GdViewerCnt_PictureChangedEventHandler value);
        void add_Display(__GdViewerCnt_DisplayEventHandler value);
        void remove_Display(__GdViewerCnt_DisplayEventHandler value);
        void add_KeyPressControl(__GdViewerCnt_KeyPressControlEventHandler value);
        void remove_KeyPressControl(__GdViewerCnt_KeyPressControlEventHandler value);
        void add_KeyUpControl(__GdViewerCnt_KeyUpControlEventHandler value);
        void remove_KeyUpControl(__GdViewerCnt_KeyUpControlEventHandler value);
        void add_KeyDownControl(__GdViewerCnt_KeyDownControlEventHandler value);
        void remove_KeyDownControl(__GdViewerCnt_KeyDownControlEventHandler value);
        void add_MouseMoveControl(__GdViewerCnt_MouseMoveControlEventHandler value);
        void remove_MouseMoveControl(__GdViewerCnt_MouseMoveControlEventHandler value);
        void add_ClickControl(__GdViewerCnt_ClickControlEventHandler value);
        void remove_ClickControl(__GdViewerCnt_ClickControlEventHandler value);
        void add_ClickMenu(__GdViewerCnt_ClickMenuEventHandler value);
        void remove_ClickMenu(__GdViewerCnt_ClickMenuEventHandler value);
        void add_DblClickControl(__GdViewerCnt_DblClickControlEventHandler value);
        void remove_DblClickControl(__GdViewerCnt_DblClickControlEventHandler value);
        void add_MouseDownControl(__GdViewerCnt_MouseDownControlEventHandler value);
        void remove_MouseDownControl(__GdViewerCnt_MouseDownControlEventHandler value);
        void add_MouseUpControl(__GdViewerCnt_MouseUpControlEventHandler value);
        void remove_MouseUpControl(__GdViewerCnt_MouseUpControlEventHandler value);
        void add_MouseWheelControl(__GdViewerCnt_MouseWheelControlEventHandler value);
        void remove_MouseWheelControl(__GdViewerCnt_MouseWheelControlEventHandler value);
        void add_ResizeControl(__GdViewerCnt_ResizeControlEventHandler value);
        void remove_ResizeControl(__GdViewerCnt_ResizeControlEventHandler value);
        /// <summary>
        /// PaintControl closes the list. Every add method in this interface has a remove
        /// counterpart taking the same delegate type.
        /// </summary>
        void add_PaintControl(__GdViewerCnt_PaintControlEventHandler value);
        void remove_PaintControl(__GdViewerCnt_PaintControlEventHandler value);
    }
}
