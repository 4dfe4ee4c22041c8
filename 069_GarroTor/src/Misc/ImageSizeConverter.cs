/*
 * Converts lengths between millimetres and pixels using the resolution in the processor's image
 * info, read as dots per inch with 25.4 mm per inch. The Point, Size and Rectangle overloads split
 * values into axes: horizontal values use the width resolution and vertical values use the height
 * resolution. Each value is rounded to the nearest whole number.
 */
using System;
using System.Drawing;

using GarroTor.Logic;
using GarroTor.Logic.Interface;

namespace GarroTor.Misc
{
    public static class ImageSizeConverter
    {

        public static int MM2X(IImageProcessing processor, int mm)
        {
            // At 300 dpi, 10 mm gives 10 * 300 / 25.4 = 118.11, which rounds to 118 pixels.
            return (int)Math.Round(((float)mm) * processor.Info.Resolution.Width / 25.4);
        }

        public static int MM2Y(IImageProcessing processor, int mm)
        {
            return (int)Math.Round(((float)mm) * processor.Info.Resolution.Height / 25.4);
        }

        public static Rectangle MM2Pixel(IImageProcessing processor, Rectangle r)
        {
            // Location and size are rounded separately, so the far edge can differ by a pixel from
            // converting that edge directly.
            return new Rectangle(MM2Pixel(processor, r.Location), MM2Pixel(processor, r.Size));
        }

        public static Point MM2Pixel(IImageProcessing processor, Point p)
        {
            return new Point(MM2X(processor, p.X), MM2Y(processor, p.Y));
        }

        public static Size MM2Pixel(IImageProcessing processor, Size s)
        {
            return new Size(MM2X(processor, s.Width), MM2Y(processor, s.Height));
        }

        public static int X2MM(IImageProcessing processor, int px)
        {
            // 118 pixels at 300 dpi gives 118 * 25.4 / 300 = 9.99, which rounds back to 10 mm.
            return (int)Math.Round(px * 25.4 / processor.Info.Resolution.Width);
        }

        public static int Y2MM(IImageProcessing processor, int px)
        {
            return (int)Math.Round(px * 25.4 / processor.Info.Resolution.Height);
        }

        public static Rectangle Pixel2MM(IImageProcessing processor, Rectangle r)
        {
            return new Rectangle(Pixel2MM(processor, r.Location), Pixel2MM(processor, r.Size));
        }

        public static Point Pixel2MM(IImageProcessing processor, Point p)
        {
            return new Point(X2MM(processor, p.X), Y2MM(processor, p.Y));
        }

        public static Size Pixel2MM(IImageProcessing processor, Size s)
        {
            return new Size(X2MM(processor, s.Width), Y2MM(processor, s.Height));
        }
    }
}
