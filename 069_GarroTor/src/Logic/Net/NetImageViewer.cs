/*
 * Wraps a GdViewer control and a GdPictureImaging instance behind IImageViewer. The image is an
 * integer handle in _gdImage, set by LoadImage or GdImage and read by the page, size, print and
 * coordinate code. Page numbers start at 1. The mouse handlers share _dragStart and _panScroll: a
 * press records them, a move pans or stretches SelectedArea, and a release ends the drag and
 * raises OnZoomRect for an area selection. A counter makes LockViewer and UnlockViewer nest, and
 * Redraw is skipped while the counter is positive.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using GdPicture10;
using GarroTor.Logic.Interface;

namespace GarroTor.Logic.Net
{
    /// <summary>
    /// Просмотрщик изображения на основе GdViewer: страницы, масштаб, выделение области мышью
    /// и перевод координат между окном и изображением.
    /// </summary>
    public class NetImageViewer : IImageViewer
    {
        /// <summary>
        /// Used for page counts, page selection, image size and printing; Dispose releases only
        /// this object, not the viewer control.
        /// </summary>
        private readonly GdPictureImaging _imaging = new GdPictureImaging();
        /// <summary>
        /// Protected so that subclasses can use the same image handle.
        /// </summary>
        protected int _gdImage;
        private int _lockCount;
        /// <summary>
        /// Null while no left-button drag is in progress.
        /// </summary>
        private Point? _dragStart;
        /// <summary>
        /// The scroll offset at drag start, stored as positive numbers because AutoScrollPosition
        /// reads back negative.
        /// </summary>
        private Point _panScroll;

        public event EventHandler OnImageLoaded;
        public event EventHandler OnZoomChanged;
        public event EventHandler OnZoomRect;
        public event EventHandler OnPageChanged;
        public event PaintEventHandler OnPagePaint;
        public event MouseEventHandler OnMouseMove;

        public NetImageViewer(GdViewer viewer)
        {
            Viewer = viewer;
            // Paint is forwarded with this wrapper as the sender rather than the control.
            Viewer.Paint += (s, e) => { if (OnPagePaint != null) OnPagePaint(this, e); };
            Viewer.MouseDown += Viewer_MouseDown;
            Viewer.MouseMove += Viewer_MouseMove;
            Viewer.MouseUp += Viewer_MouseUp;
        }

        /// <summary>
        /// Элемент управления, который показывает изображение.
        /// </summary>
        public GdViewer Viewer { get; private set; }

        public Rectangle SelectedArea { get; set; }

        public Size Size
        {
            get { return Viewer.ClientSize; }
        }

        public MouseMode MouseMode { get; set; }

        public virtual int GdImage
        {
            get { return _gdImage; }
            // Only stores the handle; unlike LoadImage, it neither displays the image nor raises
            // OnImageLoaded.
            set { _gdImage = value; }
        }

        public virtual int CurrentPage
        {
            get { return _imaging.TiffGetCurrentPage(_gdImage); }
            set { SetPage(value); }
        }

        public int PageCount
        {
            get { return _imaging.TiffGetPageCount(_gdImage); }
        }

        /// <summary>
        /// Масштаб в процентах.
        /// </summary>
        public int Zoom
        {
            // Viewer.Zoom is a factor, so 1.5 becomes 150.
            get { return (int)Math.Round(Viewer.Zoom * 100); }
            set { ZoomTo(value); }
        }

        public ZoomMode ZoomMode
        {
            get
            {
                switch (Viewer.ZoomMode)
                {
                    // Under ZoomMode100, only a factor of exactly 1 counts as Actual; any other
                    // factor reports Custom.
                    case ViewerZoomMode.ZoomMode100: return Viewer.Zoom == 1 ? ZoomMode.Actual : ZoomMode.Custom;
                    case ViewerZoomMode.ZoomModeWidthViewer: return ZoomMode.Width;
                    case ViewerZoomMode.ZoomModeHeightViewer: return ZoomMode.Height;
                    // Any other viewer mode, including fit-to-viewer, is reported as All.
                    default: return ZoomMode.All;
                }
            }
            set
            {
                switch (value)
                {
                    case ZoomMode.Actual: Viewer.ZoomMode = ViewerZoomMode.ZoomMode100; break;
                    case ZoomMode.Width: Viewer.ZoomMode = ViewerZoomMode.ZoomModeWidthViewer; break;
                    case ZoomMode.Height: Viewer.ZoomMode = ViewerZoomMode.ZoomModeHeightViewer; break;
                    case ZoomMode.All: Viewer.ZoomMode = ViewerZoomMode.ZoomModeFitToViewer; break;
                    // Custom and unknown values change nothing and raise no event.
                    default: return;
                }
                RaiseZoomChanged();
            }
        }

        public bool IsLocked
        {
            get { return _lockCount > 0; }
        }

        public void ZoomArea(Rectangle area)
        {
            // An empty area is ignored, which also avoids dividing by zero.
            if (area.Width <= 0 || area.Height <= 0)
                return;
            Size client = Viewer.ClientSize;
            // Picks the largest factor at which the whole area fits. For example, client 800×600
            // and area 400×200 give min(2, 3) = 2.
            Viewer.Zoom = Math.Min((double)client.Width / area.Width, (double)client.Height / area.Height);
            // The corner is computed after the zoom change so that it uses the new factor.
            Point corner = Image2Client(area.Location);
            // Subtracting the negative current scroll gives an absolute offset. For example, at
            // scroll -100, zoom 2 and area x 150, corner = -100 + 300 = 200 and the new offset is
            // 300, so the area's left edge reaches the client's left edge.
            Viewer.AutoScrollPosition = new Point(corner.X - Viewer.AutoScrollPosition.X, corner.Y - Viewer.AutoScrollPosition.Y);
            RaiseZoomChanged();
        }

        public void LoadImage(int gdImage, int page)
        {
            _gdImage = gdImage;
            // The page is selected in the image before display, so the viewer shows it.
            _imaging.TiffSelectPage(gdImage, page);
            Viewer.DisplayFromGdPictureImage(gdImage);
            if (OnImageLoaded != null)
                OnImageLoaded(this, EventArgs.Empty);
        }

        public void Refresh()
        {
            Viewer.Refresh();
        }

        public void Redraw()
        {
            // Inside nested locks only the outermost UnlockViewer(true) actually redraws, because
            // inner ones still see IsLocked.
            if (IsLocked)
                return;
            Viewer.DisplayFromGdPictureImage(_gdImage);
        }

        public virtual void SetPage(int page)
        {
            // Requesting the current page, or a failed display, raises no OnPageChanged.
            if (page == CurrentPage || Viewer.DisplayPage(page) != GdPictureStatus.OK)
                return;
            if (OnPageChanged != null)
                OnPageChanged(this, EventArgs.Empty);
        }

        public virtual void GoFirstPage()
        {
            SetPage(1);
        }

        public virtual void GoLastPage()
        {
            SetPage(PageCount);
        }

        public virtual void GoNextPage()
        {
            // At the last page nothing happens; GoPrevPage stops at page 1 the same way.
            if (CurrentPage < PageCount)
                SetPage(CurrentPage + 1);
        }

        public virtual void GoPrevPage()
        {
            if (CurrentPage > 1)
                SetPage(CurrentPage - 1);
        }

        public void ZoomTo(int percent)
        {
            // Zero or negative percentages are ignored; 250 sets a factor of 2.5.
            if (percent <= 0)
                return;
            Viewer.Zoom = percent / 100.0;
            RaiseZoomChanged();
        }

        public void LockViewer()
        {
            _lockCount++;
            // Each lock adds one SuspendLayout, which UnlockViewer balances with one ResumeLayout.
            Viewer.SuspendLayout();
        }

        public void UnlockViewer(bool redraw)
        {
            // An extra unlock is ignored, so the counter never goes negative.
            if (_lockCount == 0)
                return;
            _lockCount--;
            Viewer.ResumeLayout();
            if (redraw)
                Redraw();
        }

        /// <summary>
        /// Печатает все страницы, каждую на своем листе, вписав в область печати.
        /// </summary>
        public void Print(string dialogTitle)
        {
            int count = PageCount;
            // With no pages the print dialog is not shown.
            if (count == 0)
                return;
            using (var document = new PrintDocument { DocumentName = dialogTitle })
            using (var dialog = new PrintDialog { Document = document, AllowSomePages = true })
            {
                dialog.PrinterSettings.FromPage = 1;
                dialog.PrinterSettings.ToPage = count;
                if (dialog.ShowDialog() != DialogResult.OK)
                    return;
                // Printing switches the selected page, so the current page is kept and restored
                // afterwards.
                int selected = CurrentPage;
                // For example, a "some pages" choice of 2 to 4 prints pages 2, 3 and 4; otherwise
                // the range is 1 to count.
                int page = dialog.PrinterSettings.PrintRange == PrintRange.SomePages ? dialog.PrinterSettings.FromPage : 1;
                int last = dialog.PrinterSettings.PrintRange == PrintRange.SomePages ? dialog.PrinterSettings.ToPage : count;
                // The handler captures page and moves it forward once per printed sheet.
                document.PrintPage += (s, e) =>
                {
                    _imaging.TiffSelectPage(_gdImage, page);
                    IntPtr hbitmap = _imaging.GetHBitmapFromGdPictureImage(_gdImage);
                    using (Image image = Image.FromHbitmap(hbitmap))
                    {
                        Rectangle bounds = e.MarginBounds;
                        // Keeps the aspect ratio inside the margins. For example, margins 650×900
                        // and an image of 2480×3508 give min(0.262, 0.2566) = 0.2566, drawn at
                        // about 636×900.
                        double scale = Math.Min((double)bounds.Width / image.Width, (double)bounds.Height / image.Height);
                        e.Graphics.DrawImage(image, bounds.X, bounds.Y, (int)(image.Width * scale), (int)(image.Height * scale));
                    }
                    _imaging.ReleaseHBitmap(hbitmap);
                    page++;
                    // Printing stops after the sheet for the last page.
                    e.HasMorePages = page <= last;
                };
                document.Print();
                // Restores the page that was selected before printing.
                _imaging.TiffSelectPage(_gdImage, selected);
            }
        }

        /// <summary>
        /// Turns image pixels into client pixels. For example, origin (100, 20), zoom 0.5 and point
        /// (400, 200) give (300, 120).
        /// </summary>
        public Point Image2Client(Point pt)
        {
            Point origin = PageOrigin();
            double zoom = Viewer.Zoom;
            return new Point(origin.X + (int)(pt.X * zoom), origin.Y + (int)(pt.Y * zoom));
        }

        /// <summary>
        /// The inverse of Image2Client; the division truncates toward zero, so round trips can lose
        /// up to one pixel.
        /// </summary>
        public Point Client2Image(Point pt)
        {
            Point origin = PageOrigin();
            double zoom = Viewer.Zoom;
            return new Point((int)((pt.X - origin.X) / zoom), (int)((pt.Y - origin.Y) / zoom));
        }

        /// <summary>
        /// Левый верхний угол страницы в окне: по центру, если страница меньше окна, иначе по прокрутке.
        /// </summary>
        private Point PageOrigin()
        {
            double zoom = Viewer.Zoom;
            int w = (int)(_imaging.GetWidth(_gdImage) * zoom), h = (int)(_imaging.GetHeight(_gdImage) * zoom);
            Size client = Viewer.ClientSize;
            return new Point(w < client.Width ? (client.Width - w) / 2 : Viewer.AutoScrollPosition.X,
                h < client.Height ? (client.Height - h) / 2 : Viewer.AutoScrollPosition.Y);
        }

        private void RaiseZoomChanged()
        {
            if (OnZoomChanged != null)
                OnZoomChanged(this, EventArgs.Empty);
        }

        private void Viewer_MouseDown(object sender, MouseEventArgs e)
        {
            // Only the left button starts a drag or an auto-zoom.
            if (e.Button != MouseButtons.Left)
                return;
            _dragStart = e.Location;
            _panScroll = new Point(-Viewer.AutoScrollPosition.X, -Viewer.AutoScrollPosition.Y);
            // In AutoZoom mode each press doubles the zoom, for example from 100 to 200.
            if (MouseMode == MouseMode.AutoZoom)
                ZoomTo(Zoom * 2);
        }

        private void Viewer_MouseMove(object sender, MouseEventArgs e)
        {
            // The new scroll is the start scroll minus the mouse movement. For example, starting
            // at 300 and dragging 50 pixels right gives 250.
            if (_dragStart != null && MouseMode == MouseMode.Pan)
                Viewer.AutoScrollPosition = new Point(_panScroll.X - (e.X - _dragStart.Value.X), _panScroll.Y - (e.Y - _dragStart.Value.Y));
            else if (_dragStart != null && MouseMode == MouseMode.Area)
            {
                // Normalised so that a drag in any direction gives a positive size; the rectangle
                // is in client coordinates, not image coordinates.
                SelectedArea = Rectangle.FromLTRB(Math.Min(_dragStart.Value.X, e.X), Math.Min(_dragStart.Value.Y, e.Y),
                    Math.Max(_dragStart.Value.X, e.X), Math.Max(_dragStart.Value.Y, e.Y));
                Viewer.Invalidate();
            }
            // Forwarded on every move, whether or not a drag is in progress.
            if (OnMouseMove != null)
                OnMouseMove(this, e);
        }

        private void Viewer_MouseUp(object sender, MouseEventArgs e)
        {
            // The area check is taken before the drag state is cleared; a release of any button
            // ends the drag.
            bool area = _dragStart != null && MouseMode == MouseMode.Area;
            _dragStart = null;
            if (area && OnZoomRect != null)
                OnZoomRect(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            _imaging.Dispose();
        }
    }
}
