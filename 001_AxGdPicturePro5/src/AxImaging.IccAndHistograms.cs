/*
 * Exposes a block of the imaging control's operations as virtual methods on the AxHost wrapper:
 * TWAIN PDF OCR sessions, palette and histogram access, ICC profiles, drawing, TIFF merging,
 * resizing, licensing and printing. Every method first checks the shared ocx field and throws
 * InvalidActiveXStateException naming itself when it is null, so no call reaches the control
 * before an interface is held. Calls then forward to the _Imaging interface unchanged. Short
 * overloads fill fixed defaults: bilinear interpolation, LZW compression, black with no
 * antialiasing, or a confidence of 99. One overload goes through reflection instead. Parameterless
 * queries such as IsGrayscale take no image argument, so the image they inspect is held by the
 * control rather than by this class.
 */
namespace AxGdPicturePro5
{
    using GdPicturePro5;
    using System;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;

    public partial class AxImaging : AxHost
    {
        /// <summary>
        /// Opens an OCR PDF output session through the control. The five strings pass through
        /// untouched, and the status the control returns is the only result, so check it before
        /// adding pages.
        /// </summary>
        public virtual GdPictureStatus TwainPdfOCRStart(string sFilePath, string sTitle, string sCreator, string sAuthor, string sProducer)
        {
            // The same guard opens each method here. A null ocx means no control interface is
            // held, and the exception carries the method name so the failing call can be
            // identified.
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException("TwainPdfOCRStart", ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainPdfOCRStart(sFilePath, sTitle, sCreator, sAuthor, sProducer);
        }

        /// <summary>
        /// Three-argument overload. Rather than calling the interface directly, it looks the method
        /// up by name on _Imaging at every call and invokes it with an empty string appended as the
        /// fourth argument.
        /// </summary>
        public virtual string TwainAddGdPictureImageToPdfOCR(int nImageID, TesseractDictionary nDictionary, string sDictionaryPath)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException("TwainAddGdPictureImageToPdfOCR", ActiveXInvokeKind.MethodInvoke);
            }
            // The boxed values must follow the interface method's parameter order: image id,
            // dictionary, dictionary path, white list. A mismatch shows up only at run time, not
            // at compile time.
            object[] objArray = new object[] { nImageID, nDictionary, sDictionaryPath, "" };
            MethodInfo method = typeof(_Imaging).GetMethod("TwainAddGdPictureImageToPdfOCR");
            // Exceptions raised inside the invoked member reach the caller wrapped in
            // TargetInvocationException, unlike the direct-call overload below. The cast expects
            // the member to return a string.
            return (string) method.Invoke(this.ocx, objArray);
        }

        /// <summary>
        /// Four-argument overload calls the interface directly, so the white list reaches the
        /// control exactly as the caller gave it.
        /// </summary>
        public virtual string TwainAddGdPictureImageToPdfOCR(int nImageID, TesseractDictionary nDictionary, string sDictionaryPath, string sCharWhiteList)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException("TwainAddGdPictureImageToPdfOCR", ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainAddGdPictureImageToPdfOCR(nImageID, nDictionary, sDictionaryPath, sCharWhiteList);
        }

        /// <summary>
        /// Ends the session begun by TwainPdfOCRStart and returns the control's status unchanged.
        /// Any ordering among start, add and stop is left to the caller.
        /// </summary>
        public virtual GdPictureStatus TwainPdfOCRStop()
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException("TwainPdfOCRStop", ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainPdfOCRStop();
        }

        /// <summary>
        /// No caching: each call asks the control afresh.
        /// </summary>
        public virtual bool TwainHasFlatBed()
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException("TwainHasFlatBed", ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainHasFlatBed();
        }

        /// <summary>
        /// Sets an FTP transfer mode in the control. Nothing is returned, so this call gives no
        /// report of success.
        /// </summary>
        public virtual void SetFtpPassiveMode(bool bPassiveMode)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException("SetFtpPassiveMode", ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.SetFtpPassiveMode(bPassiveMode);
        }

        /// <summary>
        /// The image identifier is passed through without a range check. Any validation of the id
        /// is left to the control.
        /// </summary>
        public virtual GdPictureStatus ForceImageValidation(int nImageID)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException("ForceImageValidation", ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.ForceImageValidation(nImageID);
        }

        /// <summary>
        /// Returns the control's string as is, with no parsing here.
        /// </summary>
        public virtual string GetGdiplusVersion()
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException("GetGdiplusVersion", ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GetGdiplusVersion();
        }

        /// <summary>
        /// Reports a status value kept by the control. The bool-returning queries in this file do
        /// not return a status themselves, so this is how a status reaches the caller after them.
        /// </summary>
        public virtual GdPictureStatus GetStat()
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException("GetStat", ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GetStat();
        }

        /// <summary>
        /// Parameterless: works on whatever image the control currently holds, not on one chosen by
        /// identifier.
        /// </summary>
        public virtual bool IsGrayscale()
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException("IsGrayscale", ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.IsGrayscale();
        }

        /// <summary>
        /// Same pattern as IsGrayscale. It works on the control's current image.
        /// </summary>
        public virtual bool IsBitonal()
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException("IsBitonal", ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.IsBitonal();
        }

        /// <summary>
        /// Default overload fixes the confidence at 99, so IsBlank() behaves as IsBlank(99f). Use
        /// the overload below to choose another value.
        /// </summary>
        public virtual bool IsBlank()
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException("IsBlank", ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.IsBlank(99f);
        }

        /// <summary>
        /// The confidence is forwarded as given, with no clamping. Any range rule belongs to the
        /// control.
        /// </summary>
        public virtual bool IsBlank(float nConfidence)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException("IsBlank", ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.IsBlank(nConfidence);
        }

        /// <summary>
        /// The window handle comes back as a 32-bit int, as the interface declares it.
        /// </summary>
        public virtual int GetDesktopHwnd()
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException("GetDesktopHwnd", ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GetDesktopHwnd();
        }

        /// <summary>
        /// The key is passed straight through and the wrapper keeps no copy of it. The boolean is
        /// the control's answer.
        /// </summary>
        public virtual bool SetLicenseNumber(string sKey)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException("SetLicenseNumber", ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SetLicenseNumber(sKey);
        }

        /// <summary>
        /// Forwards with no arguments and returns the control's boolean unchanged.
        /// </summary>
        public virtual bool LockStat()
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException("LockStat", ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.LockStat();
        }

        /// <summary>
        /// The licence mode is returned as a raw int; the wrapper attaches no meaning to its
        /// values.
        /// </summary>
        public virtual int GetLicenseMode()
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException("GetLicenseMode", ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GetLicenseMode();
        }

        /// <summary>
        /// Reads one palette entry by index and returns it as an int. The index is not checked
        /// against the palette size here.
        /// </summary>
        public virtual int ColorPaletteGetEntrie(int nEntrie)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException("ColorPaletteGetEntrie", ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.ColorPaletteGetEntrie(nEntrie);
        }

        /// <summary>
        /// Both indexes pass through unchecked. A pair naming the same entry twice is forwarded
        /// like any other.
        /// </summary>
        public virtual GdPictureStatus ColorPaletteSwapEntries(int nEntrie1, int nEntrie2)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException("ColorPaletteSwapEntries", ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.ColorPaletteSwapEntries(nEntrie1, nEntrie2);
        }

        /// <summary>
        /// Short overload supplies InterpolationModeBilinear. It is the same as calling the
        /// seven-argument form with that mode.
        /// </summary>
        public virtual GdPictureStatus DrawImageOP(int nImageID, int nDstLeft, int nDstTop, int nDstWidth, int nDstHeight, Operators nOperator)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException("DrawImageOP", ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.DrawImageOP(nImageID, nDstLeft, nDstTop, nDstWidth, nDstHeight, nOperator, InterpolationMode.InterpolationModeBilinear);
        }

        /// <summary>
        /// Full overload. The destination rectangle is left, top, width, height, and the operator
        /// and interpolation mode pass through.
        /// </summary>
        public virtual GdPictureStatus DrawImageOP(int nImageID, int nDstLeft, int nDstTop, int nDstWidth, int nDstHeight, Operators nOperator, InterpolationMode nInterpolationMode)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException("DrawImageOP", ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.DrawImageOP(nImageID, nDstLeft, nDstTop, nDstWidth, nDstHeight, nOperator, nInterpolationMode);
        }

        /// <summary>
        /// The source rectangle picks the part of the image to draw, and the destination rectangle
        /// is where it lands. Take a 100x50 source drawn into a 200x100 destination: the sizes
        /// differ, so the interpolation mode governs the scaling, and this overload fixes it at
        /// bilinear.
        /// </summary>
        public virtual GdPictureStatus DrawImageOPRect(int nImageID, int nDstLeft, int nDstTop, int nDstWidth, int nDstHeight, int nSrcLeft, int nSrcTop, int nSrcWidth, int nSrcHeight, Operators nOperator)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException("DrawImageOPRect", ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.DrawImageOPRect(nImageID, nDstLeft, nDstTop, nDstWidth, nDstHeight, nSrcLeft, nSrcTop, nSrcWidth, nSrcHeight, nOperator, InterpolationMode.InterpolationModeBilinear);
        }

        /// <summary>
        /// Full overload with a caller-chosen interpolation mode. All eleven arguments are
        /// forwarded in order.
        /// </summary>
        public virtual GdPictureStatus DrawImageOPRect(int nImageID, int nDstLeft, int nDstTop, int nDstWidth, int nDstHeight, int nSrcLeft, int nSrcTop, int nSrcWidth, int nSrcHeight, Operators nOperator, InterpolationMode nInterpolationMode)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException("DrawImageOPRect", ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.DrawImageOPRect(nImageID, nDstLeft, nDstTop, nDstWidth, nDstHeight, nSrcLeft, nSrcTop, nSrcWidth, nSrcHeight, nOperator, nInterpolationMode);
        }

        /// <summary>
        /// Returns the control's color-space enum for the current image.
        /// </summary>
        public virtual ImageColorSpaces GetImageColorSpace()
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException("GetImageColorSpace", ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GetImageColorSpace();
        }

        /// <summary>
        /// Works on a file path rather than on a loaded image identifier.
        /// </summary>
        public virtual bool IsCMYKFile(string sFilePath)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException("IsCMYKFile", ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.IsCMYKFile(sFilePath);
        }

        /// <summary>
        /// Two-argument overload merges with CompressionLZW. Use the three-argument form for
        /// another compression.
        /// </summary>
        public virtual GdPictureStatus TiffMergeFileList(string sFilesList, string sFileDest)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException("TiffMergeFileList", ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TiffMergeFileList(sFilesList, sFileDest, TifCompression.CompressionLZW);
        }

        /// <summary>
        /// sFilesList is a single string forwarded as is. How it is split into files is up to the
        /// control, not this wrapper.
        /// </summary>
        public virtual GdPictureStatus TiffMergeFileList(string sFilesList, string sFileDest, TifCompression nModeCompression)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException("TiffMergeFileList", ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TiffMergeFileList(sFilesList, sFileDest, nModeCompression);
        }

        /// <summary>
        /// Fixes bilinear interpolation and returns the control's int result. The wrapper does no
        /// bookkeeping on the returned value.
        /// </summary>
        public virtual int GetResizedImage(int nImageID, int nNewImageWidth, int nNewImageHeight)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException("GetResizedImage", ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GetResizedImage(nImageID, nNewImageWidth, nNewImageHeight, InterpolationMode.InterpolationModeBilinear);
        }

        /// <summary>
        /// Full overload with a caller-chosen interpolation mode.
        /// </summary>
        public virtual int GetResizedImage(int nImageID, int nNewImageWidth, int nNewImageHeight, InterpolationMode nInterpolationMode)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException("GetResizedImage", ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GetResizedImage(nImageID, nNewImageWidth, nNewImageHeight, nInterpolationMode);
        }

        /// <summary>
        /// Writes the current image's profile to the given path through the control and returns its
        /// status.
        /// </summary>
        public virtual GdPictureStatus ICCExportToFile(string sFilePath)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException("ICCExportToFile", ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.ICCExportToFile(sFilePath);
        }

        /// <summary>
        /// Acts on the control's current image. It takes no identifier.
        /// </summary>
        public virtual GdPictureStatus ICCRemove()
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException("ICCRemove", ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.ICCRemove();
        }

        /// <summary>
        /// Reads the profile from the path and applies it through the control. The outcome is
        /// reported only in the returned status.
        /// </summary>
        public virtual GdPictureStatus ICCAddFromFile(string sFilePath)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException("ICCAddFromFile", ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.ICCAddFromFile(sFilePath);
        }

        /// <summary>
        /// The boolean is the control's answer for the current image.
        /// </summary>
        public virtual bool ICCImageHasProfile()
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException("ICCImageHasProfile", ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.ICCImageHasProfile();
        }

        /// <summary>
        /// Works on an image file on disk, not on the current image.
        /// </summary>
        public virtual GdPictureStatus ICCRemoveProfileToFile(string sFilePath)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException("ICCRemoveProfileToFile", ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.ICCRemoveProfileToFile(sFilePath);
        }

        /// <summary>
        /// The image path comes first and the profile path second. Swapping them compiles but sends
        /// the paths to the wrong roles.
        /// </summary>
        public virtual GdPictureStatus ICCAddProfileToFile(string sImagePath, string sProfilePath)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException("ICCAddProfileToFile", ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.ICCAddProfileToFile(sImagePath, sProfilePath);
        }

        /// <summary>
        /// The table is passed by ref, so if the control assigns a different array, the caller's
        /// variable holds it after the call.
        /// </summary>
        public virtual GdPictureStatus SetColorRemap(ref Array arRemapTable)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException("SetColorRemap", ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SetColorRemap(ref arRemapTable);
        }

        /// <summary>
        /// Histogram arrays are ref parameters. The control fills or replaces the array, and the
        /// caller reads it after a success status.
        /// </summary>
        public virtual GdPictureStatus HistogramGetRed(ref Array arHistoR)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException("HistogramGetRed", ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.HistogramGetRed(ref arHistoR);
        }

        /// <summary>
        /// Green channel, same ref pattern as HistogramGetRed.
        /// </summary>
        public virtual GdPictureStatus HistogramGetGreen(ref Array arHistoG)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException("HistogramGetGreen", ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.HistogramGetGreen(ref arHistoG);
        }

        /// <summary>
        /// Blue channel, same ref pattern as HistogramGetRed.
        /// </summary>
        public virtual GdPictureStatus HistogramGetBlue(ref Array arHistoB)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException("HistogramGetBlue", ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.HistogramGetBlue(ref arHistoB);
        }

        /// <summary>
        /// Alpha channel, same ref pattern as HistogramGetRed.
        /// </summary>
        public virtual GdPictureStatus HistogramGetAlpha(ref Array arHistoA)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException("HistogramGetAlpha", ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.HistogramGetAlpha(ref arHistoA);
        }

        /// <summary>
        /// Fetches four channels in one call in the order alpha, red, green, blue. Passing
        /// variables in another order gives no error; each simply receives the wrong channel.
        /// </summary>
        public virtual GdPictureStatus HistogramGetARGB(ref Array arHistoA, ref Array arHistoR, ref Array arHistoG, ref Array arHistoB)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException("HistogramGetARGB", ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.HistogramGetARGB(ref arHistoA, ref arHistoR, ref arHistoG, ref arHistoB);
        }

        /// <summary>
        /// Histogram for 8 bits-per-pixel images, returned through the ref array.
        /// </summary>
        public virtual GdPictureStatus HistogramGet8Bpp(ref Array arHistoPal)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException("HistogramGet8Bpp", ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.HistogramGet8Bpp(ref arHistoPal);
        }

        /// <summary>
        /// The flag is forwarded and nothing is returned.
        /// </summary>
        public virtual void DisableGdimgplugCodecs(bool bDisable)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException("DisableGdimgplugCodecs", ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.DisableGdimgplugCodecs(bDisable);
        }

        /// <summary>
        /// The color and threshold are forwarded. No range check is applied to the threshold here.
        /// </summary>
        public virtual GdPictureStatus SetTransparencyColorEx(Colors nColorARGB, float nThreshold)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException("SetTransparencyColorEx", ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SetTransparencyColorEx(nColorARGB, nThreshold);
        }

        /// <summary>
        /// Takes both colors as plain ints rather than the Colors enum used by
        /// SetTransparencyColorEx. Callers pass raw ARGB values.
        /// </summary>
        public virtual GdPictureStatus SwapColorEx(int nARGBColorSrc, int nARGBColorDst, float nThreshold)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException("SwapColorEx", ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SwapColorEx(nARGBColorSrc, nARGBColorDst, nThreshold);
        }

        /// <summary>
        /// Short overload fixes bilinear interpolation. Otherwise it matches the eight-argument
        /// form.
        /// </summary>
        public virtual GdPictureStatus DrawImageTransparencyColorEx(int nImageID, Colors nTransparentColor, float nThreshold, int nDstLeft, int nDstTop, int nDstWidth, int nDstHeight)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException("DrawImageTransparencyColorEx", ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.DrawImageTransparencyColorEx(nImageID, nTransparentColor, nThreshold, nDstLeft, nDstTop, nDstWidth, nDstHeight, InterpolationMode.InterpolationModeBilinear);
        }

        /// <summary>
        /// Full overload. The transparent color and threshold come before the destination
        /// rectangle, which differs from the DrawImageOP argument order.
        /// </summary>
        public virtual GdPictureStatus DrawImageTransparencyColorEx(int nImageID, Colors nTransparentColor, float nThreshold, int nDstLeft, int nDstTop, int nDstWidth, int nDstHeight, InterpolationMode nInterpolationMode)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException("DrawImageTransparencyColorEx", ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.DrawImageTransparencyColorEx(nImageID, nTransparentColor, nThreshold, nDstLeft, nDstTop, nDstWidth, nDstHeight, nInterpolationMode);
        }

        /// <summary>
        /// Short overload draws in black without antialiasing.
        /// </summary>
        public virtual GdPictureStatus DrawRoundedRectangle(int nDstLeft, int nDstTop, int nWidth, int nHeight, float nRadius, int nPenWidth)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException("DrawRoundedRectangle", ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.DrawRoundedRectangle(nDstLeft, nDstTop, nWidth, nHeight, nRadius, nPenWidth, Colors.Black, false);
        }

        /// <summary>
        /// Full overload. Color and antialiasing pass through with the geometry.
        /// </summary>
        public virtual GdPictureStatus DrawRoundedRectangle(int nDstLeft, int nDstTop, int nWidth, int nHeight, float nRadius, int nPenWidth, Colors nColorARGB, bool bAntiAlias)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException("DrawRoundedRectangle", ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.DrawRoundedRectangle(nDstLeft, nDstTop, nWidth, nHeight, nRadius, nPenWidth, nColorARGB, bAntiAlias);
        }

        /// <summary>
        /// Short overload fills in black without antialiasing.
        /// </summary>
        public virtual GdPictureStatus DrawFillRoundedRectangle(int nDstLeft, int nDstTop, int nWidth, int nHeight, float nRadius)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException("DrawFillRoundedRectangle", ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.DrawFillRoundedRectangle(nDstLeft, nDstTop, nWidth, nHeight, nRadius, Colors.Black, false);
        }

        /// <summary>
        /// Full overload with a caller-chosen color and antialiasing.
        /// </summary>
        public virtual GdPictureStatus DrawFillRoundedRectangle(int nDstLeft, int nDstTop, int nWidth, int nHeight, float nRadius, Colors nColorARGB, bool bAntiAlias)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException("DrawFillRoundedRectangle", ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.DrawFillRoundedRectangle(nDstLeft, nDstTop, nWidth, nHeight, nRadius, nColorARGB, bAntiAlias);
        }

        /// <summary>
        /// The start and sweep angles are floats passed through unchanged. This overload defaults
        /// to black with no antialiasing.
        /// </summary>
        public virtual GdPictureStatus DrawPie(int nDstLeft, int nDstTop, int nWidth, int nHeight, float nStartAngle, float nSweepAngle, int nPenWidth)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException("DrawPie", ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.DrawPie(nDstLeft, nDstTop, nWidth, nHeight, nStartAngle, nSweepAngle, nPenWidth, Colors.Black, false);
        }

        /// <summary>
        /// Full overload with a caller-chosen color and antialiasing.
        /// </summary>
        public virtual GdPictureStatus DrawPie(int nDstLeft, int nDstTop, int nWidth, int nHeight, float nStartAngle, float nSweepAngle, int nPenWidth, Colors nColorARGB, bool bAntiAlias)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException("DrawPie", ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.DrawPie(nDstLeft, nDstTop, nWidth, nHeight, nStartAngle, nSweepAngle, nPenWidth, nColorARGB, bAntiAlias);
        }

        /// <summary>
        /// The color is required here; only antialiasing is defaulted, to false.
        /// </summary>
        public virtual GdPictureStatus DrawFillPie(int nDstLeft, int nDstTop, int nWidth, int nHeight, float nStartAngle, float nSweepAngle, Colors nColorARGB)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException("DrawFillPie", ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.DrawFillPie(nDstLeft, nDstTop, nWidth, nHeight, nStartAngle, nSweepAngle, nColorARGB, false);
        }

        /// <summary>
        /// Full overload. All eight arguments are forwarded in order.
        /// </summary>
        public virtual GdPictureStatus DrawFillPie(int nDstLeft, int nDstTop, int nWidth, int nHeight, float nStartAngle, float nSweepAngle, Colors nColorARGB, bool bAntiAlias)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException("DrawFillPie", ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.DrawFillPie(nDstLeft, nDstTop, nWidth, nHeight, nStartAngle, nSweepAngle, nColorARGB, bAntiAlias);
        }

        /// <summary>
        /// Width, height, stride, pixel format and nBits are forwarded as given, and the control's
        /// int result is returned. Nothing here checks that stride and width agree.
        /// </summary>
        public virtual int CreateImageFromRawBits(int nWidth, int nHeight, int nStride, PixelFormats nPixelFormat, int nBits)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException("CreateImageFromRawBits", ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.CreateImageFromRawBits(nWidth, nHeight, nStride, nPixelFormat, nBits);
        }

        /// <summary>
        /// The control's value is converted to double before it reaches the caller.
        /// </summary>
        public virtual double ADRGetLastRelevanceFromTemplate(int nTemplateID)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException("ADRGetLastRelevanceFromTemplate", ActiveXInvokeKind.MethodInvoke);
            }
            return (double) this.ocx.ADRGetLastRelevanceFromTemplate(nTemplateID);
        }

        /// <summary>
        /// The flag is stored by the control, not by this wrapper.
        /// </summary>
        public virtual void TiffOpenMultiPageAsReadOnly(bool bReadOnly)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException("TiffOpenMultiPageAsReadOnly", ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.TiffOpenMultiPageAsReadOnly(bReadOnly);
        }

        /// <summary>
        /// The answer is the control's, for the given image identifier.
        /// </summary>
        public virtual bool TiffIsEditableMultiPage(int nImageID)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException("TiffIsEditableMultiPage", ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TiffIsEditableMultiPage(nImageID);
        }

        /// <summary>
        /// The stride is returned as the control reports it. The wrapper does not derive it from
        /// width or pixel format.
        /// </summary>
        public virtual int GetImageStride()
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException("GetImageStride", ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GetImageStride();
        }

        /// <summary>
        /// Returned as a plain int, which is the same type CreateImageFromRawBits takes for nBits.
        /// The wrapper attaches no lifetime to it.
        /// </summary>
        public virtual int GetImageBits()
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException("GetImageBits", ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GetImageBits();
        }

        /// <summary>
        /// The window handle is an int, the same type GetDesktopHwnd returns, so that value fits
        /// this parameter.
        /// </summary>
        public virtual bool PrintImageDialogHWND(int hwnd)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException("PrintImageDialogHWND", ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.PrintImageDialogHWND(hwnd);
        }

        /// <summary>
        /// Fit variant of PrintImageDialogHWND, with the same handle parameter and a boolean result
        /// from the control.
        /// </summary>
        public virtual bool PrintImageDialogFitHWND(int hwnd)
        {
            if (this.ocx == null)
            {
                throw new InvalidActiveXStateException("PrintImageDialogFitHWND", ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.PrintImageDialogFitHWND(hwnd);
        }
    }
}
