// Stand-in for GdPicture10.GdPictureImaging: image work through System.Drawing; no scanner and no barcode engine.
namespace GdPicture10
{
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Works on the images of the shared store by id. Every call leaves its result in GetStat.
    /// Scanning (TWAIN and WIA) finds no device, and the barcode reader finds no barcode.
    /// </summary>
    public class GdPictureImaging : IDisposable
    {
        private GdPictureStatus _stat = GdPictureStatus.OK;
        private bool _openForWrite;

        /// <summary>
        /// The key is ignored and no call here checks for one, whereas the library's own method
        /// registers the licence key that unlocks its features.
        /// </summary>
        public void SetLicenseNumber(string licenseNumber)
        {
        }

        public GdPictureStatus GetStat()
        {
            return _stat;
        }

        public void Dispose()
        {
        }

        #region images

        private GdPictureStatus Set(bool ok)
        {
            _stat = ok ? GdPictureStatus.OK : GdPictureStatus.GenericError;
            return _stat;
        }

        private int Add(StoredImage image)
        {
            Set(image != null);
            return image == null ? 0 : StoredImage.Add(image);
        }

        /// <summary>
        /// Runs an action on the selected page of an image; an unknown id or a failure of the
        /// action gives GenericError.
        /// </summary>
        private GdPictureStatus On(int imageId, Action<StoredImage> action)
        {
            StoredImage image = StoredImage.Get(imageId);
            if (image == null)
                return Set(false);
            try
            {
                action(image);
                return Set(true);
            }
            catch (Exception)
            {
                return Set(false);
            }
        }

        private StoredImage Load(string fileName)
        {
            try
            {
                return StoredImage.Load(fileName);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public int CreateGdPictureImageFromFile(string filePath)
        {
            return Add(Load(filePath));
        }

        /// <summary>
        /// Reads a file as a TIFF container; it is editable when TiffOpenMultiPageForWrite(true)
        /// was called before.
        /// </summary>
        public int TiffCreateMultiPageFromFile(string filePath)
        {
            StoredImage image = Load(filePath);
            if (image != null)
                image.Editable = _openForWrite;
            return Add(image);
        }

        public GdPictureStatus TiffOpenMultiPageForWrite(bool openForWrite)
        {
            _openForWrite = openForWrite;
            return Set(true);
        }

        public int CreateGdPictureImageFromHBitmap(IntPtr hbitmap)
        {
            try
            {
                return Add(new StoredImage { Pages = { Image.FromHbitmap(hbitmap) } });
            }
            catch (Exception)
            {
                return Add(null);
            }
        }

        public int CreateNewGdPictureImage(int width, int height, int bitDepth, Color backColor)
        {
            Bitmap page = new Bitmap(width, height, bitDepth == 32 ? PixelFormat.Format32bppArgb : PixelFormat.Format24bppRgb);
            using (Graphics g = Graphics.FromImage(page))
                g.Clear(backColor);
            return Add(new StoredImage { Pages = { page } });
        }

        public int CreateClonedGdPictureImage(int imageId)
        {
            StoredImage image = StoredImage.Get(imageId);
            return Add(image == null ? null : new StoredImage { Pages = { StoredImage.Copy(image.Page) } });
        }

        /// <summary>
        /// A 24-bit copy of the selected page, scaled to fit width x height with its proportions.
        /// </summary>
        public int CreateThumbnail(int imageId, int width, int height)
        {
            StoredImage image = StoredImage.Get(imageId);
            if (image == null)
                return Add(null);
            double scale = Math.Min((double)width / image.Page.Width, (double)height / image.Page.Height);
            return Add(new StoredImage { Pages = { StoredImage.ToRgb(image.Page, Math.Max(1, (int)(image.Page.Width * scale)), Math.Max(1, (int)(image.Page.Height * scale)), null) } });
        }

        public GdPictureStatus ReleaseGdPictureImage(int imageId)
        {
            return Set(StoredImage.Remove(imageId));
        }

        /// <summary>
        /// The caller releases the returned handle with ReleaseHBitmap.
        /// </summary>
        public IntPtr GetHBitmapFromGdPictureImage(int imageId)
        {
            IntPtr hbitmap = IntPtr.Zero;
            On(imageId, image => hbitmap = image.Page.GetHbitmap());
            return hbitmap;
        }

        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        [DllImport("gdiplus.dll")]
        private static extern int GdipDisposeImage(IntPtr image);

        /// <summary>
        /// Under Mono a bitmap handle is a GDI+ image, which is disposed instead of deleted.
        /// </summary>
        public GdPictureStatus ReleaseHBitmap(IntPtr hbitmap)
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                return Set(DeleteObject(hbitmap));
            return Set(GdipDisposeImage(hbitmap) == 0);
        }

        public int GetWidth(int imageId)
        {
            StoredImage image = StoredImage.Get(imageId);
            Set(image != null);
            return image == null ? 0 : image.Page.Width;
        }

        public int GetHeight(int imageId)
        {
            StoredImage image = StoredImage.Get(imageId);
            Set(image != null);
            return image == null ? 0 : image.Page.Height;
        }

        public int GetBitDepth(int imageId)
        {
            StoredImage image = StoredImage.Get(imageId);
            Set(image != null);
            return image == null ? 0 : Image.GetPixelFormatSize(image.Page.PixelFormat);
        }

        public float GetHorizontalResolution(int imageId)
        {
            StoredImage image = StoredImage.Get(imageId);
            Set(image != null);
            return image == null ? 0 : StoredImage.Dpi(image.Page.HorizontalResolution);
        }

        public float GetVerticalResolution(int imageId)
        {
            StoredImage image = StoredImage.Get(imageId);
            Set(image != null);
            return image == null ? 0 : StoredImage.Dpi(image.Page.VerticalResolution);
        }

        public GdPictureStatus SetHorizontalResolution(int imageId, float resolution)
        {
            return On(imageId, image => image.Page.SetResolution(resolution, StoredImage.Dpi(image.Page.VerticalResolution)));
        }

        public GdPictureStatus SetVerticalResolution(int imageId, float resolution)
        {
            return On(imageId, image => image.Page.SetResolution(StoredImage.Dpi(image.Page.HorizontalResolution), resolution));
        }

        public ImageColorSpace GetImageColorSpace(int imageId)
        {
            StoredImage image = StoredImage.Get(imageId);
            Set(image != null);
            if (image == null)
                return ImageColorSpace.ImageColorSpaceUnknown;
            ImageFlags flags = (ImageFlags)image.Page.Flags;
            if ((flags & ImageFlags.ColorSpaceGray) != 0 || Image.GetPixelFormatSize(image.Page.PixelFormat) == 1)
                return ImageColorSpace.ImageColorSpaceGRAY;
            if ((flags & ImageFlags.ColorSpaceCmyk) != 0)
                return ImageColorSpace.ImageColorSpaceCMYK;
            if ((flags & ImageFlags.ColorSpaceYcbcr) != 0)
                return ImageColorSpace.ImageColorSpaceYCBCR;
            if ((flags & ImageFlags.ColorSpaceYcck) != 0)
                return ImageColorSpace.ImageColorSpaceYCCK;
            return ImageColorSpace.ImageColorSpaceRGB;
        }

        public ImageFormat GetImageFormat(int imageId)
        {
            StoredImage image = StoredImage.Get(imageId);
            Set(image != null);
            return image == null ? null : image.Format;
        }

        #endregion

        #region processing

        /// <summary>
        /// Turns a copy, as Mono's RotateFlip fails on a 24-bit bitmap that has been drawn on.
        /// </summary>
        public GdPictureStatus Rotate(int imageId, RotateFlipType rotation)
        {
            return On(imageId, image =>
            {
                Bitmap page = StoredImage.Copy(image.Page);
                page.RotateFlip(rotation);
                image.Page = page;
            });
        }

        /// <summary>
        /// Turns the page about its centre; the size stays, and the uncovered corners get the
        /// back colour.
        /// </summary>
        public GdPictureStatus RotateAnglePreserveDimensionsCenterBackColor(int imageId, float angle, Color backColor)
        {
            return On(imageId, image =>
            {
                Bitmap page = image.Page;
                Bitmap result = new Bitmap(page.Width, page.Height, PixelFormat.Format24bppRgb);
                StoredImage.Resolution(result, page);
                using (Graphics g = Graphics.FromImage(result))
                {
                    g.Clear(backColor);
                    g.TranslateTransform(page.Width / 2f, page.Height / 2f);
                    g.RotateTransform(angle);
                    g.DrawImage(page, -page.Width / 2f, -page.Height / 2f, page.Width, page.Height);
                }
                image.Page = result;
            });
        }

        private GdPictureStatus Draw(int imageId, ColorMatrix matrix)
        {
            ImageAttributes attributes = new ImageAttributes();
            attributes.SetColorMatrix(matrix);
            return On(imageId, image => image.Page = StoredImage.ToRgb(image.Page, image.Page.Width, image.Page.Height, attributes));
        }

        /// <summary>
        /// Adds percent/100 of full intensity to each colour channel.
        /// </summary>
        public GdPictureStatus SetBrightness(int imageId, int percent)
        {
            float b = percent / 100f;
            return Draw(imageId, new ColorMatrix(new[]
            {
                new float[] { 1, 0, 0, 0, 0 },
                new float[] { 0, 1, 0, 0, 0 },
                new float[] { 0, 0, 1, 0, 0 },
                new float[] { 0, 0, 0, 1, 0 },
                new float[] { b, b, b, 0, 1 },
            }));
        }

        /// <summary>
        /// Stretches (positive percent) or flattens (negative) the channels about mid-grey.
        /// </summary>
        public GdPictureStatus SetContrast(int imageId, int percent)
        {
            float c = 1 + percent / 100f;
            float t = 0.5f * (1 - c);
            return Draw(imageId, new ColorMatrix(new[]
            {
                new float[] { c, 0, 0, 0, 0 },
                new float[] { 0, c, 0, 0, 0 },
                new float[] { 0, 0, c, 0, 0 },
                new float[] { 0, 0, 0, 1, 0 },
                new float[] { t, t, t, 0, 1 },
            }));
        }

        public GdPictureStatus FxGrayscale(int imageId)
        {
            return Draw(imageId, new ColorMatrix(new[]
            {
                new float[] { 0.299f, 0.299f, 0.299f, 0, 0 },
                new float[] { 0.587f, 0.587f, 0.587f, 0, 0 },
                new float[] { 0.114f, 0.114f, 0.114f, 0, 0 },
                new float[] { 0, 0, 0, 1, 0 },
                new float[] { 0, 0, 0, 0, 1 },
            }));
        }

        public GdPictureStatus ConvertTo24BppRGB(int imageId)
        {
            return On(imageId, image => image.Page = StoredImage.Copy(image.Page, PixelFormat.Format24bppRgb));
        }

        public GdPictureStatus ConvertTo16BppRGB555(int imageId)
        {
            return On(imageId, image => image.Page = StoredImage.Copy(image.Page, PixelFormat.Format16bppRgb555));
        }

        public GdPictureStatus ConvertTo8BppGrayScale(int imageId)
        {
            return On(imageId, image => image.Page = Gray.ToBitmap(Gray.Of(image.Page), image.Page, false));
        }

        /// <summary>
        /// Black where the luminance is below half, white elsewhere.
        /// </summary>
        public GdPictureStatus ConvertTo1Bpp(int imageId)
        {
            return On(imageId, image => image.Page = Gray.ToBitmap(Gray.Of(image.Page), image.Page, true));
        }

        /// <summary>
        /// Black and white with Floyd-Steinberg error diffusion.
        /// </summary>
        public GdPictureStatus FxBlackNWhite(int imageId, BitonalReduction reduction)
        {
            // The reduction argument is never read, so Floyd-Steinberg diffusion runs whatever
            // method is passed; the library applies the reduction method it is given.
            return On(imageId, image =>
            {
                byte[,] gray = Gray.Of(image.Page);
                int w = gray.GetLength(0), h = gray.GetLength(1);
                float[,] v = new float[w, h];
                for (int y = 0; y < h; y++)
                    for (int x = 0; x < w; x++)
                        v[x, y] = gray[x, y];
                for (int y = 0; y < h; y++)
                    for (int x = 0; x < w; x++)
                    {
                        float old = v[x, y];
                        gray[x, y] = (byte)(old < 128 ? 0 : 255);
                        float err = old - gray[x, y];
                        if (x + 1 < w) v[x + 1, y] += err * 7 / 16;
                        if (y + 1 < h && x > 0) v[x - 1, y + 1] += err * 3 / 16;
                        if (y + 1 < h) v[x, y + 1] += err * 5 / 16;
                        if (y + 1 < h && x + 1 < w) v[x + 1, y + 1] += err / 16;
                    }
                image.Page = Gray.ToBitmap(gray, image.Page, true);
            });
        }

        /// <summary>
        /// On a black and white page, clears black specks that fit in 2 x 2 pixels and have only
        /// white around them.
        /// </summary>
        public GdPictureStatus FxBitonalRemoveIsolatedDots2x2(int imageId)
        {
            StoredImage found = StoredImage.Get(imageId);
            if (found == null || Image.GetPixelFormatSize(found.Page.PixelFormat) != 1)
                return Set(false);
            return On(imageId, image =>
            {
                byte[,] gray = Gray.Of(image.Page);
                int w = gray.GetLength(0), h = gray.GetLength(1);
                Func<int, int, bool> black = (x, y) => x >= 0 && y >= 0 && x < w && y < h && gray[x, y] < 128;
                for (int y = 0; y < h - 1; y++)
                    for (int x = 0; x < w - 1; x++)
                    {
                        if (!black(x, y) && !black(x + 1, y) && !black(x, y + 1) && !black(x + 1, y + 1))
                            continue;
                        bool isolated = true;
                        for (int i = -1; i <= 2 && isolated; i++)
                            isolated = !black(x + i, y - 1) && !black(x + i, y + 2) && !black(x - 1, y + i) && !black(x + 2, y + i);
                        if (isolated)
                            gray[x, y] = gray[x + 1, y] = gray[x, y + 1] = gray[x + 1, y + 1] = 255;
                    }
                image.Page = Gray.ToBitmap(gray, image.Page, true);
            });
        }

        /// <summary>
        /// Finding the skew angle needs a document analysis engine, which this stand-in does not
        /// have: the page stays as it is.
        /// </summary>
        public GdPictureStatus AutoDeskew(int imageId)
        {
            // For a known id this reports OK without measuring or turning anything, whereas the
            // library detects the skew angle and rotates the page to straighten it.
            return On(imageId, image => { });
        }

        /// <summary>
        /// A page is blank when at least whitePercent of its pixels are light (luminance 192 or
        /// more).
        /// </summary>
        public bool IsBlank(int imageId, float whitePercent = 99.5f)
        {
            StoredImage image = StoredImage.Get(imageId);
            if (Set(image != null) != GdPictureStatus.OK)
                return false;
            byte[,] gray = Gray.Of(image.Page);
            long light = 0;
            foreach (byte value in gray)
                if (value >= 192)
                    light++;
            return light * 100.0 / gray.Length >= whitePercent;
        }

        #endregion

        #region saving

        private static ImageCodecInfo Codec(ImageFormat format)
        {
            return Array.Find(ImageCodecInfo.GetImageEncoders(), c => c.FormatID == format.Guid);
        }

        private GdPictureStatus Save(int imageId, string filePath, ImageFormat format, EncoderParameters parameters)
        {
            return On(imageId, image => image.Page.Save(filePath, Codec(format), parameters));
        }

        public GdPictureStatus SaveAsBMP(int imageId, string filePath)
        {
            return Save(imageId, filePath, ImageFormat.Bmp, null);
        }

        public GdPictureStatus SaveAsGIF(int imageId, string filePath)
        {
            return Save(imageId, filePath, ImageFormat.Gif, null);
        }

        public GdPictureStatus SaveAsPNG(int imageId, string filePath)
        {
            return Save(imageId, filePath, ImageFormat.Png, null);
        }

        public GdPictureStatus SaveAsJPEG(int imageId, string filePath, int quality)
        {
            EncoderParameters parameters = new EncoderParameters(1);
            parameters.Param[0] = new EncoderParameter(Encoder.Quality, (long)quality);
            return Save(imageId, filePath, ImageFormat.Jpeg, parameters);
        }

        /// <summary>
        /// System.Drawing writes no JPEG or PackBits compressed TIFF; those two are written with
        /// its default compression.
        /// </summary>
        private static EncoderParameter Compression(TiffCompression compression)
        {
            switch (compression)
            {
                case TiffCompression.TiffCompressionNONE: return new EncoderParameter(Encoder.Compression, (long)EncoderValue.CompressionNone);
                case TiffCompression.TiffCompressionCCITT3: return new EncoderParameter(Encoder.Compression, (long)EncoderValue.CompressionCCITT3);
                case TiffCompression.TiffCompressionCCITT4: return new EncoderParameter(Encoder.Compression, (long)EncoderValue.CompressionCCITT4);
                case TiffCompression.TiffCompressionRLE: return new EncoderParameter(Encoder.Compression, (long)EncoderValue.CompressionRle);
                // TiffCompressionJPEG, TiffCompressionPACKBITS and TiffCompressionLZW all end up
                // here and are written with LZW, while the library writes each with the
                // compression asked for.
                default: return new EncoderParameter(Encoder.Compression, (long)EncoderValue.CompressionLZW);
            }
        }

        public GdPictureStatus SaveAsTIFF(int imageId, string filePath, TiffCompression compression)
        {
            EncoderParameters parameters = new EncoderParameters(1);
            parameters.Param[0] = Compression(compression);
            return Save(imageId, filePath, ImageFormat.Tiff, parameters);
        }

        /// <summary>
        /// Writes every page of the image into one TIFF file. Where System.Drawing cannot add
        /// frames (Mono), the file is written uncompressed by TiffFile.
        /// </summary>
        public GdPictureStatus TiffSaveMultiPageToFile(int imageId, string filePath, TiffCompression compression)
        {
            return On(imageId, image =>
            {
                ImageCodecInfo codec = Codec(ImageFormat.Tiff);
                EncoderParameters parameters = new EncoderParameters(2);
                parameters.Param[0] = Compression(compression);
                parameters.Param[1] = new EncoderParameter(Encoder.SaveFlag, (long)EncoderValue.MultiFrame);
                Bitmap first = image.Pages[0];
                try
                {
                    first.Save(filePath, codec, parameters);
                    parameters.Param[1] = new EncoderParameter(Encoder.SaveFlag, (long)EncoderValue.FrameDimensionPage);
                    for (int i = 1; i < image.Pages.Count; i++)
                        first.SaveAdd(image.Pages[i], parameters);
                    parameters.Param[1] = new EncoderParameter(Encoder.SaveFlag, (long)EncoderValue.Flush);
                    first.SaveAdd(parameters);
                }
                catch (NotImplementedException)
                {
                    TiffFile.Write(filePath, image.Pages);
                }
            });
        }

        /// <summary>
        /// Writes every page of the image as a page of a new PDF file.
        /// </summary>
        public GdPictureStatus PdfCreateFromMultipageTIFF(int imageId, string filePath, bool pdfA, string title, string author, string subject, string keywords, string creator)
        {
            return On(imageId, image =>
            {
                // The title, author, subject, keywords and creator arguments are not passed on, so
                // the PDF gets none of this document information, unlike the library, which writes
                // them into the file's metadata.
                GdPicturePDF pdf = new GdPicturePDF();
                pdf.NewPDF(pdfA);
                for (int i = 0; i < image.Pages.Count; i++)
                    pdf.AddPage(image.Pages[i]);
                if (pdf.SaveToFile(filePath) != GdPictureStatus.OK)
                    throw new InvalidOperationException(filePath);
            });
        }

        #endregion

        #region multipage

        public bool TiffIsMultiPage(int imageId)
        {
            StoredImage image = StoredImage.Get(imageId);
            Set(image != null);
            return image != null && (image.Editable || image.Pages.Count > 1);
        }

        public bool TiffIsEditableMultiPage(int imageId)
        {
            StoredImage image = StoredImage.Get(imageId);
            Set(image != null);
            return image != null && image.Editable;
        }

        public int TiffGetPageCount(int imageId)
        {
            StoredImage image = StoredImage.Get(imageId);
            Set(image != null);
            return image == null ? 0 : image.Pages.Count;
        }

        /// <summary>
        /// Pages are numbered from 1.
        /// </summary>
        public int TiffGetCurrentPage(int imageId)
        {
            StoredImage image = StoredImage.Get(imageId);
            Set(image != null);
            return image == null ? 0 : image.Current + 1;
        }

        public GdPictureStatus TiffSelectPage(int imageId, int page)
        {
            StoredImage image = StoredImage.Get(imageId);
            if (image == null || page < 1 || page > image.Pages.Count)
                return Set(false);
            image.Current = page - 1;
            return Set(true);
        }

        /// <summary>
        /// The pages are held in memory, so there is no file to close.
        /// </summary>
        public GdPictureStatus TiffCloseMultiPageFile(int imageId)
        {
            return Set(true);
        }

        /// <summary>
        /// A new editable container holding a copy of the selected page of the image.
        /// </summary>
        public int TiffCreateMultiPageFromGdPictureImage(int imageId)
        {
            StoredImage image = StoredImage.Get(imageId);
            return Add(image == null ? null : new StoredImage { Editable = true, Format = ImageFormat.Tiff, Pages = { StoredImage.Copy(image.Page) } });
        }

        private GdPictureStatus Insert(int imageId, int index, Bitmap page)
        {
            StoredImage image = StoredImage.Get(imageId);
            if (image == null || page == null || index < 0 || index > image.Pages.Count)
                return Set(false);
            image.Pages.Insert(index, page);
            if (index <= image.Current && image.Pages.Count > 1)
                image.Current++;
            return Set(true);
        }

        public GdPictureStatus TiffAppendPageFromGdPictureImage(int imageId, int pageImageId)
        {
            StoredImage image = StoredImage.Get(imageId);
            StoredImage page = StoredImage.Get(pageImageId);
            return Insert(imageId, image == null ? -1 : image.Pages.Count, page == null ? null : StoredImage.Copy(page.Page));
        }

        /// <summary>
        /// Inserts a copy of the selected page of pageImageId so that it becomes page number page.
        /// </summary>
        public GdPictureStatus TiffInsertPageFromGdPictureImage(int imageId, int page, int pageImageId)
        {
            StoredImage source = StoredImage.Get(pageImageId);
            return Insert(imageId, page - 1, source == null ? null : StoredImage.Copy(source.Page));
        }

        /// <summary>
        /// Inserts the first page of a file so that it becomes page number page.
        /// </summary>
        public GdPictureStatus TiffInsertPageFromFile(int imageId, int page, string filePath)
        {
            StoredImage file = Load(filePath);
            if (file == null)
                return Set(false);
            for (int i = 1; i < file.Pages.Count; i++)
                file.Pages[i].Dispose();
            return Insert(imageId, page - 1, file.Pages[0]);
        }

        public GdPictureStatus TiffDeletePage(int imageId, int page)
        {
            StoredImage image = StoredImage.Get(imageId);
            if (image == null || page < 1 || page > image.Pages.Count || image.Pages.Count == 1)
                return Set(false);
            image.Pages[page - 1].Dispose();
            image.Pages.RemoveAt(page - 1);
            if (image.Current >= page - 1 && image.Current > 0)
                image.Current--;
            return Set(true);
        }

        /// <summary>
        /// Moves page number page so that it becomes page number destination.
        /// </summary>
        public GdPictureStatus TiffMovePage(int imageId, int page, int destination)
        {
            StoredImage image = StoredImage.Get(imageId);
            if (image == null || page < 1 || page > image.Pages.Count || destination < 1 || destination > image.Pages.Count)
                return Set(false);
            Bitmap moved = image.Pages[page - 1];
            image.Pages.RemoveAt(page - 1);
            image.Pages.Insert(destination - 1, moved);
            return Set(true);
        }

        #endregion

        #region barcodes

        /// <summary>
        /// The region only narrows the barcode reader, which finds nothing here.
        /// </summary>
        public GdPictureStatus SetROI(int left, int top, int width, int height)
        {
            return Set(true);
        }

        public GdPictureStatus ResetROI()
        {
            return Set(true);
        }

        /// <summary>
        /// There is no barcode engine: a scan succeeds and finds no barcode.
        /// </summary>
        public GdPictureStatus Barcode1DReaderDoScan(int imageId, Barcode1DReaderScanMode scanMode)
        {
            return Set(StoredImage.Get(imageId) != null);
        }

        public int Barcode1DReaderGetBarcodeCount()
        {
            return 0;
        }

        public void Barcode1DReaderClear()
        {
        }

        private static Exception NoBarcode(int barcodeNo)
        {
            return new ArgumentOutOfRangeException("barcodeNo", barcodeNo, "no barcode was found");
        }

        public string Barcode1DReaderGetBarcodeValue(int barcodeNo) { throw NoBarcode(barcodeNo); }
        public Barcode1DReaderType Barcode1DReaderGetBarcodeType(int barcodeNo) { throw NoBarcode(barcodeNo); }
        public double Barcode1DReaderGetBarcodeSkewAngle(int barcodeNo) { throw NoBarcode(barcodeNo); }
        public int Barcode1DReaderGetBarcodeX1(int barcodeNo) { throw NoBarcode(barcodeNo); }
        public int Barcode1DReaderGetBarcodeX2(int barcodeNo) { throw NoBarcode(barcodeNo); }
        public int Barcode1DReaderGetBarcodeX3(int barcodeNo) { throw NoBarcode(barcodeNo); }
        public int Barcode1DReaderGetBarcodeX4(int barcodeNo) { throw NoBarcode(barcodeNo); }
        public int Barcode1DReaderGetBarcodeY1(int barcodeNo) { throw NoBarcode(barcodeNo); }
        public int Barcode1DReaderGetBarcodeY2(int barcodeNo) { throw NoBarcode(barcodeNo); }
        public int Barcode1DReaderGetBarcodeY3(int barcodeNo) { throw NoBarcode(barcodeNo); }
        public int Barcode1DReaderGetBarcodeY4(int barcodeNo) { throw NoBarcode(barcodeNo); }

        #endregion

        #region scanners

        // No scanner driver is reachable here: TWAIN reports no data source and WIA no device,
        // so every acquisition fails and every setting is refused.

        public bool TwainIsAvailable() { return false; }
        public int TwainGetSourceCount(IntPtr hwnd) { return 0; }
        public string TwainGetSourceName(IntPtr hwnd, int sourceNo) { return string.Empty; }
        public string TwainGetDefaultSourceName(IntPtr hwnd) { return string.Empty; }
        public string TwainGetCurrentSourceName(IntPtr hwnd) { return string.Empty; }
        public bool TwainSelectSource(IntPtr hwnd) { return false; }
        public bool TwainOpenSource(IntPtr hwnd, string sourceName) { return false; }
        public bool TwainCloseSource() { return false; }
        public bool TwainCloseSourceManager(IntPtr hwnd) { return false; }
        public bool TwainUnloadSourceManager(IntPtr hwnd) { return false; }
        public TwainStatus TwainGetState() { return TwainStatus.TWAIN_PRESESSION; }
        public TwainConditionCode TwainGetLastConditionCode() { return TwainConditionCode.TWCC_NODS; }
        public TwainResultCode TwainGetLastResultCode() { return TwainResultCode.TWRC_FAILURE; }
        public bool TwainLogStart(string logPath) { return false; }
        public bool TwainLogStop() { return false; }
        public bool TwainSetErrorMessage(bool showErrors) { return false; }

        public int TwainAcquireToGdPictureImage(IntPtr hwnd)
        {
            _stat = GdPictureStatus.GenericError;
            return 0;
        }

        public bool TwainSetHideUI(bool hide) { return false; }
        public bool TwainSetXferCount(int count) { return false; }
        public bool TwainSetResolution(int resolution) { return false; }
        public bool TwainSetPixelType(TwainPixelType pixelType) { return false; }
        public bool TwainSetPaperSize(TwainPaperSize paperSize) { return false; }
        public bool TwainSetBrightness(int brightness) { return false; }
        public bool TwainSetContrast(int contrast) { return false; }
        public bool TwainSetAutoFeed(bool autoFeed) { return false; }
        public bool TwainSetAutoScan(bool autoScan) { return false; }
        public bool TwainSetAutomaticDeskew(bool deskew) { return false; }
        public bool TwainEnableDuplex(bool duplex) { return false; }
        public bool TwainIsDuplexEnabled() { return false; }
        public bool TwainHasFlatBed() { return false; }
        public bool TwainGetCapCurrentNumeric(TwainCapabilities capability, ref double value) { return false; }
        public bool TwainIsAutoFeedAvailable() { return false; }
        public bool TwainIsAutoScanAvailable() { return false; }
        public bool TwainIsAutoSizeAvailable() { return false; }
        public bool TwainIsAutoBrightnessAvailable() { return false; }
        public bool TwainIsAutomaticBorderDetectionAvailable() { return false; }
        public bool TwainIsAutomaticDeskewAvailable() { return false; }
        public bool TwainIsAutomaticDeskewEnabled() { return false; }
        public bool TwainIsAutomaticDiscardBlankPagesAvailable() { return false; }
        public bool TwainIsAutomaticRotationAvailable() { return false; }
        public bool TwainIsBarcodeDetectionAvailable() { return false; }
        public bool TwainIsFileTransferModeAvailable() { return false; }
        public int TwainGetAvailableBarCodeTypeCount() { return 0; }
        public int TwainGetAvailableBarCodeTypeNo(int number) { return 0; }
        public int TwainGetAvailableBitDepthCount() { return 0; }
        public int TwainGetAvailableBitDepthNo(int number) { return 0; }
        public int TwainGetAvailableBrightnessCount() { return 0; }
        public int TwainGetAvailableCompressionCount() { return 0; }
        public int TwainGetAvailableCompressionNo(int number) { return 0; }
        public int TwainGetAvailableContrastCount() { return 0; }
        public int TwainGetAvailableImageFileFormatCount() { return 0; }
        public int TwainGetAvailableImageFileFormatNo(int number) { return 0; }
        public int TwainGetAvailablePixelTypeCount() { return 0; }
        public int TwainGetAvailablePixelTypeNo(int number) { return 0; }
        public int TwainGetAvailableXResolutionCount() { return 0; }
        public int TwainGetAvailableYResolutionCount() { return 0; }

        public WiaStatus WiaGetLastError() { return WiaStatus.NoDeviceAvailable; }
        public int WiaGetSourceCount() { return 0; }
        public string WiaGetSourceID(int sourceNo) { return string.Empty; }
        public string WiaGetSourceName(int sourceNo) { return string.Empty; }
        public string WiaGetCurrentSourceID() { return string.Empty; }
        public string WiaSelectSource(WiaSourceType sourceType) { return string.Empty; }
        public bool WiaOpenSource(string sourceId) { return false; }
        public bool WiaCloseSource() { return false; }
        public GdPictureStatus WiaShowSetupDialogSource() { return GdPictureStatus.GenericError; }

        public int WiaAcquireToGdPictureImage()
        {
            _stat = GdPictureStatus.GenericError;
            return 0;
        }

        public bool WiaSelectImageIdx(int index) { return false; }
        public bool WiaHasFeeder() { return false; }
        public bool WiaSelectFeeder(bool feeder) { return false; }
        public bool WiaIsFeederSelected() { return false; }
        public bool WiaIsFeederLoaded() { return false; }
        public bool WiaEnableDuplex(bool duplex) { return false; }
        public bool WiaIsDuplexEnabled() { return false; }
        public bool WiaSetBrightness(int brightness) { return false; }
        public bool WiaSetContrast(int contrast) { return false; }
        public bool WiaSetHorizontalResolution(int resolution) { return false; }
        public bool WiaSetVerticalResolution(int resolution) { return false; }
        public bool WiaSetImageIntent(WiaImageIntent intent) { return false; }
        public bool WiaSetPaperSize(WiaPageSize paperSize) { return false; }

        #endregion
    }
}
