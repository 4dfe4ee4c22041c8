/*
 * Holds one detected barcode: its page, value, type, angle, four corner points and two display
 * corners.
 */
using System;
using System.Drawing;

namespace GarroTor.Logic.Interface
{
    public struct BarcodeInfo
    {
        public int PageNumber;
        public string Value;
        public string Type;
        public double Angle;
        public Point TopLeft;
        public Point TopRight;
        public Point BottomLeft;
        public Point BottomRight;
        public Point DisplayedTopLeft;
        public Point DisplayedBottomRight;
        /// <summary>
        /// Axis-aligned bounds of the corners, e.g. TopLeft (10,20), TopRight (50,15), BottomLeft
        /// (8,60), BottomRight (52,62) give left 8, top 15, right 52, bottom 62.
        /// </summary>
        public Rectangle Rect
        {
            get
            {
                return Rectangle.FromLTRB(
                    Math.Min(TopLeft.X, BottomLeft.X),
                    Math.Min(TopLeft.Y, TopRight.Y),
                    Math.Max(TopRight.X, BottomRight.X),
                    Math.Max(BottomLeft.Y, BottomRight.Y));
            }
        }
    }
}
