// Stand-in for GdPicture10.GdViewer: a control that shows a page of a store image, zoomed, with scroll bars.
namespace GdPicture10
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Shows the selected page of the image given to DisplayFromGdPictureImage. The zoom is set
    /// by ZoomMode or, after Zoom is set, by that factor. Pages are numbered from 1.
    /// </summary>
    public class GdViewer : UserControl
    {
        private int _imageId;
        private ViewerZoomMode? _zoomMode = ViewerZoomMode.ZoomModeFitToViewer;
        private double _zoom = 1;

        public GdViewer()
        {
            DoubleBuffered = true;
            AutoScroll = true;
            BackColor = SystemColors.ControlDark;
        }

        /// <summary>
        /// The key is ignored and nothing here checks a licence, unlike GdPicture, whose viewer
        /// features depend on a registered licence.
        /// </summary>
        public void SetLicenseNumber(string licenseNumber)
        {
        }

        /// <summary>
        /// Colour and width of the selection rectangle; this viewer offers no selection.
        /// </summary>
        public Color RectBorderColor { get; set; }

        public int RectBorderSize { get; set; }

        /// <summary>
        /// Whether the viewer's own context menu is offered; this viewer has none.
        /// </summary>
        public bool EnableMenu { get; set; }

        public ViewerZoomMode ZoomMode
        {
            get { return _zoomMode ?? ViewerZoomMode.ZoomMode100; }
            set
            {
                _zoomMode = value;
                Redraw();
            }
        }

        public double Zoom
        {
            get { return CurrentZoom(); }
            set
            {
                _zoom = value;
                _zoomMode = null;
                Redraw();
            }
        }

        public int CurrentPage
        {
            get
            {
                StoredImage image = StoredImage.Get(_imageId);
                return image == null ? 0 : image.Current + 1;
            }
        }

        public GdPictureStatus DisplayFromGdPictureImage(int imageId)
        {
            if (StoredImage.Get(imageId) == null)
                return GdPictureStatus.GenericError;
            _imageId = imageId;
            Redraw();
            return GdPictureStatus.OK;
        }

        public GdPictureStatus DisplayPage(int page)
        {
            StoredImage image = StoredImage.Get(_imageId);
            if (image == null || page < 1 || page > image.Pages.Count)
                return GdPictureStatus.GenericError;
            image.Current = page - 1;
            Redraw();
            return GdPictureStatus.OK;
        }

        public int PageCount
        {
            get
            {
                StoredImage image = StoredImage.Get(_imageId);
                return image == null ? 0 : image.Pages.Count;
            }
        }

        public GdPictureStatus ReleaseGdPictureImage(int imageId)
        {
            if (imageId == _imageId)
                Clear();
            return StoredImage.Remove(imageId) ? GdPictureStatus.OK : GdPictureStatus.GenericError;
        }

        public void Clear()
        {
            _imageId = 0;
            Redraw();
        }

        private double CurrentZoom()
        {
            StoredImage image = StoredImage.Get(_imageId);
            if (image == null)
                return _zoom;
            Size page = image.Page.Size;
            Size area = ClientSize;
            switch (_zoomMode)
            {
                case null:
                    return _zoom;
                case ViewerZoomMode.ZoomMode100:
                    return 1;
                case ViewerZoomMode.ZoomModeWidthViewer:
                    return (double)area.Width / page.Width;
                case ViewerZoomMode.ZoomModeHeightViewer:
                    return (double)area.Height / page.Height;
                case ViewerZoomMode.ZoomModeFitToViewer:
                    return Math.Min(1, Math.Min((double)area.Width / page.Width, (double)area.Height / page.Height));
                default:
                    return Math.Min((double)area.Width / page.Width, (double)area.Height / page.Height);
            }
        }

        private void Redraw()
        {
            StoredImage image = StoredImage.Get(_imageId);
            double zoom = CurrentZoom();
            AutoScrollMinSize = image == null || _zoomMode == ViewerZoomMode.ZoomModeFitToViewer || _zoomMode == ViewerZoomMode.ZoomModeToViewer
                ? Size.Empty
                : new Size((int)(image.Page.Width * zoom), (int)(image.Page.Height * zoom));
            Invalidate();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            Redraw();
        }

        /// <summary>
        /// Draws the page centred, or from the scroll position when it is larger than the control.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            StoredImage image = StoredImage.Get(_imageId);
            if (image == null)
                return;
            double zoom = CurrentZoom();
            int w = (int)(image.Page.Width * zoom), h = (int)(image.Page.Height * zoom);
            int x = w < ClientSize.Width ? (ClientSize.Width - w) / 2 : AutoScrollPosition.X;
            int y = h < ClientSize.Height ? (ClientSize.Height - h) / 2 : AutoScrollPosition.Y;
            e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            e.Graphics.DrawImage(image.Page, x, y, w, h);
        }
    }
}
