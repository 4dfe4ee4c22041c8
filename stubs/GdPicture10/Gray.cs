// Stand-in helper of the GdPicture10 library: grey levels of a page, and grey or black and white pages built from them.
namespace GdPicture10
{
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Runtime.InteropServices;

    internal static class Gray
    {
        /// <summary>
        /// Luminance (0 black to 255 white) of each pixel, indexed [x, y].
        /// </summary>
        internal static byte[,] Of(Bitmap page)
        {
            int w = page.Width, h = page.Height;
            byte[,] gray = new byte[w, h];
            using (Bitmap argb = StoredImage.Copy(page, PixelFormat.Format32bppArgb))
            {
                BitmapData data = argb.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                byte[] row = new byte[w * 4];
                for (int y = 0; y < h; y++)
                {
                    Marshal.Copy(data.Scan0 + y * data.Stride, row, 0, row.Length);
                    for (int x = 0; x < w; x++)
                        gray[x, y] = (byte)((row[x * 4 + 2] * 299 + row[x * 4 + 1] * 587 + row[x * 4] * 114) / 1000);
                }
                argb.UnlockBits(data);
            }
            return gray;
        }

        /// <summary>
        /// An 8-bit grey page, or with bitonal a 1-bit page (black below 128), with the
        /// resolution of like.
        /// </summary>
        internal static Bitmap ToBitmap(byte[,] gray, Bitmap like, bool bitonal)
        {
            int w = gray.GetLength(0), h = gray.GetLength(1);
            PixelFormat format = bitonal ? PixelFormat.Format1bppIndexed : PixelFormat.Format8bppIndexed;
            Bitmap page = new Bitmap(w, h, format);
            StoredImage.Resolution(page, like);
            ColorPalette palette = page.Palette;
            for (int i = 0; i < palette.Entries.Length; i++)
            {
                int level = bitonal ? i * 255 : i;
                palette.Entries[i] = Color.FromArgb(level, level, level);
            }
            page.Palette = palette;
            BitmapData data = page.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.WriteOnly, format);
            byte[] row = new byte[data.Stride];
            for (int y = 0; y < h; y++)
            {
                System.Array.Clear(row, 0, row.Length);
                for (int x = 0; x < w; x++)
                {
                    if (!bitonal)
                        row[x] = gray[x, y];
                    else if (gray[x, y] >= 128)
                        row[x >> 3] |= (byte)(0x80 >> (x & 7));
                }
                Marshal.Copy(row, 0, data.Scan0 + y * data.Stride, row.Length);
            }
            page.UnlockBits(data);
            return page;
        }
    }
}
