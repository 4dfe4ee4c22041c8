/*
 * Presents a PDF document through a main viewer and a fit-to-viewer preview, both rendering from
 * the processor's GdPicturePDF object. Page changes in the main viewer raise an event that moves
 * the preview to the same page, and loading a file resets both viewers to page 1.
 */
using System;
using System.Drawing;
using GdPicture10;
using GarroTor.Logic.Net;
using IImage = GarroTor.Logic.Interface.IImage;
using IImageProcessing = GarroTor.Logic.Interface.IImageProcessing;
using IImageViewer = GarroTor.Logic.Interface.IImageViewer;

namespace GarroTor.Logic.Pdf
{
    /// <summary>
    /// 
    /// Объект для хранения и отображения изображания в PDF формате
    /// 
    /// 
    /// </summary>
    /// 
    internal class NetPdfImage : IImage, ISpecialImage
    {
        /// <summary>
        /// Resolution passed to page renders by the PDF processor and the PDF viewer.
        /// </summary>
        public const float RENDER_RESOLUTION = 200;

        private readonly NetPdfImageViewer _viewer;
        private readonly NetPdfImageViewer _preview;
        private readonly NetPdfImageProcessor _processing;

        public NetPdfImage(GdViewer viewer, int gdImageViewer, GdViewer preview, int gdImagePreview)
        {
            // Created first because both viewers render from its GdPicturePDF object.
            _processing = new NetPdfImageProcessor(viewer, gdImageViewer);

            _preview = new NetPdfImageViewer(preview, _processing.ImagePdf);
            _preview.Viewer.ZoomMode = ViewerZoomMode.ZoomModeFitToViewer;

            _viewer = new NetPdfImageViewer(viewer, _processing.ImagePdf);
            _viewer.OnPageChanged += _viewer_OnPageChanged;
        }

        void _viewer_OnPageChanged(object sender, EventArgs e)
        {
            UpdatePreview();
        }

        public IImageProcessing Processing
        {
            get { return _processing; }
        }

        public IImageViewer Viewer
        {
            get { return _viewer; }
        }

        public IImageViewer Preview
        {
            get { return _preview; }
        }

        public Interface.INavigator Navigator
        {
            get
            {
                return _processing;
            }
        }

        public Size ImageSize
        {
            get { return _processing.Size; }
        }


        public bool LoadImage(string fileName)
        {
            if (_processing.LoadImageFromFile(fileName))
            {
                // Page 0 is never the cached page, so this forces the viewer and the preview to
                // render page 1 of the newly loaded document.
                _viewer.SetPage(0);
                _preview.SetPage(0);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only files can be loaded; GdPicture image IDs are rejected.
        /// </summary>
        public bool LoadImage(int imageId)
        {
            throw new NotSupportedException();
        }

        public void UpdatePreview()
        {
            // Moves the preview to the page the main viewer is on.
            _preview.SetPage(_viewer.CurrentPage);
        }

        /// <summary>
        /// Unsubscribes first, then disposes the viewers before the processor that created their
        /// shared PDF object.
        /// </summary>
        public void Dispose()
        {
            _viewer.OnPageChanged -= _viewer_OnPageChanged;

            _viewer.Dispose();
            _preview.Dispose();
            _processing.Dispose();
        }
    }
}
