// Stand-in for the GdPicture10 enumerations, with the values the project uses.
namespace GdPicture10
{
    /// <summary>
    /// Result of an imaging call; OK is 0.
    /// </summary>
    public enum GdPictureStatus
    {
        OK = 0,
        GenericError = 1,
        NotImplemented = 6,
    }

    /// <summary>
    /// Compression of a saved TIFF; each value maps to a System.Drawing encoder value.
    /// </summary>
    public enum TiffCompression
    {
        TiffCompressionNONE,
        TiffCompressionCCITT3,
        TiffCompressionCCITT4,
        TiffCompressionJPEG,
        TiffCompressionRLE,
        TiffCompressionPACKBITS,
        TiffCompressionLZW,
    }

    /// <summary>
    /// Colour space of an image; callers show the name without its "ImageColorSpace" prefix.
    /// </summary>
    public enum ImageColorSpace
    {
        ImageColorSpaceUnknown,
        ImageColorSpaceRGB,
        ImageColorSpaceGRAY,
        ImageColorSpaceCMYK,
        ImageColorSpaceYCBCR,
        ImageColorSpaceYCCK,
    }

    public enum BitonalReduction
    {
        BitonalReductionFloydSteinberg,
    }

    public enum Barcode1DReaderScanMode
    {
        BestQuality,
    }

    public enum Barcode1DReaderType
    {
        Barcode1DReaderNone,
    }

    public enum ViewerZoomMode
    {
        ZoomMode100,
        ZoomModeFitToViewer,
        ZoomModeToViewer,
        ZoomModeWidthViewer,
        ZoomModeHeightViewer,
    }

    /// <summary>
    /// TWAIN session states, numbered as in the TWAIN specification.
    /// </summary>
    public enum TwainStatus
    {
        TWAIN_PRESESSION = 1,
        TWAIN_SOURCE_OPEN = 4,
        TWAIN_SOURCE_ENABLED = 5,
    }

    public enum TwainCapabilities
    {
        CAP_FEEDERLOADED = 0x1007,
    }

    public enum TwainConditionCode
    {
        TWCC_SUCCESS = 0,
        TWCC_NODS = 3,
    }

    public enum TwainResultCode
    {
        TWRC_SUCCESS = 0,
        TWRC_FAILURE = 1,
    }

    public enum TwainPaperSize
    {
        TWSS_NONE = 0,
        TWSS_A4 = 1,
        TWSS_JISB5 = 2,
        TWSS_USLETTER = 3,
        TWSS_USLEGAL = 4,
        TWSS_A5 = 5,
        TWSS_ISOB6 = 7,
        TWSS_A3 = 11,
        TWSS_A6 = 13,
    }

    public enum TwainPixelType
    {
        TWPT_BW = 0,
        TWPT_GRAY = 1,
        TWPT_RGB = 2,
    }

    public enum WiaStatus
    {
        Ok,
        NoDeviceAvailable,
    }

    public enum WiaSourceType
    {
        Scanner,
    }

    public enum WiaImageIntent
    {
        Color,
        Grayscale,
        TextImage,
    }

    public enum WiaPageSize
    {
        WiaAuto,
        WiaA3,
        WiaA4,
        WiaA5,
        WiaA6,
        WiaB5,
        WiaB6,
        WiaUsLetter,
        WiaUsLegal,
    }
}
