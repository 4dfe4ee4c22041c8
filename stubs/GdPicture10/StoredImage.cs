// Stand-in for the GdPicture10 image store: the images that GdPictureImaging, GdPicturePDF and GdViewer share by id.
namespace GdPicture10
{
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;

    /// <summary>
    /// One open image: one or more pages, of which one is selected. Ids start at 1; 0 means none.
    /// </summary>
    internal sealed class StoredImage
    {
        private static readonly Dictionary<int, StoredImage> images = new Dictionary<int, StoredImage>();
        private static int lastId;

        internal readonly List<Bitmap> Pages = new List<Bitmap>();

        /// <summary>
        /// Index of the selected page, from 0.
        /// </summary>
        internal int Current;

        /// <summary>
        /// True for a TIFF opened as an editable container.
        /// </summary>
        internal bool Editable;

        /// <summary>
        /// Format of the file the image was read from.
        /// </summary>
        internal ImageFormat Format = ImageFormat.MemoryBmp;

        internal Bitmap Page
        {
            get { return Pages[Current]; }
            set
            {
                Pages[Current].Dispose();
                Pages[Current] = value;
            }
        }

        internal static int Add(StoredImage image)
        {
            lock (images)
            {
                images[++lastId] = image;
                return lastId;
            }
        }

        internal static int Add(Bitmap page)
        {
            StoredImage image = new StoredImage();
            image.Pages.Add(page);
            return Add(image);
        }

        internal static StoredImage Get(int id)
        {
            lock (images)
            {
                StoredImage image;
                images.TryGetValue(id, out image);
                return image;
            }
        }

        internal static bool Remove(int id)
        {
            StoredImage image;
            lock (images)
            {
                if (!images.TryGetValue(id, out image))
                    return false;
                images.Remove(id);
            }
            foreach (Bitmap page in image.Pages)
                page.Dispose();
            return true;
        }

        /// <summary>
        /// Reads every page (TIFF frame) of a file into memory, keeping pixel format and
        /// resolution, so the file is not held open.
        /// </summary>
        internal static StoredImage Load(string fileName)
        {
            StoredImage image = new StoredImage();
            using (MemoryStream stream = new MemoryStream(File.ReadAllBytes(fileName)))
            using (Bitmap file = new Bitmap(stream))
            {
                int count = file.GetFrameCount(FrameDimension.Page);
                for (int i = 0; i < count; i++)
                {
                    file.SelectActiveFrame(FrameDimension.Page, i);
                    image.Pages.Add(Copy(file));
                }
                image.Format = file.RawFormat;
            }
            return image;
        }

        /// <summary>
        /// Copies the active frame into a bitmap of its own, with the same format and resolution.
        /// </summary>
        internal static Bitmap Copy(Bitmap source)
        {
            return Copy(source, source.PixelFormat);
        }

        /// <summary>
        /// Copies the active frame into a bitmap of the given format, with the same resolution.
        /// A change of format is drawn, as Clone does not convert under Mono.
        /// </summary>
        internal static Bitmap Copy(Bitmap source, PixelFormat format)
        {
            Bitmap copy;
            if (format == source.PixelFormat)
                copy = source.Clone(new Rectangle(Point.Empty, source.Size), format);
            else
            {
                copy = new Bitmap(source.Width, source.Height, format);
                using (Graphics g = Graphics.FromImage(copy))
                    g.DrawImage(source, new Rectangle(Point.Empty, source.Size));
            }
            Resolution(copy, source);
            return copy;
        }

        /// <summary>
        /// Gives a bitmap the resolution of another. Under Mono a new bitmap has resolution 0,
        /// which counts as 96 dpi.
        /// </summary>
        internal static void Resolution(Bitmap to, Image from)
        {
            to.SetResolution(Dpi(from.HorizontalResolution), Dpi(from.VerticalResolution));
        }

        internal static float Dpi(float resolution)
        {
            return resolution > 0 ? resolution : 96;
        }

        /// <summary>
        /// Draws a page into a new 24-bit bitmap of the given size, keeping its resolution.
        /// </summary>
        internal static Bitmap ToRgb(Image source, int width, int height, ImageAttributes attributes)
        {
            Bitmap result = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            Resolution(result, source);
            using (Graphics g = Graphics.FromImage(result))
            {
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                g.DrawImage(source, new Rectangle(0, 0, width, height), 0, 0, source.Width, source.Height, GraphicsUnit.Pixel, attributes);
            }
            return result;
        }
    }
}
