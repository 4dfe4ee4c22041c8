using GdPicture10;

namespace GarroTor.Logic.Pdf
{
    internal class NetPdfImageViewer : Net.NetImageViewer
    {
        public GdPicturePDF GdPicturePdf { get; private set; }

        /// <summary>
        /// Pages count from 1, as the PDF API expects.
        /// </summary>
        private int _currentPage = 1;

        public override int CurrentPage
        {
            get { return _currentPage; }
            set { SetPage(value); }
        }

        public NetPdfImageViewer(GdViewer viewer) : base(viewer)
        {
        }

        public NetPdfImageViewer(GdViewer viewer, GdPicturePDF gdPicturePdf) : this(viewer)
        {
            GdPicturePdf = gdPicturePdf;
        }

        public override void SetPage(int page)
        {
            // Asking for the page already shown does nothing, so redisplay needs a different page
            // number first.
            if (GdPicturePdf == null || page == _currentPage)
                return;
            // Page 0 is never the cached page: it shows page 1 afresh, for a newly loaded document.
            page = System.Math.Max(page, 1);

            // The previous bitmap is released only once the new page is selected, just before the
            // new one is rendered; if selecting the page fails, the shown page stays as it is.
            if (GdPicturePdf.SelectPage(page) == GdPictureStatus.OK)
            {
                if(GdImage!=0)
                    Viewer.ReleaseGdPictureImage(GdImage);
				_gdImage = GdPicturePdf.RenderPageToGdPictureImageEx(NetPdfImage.RENDER_RESOLUTION, true);
                _currentPage = page;
                Viewer.DisplayFromGdPictureImage(_gdImage);
            }
        }

        public override void GoFirstPage()
        {
            SetPage(1);
        }

        public override void GoLastPage()
        {
            int pageCount = GdPicturePdf.GetPageCount();
            if (pageCount > 0)
                SetPage(pageCount);
        }

        public override void GoNextPage()
        {
            int pageCount = GdPicturePdf.GetPageCount();
            if (pageCount > _currentPage)
                SetPage(_currentPage + 1);
        }

        public override void GoPrevPage()
        {
            if (_currentPage > 1)
                SetPage(_currentPage - 1);
        }
    }
}
