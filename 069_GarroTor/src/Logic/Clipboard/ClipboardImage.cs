/*
 * Holds a list of page bitmaps as a clipboard object. It is stored under its own format key, so
 * the application can get the whole page list back, while other programs asking for Bitmap or Tiff
 * receive a single image. ClipboardManager fills it page by page through AddBitmap and places it
 * on the clipboard. GetData builds the exported image on demand and joins several pages into one
 * multi-page TIFF in memory. The IDataObject members ignore autoConvert and the format passed to
 * SetData.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace GarroTor.Logic.Clipboard
{
    [Serializable]
    class ClipboardImage : IDataObject
    {
        static readonly internal string ClipboardKey = "FenreMexClipboard";

        /// <summary>
        /// Round-trips a bitmap through a TIFF-encoded memory stream so the returned image is a
        /// TIFF. The stream is left open because an image loaded with Image.FromStream needs its
        /// stream for its whole lifetime.
        /// </summary>
        static internal Image Convert2Tiff(Bitmap bitmap)
        {
            var ms = new MemoryStream();
            bitmap.Save(ms, ImageFormat.Tiff);
            ms.Position = 0;
            return Image.FromStream(ms);
        }
        /// <summary>
        /// Splits a multi-page image into separate bitmaps: each frame is selected, written as BMP
        /// and reloaded, so every result is independent of the source, which is left on its last
        /// frame.
        /// </summary>
        static internal List<Bitmap> GetTiffPages(Image tiff)
        {
            var result = new List<Bitmap>();
            Int32 pages = tiff.GetFrameCount(FrameDimension.Page);
            for (int j = 0; j < pages; j++)
            {
                tiff.SelectActiveFrame(FrameDimension.Page, j);

                var ms = new MemoryStream();
                tiff.Save(ms, ImageFormat.Bmp);
                ms.Position = 0;
                result.Add(new Bitmap(ms));
            }
            return result;
        }

        private List<Bitmap> _bitmaps = new List<Bitmap>();

        internal Int32 Count
        {
            get
            {
                return Bitmaps.Count;
            }
        }
        internal List<Bitmap> Bitmaps
        {
            get
            {
                return _bitmaps;
            }
        }
        internal Bitmap this[Int32 idx]
        {
            get
            {
                return Bitmaps[idx];
            }
        }

        internal void AddBitmap(Bitmap bmp)
        {
            Bitmaps.Add(bmp);
        }

        /// <summary>
        /// Zero pages give null, and one page returns that same bitmap rather than a TIFF copy.
        /// With several pages, the first is cloned and saved with MultiFrame, each later page is
        /// appended with FrameDimensionPage, and a final Flush completes the file. For example,
        /// three bitmaps make one Save, two SaveAdd calls and a flush, giving a three-page TIFF.
        /// </summary>
        internal Image GetTiff()
        {
            if (Bitmaps.Count == 0)
            {
                return null;
            }
            if (Bitmaps.Count == 1)
            {
                return Bitmaps[0];
            }

            Image result = null;
            var ms = new MemoryStream();
            var codecInfo = Array.Find(ImageCodecInfo.GetImageEncoders(), enc => enc.MimeType == "image/tiff");
            EncoderParameters parameters;
            foreach (var bitmap in Bitmaps)
            {
                if (result == null)
                {
                    parameters = new EncoderParameters(1);
                    parameters.Param[0] = new EncoderParameter(
                        global::System.Drawing.Imaging.Encoder.SaveFlag,
                        (Int64)EncoderValue.MultiFrame);
                    result = (Image)bitmap.Clone();
                    result.Save(ms, codecInfo, parameters);
                }
                else
                {
                    parameters = new EncoderParameters(1);
                    parameters.Param[0] = new EncoderParameter(
                        global::System.Drawing.Imaging.Encoder.SaveFlag,
                        (Int64)EncoderValue.FrameDimensionPage);
                    result.SaveAdd(bitmap, parameters);
                }
            }
            EncoderParameters lastParameters = new EncoderParameters(1);

            lastParameters.Param[0] = new EncoderParameter(
                global::System.Drawing.Imaging.Encoder.SaveFlag,
                (Int64)EncoderValue.Flush);

            result.SaveAdd(lastParameters);
            // This disposes the copy of the first page; the bitmap in the list stays usable.
            result.Dispose();
            // Rewinding lets FromStream read the TIFF from its start; the stream stays open for
            // the returned image.
            ms.Position = 0;
            return Image.FromStream(ms);
        }

        #region IDataObject implemnentation

        /// <summary>
        /// A request for this class returns the instance itself, and Bitmap or Image requests are
        /// served as the Bitmap format.
        /// </summary>
        public object GetData(Type format)
        {
            if (format == this.GetType())
            {
                return this;
            }
            else if ( format == typeof(Bitmap) || format == typeof(Image)) {
                return GetData(DataFormats.Bitmap);
            }
            return null;
        }

        /// <summary>
        /// The private key returns the instance even with no pages, while Bitmap and Tiff return
        /// null when the list is empty.
        /// </summary>
        public object GetData(string format)
        {
            if (format == ClipboardKey)
            {
                return this;
            }
            if (Bitmaps.Count > 0)
            {
                if (format == DataFormats.Bitmap)
                {
                    // Several pages come back as a multi-page TIFF even under the Bitmap format.
                    return GetTiff();
                }
                // Unlike the Bitmap format, a single page is re-encoded here, so Tiff requests
                // always get a TIFF-encoded image.
                if (format == DataFormats.Tiff)
                {
                    if (Bitmaps.Count != 1)
                    {
                        return GetTiff();
                    }

                    //convert to TIFF

                    return Convert2Tiff(Bitmaps[0]);
                }
            }
            return null;
        }

        public object GetData(string format, bool autoConvert)
        {
            return GetData(format);
        }

        public bool GetDataPresent(Type format)
        {
            if (format == this.GetType())
            {
                return GetDataPresent(ClipboardKey);
            }
            return (format == typeof (Bitmap) || format == typeof (Image)) && GetDataPresent(DataFormats.Bitmap);
        }

        /// <summary>
        /// The private key is reported present even when no page has been added.
        /// </summary>
        public bool GetDataPresent(string format)
        {
            if (format == ClipboardKey)
            {
                return true;
            }
            return (format == DataFormats.Bitmap || format == DataFormats.Tiff) && Bitmaps.Count > 0;
        }

        public bool GetDataPresent(string format, bool autoConvert)
        {
            return GetDataPresent(format);
        }

        /// <summary>
        /// All three formats are listed whatever the page count, although Bitmap and Tiff yield
        /// null when the list is empty.
        /// </summary>
        public string[] GetFormats()
        {
            return new string[] {
                DataFormats.Bitmap, 
                DataFormats.Tiff,
                ClipboardKey
            };
        }

        public string[] GetFormats(bool autoConvert)
        {
            return GetFormats();
        }

        /// <summary>
        /// Only Bitmap values are appended and anything else is dropped; each call adds a page
        /// rather than replacing one.
        /// </summary>
        public void SetData(object data)
        {
            if (data is Bitmap)
                AddBitmap((Bitmap)data);
        }

        public void SetData(Type format, object data)
        {
            SetData(data);
        }

        public void SetData(string format, object data)
        {
            SetData(data);
        }

        public void SetData(string format, bool autoConvert, object data)
        {
            SetData(data);
        }

        #endregion IDataObject implemnentation
    }
}
