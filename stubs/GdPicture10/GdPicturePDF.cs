// Stand-in for GdPicture10.GdPicturePDF: writes image pages as a PDF; reading PDF files needs a renderer it does not have.
namespace GdPicture10
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Globalization;
    using System.IO;
    using System.Text;

    /// <summary>
    /// A PDF document built from images: each added image becomes a page of its own size (at
    /// the image resolution), stored as JPEG. Pages are numbered from 1.
    /// </summary>
    public class GdPicturePDF : IDisposable
    {
        private readonly List<Bitmap> _pages = new List<Bitmap>();
        private GdPictureStatus _stat = GdPictureStatus.OK;
        private int _jpegQuality = 75;
        private int _current;

        /// <summary>
        /// The key is ignored and nothing here checks a licence, unlike GdPicture, whose features
        /// depend on a registered licence.
        /// </summary>
        public void SetLicenseNumber(string licenseNumber)
        {
        }

        public GdPictureStatus GetStat()
        {
            return _stat;
        }

        private GdPictureStatus Set(GdPictureStatus stat)
        {
            _stat = stat;
            return stat;
        }

        /// <summary>
        /// pdfA is ignored, so the saved file is never made PDF/A-conformant, unlike GdPicture,
        /// which creates a PDF/A document when it is true.
        /// </summary>
        public GdPictureStatus NewPDF(bool pdfA = false)
        {
            CloseDocument();
            return Set(GdPictureStatus.OK);
        }

        /// <summary>
        /// Opening an existing PDF needs a PDF renderer, which this stand-in does not have.
        /// </summary>
        public GdPictureStatus LoadFromFile(string filePath, bool loadInMemory)
        {
            CloseDocument();
            // Any file, PDF or not, gives NotImplemented and leaves an empty document, whereas
            // GdPicture opens the file's pages so they can be selected and rendered.
            return Set(GdPictureStatus.NotImplemented);
        }

        public void SetJpegQuality(int quality)
        {
            _jpegQuality = quality;
        }

        /// <summary>
        /// Adds the selected page of an image as a new last page.
        /// </summary>
        public GdPictureStatus AddImageFromGdPictureImage(int imageId, bool imageMask, bool drawImage)
        {
            StoredImage image = StoredImage.Get(imageId);
            if (image == null)
                return Set(GdPictureStatus.GenericError);
            AddPage(image.Page);
            return Set(GdPictureStatus.OK);
        }

        internal void AddPage(Bitmap page)
        {
            _pages.Add(StoredImage.Copy(page));
            _current = _pages.Count;
        }

        public int GetPageCount()
        {
            return _pages.Count;
        }

        public GdPictureStatus SelectPage(int page)
        {
            if (page < 1 || page > _pages.Count)
                return Set(GdPictureStatus.GenericError);
            _current = page;
            return Set(GdPictureStatus.OK);
        }

        /// <summary>
        /// A new image of the selected page at the given resolution.
        /// </summary>
        public int RenderPageToGdPictureImageEx(float dpi, bool renderFormFields)
        {
            if (_current < 1)
            {
                Set(GdPictureStatus.GenericError);
                return 0;
            }
            Bitmap page = _pages[_current - 1];
            Bitmap result = StoredImage.ToRgb(page, Math.Max(1, (int)(page.Width * dpi / StoredImage.Dpi(page.HorizontalResolution))), Math.Max(1, (int)(page.Height * dpi / StoredImage.Dpi(page.VerticalResolution))), null);
            result.SetResolution(dpi, dpi);
            Set(GdPictureStatus.OK);
            return StoredImage.Add(result);
        }

        /// <summary>
        /// A new image of the selected page, fitted into width x height on the back colour.
        /// </summary>
        public int GetPageThumbnail(int width, int height, Color backColor)
        {
            if (_current < 1)
            {
                Set(GdPictureStatus.GenericError);
                return 0;
            }
            Bitmap page = _pages[_current - 1];
            double scale = Math.Min((double)width / page.Width, (double)height / page.Height);
            int w = (int)(page.Width * scale), h = (int)(page.Height * scale);
            Bitmap result = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            using (Graphics g = Graphics.FromImage(result))
            {
                g.Clear(backColor);
                g.DrawImage(page, (width - w) / 2, (height - h) / 2, w, h);
            }
            Set(GdPictureStatus.OK);
            return StoredImage.Add(result);
        }

        /// <summary>
        /// Writes the pages as a PDF file: one JPEG image filling each page.
        /// </summary>
        public GdPictureStatus SaveToFile(string filePath)
        {
            if (_pages.Count == 0)
                return Set(GdPictureStatus.GenericError);
            try
            {
                using (FileStream file = File.Create(filePath))
                    Write(file);
                return Set(GdPictureStatus.OK);
            }
            catch (Exception)
            {
                return Set(GdPictureStatus.GenericError);
            }
        }

        private void Write(Stream stream)
        {
            List<long> offsets = new List<long>();
            Action<string> text = s =>
            {
                byte[] bytes = Encoding.ASCII.GetBytes(s);
                stream.Write(bytes, 0, bytes.Length);
            };
            Action<string> begin = s =>
            {
                offsets.Add(stream.Position);
                text(offsets.Count + " 0 obj\n" + s);
            };
            ImageCodecInfo jpeg = Array.Find(ImageCodecInfo.GetImageEncoders(), c => c.FormatID == ImageFormat.Jpeg.Guid);
            EncoderParameters parameters = new EncoderParameters(1);
            parameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)_jpegQuality);

            // Objects: 1 catalog, 2 page tree, then per page: page, content, image.
            text("%PDF-1.4\n");
            begin("<< /Type /Catalog /Pages 2 0 R >>\nendobj\n");
            StringBuilder kids = new StringBuilder();
            for (int i = 0; i < _pages.Count; i++)
                kids.Append(3 + i * 3).Append(" 0 R ");
            begin("<< /Type /Pages /Kids [" + kids + "] /Count " + _pages.Count + " >>\nendobj\n");
            for (int i = 0; i < _pages.Count; i++)
            {
                Bitmap page = _pages[i];
                int n = 3 + i * 3;
                string w = (page.Width * 72f / StoredImage.Dpi(page.HorizontalResolution)).ToString("0.##", CultureInfo.InvariantCulture);
                string h = (page.Height * 72f / StoredImage.Dpi(page.VerticalResolution)).ToString("0.##", CultureInfo.InvariantCulture);
                begin("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 " + w + " " + h + "] /Resources << /XObject << /Im0 " + (n + 2) + " 0 R >> >> /Contents " + (n + 1) + " 0 R >>\nendobj\n");
                string content = "q " + w + " 0 0 " + h + " 0 0 cm /Im0 Do Q";
                begin("<< /Length " + content.Length + " >>\nstream\n" + content + "\nendstream\nendobj\n");
                byte[] image;
                using (MemoryStream buffer = new MemoryStream())
                using (Bitmap rgb = StoredImage.ToRgb(page, page.Width, page.Height, null))
                {
                    rgb.Save(buffer, jpeg, parameters);
                    image = buffer.ToArray();
                }
                begin("<< /Type /XObject /Subtype /Image /Width " + page.Width + " /Height " + page.Height + " /ColorSpace /DeviceRGB /BitsPerComponent 8 /Filter /DCTDecode /Length " + image.Length + " >>\nstream\n");
                stream.Write(image, 0, image.Length);
                text("\nendstream\nendobj\n");
            }
            long xref = stream.Position;
            StringBuilder table = new StringBuilder("xref\n0 " + (offsets.Count + 1) + "\n0000000000 65535 f \n");
            foreach (long offset in offsets)
                table.Append(offset.ToString("0000000000")).Append(" 00000 n \n");
            table.Append("trailer\n<< /Size " + (offsets.Count + 1) + " /Root 1 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
            text(table.ToString());
        }

        public GdPictureStatus CloseDocument()
        {
            foreach (Bitmap page in _pages)
                page.Dispose();
            _pages.Clear();
            _current = 0;
            return Set(GdPictureStatus.OK);
        }

        public void Dispose()
        {
            CloseDocument();
        }
    }
}
