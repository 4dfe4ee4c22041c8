/*
 * Exposes a loaded PDF through the shared image-processing base. Page count and page selection go
 * to a GdPicturePDF object, the displayed page goes to a GdViewer, and loading renders page 1 to a
 * GdPicture image shown in that viewer. For TIFF output and for opening other PDF files, every
 * page is rendered in turn and collected into one multipage TIFF.
 */
using GdPicture10;
using GarroTor.Logic.Interface;
using GarroTor.Logic.Net;
using IImageHandle = GarroTor.Logic.Interface.IImageHandle;

namespace GarroTor.Logic.Pdf
{
    internal class NetPdfImageProcessor : NetImageProcessorBase
    {
        private readonly GdViewer _viewer;

        public GdPicturePDF ImagePdf { get; private set; }

        /// <summary>
        /// Leaves the viewer and the PDF unset, so HasImage reports false.
        /// </summary>
        public NetPdfImageProcessor()
        {

        }

        public NetPdfImageProcessor(GdViewer viewer, int gdImage)
        {
            _viewer = viewer;
            GdImage = gdImage;
            
            ImagePdf = new GdPicturePDF();
            ImagePdf.SelectPage(1);

            // задаем лицензию
            ImagePdf.SetLicenseNumber("GDPICTURE_PDF_LICENSE_KEY");
        }

        /// <summary>
        /// Reports Print as the operations available for PDF content.
        /// </summary>
        public override Operations Operations
        {
            get
            {
                return GarroTor.Operations.Print;
            }
        }

        public override int CurrentPage
        {
            get
            {
                return _viewer.CurrentPage;
            }
            set
            {
                // Skips redisplay when the viewer already shows the requested page.
                if (value != _viewer.CurrentPage)
                    _viewer.DisplayPage(value);
            }
        }

        public override int PageCount
        {
            get { return ImagePdf.GetPageCount(); }
        }

        /// <summary>
        /// Selects the page in the PDF object, not in the viewer; returns true only on an OK
        /// status.
        /// </summary>
        public override bool SetCurrentPage(int page)
        {
            return ImagePdf.SelectPage(page) == GdPictureStatus.OK;
        }

        public override bool HasImage
        {
            get { return ImagePdf != null && ImagePdf.GetPageCount() > 0; }
        }

        public override IImageHandle GetThumbnail(System.Drawing.Size size)
        {
            return new NetImageHandle(Processor, ImagePdf.GetPageThumbnail(size.Width, size.Height, System.Drawing.Color.White));
        }

		/// <summary>
		/// The load status is not checked; success is judged by HasImage, meaning at least one
		/// page.
		/// </summary>
		public override bool LoadImageFromFile(string fileName)
		{
			ImagePdf.LoadFromFile(fileName, true);
			_viewer.ZoomMode = ViewerZoomMode.ZoomModeFitToViewer;
			_gdImage = ImagePdf.RenderPageToGdPictureImageEx(NetPdfImage.RENDER_RESOLUTION, true);
			_viewer.DisplayFromGdPictureImage(_gdImage);
			return HasImage;
		}

        /// <summary>
        /// Uses a separate PDF object, so the displayed document is left untouched.
        /// </summary>
        public override IImageHandle CreateImageFromFile(string fileName)
        {
            GdPicturePDF gdPicturePdf = new GdPicturePDF();
            gdPicturePdf.SelectPage(0);
			gdPicturePdf.LoadFromFile(fileName, true);
			return new NetImageHandle(Processor, CreateMultiPageTiffFile(gdPicturePdf));
        }

        /// <summary>
        /// Page 1 starts the TIFF and later pages are appended, with each rendered image released
        /// once copied. For 3 pages the steps are: create from page 1, append page 2, append page
        /// 3. A PDF with no pages returns 0.
        /// </summary>
        private int CreateMultiPageTiffFile(GdPicturePDF gdPicturePdf)
        {
            int tiff = 0;
            int pageCount = gdPicturePdf.GetPageCount();
			for (int i = 1; i <= pageCount; i++)
			{
				gdPicturePdf.SelectPage(i);
				int gdImage = gdPicturePdf.RenderPageToGdPictureImageEx(NetPdfImage.RENDER_RESOLUTION, false);
				if (i == 1)
				{
					tiff = Processor.TiffCreateMultiPageFromGdPictureImage(gdImage);
				}
				else
				{
					Processor.TiffAppendPageFromGdPictureImage(tiff, gdImage);
				}
				Processor.ReleaseGdPictureImage(gdImage);
			}
            return tiff;
        }

        protected override bool SaveFileAsPdf(string fileName, int pdfQuality)
        {
            return ImagePdf.SaveToFile(fileName) == GdPictureStatus.OK;
        }

        /// <summary>
        /// Ignores the passed image and instead saves a TIFF of every page of the loaded PDF.
        /// </summary>
        protected override bool SaveFileAsTiff(string fileName, TiffCompression compression, int gdImage)
        {
            int tiff = CreateMultiPageTiffFile(ImagePdf);
            return base.SaveFileAsTiff(fileName, compression, tiff );
        }
    }

}
